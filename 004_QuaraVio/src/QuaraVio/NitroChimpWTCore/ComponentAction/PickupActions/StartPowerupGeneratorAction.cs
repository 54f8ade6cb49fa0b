/*
 * Hands a vehicle one starting powerup around the race start. It follows the start countdown to
 * reset delivery state and to enable the start-powerup button on the second tick, and it records
 * whether the button press delivered a pickup. On race start it runs a stopwatch only if nothing
 * was delivered, and the per-second update spawns the first race pickup once more than 3 seconds
 * have elapsed. Dispose removes the event subscriptions made in LoadElements, and a race restart
 * resets the countdown and stops the stopwatch.
 */
using System.Diagnostics;
using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.Core.SubActions;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using Debug = UnityEngine.Debug;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.PickupActions
{
    /// <summary>
    /// Defines behaviour for generating starting powerups.
    /// </summary>
    public class StartPowerupGeneratorAction : EntityActionSecondsTimeAction<IVehicleActionObject>
    {
        #region Constants

        /// <summary>
        /// The time after which auto spawn starts.
        /// </summary>
        const float TIME_AUTO_SPAWN = 3f;

        #endregion

        #region Fields

        /// <summary>
        /// Says if pickup/start powerup was picked.
        /// </summary>
        bool pickupWasDelivered;

        /// <summary>
        /// Counts the navigation countdown.
        /// </summary>
        int countdownTime;

        /// <summary>
        /// Keeps a reference to the level loader cache.
        /// </summary>
        private ILevelLoaderCache levelLoaderCache;

        /// <summary>
        /// The watch to keep track on.
        /// </summary>
        private readonly Stopwatch trackWatch = Stopwatch.StartNew();

        #endregion

        #region Properties

        /// <summary>
        /// Gets the level loader cache.
        /// </summary>
        public ILevelLoaderCache LevelLoaderCache
        {
            get
            {
                // Resolved lazily and cached; while the cache cannot be resolved this returns null
                // and tries again on the next access.
                if (levelLoaderCache == null && Quavarel.CanResolve<ILevelLoaderCache>())
                {
                    levelLoaderCache = Quavarel.Resolve<ILevelLoaderCache>();
                }

                return levelLoaderCache;
            }
        }

        /// <summary>
        /// Says if it's disposable or not.
        /// </summary>
        public override bool IsDisposable
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Disposes all resources and also unsubscribes from all tracked events.
        /// </summary>
        public override void Dispose()
        {
            // The Disposed guard makes the reset and unsubscription happen once even if Dispose is
            // called repeatedly.
            if (!Disposed)
            {
                levelLoaderCache = null;
                ResetAction();

                Quavarel.EventAggregator.GetEvent<StartPowerupPressedEvent>().Unsubscribe(OnStartPowerupPress);

                Quavarel.EventAggregator.GetEvent<RaceStartCountdownEvent>().Unsubscribe(FollowStartCountdown);

                Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(RaceStart);

                Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(ResetAction);
            }

            base.Dispose();
        }

        public override bool LoadElements()
        {
            // At least one race pickup is required because SpawnPowerup always takes index 0.
            bool loadStatus = LevelLoaderCache != null && LevelLoaderCache.RacePickups.Length > 0;
            if (loadStatus)
            {
                WaitTime = 1f;
                Quavarel.EventAggregator.GetEvent<StartPowerupPressedEvent>().Subscribe(OnStartPowerupPress);
                Quavarel.EventAggregator.GetEvent<RaceStartCountdownEvent>().Subscribe(FollowStartCountdown);
                Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Subscribe(RaceStart);
                Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(ResetAction);
                // The stopwatch starts running when the object is constructed, so it is stopped
                // here to keep the auto-spawn check idle until RaceStart.
                trackWatch.Stop();
            }
            else
            {
                Quavarel.LogWarning("StartPowerupGeneratorAction: Not all components are loaded.");
            }

            return loadStatus && base.LoadElements();
        }

        /// <summary>
        /// Executes the logic per second update.
        /// </summary>
        protected override void ExecuteSecondUpdate()
        {
            if (trackWatch.IsRunning)
            {
                // The check runs only on these updates, so the spawn happens at the first update
                // after 3 seconds have passed, not at exactly 3 seconds.
                if (trackWatch.Elapsed.TotalSeconds > TIME_AUTO_SPAWN)
                {
                    // Stopping the watch first makes the spawn happen only once per race start.
                    trackWatch.Stop();
                    SpawnPowerup();
                }
            }
        }

        private void FollowStartCountdown()
        {
            Quavarel.Log("<color=blue>Follow start countdown "+ countdownTime + " </color>");
            // Only the first countdown tick clears the delivered flag. For example, with ticks
            // arriving at countdownTime 0, 1 and 2, the first clears the flag, the second raises
            // the count to 2 and enables the button, and later ticks do nothing.
            if (countdownTime == 0)
            {
                pickupWasDelivered = false;
            }

            countdownTime++;

            if (countdownTime == 2)
            {
                Quavarel.EventAggregator.GetEvent<EnableStartPowerupButtonEvent>().Publish();
            }
        }

        private void OnStartPowerupPress(bool pressSucceeded)
        {
            Quavarel.Log("<color=blue>On start powerup press, result "+ pressSucceeded + "</color>");
            // A failed press overwrites any earlier success with false.
            pickupWasDelivered = pressSucceeded;
            if (pickupWasDelivered)
            {
                trackWatch.Stop();
                Quavarel.Log("<color=blue>Stop powerup timer</color>");
            }
        }

        private void SpawnPowerup()
        {
            var racePickup = LevelLoaderCache.RacePickups[0];
            // The spawned pickup is marked not to auto-activate before it is published.
            racePickup.AutoActivate = false;

            var pickupBoxEventArgument = new PickupDetailArguments()
            {
                ItemIndex = racePickup.SubActionId,
                ShowRoullette = false
            };

            Quavarel.EventAggregator.GetEvent<SurpriseBoxPickedEvent>().Publish(pickupBoxEventArgument);
            // The pickup entry itself is published as the fired sub-action on this vehicle's own
            // action aggregator.
            this.EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<SubActionFiredEvent>().Publish(racePickup);

            Quavarel.Log("Start race pickup spawned");
        }

        private void RaceStart()
        {
            // Reset zeroes any elapsed time left from an earlier run before the decision below.
            trackWatch.Reset();

            // The watch runs only when no start powerup was delivered during the countdown.
            if (!pickupWasDelivered)
            {
                trackWatch.Start();
            }
            else
            {
                trackWatch.Stop();
            }
        }

        private void ResetAction()
        {
            // Returning the count to 0 lets the next countdown clear delivery and enable the
            // button again.
            countdownTime = 0;
            trackWatch.Stop();
        }

        #endregion
    }
}
