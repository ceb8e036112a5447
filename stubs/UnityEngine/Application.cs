// Stand-in for the engine's Application and its enums RuntimePlatform, SystemLanguage, NetworkReachability (UnityEngine), written for this project's callers.
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		OSXDashboardPlayer = 4,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		PS3 = 9,
		XBOX360 = 10,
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
		internal static string s_loadedLevelName = string.Empty;
		private static int s_targetFrameRate = -1;

		internal static void HostReset()
		{
			s_loadedLevelName = string.Empty;
			s_targetFrameRate = -1;
		}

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

		public static int targetFrameRate
		{
			get { return s_targetFrameRate; }
			set { s_targetFrameRate = value; }
		}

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

		public static string dataPath
		{
			// Laid out as a player's <name>_Data folder, with the Temp folder that development
			// tools write beside it.
			get
			{
				Folder("Temp");
				return Folder("Game_Data");
			}
		}

		public static string loadedLevelName
		{
			get { return s_loadedLevelName; }
		}

		// Loads at the end of the current frame (at once when called between frames): every object not
		// marked DontDestroyOnLoad is destroyed, then EngineHost.SceneBuilder builds the named scene.
		public static void LoadLevel(string name)
		{
			EngineHost.RequestLoadLevel(name);
		}

		public static void LoadLevel(int index)
		{
			if (index < 0 || index >= EngineHost.SceneNames.Count)
			{
				Debug.LogError("Application.LoadLevel: no scene at index " + index);
				return;
			}
			EngineHost.RequestLoadLevel(EngineHost.SceneNames[index]);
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
