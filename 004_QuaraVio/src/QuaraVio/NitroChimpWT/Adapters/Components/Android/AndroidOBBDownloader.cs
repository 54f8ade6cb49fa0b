/*
 * Gates entry to the next scene on an Android expansion (OBB) file being present. Off Android the
 * next scene loads at once. On Android with a network, Start looks up the expansion storage path,
 * and when no main OBB file is found there it asks GooglePlayDownloader to fetch one. It then
 * starts the LoadLevel coroutine, which polls for the file and opens it before loading the scene.
 * Failures only write a message to statusText, which may be left unassigned.
 */
using QuaraVio;
using Prime31;
using System.Collections;
using TMPro;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.Adapters.Components.Android
{
    public class AndroidOBBDownloader : MonoBehaviour {
        [SerializeField]
        string nextScene = "Start_v1_SCN";

        [SerializeField]
        private TextMeshProUGUI statusText = null;

        /// <summary>
        /// Expansion storage path found in Start. LoadLevel reads it again on every poll, so Start
        /// must set it before the coroutine runs.
        /// </summary>
        string expPath;
        string logTxt;
        /// <summary>
        /// Makes the logging and the fetch-or-load branch run at most once per component instance.
        /// </summary>
        bool alreadyLogged = false;
        /// <summary>
        /// Keeps LoadLevel from opening the OBB file and loading the scene a second time.
        /// </summary>
        bool downloadStarted;

        private void Start()
        {
            if (GooglePlayDownloader.RunningOnAndroid())
            {
                if (Application.internetReachability != NetworkReachability.NotReachable)
                {
                    expPath = GooglePlayDownloader.GetExpansionFilePath();

                    // An empty path means no expansion storage. The user gets a native alert here
                    // and the status message further down.
                    if (string.IsNullOrEmpty(expPath))
                    {
                        EtceteraAndroid.showAlert("Alert", "Storage not available", "OK");
                    }
                    else
                    {
                        string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
                        string patchPath = GooglePlayDownloader.GetPatchOBBPath(expPath);

                        if (!alreadyLogged)
                        {
                            alreadyLogged = true;

                            Debug.Log("expPath: [" + expPath + "]");
                            Debug.Log("mainPath: [" + mainPath + "]");

                            if (string.IsNullOrEmpty(mainPath))
                            {
                                Debug.Log("Main: Invalid");
                            }
                            else
                            {
                                // Prints only the part of mainPath that follows the expPath
                                // prefix.
                                Debug.Log("Main: [" + mainPath.Substring(expPath.Length) + "]");
                            }

                            // With no main OBB yet, the fetch starts and LoadLevel waits for the
                            // file; otherwise the scene loads right away.
                            if (string.IsNullOrEmpty(mainPath))
                            {

                                Debug.LogWarning($"Downloading content from network");
                                GooglePlayDownloader.FetchOBB();
                                StartCoroutine(LoadLevel());
                            }
                            else if (!string.IsNullOrEmpty(mainPath))
                            {
                                Application.LoadLevel(nextScene);
                            }
                            else
                            {
                                if (statusText != null)
                                {
                                    statusText.text = "Can't download expansion files";
                                }
                            }

                        }
                    }

                    if (statusText != null && string.IsNullOrEmpty(expPath))
                    {
                        statusText.text = "Can't download expansion files";
                    }
                }
                else if (statusText != null)
                {
                    statusText.text = "Can't download expansion files";
                }
            }
            else
            {
                Application.LoadLevel(nextScene);
            }
        }

        IEnumerator LoadLevel()
        {
            string mainPath;

            do
            {
                // Checks every half second with no time limit, so the loop lasts until a main OBB
                // path appears.
                yield return new WaitForSeconds(.5f);
                mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);

                Debug.Log($"Waiting mainPath [{ mainPath }]");
            } while (mainPath == null);

            if (!downloadStarted)
            {
                downloadStarted = true;
                string uri = $"file://{mainPath}";
                Debug.Log($"Downloading [{ uri }]");

                WWW www = WWW.LoadFromCacheOrDownload(uri, 0);
                yield return www;

                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.Log($"Error downloading: {www.error}");
                    if (statusText != null)
                    {
                        statusText.text = "Can't download expansion files";
                    }
                }
                else
                {
                    Application.LoadLevel(nextScene);
                }
            }
        }

    }
}
