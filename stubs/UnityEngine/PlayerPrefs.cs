// Stand-in for the engine's PlayerPrefs (UnityEngine), written for this project's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	// Kept in persistentDataPath/PlayerPrefs.txt: read on first use, written on Save() and at EngineHost.Quit().
	// One entry a line: kind (i, f, s), key and value separated by tabs, with \t \n \\ escaped.
	public static class PlayerPrefs
	{
		private static Dictionary<string, object> s_values;

		internal static void HostReset()
		{
			s_values = null;
		}

		private static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
		}

		private static Dictionary<string, object> Values
		{
			get
			{
				if (s_values == null)
				{
					s_values = new Dictionary<string, object>();
					Load();
				}
				return s_values;
			}
		}

		private static void Load()
		{
			string path = FilePath;
			if (!File.Exists(path))
			{
				return;
			}
			foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
				{
					continue;
				}
				string key = Unescape(parts[1]);
				string value = Unescape(parts[2]);
				switch (parts[0])
				{
				case "i":
					int i;
					if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
					{
						s_values[key] = i;
					}
					break;
				case "f":
					float f;
					if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
					{
						s_values[key] = f;
					}
					break;
				case "s":
					s_values[key] = value;
					break;
				}
			}
		}

		public static void Save()
		{
			if (s_values == null)
			{
				return;
			}
			StringBuilder sb = new StringBuilder();
			List<string> keys = new List<string>(s_values.Keys);
			keys.Sort(StringComparer.Ordinal);
			foreach (string key in keys)
			{
				object v = s_values[key];
				string kind = v is int ? "i" : v is float ? "f" : "s";
				string text = v is float ? ((float)v).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture);
				sb.Append(kind).Append('\t').Append(Escape(key)).Append('\t').Append(Escape(text)).Append('\n');
			}
			File.WriteAllText(FilePath, sb.ToString(), Encoding.UTF8);
		}

		private static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		private static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static void SetFloat(string key, float value)
		{
			Values[key] = value;
		}

		public static float GetFloat(string key)
		{
			return GetFloat(key, 0.0f);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value ?? string.Empty;
		}

		public static string GetString(string key)
		{
			return GetString(key, string.Empty);
		}

		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			Values.Remove(key);
		}

		public static void DeleteAll()
		{
			Values.Clear();
		}
	}
}
