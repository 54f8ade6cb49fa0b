/*
 * Collects the tricks reported for one vehicle into a combo and, once the vehicle touches the
 * ground, turns that combo into turbo and into race totals of score, experience, AP and cash.
 * LoadElements subscribes handlers on the trick dispatcher, on the vehicle's own aggregator and on
 * the global aggregator, and registers this action with the tricks controller; Dispose undoes
 * both. ProcessReceivedTrick adds each trick to trickComboList, merging repeats of one type, and
 * raises stuntScore. ExecuteFrameUpdate closes the combo through CompleteTrick when a wheel is
 * grounded, while a crash throws it away through CancelCombo. Controller notifications, analytics
 * and profile stunt stats are touched only when IsPlayerAction is set.
 */
using System;
using System.Collections.Generic;
using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.Core.Interfaces;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.ComponentAction.Analytics;
using QuaraVio.Core.EventAggregator;
using QuaraVio.Core.EventAggregator.Events;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Character
{
    public class TricksControllerAction : EntityActionFrameTimeAction<IVehicleActionObject>, ITrickSummaryInfo
    {
        #region Fields

        /// <summary>
        /// Score of the combo in progress. ResetCounters sets it back to zero after every
        /// completion or cancellation, unlike totalStuntScore, which lasts for the whole race.
        /// </summary>
        private float stuntScore;
        private ITricksController tricksController;
        /// <summary>
        /// Holds one entry per trick type in the current combo, in the order each type first
        /// appeared, with its repeat count. Dispose sets it to null, so handlers must not run after
        /// disposal.
        /// </summary>
        private List<TrickComboItem> trickComboList = new List<TrickComboItem>();
        private ProfileManager profileManager;
        /// <summary>
        /// The four totals below build up across combos during a race and are set back to zero only
        /// by ClearTotalScore on a race restart.
        /// </summary>
        private float totalApAdd = 0f;
        private float totalCashAdd = 0f;
        private float totalExpAdd = 0f;
        private float totalStuntScore = 0f;

        #endregion
        #region Properties

        /// <summary>
        /// Set in LoadElements from the vehicle's instance ID and used to label the final report.
        /// </summary>
        public int ActionID
        {
            get;
            private set;
        }
        public float CurrentStuntScore
        {
            get
            {
                return stuntScore;
            }
        }

        public override bool IsDisposable
        {
            get
            {
                return false;
            }
        }

        public bool IsPlayerAction { get; set; }
        public float TotalApAdd { get { return totalApAdd; } private set { totalApAdd = value; } }
        public float TotalCashAdd { get { return totalCashAdd; } private set { totalCashAdd = value; } }
        public float TotalExpAdd { get { return totalExpAdd; } private set { totalExpAdd = value; } }
        public float TotalStuntScore { get { return totalStuntScore; } set { totalStuntScore = value; } }
        public IEventAggregator TrickDispatcherEventAggregator { get; set; }       
        /// <summary>
        /// Resolved from Quavarel on first use and then cached. It stays null while nothing is
        /// registered, and in that case LoadElements fails.
        /// </summary>
        public ITricksController TricksController
        {
            get
            {
                if (tricksController == null && Quavarel.CanResolve<ITricksController>())
                {
                    tricksController = Quavarel.Resolve<ITricksController>();
                }
                return tricksController;
            }
        }


        /// <summary>
        /// Resolved lazily in the same way. Every caller checks the whole profile chain for null
        /// because the manager or any link in it may be absent.
        /// </summary>
        public ProfileManager ProfileManager
        {
            get
            {
                if (profileManager == null && Quavarel.CanResolve<ProfileManager>())
                {
                    profileManager = Quavarel.Resolve<ProfileManager>();
                }
                return profileManager;
            }
        }

        #endregion
        #region Public Methods

        //Remove event handlers and perform other cleanup.
        public override void Dispose()
        {
            if (!Disposed)
            {
                // Unsubscribes the same handlers from the same aggregators that LoadElements
                // subscribed them to, so the aggregators must still be reachable here.
                TrickDispatcherEventAggregator.GetEvent<TrickCompletedEvent>().Unsubscribe(ProcessReceivedTrick);
                TrickDispatcherEventAggregator.GetEvent<VehicleCrashedEvent>().Unsubscribe(CancelCombo);
                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<PointsAwardedEvent>().Unsubscribe(OnPointsAwarded);
                TrickDispatcherEventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(ReportTotals);
                Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(ClearTotalScore);
                if (TricksController != null)
                {
                    TricksController.RemoveTrickActionToList(this);
                }

                tricksController = null;
                trickComboList = null;
            }

            base.Dispose();
        }

        public override void ExecuteFrameUpdate()
        {
            // A combo closes as soon as either wheel touches the ground. While the list is empty,
            // grounded frames do nothing.
            if (EntityTarget.BackWheelGrounded || EntityTarget.FrontWheelGrounded)
            {
                if (trickComboList.Count > 0)
                {
                    CompleteTrick();
                }
            }
        }

        public override bool LoadElements()
        {
            // The dispatcher, which is assigned from outside, and a resolvable tricks controller
            // are both required. If either is missing, nothing is subscribed and base.LoadElements
            // is skipped by the short-circuit below.
            bool canLoad = TrickDispatcherEventAggregator != null && TricksController != null;
            if (canLoad)
            {
                TrickDispatcherEventAggregator.GetEvent<TrickCompletedEvent>().Subscribe(ProcessReceivedTrick);
                TrickDispatcherEventAggregator.GetEvent<VehicleCrashedEvent>().Subscribe(CancelCombo);
                EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<PointsAwardedEvent>().Subscribe(OnPointsAwarded);
                TrickDispatcherEventAggregator.GetEvent<RaceFinishedEvent>().Subscribe(ReportTotals);
                Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(ClearTotalScore);

                ActionID = EntityTarget.GetInstanceID();
                TricksController.AddTrickActionToList(this);
            }
            else
            {
                Quavarel.LogWarning("TricksControllerAction: Not all components loaded");
            }

            return canLoad && base.LoadElements();
        }

        #endregion

        #region Private Methods

        private void AddTurbo(float turboAdd)
        {
            // Turbo is scaled by the coin multiplier. For example, an add of 0.5 with a multiplier
            // of 2 puts 1.0 on TurboTimer.
            EntityTarget.TurboTimer += (turboAdd * EntityTarget.PickedUpCoinMultiplier);
        }

        /// <summary>
        /// A crash drops the combo without paying any score or turbo for it. Totals already earned
        /// from earlier combos stay untouched.
        /// </summary>
        private void CancelCombo(CrashDetail crashDetail)
        {
            if (trickComboList.Count > 0)
            {
                trickComboList.Clear();
            }

            if (IsPlayerAction)
            {
                TricksController.NotifyComboCancelled();
            }
            ResetCounters();
        }

        /// <summary>
        /// Runs on race restart. It zeroes the race totals and also the profile's stunt totals when
        /// the profile chain exists.
        /// </summary>
        private void ClearTotalScore()
        {
            TotalStuntScore = 0f;
            TotalExpAdd = 0f;
            TotalApAdd = 0f;
            TotalCashAdd = 0f;
            if (ProfileManager != null && ProfileManager.CurrentPlayerProfile != null && ProfileManager.CurrentPlayerProfile.PlayerStats != null && ProfileManager.CurrentPlayerProfile.PlayerStats.Stunts != null)
            {
                ProfileManager.CurrentPlayerProfile.PlayerStats.Stunts.ClearTotals();
            }
        }

        private void CompleteTrick()
        {
            if (trickComboList.Count > 0)
            {
                // Each entry pays its base values times its repetitions; a trick with BaseScore
                // 100 done 3 times adds 300 to TotalStuntScore. Wheelies get no turbo here because
                // ProcessReceivedTrick already paid it on each receipt.
                for (int i = 0; i < trickComboList.Count; i++)
                {
                    TrickComboItem trickItem = trickComboList[i];
                    if (trickItem.TrickData.Type != TrickType.Wheelie)
                    {
                        AddTurbo(trickItem.TrickData.BaseTurboAdd * trickItem.Repetitions);
                    }

                    TotalStuntScore += (trickItem.TrickData.BaseScore * trickItem.Repetitions);
                    TotalExpAdd += (trickItem.TrickData.BaseExpAdd * trickItem.Repetitions);
                    TotalApAdd += (trickItem.TrickData.BaseApAdd * trickItem.Repetitions);
                    TotalCashAdd += (trickItem.TrickData.BaseCashAdd * trickItem.Repetitions);

                    trickItem.Repetitions = 1;
                }

                if (IsPlayerAction)
                {
                    // The score passed here is this combo's score only.
                    string TrickCombo = TricksController.UpdateComboString(trickComboList, stuntScore);
                    // The count sent to analytics is the number of distinct trick types in the
                    // combo, not the total number of repetitions.
                    ReportRaceAnalyticsAction.ReportCompleteCombo(TrickCombo, trickComboList.Count);

                    // Runs before the list is cleared because the stats are read from the list.
                    UpdatePlayerStuntStats(trickComboList);
                }

                if (trickComboList.Count > 0)
                {
                    trickComboList.Clear();
                }
            }

            // The finished notice goes out even for an empty combo, for example when ReportTotals
            // closes a race with nothing pending.
            if (IsPlayerAction)
            {
                TricksController.NotifyComboFinished();
            }

            ResetCounters();
        }

        private void UpdatePlayerStuntStats(List<TrickComboItem> trickComboList)
        {
            if (ProfileManager != null && ProfileManager.CurrentPlayerProfile != null && ProfileManager.CurrentPlayerProfile.PlayerStats != null && ProfileManager.CurrentPlayerProfile.PlayerStats.Stunts != null)
            {
                // Writes at most ChainTotal slots, where slot i receives the type of the i-th
                // distinct trick in combo order.
                for (int i = 0; i < ProfileManager.CurrentPlayerProfile.PlayerStats.Stunts.ChainTotal && i < trickComboList.Count; i++)
                {
                    ProfileManager.CurrentPlayerProfile.PlayerStats.Stunts.UpdateStat(i, trickComboList[i].TrickData.Type);
                }
            }
        }

        /// <summary>
        /// Linear search by trick type that returns -1 when the type is absent. Since the list
        /// keeps one entry per type, the first match is the only one.
        /// </summary>
        private int IndexOfTrick(Trick trick)
        {
            int index = -1;
            for (int i = 0; i < trickComboList.Count; i++)
            {
                if (trickComboList[i].TrickData.Type == trick.Type)
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        private void ProcessReceivedTrick(TrickCompletedEventArguments args)
        {
            TrickType trickType = args.CompletedTrick;
            Trick trick = TricksController.GetTrickData(trickType);
            // Tricks without data, and NoTrick, are ignored completely: no turbo, no combo entry
            // and no score.
            if (trick != null && trickType != TrickType.NoTrick)
            {
                //Add turbo if the current trick is a wheelie
                if (trick.Type == TrickType.Wheelie)
                {
                    // Wheelie turbo is paid at once on every receipt, even if the combo is later
                    // cancelled by a crash.
                    AddTurbo(trick.BaseTurboAdd);
                }
                //search for the trick in the current combo with the same trick type.
                int index = IndexOfTrick(trick);
                if (index > -1)
                {
                    //Update the number of repetitions for this particular trick.
                    trickComboList[index] = new TrickComboItem(trick, trickComboList[index].Repetitions + 1);
                }
                else //This is the first trick with this trick type in the combo list
                {
                    trickComboList.Add(new TrickComboItem(trick, 1));
                }

                //Add new score to current stunt score
                if (trickComboList.Count > 0)
                {
                    // Adds the base score once per receipt, so stuntScore equals the sum of
                    // BaseScore times repetitions over the combo.
                    stuntScore += trick.BaseScore;
                    if (IsPlayerAction)
                    {
                        // The returned string is not used here; the call keeps the controller's
                        // combo display current.
                        TricksController.UpdateComboString(trickComboList, stuntScore);
                        TricksController.NotifyScoreChanged();
                    }
                }
            }

        }

        /// <summary>
        /// At race finish, any open combo is closed so that tricks still in the air count. The
        /// totals are logged and the profile stunt totals are cleared, while the race totals stay
        /// until the next restart.
        /// </summary>
        private void ReportTotals(RaceFinishedEventArguments args)
        {
            CompleteTrick();
            Quavarel.Log(string.Format("Final report for player {0}:\nScore: {1} - Exp: {2} - AP: {3} - Cash {4}", ActionID, TotalStuntScore, TotalExpAdd, TotalApAdd, TotalCashAdd));
            if (ProfileManager != null && ProfileManager.CurrentPlayerProfile != null && ProfileManager.CurrentPlayerProfile.PlayerStats != null && ProfileManager.CurrentPlayerProfile.PlayerStats.Stunts != null)
            {
                ProfileManager.CurrentPlayerProfile.PlayerStats.Stunts.ClearTotals();                
            }
        }

        private void ResetCounters()
        {
            stuntScore = 0f;
        }

        /// <summary>
        /// Points from the vehicle's own aggregator go straight into the race total, bypassing the
        /// combo and its rewards.
        /// </summary>
        private void OnPointsAwarded(PointsAwardedEventArguments args)
        {
            TotalStuntScore += args.points;
        }
        #endregion
    }
}
