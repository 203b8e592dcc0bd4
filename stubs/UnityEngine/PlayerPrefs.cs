// Stand-in for UnityEngine.PlayerPrefs: ints and strings kept in a text file (Engine.PlayerPrefsPath), one "key<TAB>i|s<TAB>value" line each.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		// Kind ('i' or 's') and value; null until first read from the file.
		internal static Dictionary<string, KeyValuePair<char, string>> s_values;

		static Dictionary<string, KeyValuePair<char, string>> Values
		{
			get
			{
				if (s_values == null)
				{
					s_values = new Dictionary<string, KeyValuePair<char, string>>();
					if (File.Exists(Engine.PlayerPrefsPath))
					{
						foreach (string line in File.ReadAllLines(Engine.PlayerPrefsPath))
						{
							string[] parts = line.Split('\t');
							if (parts.Length == 3 && parts[1].Length == 1)
							{
								s_values[Unescape(parts[0])] = new KeyValuePair<char, string>(parts[1][0], Unescape(parts[2]));
							}
						}
					}
				}
				return s_values;
			}
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					c = s[++i];
					c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
				}
				b.Append(c);
			}
			return b.ToString();
		}

		static void Set(string key, char kind, string value)
		{
			Values[key] = new KeyValuePair<char, string>(kind, value);
			// Every set rewrites the whole file at once. Unity keeps changes in memory until Save
			// or a normal quit.
			Save();
		}

		static string Get(string key, char kind)
		{
			KeyValuePair<char, string> v;
			return Values.TryGetValue(key, out v) && v.Key == kind ? v.Value : null;
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			string v = Get(key, 'i');
			return v != null ? int.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Set(key, 'i', value.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Get(key, 's') ?? defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Set(key, 's', value ?? "");
		}

		public static void Save()
		{
			StringBuilder b = new StringBuilder();
			foreach (KeyValuePair<string, KeyValuePair<char, string>> e in Values)
			{
				b.Append(Escape(e.Key)).Append('\t').Append(e.Value.Key).Append('\t').Append(Escape(e.Value.Value)).Append('\n');
			}
			File.WriteAllText(Engine.PlayerPrefsPath, b.ToString());
		}
	}
}
