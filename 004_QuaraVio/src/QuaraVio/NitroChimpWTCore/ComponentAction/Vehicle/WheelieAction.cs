using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Vehicle
{
    /// <summary>
    /// Wheelie controller. The input (player or AI) asks for a wheelie with DoWheelie; the wheelie
    /// starts once the vehicle is racing with its back wheel on the ground, and lasts until
    /// DoWheelie is cleared. The vehicle's IsDoingWheelie flag follows it, which tips the bike back
    /// and moves its centre of mass. Starting publishes a wheelie trick message on the vehicle;
    /// ending publishes the completed wheelie locally and globally, like a finished flip. A crash
    /// or a race restart cancels the wheelie without completing it.
    /// </summary>
    public class WheelieAction : EntityActionFrameTimeAction<IVehicleActionObject>
    {
        private bool doWheelie;

        #region Properties

        public override bool IsDisposable
        {
            get { return true; }
        }

        /// <summary>
        /// The wheelie asked for by the input.
        /// </summary>
        public bool DoWheelie
        {
            get { return doWheelie; }
            set { doWheelie = value; }
        }

        /// <summary>
        /// True while the vehicle is doing a wheelie.
        /// </summary>
        public bool DoingWheelie
        {
            get;
            private set;
        }

        #endregion

        #region Implementation of IAction

        public override bool LoadElements()
        {
            bool loaded = base.LoadElements();

            if (loaded)
            {
                EntityCache.ActionObjectEventAggregator.GetEvent<VehicleCrashedEvent>().Subscribe(OnVehicleCrashed);
                Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(OnRaceRestart);
            }

            return loaded;
        }

        public override void Dispose()
        {
            if (!Disposed)
            {
                if (EntityCache != null)
                {
                    EntityCache.ActionObjectEventAggregator.GetEvent<VehicleCrashedEvent>().Unsubscribe(OnVehicleCrashed);
                }

                Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(OnRaceRestart);
            }

            base.Dispose();
        }

        public override void ExecuteFrameUpdate()
        {
            if (!DoingWheelie)
            {
                if (doWheelie && EntityTarget.IsRacing && EntityTarget.BackWheelGrounded)
                {
                    DoingWheelie = true;
                    EntityTarget.IsDoingWheelie = true;
                    EntityCache.ActionObjectEventAggregator.GetEvent<TrickMessageEvent>().Publish(TrickType.Wheelie);
                }
            }
            else if (!doWheelie || !EntityTarget.IsRacing)
            {
                StopWheelie(EntityTarget.IsRacing);
            }
        }

        #endregion

        #region Private methods

        private void StopWheelie(bool completed)
        {
            DoingWheelie = false;
            EntityTarget.IsDoingWheelie = false;

            if (completed)
            {
                TrickCompletedEventArguments trickCompleted = new TrickCompletedEventArguments()
                {
                    CompletedTrick = TrickType.Wheelie,
                    Vehicle = EntityTarget
                };

                EntityCache.ActionObjectEventAggregator.GetEvent<TrickCompletedEvent>().Publish(trickCompleted);

                Quavarel.EventAggregator.GetEvent<TrickCompletedEvent>().Publish(trickCompleted);
            }
        }

        private void OnVehicleCrashed(CrashDetail crashDetail)
        {
            doWheelie = false;

            if (DoingWheelie)
            {
                StopWheelie(false);
            }
        }

        private void OnRaceRestart()
        {
            doWheelie = false;

            if (DoingWheelie && EntityTarget != null)
            {
                StopWheelie(false);
            }
        }

        #endregion
    }
}
