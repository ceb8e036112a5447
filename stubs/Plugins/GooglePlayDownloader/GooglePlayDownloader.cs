// Stand-in for the GooglePlayDownloader plug-in (Android expansion files from the store), written for this project's callers.
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The expansion (OBB) files live in a folder under the device's data folder. The store's download
/// is stood in for by copying the file the host names in SourceFile; without one nothing arrives.
/// </summary>
public static class GooglePlayDownloader
{
	/// <summary>
	/// Host setting: the file FetchOBB "downloads" (copies) as the main expansion file. Null or
	/// empty: the store has nothing to give.
	/// </summary>
	public static string SourceFile = null;

	/// <summary>
	/// Host setting: the application's package name, part of the expansion file's name.
	/// </summary>
	public static string PackageName = "game";

	/// <summary>
	/// Host setting: the application's version code, part of the expansion file's name.
	/// </summary>
	public static int VersionCode = 1;

	public static bool RunningOnAndroid()
	{
		return Application.platform == RuntimePlatform.Android;
	}

	/// <summary>
	/// The folder expansion files go in (it need not exist yet), or null when there is no storage.
	/// </summary>
	public static string GetExpansionFilePath()
	{
		string dataFolder = Application.persistentDataPath;
		if (string.IsNullOrEmpty(dataFolder))
		{
			return null;
		}
		return Path.Combine(Path.Combine(Path.Combine(dataFolder, "Android"), "obb"), PackageName);
	}

	/// <summary>
	/// The main expansion file's name, main.&lt;version code&gt;.&lt;package&gt;.obb.
	/// </summary>
	public static string GetExpansionFileName()
	{
		return "main." + VersionCode + "." + PackageName + ".obb";
	}

	/// <summary>
	/// The main expansion file in expansionFilePath if it is there, else null.
	/// </summary>
	public static string GetMainOBBPath(string expansionFilePath)
	{
		string path = GetMainOBBPathNoExistCheck(expansionFilePath);
		if (path == null || !File.Exists(path))
		{
			return null;
		}
		return path;
	}

	/// <summary>
	/// Where the main expansion file in expansionFilePath is or would be.
	/// </summary>
	public static string GetMainOBBPathNoExistCheck(string expansionFilePath)
	{
		if (expansionFilePath == null)
		{
			return null;
		}
		return Path.Combine(expansionFilePath, GetExpansionFileName());
	}

	/// <summary>
	/// Starts the store's download of the main expansion file: the SourceFile is copied to the
	/// main expansion path.
	/// </summary>
	public static void FetchOBB()
	{
		string destination = GetMainOBBPathNoExistCheck(GetExpansionFilePath());
		if (destination == null)
		{
			Debug.Log("GooglePlayDownloader: no storage for the expansion file; nothing fetched.");
			return;
		}
		if (string.IsNullOrEmpty(SourceFile) || !File.Exists(SourceFile))
		{
			Debug.Log("GooglePlayDownloader: the store has no expansion file to give; nothing fetched.");
			return;
		}
		try
		{
			Directory.CreateDirectory(Path.GetDirectoryName(destination));
			File.Copy(SourceFile, destination, true);
			Debug.Log("GooglePlayDownloader: fetched " + GetExpansionFileName());
		}
		catch (Exception e)
		{
			Debug.LogWarning("GooglePlayDownloader: the download failed: " + e.Message);
		}
	}
}
