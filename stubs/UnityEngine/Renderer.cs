// Stand-in for UnityEngine.MeshFilter, Renderer, MeshRenderer and AudioSource: components that hold data; nothing is drawn or heard.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		public Mesh sharedMesh;

		public Mesh mesh
		{
			set { sharedMesh = value; }
		}

		internal override void CopyTo(Component c)
		{
			((MeshFilter)c).sharedMesh = sharedMesh;
		}
	}

	public class Renderer : Component
	{
		Material m_material;
		bool m_own;
		bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}

		public Material sharedMaterial
		{
			get { return m_material; }
			set { m_material = value; m_own = false; }
		}

		// Reading gives this renderer its own copy of a shared material, as in Unity.
		public Material material
		{
			get
			{
				if (m_material != null && !m_own)
				{
					m_material = new Material(m_material);
					m_own = true;
				}
				return m_material;
			}
			set { sharedMaterial = value; }
		}

		internal override void CopyTo(Component c)
		{
			Renderer r = (Renderer)c;
			r.m_material = m_material;
			r.m_enabled = m_enabled;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class AudioSource : Behaviour
	{
		float m_start;
		bool m_playing;
		public AudioClip clip;
		public float volume = 1.0f;
		public float pitch = 1.0f;
		public bool loop;

		public void Play()
		{
			m_playing = true;
			m_start = Time.time;
		}

		public void Stop()
		{
			m_playing = false;
		}

		// From Play until Stop, or until the clip's length has passed when not looping.
		public bool isPlaying
		{
			get { return m_playing && clip != null && (loop || Time.time - m_start < clip.length); }
		}

		internal override void CopyTo(Component c)
		{
			base.CopyTo(c);
			AudioSource a = (AudioSource)c;
			a.clip = clip;
			a.volume = volume;
			a.pitch = pitch;
			a.loop = loop;
		}
	}
}
