// Part of the Unity engine stand-in (no Unity type): finds the repository root, the folder that
// holds QuaraVio.sln, from the current folder or the program's folder, for Resources and dataPath.
using System;
using System.IO;

namespace UnityEngine
{
    internal static class RepositoryRoot
    {
        static string found;

        internal static string Path
        {
            get
            {
                if (found == null)
                {
                    found = Find(Directory.GetCurrentDirectory()) ?? Find(AppContext.BaseDirectory) ?? Directory.GetCurrentDirectory();
                }
                return found;
            }
        }

        static string Find(string start)
        {
            for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                if (File.Exists(System.IO.Path.Combine(dir.FullName, "QuaraVio.sln")))
                {
                    return dir.FullName;
                }
            }
            return null;
        }
    }
}
