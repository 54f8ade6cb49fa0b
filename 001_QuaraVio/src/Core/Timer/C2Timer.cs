using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuaraVio.Core.Timer
{
    /// <summary>
    /// Runs callbacks after a delay measured in real time, so it keeps counting when the time scale
    /// is zero.
    /// </summary>
    public class C2Timer : MonoBehaviour
    {
        private List<TimeEvent> timeEvents = new List<TimeEvent>();

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        float deltaTime;
        float lastFrameTime;


        public float DeltaTime { get => deltaTime; private set => deltaTime = value; }

        /// <summary>
        /// A zero delay fires on the next Update of this component.
        /// </summary>
        public TimeEvent ExecuteMainThread(Action timeEventDelegate)
        {
            return ScheduleTimeEvent(timeEventDelegate, 0f, false);
        }

        public TimeEvent ScheduleTimeEvent(Action timeEventDelegate, float time)
        {
            return ScheduleTimeEvent(timeEventDelegate, time, false);
        }

        public TimeEvent ScheduleTimeEvent(Action timeEventDelegate, float time, bool repeat)
        {
            TimeEvent timeEvent = new TimeEvent(timeEventDelegate, time, repeat);
            timeEvents.Add(timeEvent);
            return timeEvent;
        }

        public void StopTimeEvent(TimeEvent timeEvent)
        {
            if (timeEvent != null && timeEvents != null && timeEvents.Contains(timeEvent))
            {
                timeEvents.Remove(timeEvent);
            }
        }

        void OnDestroy()
        {
            if (timeEvents != null)
            {
                timeEvents.Clear();
                timeEvents = null;
            }
        }

        void Start()
        {
            lastFrameTime = Time.realtimeSinceStartup;
        }

        void Update()
        {
            DeltaTime = Time.realtimeSinceStartup - lastFrameTime;
            lastFrameTime = Time.realtimeSinceStartup;

            if (timeEvents == null)
            {
                timeEvents = new List<TimeEvent>();
            }

            // Iterates backwards so removing an event does not skip the next one.
            for (int i = timeEvents.Count - 1; i >= 0; i--)
            {
                TimeEvent timeEvent = timeEvents[i];
                if (!timeEvent.Paused)
                {
                    // Paused events keep their accumulated time and resume from it.
                    timeEvent.Time += DeltaTime;

                    if (timeEvent.Time >= timeEvent.TargetTime)
                    {
                        if (timeEvent.TimeEventDelegate != null)
                        {
                            // A callback that removes other events can shift the indices this loop
                            // still walks.
                            timeEvent.TimeEventDelegate();
                        }

                        if (timeEvent.Repeat)
                        {
                            // Repeat resets to zero, so overshoot is lost. Example: target 1
                            // reached at 1.2 means the next fire is 1 second later, not 0.8.
                            timeEvent.Time = 0;
                        }
                        else
                        {
                            timeEvents.Remove(timeEvent);
                        }
                    }
                }
            }
        }
    }
}
