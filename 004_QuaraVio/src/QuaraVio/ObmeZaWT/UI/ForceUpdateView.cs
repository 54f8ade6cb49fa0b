using QuaraVio.Core;
using QuaraVio.Contracts.UI;

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuaraVio.ObmeZaWT.UI
{
/// <summary>
/// On start, downloads a version file chosen by platform and reads a version and a link from its
/// comma-separated text. When the installed bundle version is lower, it shows a dialog whose OK
/// callback opens that link. CompareVersions orders the two versions numerically, part by part.
/// </summary>
public class ForceUpdateView : MonoBehaviour {

    public string urlIPhone = "https://updates.example/files/version.iphone.txt";
    public string urlAndroid = "https://updates.example/files/version.android.txt";

    string urlLink = string.Empty;

    IDialogBox dialogBox;
    public IDialogBox DialogBox
    {
        get
        {
            if (dialogBox == null && Quavarel.CanResolve<IDialogBox>())
            {
                dialogBox = Quavarel.Resolve<IDialogBox>();
            }

            return dialogBox;
        }
    }
    
    IEnumerator Start()
    {
        // The iPhone URL is used on iOS; the Android URL on every other platform.
        string urlPlatform = Application.platform == RuntimePlatform.IPhonePlayer ? urlIPhone : urlAndroid;

        WWW version = new WWW(urlPlatform);

        yield return version;

        if (string.IsNullOrEmpty(version.error))
        {
            string temp = version.text;
            // The version comes before the first comma and the link after it; v[1] is kept in
            // urlLink for OkForceUpdate.
            string[] v = temp.Split(',');

            urlLink = v[1];

            TrackedBundleVersion tb = new TrackedBundleVersion();

            string localVersion = tb.current.version;
            Quavarel.Log("--> Bundle Version: " + localVersion + " Version Web: " + v[0] + " compare: " + string.Compare(localVersion, v[0]).ToString());

            // Only -1 (local older) shows the dialog; an equal or newer local version does
            // nothing.
            if (CompareVersions(localVersion, v[0]) == -1)
            {
                DialogBox.ShowDialog("Version", "There is a new version of Super Nitro available", true, true, "OK", false, String.Empty, false, false, OkForceUpdate);
            }
        }
        else {
            Quavarel.LogError(version.error);
        }
    }

    void OkForceUpdate(bool obj)
    {
        Application.OpenURL(urlLink);
    }

    /// <summary>
    /// Returns -1, 0 or 1 by comparing dot-separated parts as integers, so "1.10" ranks above
    /// "1.9". For example, "1.2.3" against "1.3.0" stops at the second part with 2 &lt; 3 and
    /// returns -1. If local has more parts than web and the shared parts are equal, the result is
    /// 1.
    /// </summary>
    int CompareVersions(string localVer, string webVer)
    {
       int result = 0;

       string[] local = localVer.Split('.');
       string[] web = webVer.Split('.');

       for(int i = 0; i < local.Length; i++)
       {
            if (i > web.Length - 1)
            {
                result = 1;
                break;
            }
            int versionLocal = int.Parse(local[i]);
            int versionweb = int.Parse(web[i]);
            
            if (versionLocal < versionweb)
            {
                result = -1;
                break;
            }
            else if (versionLocal > versionweb)
            { 
                result = 1;
                break;
            }
       }
        return result;
    }
}
}
