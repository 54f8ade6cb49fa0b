using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Events;
using UnityEngine;

namespace QuaraVio.NitroChimpWT
{
    /// <summary>
    /// Measures the average frame rate of each race for the analytics reports: counting starts
    /// afresh when a race starts and stops when it finishes. Real time is used, so slow motion and
    /// pauses do not change the reading.
    /// </summary>
    public class NitroAverageFPSCounter : MonoBehaviour
    {
        private static NitroAverageFPSCounter instance;

        private int frames;

        private float elapsedTime;

        private bool measuring;

        public static NitroAverageFPSCounter Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Frames per second over the last race, rounded; while a race runs, over the race so far.
        /// 0 before any race was measured.
        /// </summary>
        public int FinalAvgFPS
        {
            get
            {
                if (this.elapsedTime <= 0f)
                {
                    return 0;
                }

                return Mathf.RoundToInt(this.frames / this.elapsedTime);
            }
        }

        private void Awake()
        {
            instance = this;
        }

        private void Start()
        {
            Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Subscribe(OnRaceStart);
            Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Subscribe(OnRaceFinished);
        }

        private void Update()
        {
            if (this.measuring)
            {
                this.frames++;
                this.elapsedTime += Time.unscaledDeltaTime;
            }
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }

            Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(OnRaceStart);
            Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(OnRaceFinished);
        }

        private void OnRaceStart()
        {
            this.frames = 0;
            this.elapsedTime = 0f;
            this.measuring = true;
        }

        private void OnRaceFinished(RaceFinishedEventArguments arguments)
        {
            this.measuring = false;
        }
    }
}
