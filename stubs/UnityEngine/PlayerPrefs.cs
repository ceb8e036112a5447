// Stand-in for the engine's PlayerPrefs (UnityEngine), written for this project's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	// Kept in persistentDataPath/PlayerPrefs.txt: read on first use, written on Save() and at EngineHost.Quit().
	// One entry a line: kind (i or f), key and value separated by tabs.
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
				if (parts[0] == "i")
				{
					s_values[parts[1]] = int.Parse(parts[2], CultureInfo.InvariantCulture);
				}
				else
				{
					s_values[parts[1]] = float.Parse(parts[2], CultureInfo.InvariantCulture);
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
				string text = v is float ? ((float)v).ToString("R", CultureInfo.InvariantCulture) : ((int)v).ToString(CultureInfo.InvariantCulture);
				sb.Append(v is int ? "i" : "f").Append('\t').Append(key).Append('\t').Append(text).Append('\n');
			}
			File.WriteAllText(FilePath, sb.ToString(), Encoding.UTF8);
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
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

		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		// Nothing in the project sets a string, so every key reads as the engine's default, "".
		public static string GetString(string key)
		{
			return string.Empty;
		}
	}
}
