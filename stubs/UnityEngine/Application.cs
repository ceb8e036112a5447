// Stand-in for the engine's Application and its enums RuntimePlatform, SystemLanguage, NetworkReachability (UnityEngine), written for this project's callers.
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
		Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian,
		Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
		Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public static class Application
	{
		public static RuntimePlatform platform
		{
			get { return EngineHost.Platform; }
		}

		public static SystemLanguage systemLanguage
		{
			get { return EngineHost.Language; }
		}

		public static NetworkReachability internetReachability
		{
			get { return EngineHost.InternetReachability; }
		}

		public static int targetFrameRate { get; set; }

		private static string Folder(string name)
		{
			string path = Path.Combine(EngineHost.DataFolder, name);
			Directory.CreateDirectory(path);
			return path;
		}

		public static string persistentDataPath
		{
			get { return Folder("persistent"); }
		}

		public static string temporaryCachePath
		{
			get { return Folder("cache"); }
		}

		// A player's <name>_Data folder, with the Temp folder that the profilers write beside it.
		public static string dataPath
		{
			get
			{
				Folder("Temp");
				return Folder("Game_Data");
			}
		}

		// The build's scenes, by index.
		private static readonly string[] s_sceneNames = { "DownloadObbExample", "Game" };

		// Loads at the end of the current frame (at once between frames).
		public static void LoadLevel(string name)
		{
			EngineHost.RequestLoadLevel(name);
		}

		public static void LoadLevel(int index)
		{
			EngineHost.RequestLoadLevel(s_sceneNames[index]);
		}

		public static void Quit()
		{
			EngineHost.QuitRequested = true;
		}

		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL: " + url);
		}
	}
}
