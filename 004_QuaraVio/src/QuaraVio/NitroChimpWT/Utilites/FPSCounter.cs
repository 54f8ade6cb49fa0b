/*
 * Shows the frame rate on a SpriteText in the editor, in debug builds, or when showOnRelease is
 * set. Update counts frames and, once updateInterval seconds of real time have passed, computes
 * the average rate. It keeps the lowest rate seen and writes both values, with the quality level
 * index, to the text. The minimum is reset on a repeating timer, which restarts on each level
 * load.
 */
using System.Text;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.Utilites
{

    [AddComponentMenu("GarlaNex/Utils/FPS Counter")]
    public class FPSCounter : MonoBehaviour
    {
        public float updateInterval = 0.5f;
        public float lowestFPSRefreshInverval = 5.0f;

        private double lastInterval;
        private int frames;
        private float fps;
        public SpriteText spriteText;
        public bool showOnRelease;
        private StringBuilder fpsString;
        /// <summary>
        /// Starts high so the first measured rate becomes the minimum; RefreshLowestFPS restores
        /// this value.
        /// </summary>
        private float lowestFPS = 1000f;

        private void Awake()
        {
            // In any other build the object is deactivated here, so Start and Update never run.
            if (Application.isEditor || Debug.isDebugBuild || showOnRelease)
            {

            }
            else
            {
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

            // Real time is used, so time scaling does not affect the rate; for example, 31 frames
            // over 0.52 s gives about 59.6.
            float timeNow = Time.realtimeSinceStartup;
            if (timeNow > lastInterval + updateInterval)
            {
                fps = frames / (float) (timeNow - lastInterval);
                frames = 0;
                lastInterval = timeNow;

                if (fps < lowestFPS)
                {
                    lowestFPS = fps;
                }

                // Clears the reused builder rather than allocating a new one on each refresh.
                fpsString.Length = 0;
                // Current rate in green and the lowest in red parentheses, both with two decimals.
                fpsString.AppendFormat("[#00FF00FF]{0:f2}[#FF0000FF]({1:f2})", fps, lowestFPS);
                
                int qualityLv = QualitySettings.GetQualityLevel();
                fpsString.AppendFormat(" [#FFFF00FF]Quality: {0}", qualityLv);
                
                spriteText.Text = fpsString.ToString();
            }
        }

        /// <summary>
        /// Restarts the reset timer with zero delay, so the minimum is cleared promptly in the new
        /// scene.
        /// </summary>
        void OnLevelWasLoaded(int level)
        {
            CancelInvoke("RefreshLowestFPS");
            InvokeRepeating("RefreshLowestFPS", 0, lowestFPSRefreshInverval);
        }

        void RefreshLowestFPS()
        {
            lowestFPS = 1000f;
        }
    }
}
