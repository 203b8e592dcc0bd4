// Stand-in for UnityEngine.GameObject: components, tags, Find, and the inactive prefab templates.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>();
		internal bool m_template;
		internal bool m_dying;
		Transform m_transform;

		/// <summary>
		/// Any string is accepted, while Unity accepts only tags defined in the project.
		/// </summary>
		public string tag = "Untagged";

		public GameObject(string name) : this(name, false)
		{
		}

		// A template (prefab) is inactive: not found, never updated, its components get no messages.
		internal GameObject(string name, bool template)
		{
			this.name = name;
			m_template = template;
			m_transform = (Transform)AddComponentQuiet(typeof(Transform));
			if (!template)
			{
				Engine.s_objects.Add(this);
			}
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Renderer renderer
		{
			get { return (Renderer)GetComponent(typeof(Renderer)); }
		}

		// Active unless it is, or hangs under, a template.
		internal bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_transform; t != null; t = t.parent)
				{
					if (t.gameObject.m_template)
					{
						return false;
					}
				}
				return !m_destroyed;
			}
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.s_objects)
			{
				// Only a whole name matches. Unity reads a name containing a slash as a path
				// through the hierarchy.
				if (go.name == name && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			// A tag that is not defined gives null here, or an empty array from
			// FindGameObjectsWithTag, while Unity throws.
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return FindWithTag(tag);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in Engine.s_objects)
			{
				if (go.tag == tag && go.activeInHierarchy)
				{
					found.Add(go);
				}
			}
			return found.ToArray();
		}

		// Makes the component without messages: field initializers run, null public/serialized strings become "".
		internal Component AddComponentQuiet(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			foreach (FieldInfo f in Engine.SerializedFields(type))
			{
				if (f.FieldType == typeof(string) && f.GetValue(c) == null)
				{
					f.SetValue(c, "");
				}
			}
			m_components.Add(c);
			return c;
		}

		// Awake runs at once when the object is active; Start is queued.
		public Component AddComponent(Type componentType)
		{
			Component c = AddComponentQuiet(componentType);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && activeInHierarchy)
			{
				Engine.Activate(mb);
			}
			return c;
		}

		public Component AddComponent(string className)
		{
			Type t = Engine.FindType(className);
			if (t == null)
			{
				throw new ArgumentException("AddComponent: no class named " + className);
			}
			return AddComponent(t);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_components)
			{
				for (Type t = c.GetType(); t != null; t = t.BaseType)
				{
					if (t.Name == type)
					{
						return c;
					}
				}
			}
			return null;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in m_components)
			{
				if (c is T)
				{
					found.Add((T)(object)c);
				}
			}
			return found.ToArray();
		}

		// The components first (OnDestroy in order), then the children, then the object leaves its parent.
		internal override void DestroyNow(bool messages)
		{
			if (m_destroyed || m_dying)
			{
				return;
			}
			m_dying = true;
			foreach (Component c in m_components.ToArray())
			{
				c.DestroyNow(messages);
			}
			foreach (Transform child in m_transform.m_children.ToArray())
			{
				child.gameObject.DestroyNow(messages);
			}
			m_destroyed = true;
			m_transform.SetParentLocal(null);
			Engine.s_objectsDirty = true;
		}
	}
}
