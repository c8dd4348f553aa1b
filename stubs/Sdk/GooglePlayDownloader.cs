// Stand-in for the Google Play OBB downloader plug-in: the expansion file is present, in the game's data folder.
using UnityEngine;

public static class GooglePlayDownloader
{
	public static string GetExpansionFilePath()
	{
		return Application.dataPath;
	}

	// Non-null: the main expansion file is there, so nothing is fetched.
	public static string GetMainOBBPath(string expansionFilePath)
	{
		return expansionFilePath;
	}

	public static void FetchOBB()
	{
		Debug.Log("GooglePlayDownloader: the expansion file is already present");
	}
}
