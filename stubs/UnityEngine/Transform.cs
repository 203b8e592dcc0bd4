// Stand-in for UnityEngine.Transform: parent/children and local/world position, rotation, scale.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal List<Transform> m_children = new List<Transform>();
		Transform m_parent;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1.0f, 1.0f, 1.0f);

		/// <summary>
		/// Only settable in this stub; Unity also reads the angles back.
		/// </summary>
		public Vector3 localEulerAngles
		{
			set { localRotation = Quaternion.Euler(value); }
		}

		// Setting the parent keeps the world position, rotation and scale, as in Unity.
		public Transform parent
		{
			get { return m_parent; }
			set
			{
				Vector3 pos = position;
				Quaternion rot = rotation;
				Vector3 scale = lossyScale;
				SetParentLocal(value);
				position = pos;
				rotation = rot;
				Vector3 ps = value != null ? value.lossyScale : new Vector3(1.0f, 1.0f, 1.0f);
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
		}

		static float Div(float a, float b)
		{
			return b != 0.0f ? a / b : a;
		}

		// Changes the parent and keeps the local values.
		internal void SetParentLocal(Transform p)
		{
			if (m_parent != null)
			{
				m_parent.m_children.Remove(this);
			}
			m_parent = p;
			if (p != null)
			{
				p.m_children.Add(this);
			}
		}

		public Vector3 position
		{
			get { return m_parent != null ? m_parent.TransformPoint(localPosition) : localPosition; }
			set { localPosition = m_parent != null ? m_parent.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return m_parent != null ? m_parent.rotation * localRotation : localRotation; }
			set { localRotation = m_parent != null ? Quaternion.Inverse(m_parent.rotation) * value : value; }
		}

		/// <summary>
		/// Multiplies the scales up the chain per axis and ignores rotation, unlike Unity's
		/// lossyScale, which takes rotated parents into account.
		/// </summary>
		internal Vector3 lossyScale
		{
			get
			{
				Vector3 s = localScale;
				for (Transform t = m_parent; t != null; t = t.m_parent)
				{
					s = new Vector3(s.x * t.localScale.x, s.y * t.localScale.y, s.z * t.localScale.z);
				}
				return s;
			}
		}

		// Local point of this transform to world space.
		internal Vector3 TransformPoint(Vector3 p)
		{
			Vector3 s = new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
			Vector3 local = localRotation * s + localPosition;
			return m_parent != null ? m_parent.TransformPoint(local) : local;
		}

		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			if (m_parent != null)
			{
				p = m_parent.InverseTransformPoint(p);
			}
			Vector3 r = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(Div(r.x, localScale.x), Div(r.y, localScale.y), Div(r.z, localScale.z));
		}
	}
}
