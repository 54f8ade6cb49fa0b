/*
 * Writes the current TakeSnapshot texture as a PNG to one fixed file in persistent storage, opens
 * the Android native share intent on it and reports the outcome through callbacks. DeleteSnapshot
 * removes that same file.
 */
using System.IO;
using QuaraVio.Core;
using Prime31;
using UnityEngine;

public class ShareManager
{
    private const string SNAPSHOT_NAME = "snapshot.png";

    /// <summary>
    /// Built on the first share and reused after that. It stays null until a share has been
    /// attempted.
    /// </summary>
    private static string fullSnapshotPath;

    public static void ShareSnapshot(System.Action actionResult)
    {
        ShareSnapshot(null, actionResult);
    }

    /// <summary>
    /// actionResult is called on every path, whether the share succeeds or fails.
    /// onShareSuccessAction is called only after the share intent has been opened, and it receives
    /// an empty string.
    /// </summary>
    public static void ShareSnapshot(System.Action<string> onShareSuccessAction, System.Action actionResult)
    {
        if (string.IsNullOrEmpty(fullSnapshotPath))
        {
            fullSnapshotPath = string.Format("{0}/{1}", Application.persistentDataPath, SNAPSHOT_NAME);
            Quavarel.Log(string.Format("Final path: [{0}]", fullSnapshotPath));
        }

        if (TakeSnapshot.Instance.Snapshot != null)
        {
            //Encode and store the image
            byte[] bytes = TakeSnapshot.Instance.Snapshot.EncodeToPNG();

            //By design, the file overrides the existing one
            File.WriteAllBytes(fullSnapshotPath, bytes);

            // Confirms the write produced a file before handing its path to the share intent.
            if (File.Exists(fullSnapshotPath))
            {
                EtceteraAndroid.shareImageWithNativeShareIntent(fullSnapshotPath, string.Empty);
                if (onShareSuccessAction != null)
                    onShareSuccessAction(string.Empty);
                
                if (actionResult != null)
                    actionResult();
            }
            else
            {
                Quavarel.LogError("Image doesn't exists at path");
                if (actionResult != null)
                    actionResult();
            }
        }
        else
        {
            Quavarel.LogError("Snapshot isn't properly taken");
            if (actionResult != null)
                actionResult();
        }
    }

    public static void DeleteSnapshot()
    {
        // If no share has run yet, the path is null and File.Exists returns false, so nothing is
        // deleted.
        if (File.Exists(fullSnapshotPath))
        {
            File.Delete(fullSnapshotPath);
        }
    }
}
