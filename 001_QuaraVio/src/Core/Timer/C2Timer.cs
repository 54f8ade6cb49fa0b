/*
 * MonoBehaviour that runs scheduled callbacks from its Update on Unity's main thread. Scheduling,
 * stopping and lookup lock the shared list, so these calls can come from other threads. Each
 * Update measures real elapsed time and advances every unpaused event. When an event's time
 * reaches its target, the callback runs, and then a repeating event resets to zero while a
 * one-shot event is removed. The returned TimeEvent is the handle to pass to StopTimeEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuaraVio.Core.Timer
{
    public class C2Timer : MonoBehaviour
    {
        private List<TimeEvent> timeEvents = new List<TimeEvent>();
        private readonly object timeEventsLock = new object();

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        float deltaTime;
        float lastFrameTime;


        public float DeltaTime { get => deltaTime; private set => deltaTime = value; }

        /// <summary>
        /// A target time of zero makes the callback fire on the next Update.
        /// </summary>
        public TimeEvent ExecuteMainThread(Action timeEventDelegate)
        {
            return ScheduleTimeEvent(timeEventDelegate, 0f, false);
        }

        public TimeEvent ScheduleTimeEvent(Action timeEventDelegate, float time)
        {
            return ScheduleTimeEvent(timeEventDelegate, time, false);
        }

        /// <summary>
        /// The time is in seconds of real time. The event is added under the lock and returned as
        /// its handle.
        /// </summary>
        public TimeEvent ScheduleTimeEvent(Action timeEventDelegate, float time, bool repeat)
        {
            TimeEvent timeEvent = new TimeEvent(timeEventDelegate, time, repeat);
            lock (timeEventsLock)
            {
                timeEvents.Add(timeEvent);
            }
            return timeEvent;
        }

        public void StopTimeEvent(TimeEvent timeEvent)
        {
            lock (timeEventsLock)
            {
                if (timeEvent != null && timeEvents != null && timeEvents.Contains(timeEvent))
                {
                    timeEvents.Remove(timeEvent);
                }
            }
        }

        private bool IsScheduled(TimeEvent timeEvent)
        {
            lock (timeEventsLock)
            {
                return timeEvents != null && timeEvents.Contains(timeEvent);
            }
        }

        /// <summary>
        /// Clears and nulls the list. StopTimeEvent and IsScheduled both check for null.
        /// </summary>
        void OnDestroy()
        {
            lock (timeEventsLock)
            {
                if (timeEvents != null)
                {
                    timeEvents.Clear();
                    timeEvents = null;
                }
            }
        }

        void Start()
        {
            // The first Update measures its delta from the moment Start ran.
            lastFrameTime = Time.realtimeSinceStartup;
        }

        void Update()
        {
            // realtimeSinceStartup keeps advancing while Time.timeScale is 0, so events still fire
            // when the game is paused.
            DeltaTime = Time.realtimeSinceStartup - lastFrameTime;
            lastFrameTime = Time.realtimeSinceStartup;

            TimeEvent[] snapshot;
            lock (timeEventsLock)
            {
                if (timeEvents == null)
                {
                    timeEvents = new List<TimeEvent>();
                }
                snapshot = timeEvents.ToArray();
            }

            // Iterates a copy so adding or removing events does not disturb the loop.
            for (int i = snapshot.Length - 1; i >= 0; i--)
            {
                TimeEvent timeEvent = snapshot[i];
                // IsScheduled checks the live list, not the snapshot, so events stopped earlier in
                // this pass are not advanced.
                if (!timeEvent.Paused && IsScheduled(timeEvent))
                {
                    timeEvent.Time += DeltaTime;

                    // Example: target 1.0, time 0.95 and delta 0.1 give 1.05, so the event fires.
                    // A repeating event then resets to 0, dropping the 0.05 overshoot.
                    if (timeEvent.Time >= timeEvent.TargetTime)
                    {
                        if (timeEvent.TimeEventDelegate != null)
                        {
                            // A callback may remove other events; they are skipped once removed.
                            timeEvent.TimeEventDelegate();
                        }

                        if (timeEvent.Repeat)
                        {
                            timeEvent.Time = 0;
                        }
                        else
                        {
                            StopTimeEvent(timeEvent);
                        }
                    }
                }
            }
        }
    }
}
