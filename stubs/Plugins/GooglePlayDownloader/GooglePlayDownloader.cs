// Stand-in for the GooglePlayDownloader plug-in (Android expansion files from the store), written for this project's callers.
using System.IO;
using UnityEngine;

/// <summary>
/// The expansion (OBB) files live in a folder under the device's data folder. The store's download
/// is stood in for by copying the file the host names in SourceFile; without one nothing arrives.
/// </summary>
public static class GooglePlayDownloader
{
	private const string c_packageName = "game";
	private const int c_versionCode = 1;

	// Host setting: the file FetchOBB "downloads" (copies) as the main expansion file; null when
	// the store has nothing to give.
	public static string SourceFile = null;

	public static bool RunningOnAndroid()
	{
		return Application.platform == RuntimePlatform.Android;
	}

	/// <summary>
	/// The folder expansion files go in (it need not exist yet).
	/// </summary>
	public static string GetExpansionFilePath()
	{
		return Path.Combine(Application.persistentDataPath, "Android", "obb", c_packageName);
	}

	/// <summary>
	/// The main expansion file's name, main.&lt;version code&gt;.&lt;package&gt;.obb.
	/// </summary>
	public static string GetExpansionFileName()
	{
		return "main." + c_versionCode + "." + c_packageName + ".obb";
	}

	/// <summary>
	/// The main expansion file in expansionFilePath if it is there, else null.
	/// </summary>
	public static string GetMainOBBPath(string expansionFilePath)
	{
		string path = GetMainOBBPathNoExistCheck(expansionFilePath);
		return File.Exists(path) ? path : null;
	}

	/// <summary>
	/// Where the main expansion file in expansionFilePath is or would be.
	/// </summary>
	public static string GetMainOBBPathNoExistCheck(string expansionFilePath)
	{
		return Path.Combine(expansionFilePath, GetExpansionFileName());
	}

	/// <summary>
	/// Starts the store's download of the main expansion file: the SourceFile is copied to the
	/// main expansion path.
	/// </summary>
	public static void FetchOBB()
	{
		if (SourceFile == null)
		{
			Debug.Log("GooglePlayDownloader: the store has no expansion file to give; nothing fetched.");
			return;
		}
		string destination = GetMainOBBPathNoExistCheck(GetExpansionFilePath());
		Directory.CreateDirectory(Path.GetDirectoryName(destination));
		File.Copy(SourceFile, destination, true);
		Debug.Log("GooglePlayDownloader: fetched " + GetExpansionFileName());
	}
}
