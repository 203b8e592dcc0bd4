// The harness of the engine stand-in (no Unity counterpart): the frame loop, reset, input feeding and what is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static string ResourcesPath = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
		public static string PlayerPrefsPath = "playerprefs.txt";

		internal static List<GameObject> s_objects = new List<GameObject>();
		internal static bool s_objectsDirty;
		internal static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static List<MonoBehaviour> s_startQueue = new List<MonoBehaviour>();
		internal static List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
		internal static int s_frame;

		internal const int MSG_AWAKE = 0, MSG_START = 1, MSG_UPDATE = 2, MSG_ONGUI = 3, MSG_ONDESTROY = 4;
		/// <summary>
		/// Only these five messages are ever sent. Unity also sends others, such as OnEnable,
		/// LateUpdate and FixedUpdate, which never run here.
		/// </summary>
		static readonly string[] s_messageNames = { "Awake", "Start", "Update", "OnGUI", "OnDestroy" };
		static Dictionary<Type, MethodInfo[]> s_messages = new Dictionary<Type, MethodInfo[]>();
		static Dictionary<Type, FieldInfo[]> s_serialized = new Dictionary<Type, FieldInfo[]>();
		static Dictionary<string, Type> s_types = new Dictionary<string, Type>();
		const float EPSILON = 0.0001f;

		// Destroys everything at once without messages and clears every static of the stand-in.
		public static void Reset()
		{
			foreach (GameObject go in s_objects.ToArray())
			{
				go.DestroyNow(false);
			}
			s_objects.Clear();
			s_behaviours.Clear();
			s_startQueue.Clear();
			s_coroutines.Clear();
			s_destroyQueue.Clear();
			s_frame = 0;
			s_objectsDirty = false;
			Resources.Reset();
			PlayerPrefs.s_values = null;
			Input.Reset();
			Screen.width = 1024;
			Screen.height = 768;
			Screen.fullScreen = false;
			Screen.showCursor = true;
			Application.platform = RuntimePlatform.LinuxPlayer;
			Random.Reset();
			Shader.s_shaders.Clear();
		}

		// One frame: clock, pending Starts, Update, coroutines, OnGUI, due destroys, input edges cleared.
		public static void Frame()
		{
			s_frame++;
			RunStarts();
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (!mb.m_destroyed && mb.m_started && mb.enabled)
				{
					Send(mb, MSG_UPDATE);
				}
			}
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.m_owner.m_destroyed)
				{
					s_coroutines.Remove(co);
				}
				else if (co.m_frame < s_frame && Time.time >= co.m_resumeTime - EPSILON && !Step(co))
				{
					s_coroutines.Remove(co);
				}
			}
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (!mb.m_destroyed && mb.m_started && mb.enabled)
				{
					Send(mb, MSG_ONGUI);
				}
			}
			RunDestroys();
			Input.EndFrame();
		}

		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++)
			{
				Frame();
			}
		}

		static void RunStarts()
		{
			List<MonoBehaviour> waiting = new List<MonoBehaviour>();
			while (s_startQueue.Count > 0)
			{
				List<MonoBehaviour> batch = s_startQueue;
				s_startQueue = new List<MonoBehaviour>();
				foreach (MonoBehaviour mb in batch)
				{
					if (mb.m_destroyed)
					{
						continue;
					}
					if (!mb.enabled)
					{
						waiting.Add(mb);
						continue;
					}
					mb.m_started = true;
					Send(mb, MSG_START);
				}
			}
			s_startQueue.AddRange(waiting);
		}

		static void RunDestroys()
		{
			bool any = true;
			while (any)
			{
				List<Object> due = new List<Object>();
				s_destroyQueue.RemoveAll(e =>
				{
					if (e.Value > Time.time + EPSILON)
					{
						return false;
					}
					due.Add(e.Key);
					return true;
				});
				foreach (Object o in due)
				{
					if (!o.m_destroyed)
					{
						o.DestroyNow(true);
					}
				}
				any = due.Count > 0;
			}
			if (s_objectsDirty)
			{
				s_objects.RemoveAll(go => go.m_destroyed);
				s_behaviours.RemoveAll(mb => mb.m_destroyed);
				s_objectsDirty = false;
			}
		}

		// Start is queued before Awake runs, so Starts keep creation order.
		internal static void Activate(MonoBehaviour mb)
		{
			s_behaviours.Add(mb);
			s_startQueue.Add(mb);
			mb.m_awoken = true;
			Send(mb, MSG_AWAKE);
		}

		// Calls a message found on the runtime type or a base type; exceptions come through unwrapped.
		internal static void Send(MonoBehaviour mb, int msg)
		{
			Type type = mb.GetType();
			MethodInfo[] methods;
			if (!s_messages.TryGetValue(type, out methods))
			{
				methods = new MethodInfo[s_messageNames.Length];
				for (int i = 0; i < methods.Length; i++)
				{
					for (Type t = type; t != null && methods[i] == null && t != typeof(MonoBehaviour); t = t.BaseType)
					{
						methods[i] = t.GetMethod(s_messageNames[i], BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
					}
				}
				s_messages[type] = methods;
			}
			if (methods[msg] != null)
			{
				// An exception thrown by a message ends the whole frame here, while Unity logs it
				// and goes on with the other scripts.
				methods[msg].Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null);
			}
		}

		// Advances a coroutine; false when it has ended.
		internal static bool Step(Coroutine co)
		{
			co.m_frame = s_frame;
			if (!co.m_routine.MoveNext())
			{
				return false;
			}
			WaitForSeconds w = co.m_routine.Current as WaitForSeconds;
			co.m_resumeTime = w != null ? Time.time + w.m_seconds : 0.0f;
			return true;
		}

		// Public instance fields of the game's classes (not the engine's own).
		internal static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] fields;
			if (!s_serialized.TryGetValue(type, out fields))
			{
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type t = type; t != null && t.Namespace != "UnityEngine"; t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					{
						// Unity also serializes private fields marked SerializeField and skips
						// public fields of types it cannot serialize, such as dictionaries. Here
						// any public field that is not readonly counts.
						if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && f.IsPublic)
						{
							list.Add(f);
						}
					}
				}
				fields = list.ToArray();
				s_serialized[type] = fields;
			}
			return fields;
		}

		// A component class by name, searched in all loaded assemblies.
		internal static Type FindType(string name)
		{
			Type found;
			if (s_types.TryGetValue(name, out found))
			{
				return found;
			}
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = a.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type t in types)
				{
					if (t != null && (t.FullName == name || t.Name == name) && typeof(Component).IsAssignableFrom(t))
					{
						found = t;
						break;
					}
				}
				if (found != null)
				{
					break;
				}
			}
			if (found != null)
			{
				s_types[name] = found;
			}
			return found;
		}

		public static void KeyDown(KeyCode k)
		{
			Input.s_down.Add(k);
		}

		public static void KeyUp(KeyCode k)
		{
			Input.s_up.Add(k);
		}

		public static void MouseDown(float x, float y)
		{
			Input.s_mousePosition = new Vector3(x, y, 0.0f);
			Input.s_mouseHeld = true;
			Input.s_mouseDown = true;
		}

		public static void MouseMove(float x, float y)
		{
			Input.s_mousePosition = new Vector3(x, y, 0.0f);
		}

		public static void MouseUp(float x, float y)
		{
			Input.s_mousePosition = new Vector3(x, y, 0.0f);
			Input.s_mouseHeld = false;
			Input.s_mouseUp = true;
		}

		// One line per active object with an enabled renderer, in creation order.
		public static List<string> Drawn(Func<GameObject, string> note = null)
		{
			List<string> lines = new List<string>();
			foreach (GameObject go in s_objects)
			{
				Renderer r = go.renderer;
				if (r == null || !r.enabled || !go.activeInHierarchy)
				{
					continue;
				}
				Material m = r.sharedMaterial;
				Texture tex = m != null ? m.mainTexture : null;
				Vector3 p = go.transform.position;
				lines.Add(string.Format(CultureInfo.InvariantCulture, "{0} texture={1} pos=({2:F2}, {3:F2}, {4:F2})", go.name, tex != null ? tex.name : "-", p.x, p.y, p.z) + (note != null ? note(go) : ""));
			}
			return lines;
		}

		public static List<GameObject> Objects()
		{
			return s_objects.FindAll(go => !go.m_destroyed);
		}
	}
}
