// Stand-in for UnityEngine.Object: name, destroyed-equals-null, Destroy, DestroyImmediate and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_destroyed;
		string m_name = "";

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.m_destroyed;
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn)
			{
				return an && bn;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		// Takes effect at the end of the frame, after t seconds of engine time.
		public static void Destroy(Object obj, float t = 0.0f)
		{
			if (!IsNull(obj))
			{
				Engine.s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!IsNull(obj))
			{
				obj.DestroyNow(true);
			}
		}

		/// <summary>
		/// This does nothing, as there are no scene loads here. Unity keeps the object alive
		/// through a scene change.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
		}

		// Marks the object destroyed; GameObject and Component add their own work.
		internal virtual void DestroyNow(bool messages)
		{
			m_destroyed = true;
		}

		// Clones a GameObject (or a component's object, returning the clone's matching component).
		public static Object Instantiate(Object original)
		{
			if (original is GameObject)
			{
				return CloneTree((GameObject)original);
			}
			Component c = original as Component;
			if (c != null)
			{
				GameObject go = CloneTree(c.gameObject);
				return go.m_components[c.gameObject.m_components.IndexOf(c)];
			}
			// Unity can also clone other objects, such as materials, while here anything else
			// throws.
			throw new ArgumentException("Instantiate: only GameObjects and components can be cloned");
		}

		static GameObject CloneTree(GameObject original)
		{
			List<Component> made = new List<Component>();
			GameObject clone = CloneObject(original, null, made);
			clone.name = original.name + "(Clone)";
			Transform t = original.transform;
			clone.transform.localPosition = t.position;
			clone.transform.localRotation = t.rotation;
			// Awake on the clone's components in order, Start queued.
			foreach (Component c in made)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.m_destroyed)
				{
					Engine.Activate(mb);
				}
			}
			return clone;
		}

		static GameObject CloneObject(GameObject original, Transform parent, List<Component> made)
		{
			GameObject go = new GameObject(original.name);
			go.tag = original.tag;
			if (parent != null)
			{
				go.transform.SetParentLocal(parent);
			}
			Transform src = original.transform, dst = go.transform;
			dst.localPosition = src.localPosition;
			dst.localRotation = src.localRotation;
			dst.localScale = src.localScale;
			foreach (Component c in original.m_components)
			{
				if (c is Transform)
				{
					continue;
				}
				Component n = go.AddComponentQuiet(c.GetType());
				c.CopyTo(n);
				made.Add(n);
			}
			foreach (Transform child in original.transform.m_children)
			{
				CloneObject(child.gameObject, dst, made);
			}
			return go;
		}
	}
}
