// Stand-in for the Google Play OBB downloader plug-in (GooglePlayDownloader): its Android side is
// not running here, and the game's content is on this machine, so RunningOnAndroid answers false
// and callers go straight on. No external storage exists here, so no expansion folder or file is
// found. FetchOBB downloads nothing (no network).
public static class GooglePlayDownloader
{
    public static bool RunningOnAndroid()
    {
        return false;
    }

    /// <summary>The expansion files' folder, or null when external storage is not available.</summary>
    public static string GetExpansionFilePath()
    {
        return null;
    }

    public static string GetMainOBBPath(string expansionFilePath)
    {
        return null;
    }

    public static string GetPatchOBBPath(string expansionFilePath)
    {
        return null;
    }

    public static void FetchOBB()
    {
    }
}
