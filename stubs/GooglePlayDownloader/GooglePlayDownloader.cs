// Stand-in for the Android expansion-file downloader (GooglePlayDownloader), written from this game's calls; not the plugin's code.
using System.IO;
using UnityEngine;

/// <summary>
/// Answers from the engine stand-in's platform. On Android the expansion path is the folder
/// "obb" under the data folder, and the main expansion file is a "main.*.obb" file in it.
/// </summary>
public static class GooglePlayDownloader
{
	public static bool RunningOnAndroid()
	{
		return Application.platform == RuntimePlatform.Android;
	}

	/// <summary>The expansion folder on Android, else null.</summary>
	public static string GetExpansionFilePath()
	{
		return RunningOnAndroid() ? Path.Combine(Application.persistentDataPath, "obb") : null;
	}

	/// <summary>The main expansion file's path if it is in expansionFilePath, else null.</summary>
	public static string GetMainOBBPath(string expansionFilePath)
	{
		if (!Directory.Exists(expansionFilePath))
		{
			return null;
		}
		string[] found = Directory.GetFiles(expansionFilePath, "main.*.obb");
		return found.Length > 0 ? found[0] : null;
	}

	/// <summary>Starts the download; nothing here fetches, so the file appears only if put there.</summary>
	public static void FetchOBB()
	{
		Debug.Log("GooglePlayDownloader: fetching the expansion file");
	}
}
