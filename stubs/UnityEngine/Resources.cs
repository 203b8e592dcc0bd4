// Stand-in for UnityEngine.Resources: loads TextAssets, PNG textures, XML prefabs and materials from Engine.ResourcesPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using StbImageSharp;

namespace UnityEngine
{
	public static class Resources
	{
		// Lower-case relative path without extension -> files; loaded objects by path and kind.
		static Dictionary<string, List<string>> s_index;
		static Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
		// Kinds in the order an untyped load picks them.
		static readonly string[] s_kinds = { "text", "texture", "prefab", "material" };

		internal static void Reset()
		{
			s_index = null;
			s_cache.Clear();
		}

		static string KindOf(string file)
		{
			switch (Path.GetExtension(file).ToLowerInvariant())
			{
				case ".xml":
				case ".bytes":
					return "text";
				case ".png":
					return "texture";
				case ".prefab":
					return "prefab";
				case ".mat":
					return "material";
			}
			return null;
		}

		static void BuildIndex()
		{
			s_index = new Dictionary<string, List<string>>();
			if (!Directory.Exists(Engine.ResourcesPath))
			{
				return;
			}
			foreach (string file in Directory.GetFiles(Engine.ResourcesPath, "*", SearchOption.AllDirectories))
			{
				string rel = Path.GetRelativePath(Engine.ResourcesPath, file).Replace('\\', '/');
				string key = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length).ToLowerInvariant();
				List<string> files;
				if (!s_index.TryGetValue(key, out files))
				{
					s_index[key] = files = new List<string>();
				}
				files.Add(file);
			}
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		// The type picks the kind; Object takes the first kind there. Missing gives null.
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (s_index == null)
			{
				BuildIndex();
			}
			string key = path.Replace('\\', '/').ToLowerInvariant();
			List<string> files;
			if (!s_index.TryGetValue(key, out files))
			{
				return null;
			}
			string kind = null;
			if (systemTypeInstance == typeof(TextAsset))
			{
				kind = "text";
			}
			else if (systemTypeInstance == typeof(Texture) || systemTypeInstance == typeof(Texture2D))
			{
				kind = "texture";
			}
			else if (systemTypeInstance == typeof(GameObject))
			{
				kind = "prefab";
			}
			else if (systemTypeInstance == typeof(Material))
			{
				kind = "material";
			}
			else if (systemTypeInstance != typeof(Object))
			{
				// Any other type, such as AudioClip, gives null in this stub, while Unity loads an
				// asset of that type.
				return null;
			}
			foreach (string k in s_kinds)
			{
				if (kind != null && k != kind)
				{
					continue;
				}
				string file = files.Find(f => KindOf(f) == k);
				if (file != null)
				{
					Object o;
					if (!s_cache.TryGetValue(key + "|" + k, out o))
					{
						o = LoadFile(file, k);
						s_cache[key + "|" + k] = o;
					}
					return o;
				}
			}
			return null;
		}

		/// <summary>
		/// Frees nothing in this stub, so the cache keeps every loaded asset until Reset; Unity
		/// unloads assets no longer referenced and returns an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets()
		{
		}

		static Object LoadFile(string file, string kind)
		{
			string name = Path.GetFileNameWithoutExtension(file);
			byte[] bytes = File.ReadAllBytes(file);
			switch (kind)
			{
				case "text":
					return new TextAsset(name, bytes);
				case "texture":
					ImageResult img = ImageResult.FromMemory(bytes, ColorComponents.RedGreenBlueAlpha);
					return new Texture2D(name, img.Width, img.Height, img.Data);
				case "material":
					// The file's contents are not used: each material gets this fixed shader and
					// only the file name, whereas Unity loads the saved material with its
					// properties.
					Material m = new Material(Shader.Find("2D Art for iPhone"));
					m.name = name;
					return m;
			}
			return LoadPrefab(file, name);
		}

		// <prefab [name] [tag]><component type><field name value|asset/>...: an inactive template.
		static GameObject LoadPrefab(string file, string name)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			XmlElement root = doc.DocumentElement;
			GameObject go = new GameObject(root.HasAttribute("name") ? root.GetAttribute("name") : name, true);
			if (root.HasAttribute("tag"))
			{
				go.tag = root.GetAttribute("tag");
			}
			foreach (XmlElement ce in root.GetElementsByTagName("component"))
			{
				Type type = Engine.FindType(ce.GetAttribute("type"));
				if (type == null)
				{
					throw new Exception(file + ": no component class " + ce.GetAttribute("type"));
				}
				Component c = go.AddComponentQuiet(type);
				foreach (XmlElement fe in ce.GetElementsByTagName("field"))
				{
					FieldInfo f = FindField(type, fe.GetAttribute("name"));
					if (f == null)
					{
						throw new Exception(file + ": no field " + type.Name + "." + fe.GetAttribute("name"));
					}
					object value = fe.HasAttribute("asset") ? Load(fe.GetAttribute("asset"), f.FieldType) : Convert(fe.GetAttribute("value"), f.FieldType);
					f.SetValue(c, value);
					if (c.m_prefabFields == null)
					{
						c.m_prefabFields = new HashSet<FieldInfo>();
					}
					c.m_prefabFields.Add(f);
				}
			}
			return go;
		}

		static FieldInfo FindField(Type type, string name)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f != null)
				{
					return f;
				}
			}
			return null;
		}

		static object Convert(string v, Type t)
		{
			if (t == typeof(string))
			{
				return v;
			}
			if (t.IsEnum)
			{
				return Enum.Parse(t, v.Trim(), true);
			}
			if (t == typeof(bool))
			{
				return v.Trim() == "1" || v.Trim().ToLowerInvariant() == "true";
			}
			if (t == typeof(Rect) || t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Color))
			{
				string[] parts = v.Split(new char[] { ' ', ',', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				float[] n = new float[4];
				n[3] = 1.0f;
				for (int i = 0; i < parts.Length && i < 4; i++)
				{
					n[i] = float.Parse(parts[i], CultureInfo.InvariantCulture);
				}
				if (t == typeof(Rect))
				{
					return new Rect(n[0], n[1], n[2], n[3]);
				}
				if (t == typeof(Color))
				{
					return new Color(n[0], n[1], n[2], n[3]);
				}
				return t == typeof(Vector2) ? (object)new Vector2(n[0], n[1]) : new Vector3(n[0], n[1], n[2]);
			}
			return System.Convert.ChangeType(v.Trim(), t, CultureInfo.InvariantCulture);
		}
	}
}
