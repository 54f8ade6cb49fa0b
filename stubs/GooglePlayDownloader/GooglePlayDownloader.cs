// Stand-in for the Google Play OBB downloader plug-in (GooglePlayDownloader): its Android side is
// not running here, and the game's content is on this machine, so RunningOnAndroid answers false
// and callers go straight on. The path calls work on a folder: no external storage exists here, so
// no expansion folder is found; a main or patch file is looked up in a given folder. FetchOBB
// downloads nothing (no network); requests are counted.
using System.IO;

public static class GooglePlayDownloader
{
    public static int FetchRequests { get; private set; }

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
        return FindObb(expansionFilePath, "main.");
    }

    public static string GetPatchOBBPath(string expansionFilePath)
    {
        return FindObb(expansionFilePath, "patch.");
    }

    public static void FetchOBB()
    {
        FetchRequests++;
    }

    static string FindObb(string folder, string prefix)
    {
        if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
        {
            return null;
        }
        string[] found = Directory.GetFiles(folder, prefix + "*.obb");
        return found.Length > 0 ? found[0] : null;
    }
}
