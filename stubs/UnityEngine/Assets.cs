// Stand-in for UnityEngine's asset classes: TextAsset, Texture, Texture2D, Shader, Material, Mesh and AudioClip (data holders only).
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] m_bytes;
		string m_text;

		internal TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			m_bytes = bytes;
		}

		public byte[] bytes
		{
			get { return m_bytes; }
		}

		// UTF-8, a leading byte order mark dropped.
		public string text
		{
			get
			{
				if (m_text == null)
				{
					m_text = new StreamReader(new MemoryStream(m_bytes), Encoding.UTF8, true).ReadToEnd();
				}
				return m_text;
			}
		}
	}

	public class Texture : Object
	{
		protected int m_width;
		protected int m_height;

		public int width
		{
			get { return m_width; }
		}

		public int height
		{
			get { return m_height; }
		}
	}

	public class Texture2D : Texture
	{
		// RGBA bytes, rows from the top.
		byte[] m_pixels;

		internal Texture2D(string name, int width, int height, byte[] rgba)
		{
			this.name = name;
			m_width = width;
			m_height = height;
			m_pixels = rgba;
		}

		// y counts from the bottom; values 0..1. Coordinates are clamped to the image.
		public Color GetPixel(int x, int y)
		{
			x = x < 0 ? 0 : (x >= m_width ? m_width - 1 : x);
			y = y < 0 ? 0 : (y >= m_height ? m_height - 1 : y);
			int i = ((m_height - 1 - y) * m_width + x) * 4;
			return new Color(m_pixels[i] / 255.0f, m_pixels[i + 1] / 255.0f, m_pixels[i + 2] / 255.0f, m_pixels[i + 3] / 255.0f);
		}
	}

	public class Shader : Object
	{
		internal static Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

		// The same object for the same name.
		public static Shader Find(string name)
		{
			Shader s;
			if (!s_shaders.TryGetValue(name, out s))
			{
				s = new Shader();
				s.name = name;
				s_shaders[name] = s;
			}
			return s;
		}
	}

	public class Material : Object
	{
		Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		public Shader shader;
		public Texture mainTexture;

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			shader = source.shader;
			mainTexture = source.mainTexture;
			m_colors = new Dictionary<string, Color>(source.m_colors);
			name = source.name;
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		// The shaders used all have a tint and a texture.
		public bool HasProperty(string propertyName)
		{
			return propertyName == "_Color" || propertyName == "_MainTex" || m_colors.ContainsKey(propertyName);
		}

		// An unset colour reads white.
		public Color GetColor(string propertyName)
		{
			Color c;
			return m_colors.TryGetValue(propertyName, out c) ? c : Color.white;
		}

		public void SetColor(string propertyName, Color color)
		{
			m_colors[propertyName] = color;
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices;
		public Vector2[] uv;
		public Color[] colors;
		public int[] triangles;

		public void Clear()
		{
			vertices = null;
			uv = null;
			colors = null;
			triangles = null;
		}

		public void RecalculateNormals()
		{
		}
	}

	public class AudioClip : Object
	{
		// Seconds.
		public float length;
	}
}
