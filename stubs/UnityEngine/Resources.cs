// Stand-in for the engine's Resources (UnityEngine), written for this project's callers.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	// Loads from EngineHost.ResourcesFolder (paths match case-insensitively):
	//   <path>.prefab           a prefab (JSON, see PrefabLoader): an inactive template GameObject
	//   <path>.wav              an AudioClip of the file's length (RIFF PCM header)
	//   <path>.obj              a Mesh (Wavefront .obj, see ObjMeshReader)
	//   <path>.<EngineType>     e.g. Wood.PhysicMaterial: an instance of that engine type named after the file,
	//                           its fields/properties set from the file's JSON object (if any)
	//   <path> or <path>.*      a TextAsset (text and bytes)
	// A missing TextAsset, GameObject or untyped asset gives null. A typed load of another asset type gives a blank
	// placeholder named after the path (for a component type: an inactive GameObject holding that component).
	// Every asset is loaded once and kept.
	public static class Resources
	{
		private static Dictionary<string, Object> s_cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		internal static void HostReset()
		{
			s_cache.Clear();
			PrefabLoader.HostReset();
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance;
			string key = path + "|" + type.FullName;
			Object cached;
			if (s_cache.TryGetValue(key, out cached) && cached)
			{
				return cached;
			}
			Object result = LoadUncached(path, type);
			if (result != null)
			{
				s_cache[key] = result;
			}
			return result;
		}

		public static void UnloadUnusedAssets()
		{
		}

		private static Object LoadUncached(string path, Type type)
		{
			string leaf = path.Substring(path.LastIndexOf('/') + 1);
			bool untyped = type == typeof(Object);

			if (type != typeof(TextAsset))
			{
				string prefab = FindFile(path + ".prefab");
				if (prefab != null && (untyped || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
				{
					GameObject template = PrefabLoader.LoadTemplate(path, prefab);
					if (template == null || untyped || type == typeof(GameObject))
					{
						return template;
					}
					return template.GetComponent(type);
				}
			}

			if (untyped || type == typeof(AudioClip))
			{
				string wav = FindFile(path + ".wav");
				if (wav != null)
				{
					return LoadWav(leaf, wav);
				}
			}

			if (untyped || type == typeof(Mesh))
			{
				string obj = FindFile(path + ".obj");
				if (obj != null)
				{
					return ObjMeshReader.Read(leaf, obj);
				}
			}

			if (untyped || type != typeof(TextAsset))
			{
				Object engineAsset = LoadEngineAssetFile(path, leaf, type);
				if (engineAsset != null)
				{
					return engineAsset;
				}
			}

			if (untyped || type == typeof(TextAsset))
			{
				string file = FindFile(path);
				if (file == null)
				{
					file = FindWithAnyExtension(path);
				}
				if (file != null)
				{
					return new TextAsset(leaf, File.ReadAllBytes(file));
				}
				return null;
			}

			if (type == typeof(GameObject) || type.IsAbstract || !typeof(Object).IsAssignableFrom(type))
			{
				return null;
			}
			return MakePlaceholder(leaf, type);
		}

		// A file <path>.<TypeName> naming an engine asset type.
		private static Object LoadEngineAssetFile(string path, string leaf, Type wanted)
		{
			string dir = FindDirectory(path.Contains("/") ? path.Substring(0, path.LastIndexOf('/')) : string.Empty);
			if (dir == null)
			{
				return null;
			}
			foreach (string f in SortedFiles(dir))
			{
				string fileName = Path.GetFileName(f);
				if (!string.Equals(Path.GetFileNameWithoutExtension(fileName), leaf, StringComparison.OrdinalIgnoreCase))
				{
					continue;
				}
				string ext = Path.GetExtension(fileName).TrimStart('.');
				if (ext.Length == 0)
				{
					continue;
				}
				Type t = typeof(Object).Assembly.GetType("UnityEngine." + ext, false, true);
				if (t == null || !typeof(Object).IsAssignableFrom(t) || typeof(Component).IsAssignableFrom(t) || t.IsAbstract
					|| t == typeof(TextAsset) || t == typeof(GameObject) || !wanted.IsAssignableFrom(t))
				{
					continue;
				}
				Object asset = MakePlaceholder(leaf, t);
				string json = File.ReadAllText(f).Trim();
				if (json.StartsWith("{"))
				{
					PrefabLoader.SetMembersFromJson(asset, json);
				}
				return asset;
			}
			return null;
		}

		private static Object MakePlaceholder(string name, Type type)
		{
			if (typeof(Component).IsAssignableFrom(type))
			{
				EngineHost.s_buildingAsset++;
				try
				{
					GameObject go = new GameObject(name);
					go.m_activeSelf = false;
					return go.AddComponent(type);
				}
				finally
				{
					EngineHost.s_buildingAsset--;
				}
			}
			Object asset = (Object)Activator.CreateInstance(type);
			asset.name = name;
			return asset;
		}

		// A RIFF/WAVE file: channels, rate and the data chunk's length give the clip's length.
		private static Object LoadWav(string name, string file)
		{
			byte[] data = File.ReadAllBytes(file);
			int frequency = 44100;
			int blockAlign = 2;
			int dataBytes = 0;
			int pos = 12;
			while (pos + 8 <= data.Length)
			{
				string id = System.Text.Encoding.ASCII.GetString(data, pos, 4);
				int size = BitConverter.ToInt32(data, pos + 4);
				if (id == "fmt ")
				{
					frequency = BitConverter.ToInt32(data, pos + 12);
					blockAlign = BitConverter.ToInt16(data, pos + 20);
				}
				else if (id == "data")
				{
					dataBytes = size;
					break;
				}
				pos += 8 + size + (size & 1);
			}
			int samples = dataBytes / blockAlign;
			return AudioClip.HostCreate(name, samples, frequency);
		}

		// File lookup under the resources folder, matching each path segment case-insensitively.

		internal static string FindDirectory(string relative)
		{
			string dir = EngineHost.ResourcesFolder;
			if (relative.Length == 0)
			{
				return dir;
			}
			foreach (string part in relative.Split('/'))
			{
				string exact = Path.Combine(dir, part);
				if (Directory.Exists(exact))
				{
					dir = exact;
					continue;
				}
				string match = null;
				foreach (string d in Directory.GetDirectories(dir))
				{
					if (string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase))
					{
						match = d;
						break;
					}
				}
				if (match == null)
				{
					return null;
				}
				dir = match;
			}
			return dir;
		}

		internal static string FindFile(string relative)
		{
			int slash = relative.LastIndexOf('/');
			string dir = FindDirectory(slash < 0 ? string.Empty : relative.Substring(0, slash));
			if (dir == null)
			{
				return null;
			}
			string name = relative.Substring(slash + 1);
			string exact = Path.Combine(dir, name);
			if (File.Exists(exact))
			{
				return exact;
			}
			foreach (string f in SortedFiles(dir))
			{
				if (string.Equals(Path.GetFileName(f), name, StringComparison.OrdinalIgnoreCase))
				{
					return f;
				}
			}
			return null;
		}

		private static string FindWithAnyExtension(string relative)
		{
			int slash = relative.LastIndexOf('/');
			string dir = FindDirectory(slash < 0 ? string.Empty : relative.Substring(0, slash));
			if (dir == null)
			{
				return null;
			}
			string name = relative.Substring(slash + 1);
			foreach (string f in SortedFiles(dir))
			{
				string ext = Path.GetExtension(f).ToLowerInvariant();
				if (ext == ".prefab" || ext == ".wav")
				{
					continue;
				}
				if (string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
				{
					return f;
				}
			}
			return null;
		}

		private static string[] SortedFiles(string dir)
		{
			string[] files = Directory.GetFiles(dir);
			Array.Sort(files, StringComparer.Ordinal);
			return files;
		}
	}
}
