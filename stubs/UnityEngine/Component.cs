// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (messages and coroutines), WaitForSeconds and the field attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;
		// Fields a prefab file set: Instantiate copies them even when private.
		internal HashSet<FieldInfo> m_prefabFields;

		public GameObject gameObject
		{
			get { return m_gameObject; }
		}

		public Transform transform
		{
			get { return m_gameObject.transform; }
		}

		public override string name
		{
			get { return m_gameObject.name; }
			set { m_gameObject.name = value; }
		}

		public Component GetComponent(Type type)
		{
			return m_gameObject.GetComponent(type);
		}

		public Component GetComponent(string type)
		{
			return m_gameObject.GetComponent(type);
		}

		public T GetComponent<T>()
		{
			return m_gameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return m_gameObject.GetComponents<T>();
		}

		// Instantiate: public fields and those a prefab set; arrays are copied.
		internal virtual void CopyTo(Component c)
		{
			// Unity copies only the fields it can serialize and points references to objects
			// inside the cloned hierarchy at their clones. Here every public field is copied as it
			// stands, so such a reference still points at the original.
			foreach (FieldInfo f in Engine.SerializedFields(GetType()))
			{
				CopyField(f, c);
			}
			if (m_prefabFields != null)
			{
				c.m_prefabFields = m_prefabFields;
				foreach (FieldInfo f in m_prefabFields)
				{
					CopyField(f, c);
				}
			}
		}

		void CopyField(FieldInfo f, Component c)
		{
			object v = f.GetValue(this);
			Array a = v as Array;
			f.SetValue(c, a != null ? a.Clone() : v);
		}

		internal override void DestroyNow(bool messages)
		{
			// Destroying a Transform on its own does nothing here, while Unity refuses it with an
			// error.
			if (m_destroyed || (this is Transform && !m_gameObject.m_dying))
			{
				return;
			}
			MonoBehaviour mb = this as MonoBehaviour;
			if (mb != null && messages && mb.m_awoken)
			{
				Engine.Send(mb, Engine.MSG_ONDESTROY);
			}
			m_destroyed = true;
			if (!(this is Transform))
			{
				m_gameObject.m_components.Remove(this);
			}
		}
	}

	public class Behaviour : Component
	{
		bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}

		internal override void CopyTo(Component c)
		{
			base.CopyTo(c);
			((Behaviour)c).m_enabled = m_enabled;
		}
	}

	public class Coroutine
	{
		internal IEnumerator m_routine;
		internal MonoBehaviour m_owner;
		internal int m_frame;
		internal float m_resumeTime;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;
		internal bool m_started;

		// Runs to the first yield now; the engine loop resumes it (null: next frame, WaitForSeconds: after the time).
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine();
			co.m_routine = routine;
			co.m_owner = this;
			if (Engine.Step(co))
			{
				Engine.s_coroutines.Add(co);
			}
			return co;
		}
	}

	public sealed class WaitForSeconds
	{
		internal float m_seconds;

		public WaitForSeconds(float seconds)
		{
			m_seconds = seconds;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}
}
