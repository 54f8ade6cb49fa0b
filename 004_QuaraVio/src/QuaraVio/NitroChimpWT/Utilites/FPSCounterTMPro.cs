/*
 * Measures the frame rate and writes it to a TextMeshPro UI label. The counter shows only in the
 * editor, in debug builds, or when showOnRelease is set. Update counts frames and, after each
 * updateInterval of real time, computes the average and tracks the lowest value. It writes both,
 * rounded down, and optionally the quality level's name. A repeating timer resets the lowest value
 * and is restarted whenever a level loads.
 */
using System.Text;
using TMPro;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.Utilites
{

    [AddComponentMenu("GarlaNex/Utils/FPS Counter TM Pro")]
    public class FPSCounterTMPro : MonoBehaviour
    {
        public float updateInterval = 0.5f;
        public float lowestFPSRefreshInverval = 5.0f;

        private double lastInterval;
        private int frames;
        private float fps;
        public TextMeshProUGUI label;
        public bool showOnRelease;
        private StringBuilder fpsString;
        private float lowestFPS = 1000f;
        /// <summary>
        /// When set, the label also names the current quality level.
        /// </summary>
        public bool showQualityLv;

        private void Awake()
        {
            if (Application.isEditor || Debug.isDebugBuild || showOnRelease)
            {
            }
            else
            {
                // Deactivating here stops Start and Update from ever running in other builds.
                gameObject.SetActive(false);
            }
        }

        // Use this for initialization
        void Start()
        {
            fpsString = new StringBuilder(128);
            lastInterval = Time.realtimeSinceStartup;
            frames = 0;
            InvokeRepeating("RefreshLowestFPS", 0, lowestFPSRefreshInverval);
        }

        // Update is called once per frame
        void Update()
        {

            ++frames;

            float timeNow = Time.realtimeSinceStartup;
            if (timeNow > lastInterval + updateInterval)
            {
                // For example, 45 frames over 0.51 s of real time gives about 88.2.
                fps = frames / (float) (timeNow - lastInterval);
                frames = 0;
                lastInterval = timeNow;

                if (fps < lowestFPS)
                {
                    lowestFPS = fps;
                }

                fpsString.Length = 0;
                // Both values are floored before display, so 59.9 shows as 59; the tags set
                // TextMeshPro rich-text colours.
                fpsString.AppendFormat("<#00FF00FF>{0}({1})</color>", Mathf.FloorToInt(fps), Mathf.FloorToInt(lowestFPS));
                if (showQualityLv)
                {
                    int qualityLv = QualitySettings.GetQualityLevel();
                    // Casts the quality index to QualityLevels and prints its name; an index with
                    // no matching member prints as the number.
                    fpsString.AppendFormat(" <#FFFF00FF>Quality: {0} </color>", ((QualityLevels)qualityLv).ToString());    
                }
                    
                label.text = fpsString.ToString();
            }
        }

        void OnLevelWasLoaded(int level)
        {
            CancelInvoke("RefreshLowestFPS");
            // Restarting with zero delay clears the minimum promptly after each level load.
            InvokeRepeating("RefreshLowestFPS", 0, lowestFPSRefreshInverval);
        }

        void RefreshLowestFPS()
        {
            lowestFPS = 1000f;
        }
    }
}
