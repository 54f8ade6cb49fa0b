/*
 * Forces a crash, blamed as Stuck, when a racing vehicle stays nearly stopped for too long. On
 * each per-second update PreventStuck stores the moment the absolute speed first drops below
 * MIN_SPEED with a non-kinematic rigidbody. Once more than WAIT_TIME seconds pass without
 * recovering, it sends the crash message, reports analytics and logs a warning. float.MaxValue in
 * lastSlowTime means "not slow", and the race start, finish and restart handlers put it back.
 */
using UnityEngine;

using QuaraVio.ActionProcessing;
using QuaraVio.Core;

using QuaraVio.NitroChimpWTCore.ComponentAction.Analytics;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Vehicle
{
    public class StuckCrashAction : EntityActionSecondsTimeAction<IVehicleActionObject>
    {

        private const float MIN_SPEED = 2f;
        private const float WAIT_TIME = 3f;
        /// <summary>
        /// While it holds float.MaxValue, Time.time minus it is hugely negative, so the WAIT_TIME
        /// test cannot pass.
        /// </summary>
        private float lastSlowTime;
        public StuckCrashAction()
        {
        }

        public override bool IsDisposable
        {
            get { return true; }
        }

        public override bool LoadElements()
        {
            bool success = true;
            Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Subscribe(RaceStart);
            Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Subscribe(RaceFinished);
            Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(ResetAction);
            EntityCache.ActionObjectEventAggregator.GetEvent<RaceFinishedEvent>().Subscribe(this.RaceFinished);
            return success && base.LoadElements();
        }

        public override void Dispose()
        {
            if (!this.Disposed)
            {
                Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(RaceStart);
                Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(RaceFinished);
                Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(ResetAction);
                EntityCache.ActionObjectEventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(this.RaceFinished);
            }
            base.Dispose();
        }

        protected override void ExecuteSecondUpdate()
        {
            PreventStuck();
        }


        private void RaceStart()
        {
            lastSlowTime = float.MaxValue;
        }

        private void RaceFinished(RaceFinishedEventArguments args)
        {
            lastSlowTime = float.MaxValue;
        }

        private void ResetAction()
        {
            lastSlowTime = float.MaxValue;
        }

        private void PreventStuck()
        {
            if (EntityTarget.IsRacing)
            {
                // Absolute value, so slow reversing counts as slow too. Kinematic bodies are never
                // treated as stuck.
                if (Mathf.Abs(EntityTarget.CurrentSpeed) < MIN_SPEED && !EntityTarget.MyRigidbody.isKinematic)
                {
                    // Only the first slow sample is stored, so the wait is measured from the start
                    // of the slow stretch.
                    if (Mathf.Approximately(lastSlowTime, float.MaxValue))
                    {
                        lastSlowTime = Time.time;
                    }
                }
                else
                {
                    // Any fast sample, or a kinematic body, cancels the pending wait.
                    if (!Mathf.Approximately(lastSlowTime, float.MaxValue))
                    {
                        lastSlowTime = float.MaxValue;
                    }
                }

                // Example: slow first seen at 20.0 s; a check at 23.5 s gives 3.5 > 3 and a crash,
                // while a check at exactly 23.0 s does not.
                if ((Time.time - lastSlowTime) > WAIT_TIME)
                {
                    CrashTrigger.SendCrashMessage(EntityTarget, CrashResponsible.Stuck);
                    ReportRaceAnalyticsAction.ReportVehicleStuckCrash(CrashResponsible.Stuck, EntityTarget.IsPlayer);
                    Quavarel.LogWarning(string.Format("Crash because vehicle stuck, id {0}", EntityTarget.GetInstanceID()));
                }
            }
        }
    }
}
