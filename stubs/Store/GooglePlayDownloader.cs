// Stand-in for the Google Play OBB downloader plugin: not its code. The expansion folder is the
// working folder; the main OBB is a "main.*.obb" file there, and nothing is downloaded.
using System.IO;

public static class GooglePlayDownloader
{
	public static string GetExpansionFilePath()
	{
		return Directory.GetCurrentDirectory();
	}

	/// <summary>The main OBB's path, or null when it is absent.</summary>
	public static string GetMainOBBPath(string expansionFilePath)
	{
		if (expansionFilePath == null || !Directory.Exists(expansionFilePath))
		{
			return null;
		}
		string[] files = Directory.GetFiles(expansionFilePath, "main.*.obb");
		return files.Length > 0 ? files[0] : null;
	}

	public static void FetchOBB()
	{
	}
}
