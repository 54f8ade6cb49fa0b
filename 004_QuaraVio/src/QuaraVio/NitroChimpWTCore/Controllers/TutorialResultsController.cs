/*
 * Tracks a player's actions during a tutorial race and turns them into victory, reward-cap and
 * reminder results for the current tutorial stage. SetupTutorialStage picks the stage and its
 * caps, and Start registers the controller and subscribes to race start and finish. Each race
 * start subscribes the per-stage counters for lane changes, tricks, item activations and start
 * boosts, and a restart zeroes them. IsVictory, ValidateRewardCap and the completion properties
 * compare those counters with the caps built in SetRewardCapsCategory, and in the Boost stage
 * Update runs a countdown that forces the finish when it runs out. OnDestroy undoes the
 * subscriptions by reading the same stage value, so the stage must stay fixed between Start and
 * destruction.
 */
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore.Controllers.RaceEvents;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.Core;
using QuaraVio.Core.SubActions;
using System;
using System.Collections;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Controllers
{

    /// <summary>
    /// Extends the speed-race results so each tutorial stage has its own win rule and three reward
    /// caps; Final defers fully to the base class, while Overall always wins and defers to the base
    /// for caps above slot 0.
    /// </summary>
    public class TutorialResultsController : SpeedRaceResultsController
    {
        private const int DEFAULT_LANE_CHANGE_COUNT = 4;
        // This is here because lane change on enter will be included in the count
        private TutorialStageType stageType = TutorialStageType.None;                       // Main flag holder for current race.
        private int laneChangeCount = 0;                                                    // Curent lane change count
        public int DefaulLaneChangeCount { get { return DEFAULT_LANE_CHANGE_COUNT; } }
        /// <summary>
        /// Raised on every SubActionActivatedEvent, which carries no vehicle and is not filtered
        /// here; the Items checks subtract one from it.
        /// </summary>
        private int powerupUseCount = 0;                                                    // Curent powerup use count
        private int flipCount = 0;                                                          // Current flips count
        /// <summary>
        /// Counts player tricks other than wheelies and flips.
        /// </summary>
        private int stuntCount = 0;                                                         // Currnet stunt count
        /// <summary>
        /// Raised only when StartPowerupPressedEvent reports true.
        /// </summary>
        private int startBoostUseCount = 0;                                                 // Start use, only ussed in 2nd tutorial
        private int manualBoostUseCount = 0;                                                // Manual boost exclusively for 2nd tut      
        /// <summary>
        /// Holds the same array as one tutorialCaps row, not a copy, chosen by SetRewardCaps.
        /// </summary>
        private TutorialRewardCap[] currentTutorialCaps = null;                             // Current tutoral caps to be checked at finish
        private int wheelieCount = 0;                                                       // Last tutorial explicit wheelie count
        public TutorialRewardCap[] CurrentTutorialCaps { get { return currentTutorialCaps; } }
        /// <summary>
        /// Gates the Boost countdown in Update; OnRaceFinished, OnRaceRestart and the timeout clear
        /// it, and nothing in this class sets it true, so the countdown only runs once a caller
        /// sets UpdateTime.
        /// </summary>
        private bool updateTime = false;
        public bool UpdateTime { get { return updateTime; } set { updateTime = value; } }
        /// <summary>
        /// Seconds left in the Boost countdown, seeded from the track's time limit at race start.
        /// </summary>
        private float raceTimeLeft;
        /// <summary>
        /// The countdown as a DateTime offset from DateTime.MinValue, so MinValue means no time
        /// left; an unset value is default(DateTime), which equals MinValue.
        /// </summary>
        private DateTime startTime;
        /// <summary>
        /// Per-frame step between the previous and the new countdown value.
        /// </summary>
        private TimeSpan timeSpan;
        public bool IsOverallTutorial { get { return stageType == TutorialStageType.Overall; } }
        /// <summary>
        /// Compares against cap 0 of the current set; with the Stunts caps built in
        /// SetRewardCapsCategory that value is 1, so one counted stunt completes it.
        /// </summary>
        public bool StuntsTutorialCompleted
        {
            get
            {
                return (stageType == TutorialStageType.Stunts || IsOverallTutorial) && currentTutorialCaps != null
                    && !(stuntCount < currentTutorialCaps[0].StuntsDone);
            }
        }
        /// <summary>
        /// Same pattern as the stunts check, against the wheelie count of cap 0, which is 1 for the
        /// Stunts caps.
        /// </summary>
        public bool WheelieTutorialCompleted
        {
            get
            {
                return (stageType == TutorialStageType.Stunts || IsOverallTutorial) && currentTutorialCaps != null
                    && !(wheelieCount < currentTutorialCaps[0].WheelieCount);
            }
        }
        /// <summary>
        /// Same pattern again for flips; with the Stunts caps one counted flip is enough.
        /// </summary>
        public bool FlipsTutorialCompleted
        {
            get
            {
                return (stageType == TutorialStageType.Stunts || IsOverallTutorial) && currentTutorialCaps != null
                    && !(flipCount < currentTutorialCaps[0].FlipsDone);
            }
        }
        /// <summary>
        /// Set by the first reported start boost and cleared on restart; it also drives the item
        /// reminder and the Overall start boost unsubscribe.
        /// </summary>
        public bool StartBoostTutorialCompleted { get; protected set; }

        /// <summary>
        /// Gates which tricks OnTrickCompleted counts outside Overall: wheelies at 0 or above,
        /// flips and other stunts only at 1 or above; a restart resets it to 0.
        /// </summary>
        private int stageCount = 0;
        public int StageCount { get { return stageCount; } set { stageCount = value; } }

        /// <summary>
        /// -1 marks the id as not read yet.
        /// </summary>
        private int playerInstanceId = -1;

        /// <summary>
        /// The first read fetches the player vehicle's id and caches it, so
        /// TrackController.PlayerVehicle must exist by then.
        /// </summary>
        public int PlayerInstanceId
        {
            get
            {
                if (playerInstanceId < 0)
                {
                    playerInstanceId = TrackController.PlayerVehicle.GetInstanceID();
                }
                return playerInstanceId;
            }
        }

        /// <summary>
        /// The five cap properties map fixed slots of tutorialCaps: 0 Acceleration, 1 Stunts, 2
        /// Boost, 3 Items, 4 Final; the setters write into the array, so they throw once
        /// tutorialCaps is null.
        /// </summary>
        protected TutorialRewardCap[] AccelerationTutorialRewardCaps
        {
            get { return tutorialCaps[0]; }
            set { tutorialCaps[0] = value; }
        }

        protected TutorialRewardCap[] StuntsTutorialRewardCaps
        {
            get { return tutorialCaps[1]; }
            set { tutorialCaps[1] = value; }
        }

        protected TutorialRewardCap[] BoostTutorialRewardCaps
        {
            get { return tutorialCaps[2]; }
            set { tutorialCaps[2] = value; }
        }

        protected TutorialRewardCap[] ItemsTutorialRewardCaps
        {
            get { return tutorialCaps[3]; }
            set { tutorialCaps[3] = value; }
        }

        protected TutorialRewardCap[] FinalTutorialRewardCaps
        {
            get { return tutorialCaps[4]; }
            set { tutorialCaps[4] = value; }
        }
        /// <summary>
        /// Starts as five null rows; SetRewardCaps fills each with three caps.
        /// </summary>
        private TutorialRewardCap[][] tutorialCaps = new TutorialRewardCap[5][];

        /// <summary>
        /// Pushes counters past the thresholds in this class: 99 lane changes beats the 4 or 5
        /// Acceleration needs, 99 wheelies, flips and stunts clear the Stunts caps of 1, 3 and 4,
        /// 99 activations leave 98 for the Items caps, and 21 coins covers the coin caps of 10, 15
        /// and 20. Start boosts are untouched, so the Boost checks still depend on play.
        /// </summary>
        public override void SetPlayerAutomaticWinScore()
        {
            laneChangeCount = 99;
            stuntCount = 99;
            powerupUseCount = 99;
            wheelieCount = 99;
            flipCount = 99;
            TrackController.PlayerVehicle.PickedUpCoins = 21;
        }

        /// <summary>
        /// Call before Start: Start reads stageType to decide the manual boost subscription, and
        /// OnDestroy reads it again to undo it.
        /// </summary>
        public void SetupTutorialStage(TutorialStageType stage)
        {
            stageType = stage;
            SetRewardCaps();
        }

        public override bool IsVictory
        {
            get
            {
                bool isVictoriuos = false;
                switch (stageType)
                {
                    case TutorialStageType.Acceleration:
                        // Strictly greater than 4, so at least five lane changes are needed, one
                        // more than reward cap 0 asks for.
                        isVictoriuos = laneChangeCount > DefaulLaneChangeCount;
                        break;
                    case TutorialStageType.Stunts:
                        isVictoriuos = wheelieCount > 0;
                        break;
                    case TutorialStageType.Boost:
                        // The countdown stays above DateTime.MinValue until UpdateRaceTimeLeft
                        // runs it out and pins it there, so the stage is won only by finishing
                        // with time left.
                        isVictoriuos = TrackController.PlayerTrackVehicle.RaceCountdownTime.CompareTo(DateTime.MinValue) == 1;
                        break;
                    case TutorialStageType.Items:
                        // The first activation is not counted, so at least two are needed; one
                        // activation gives 1 - 1 = 0 and a loss.
                        isVictoriuos = powerupUseCount - 1 > 0;
                        break;
                    case TutorialStageType.Final:
                        isVictoriuos = base.IsVictory;
                        break;
                    case TutorialStageType.Overall:
                        isVictoriuos = true;
                        break;
                }
                return isVictoriuos;
            }
        }

        /// <summary>
        /// Index is the reward slot 0 to 2; slot 0 is the stage's core task and slots 1 and 2
        /// compare counters with the stage's caps. Unknown stages, None included, return false.
        /// </summary>
        public override bool ValidateRewardCap(int index)
        {
            bool isCompleted = false;
            switch (stageType)
            {
                case TutorialStageType.Acceleration:
                    if (TrackController != null && TrackController.PlayerVehicle != null)
                    {
                        if (index == 0)
                        {
                            isCompleted = laneChangeCount >= DefaulLaneChangeCount;
                        }
                        else
                        {
                            // Reads currentTutorialCaps, so SetupTutorialStage must have run; with
                            // the built caps slot 1 needs 15 coins and slot 2 needs 20.
                            isCompleted = TrackController.PlayerVehicle.PickedUpCoins >= currentTutorialCaps[index].PickedCoins;
                        }
                    }
                    break;
                case TutorialStageType.Stunts:
                    if (index == 0)
                    {
                        isCompleted = wheelieCount > 0;
                    }
                    else
                    {
                        // Flips and other stunts are pooled: against caps 3 and 4, two flips and
                        // one stunt pass slot 1 but not slot 2.
                        isCompleted = (flipCount + stuntCount) >= currentTutorialCaps[index].StuntsDone;
                    }
                    break;
                case TutorialStageType.Boost:
                    if (TrackController != null && TrackController.PlayerTrackVehicle != null)
                    {
                        switch (index)
                        {
                            case 0: isCompleted = IsVictory; break;
                            // Slot 1 passes with up to three reported start boosts and slot 2 only
                            // with exactly one, so two presses pass slot 1 and fail slot 2; any
                            // other index stays false.
                            case 1: isCompleted = startBoostUseCount < 4; break;
                            case 2: isCompleted = startBoostUseCount == 1; break;
                               // Using start boost in here as a way to count the holding down time of the  boost button.
                        }
                    }
                    break;
                case TutorialStageType.Items:
                    // Same one-activation discount as IsVictory, clamped at zero, read straight
                    // from the Items row; with caps 1, 3 and 4, four activations give 3 and pass
                    // slots 0 and 1 but not 2.
                    int usedPowerups = powerupUseCount - 1;
                    if (usedPowerups < 0) { usedPowerups = 0; }
                    isCompleted = usedPowerups >= ItemsTutorialRewardCaps[index].ItemsUsed;
                    break;
                case TutorialStageType.Final:
                    isCompleted = base.ValidateRewardCap(index);
                    break;
                case TutorialStageType.Overall:
                    // Overall grants slot 0 outright and hands slots 1 and 2 to the base rules.
                    isCompleted = index == 0 ? true : base.ValidateRewardCap(index);
                    break;
            }
            return isCompleted;
        }

        /// <summary>
        /// Read live from the player track vehicle; UpdateRaceTimeLeft overwrites this value to
        /// force a finish.
        /// </summary>
        public int LapCount
        {
            get
            {
                return TrackController.PlayerTrackVehicle.LapCount;
            }
        }
        /// <summary>
        /// The reminders switch on lap number: lap 1 or below shows the early hints for lanes,
        /// stunts and boost fill, and lap 2 onward shows wheelie and boost usage; the lane reminder
        /// also stays up while no lane change is counted.
        /// </summary>
        public bool RemindChangeLanesInstruction { get { return LapCount <= 1 || laneChangeCount == 0; } }
        public bool RemindStuntsInstruction { get { return LapCount <= 1; } }
        public bool RemindWheelieInstruction { get { return LapCount >= 2; } }
        public bool RemindBoostFillInstruction { get { return LapCount <= 1; } }
        public bool RemindBoostUsageInstruction { get { return LapCount >= 2; } }
        /// <summary>
        /// Two paths: once a start boost is reported, the reminder waits for lap 2 and shows while
        /// fewer than two activations are counted; before that it shows until the first activation.
        /// Example: start boost used, lap 2, one activation gives true.
        /// </summary>
        public bool RemindItemUsageInstruction { get { return (LapCount >= 2 && StartBoostTutorialCompleted && powerupUseCount < 2) || (!StartBoostTutorialCompleted && powerupUseCount < 1); } }
        /// <summary>
        /// Maps an instruction code to its reminder as grouped below; any code outside 1 to 9
        /// returns false and hides the instruction.
        /// </summary>
        public bool CheckInstructionReminder(int instructionTypeCode)
        {
            bool isVisible = false;
            switch (instructionTypeCode)
            {
                case 1:
                case 2:
                    isVisible = RemindChangeLanesInstruction;
                    break;
                case 3: // Wheelie from stunt tut
                    isVisible = RemindWheelieInstruction;
                    break;
                case 4:
                case 5:
                    isVisible = RemindStuntsInstruction;
                    break;
                case 6:
                case 7:
                    isVisible = RemindBoostFillInstruction;
                    break;
                case 8:
                    isVisible = RemindItemUsageInstruction;
                    break;
                case 9:
                    isVisible = RemindBoostUsageInstruction;
                    break;
            }
            return isVisible;
        }

        protected override void OnDestroy()
        {
            // The IsDisposed guard keeps a second call from unsubscribing again; subscriptions are
            // undone with the current stageType, so it must match the one used when subscribing.
            if (!IsDisposed)
            {
                UnsetTournamentStepRequirements();


                // The cap properties write through tutorialCaps, so they have to be cleared before
                // the array is nulled or the setters would throw.
                AccelerationTutorialRewardCaps = null;
                BoostTutorialRewardCaps = null;
                ItemsTutorialRewardCaps = null;
                FinalTutorialRewardCaps = null;
                StuntsTutorialRewardCaps = null;
                tutorialCaps = null;

                Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(OnRaceStart);
                Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(OnRaceFinished);

                if (stageType == TutorialStageType.Boost || stageType == TutorialStageType.Overall)
                {
                    Quavarel.EventAggregator.GetEvent<ManualBoostUsedEvent>().Unsubscribe(OnManualBoostUsed);
                }

                // Pairs with the RegisterSingleton call in Start.
                Quavarel.UnregisterSingleton<TutorialResultsController>();

                base.OnDestroy();
            }
        }

        /// <summary>
        /// Runs on each race start. The restart handler is subscribed for every stage, the rest
        /// depends on stageType, Overall combines all four sources and Final adds nothing beyond
        /// the restart handler.
        /// </summary>
        protected void SetTutorialStepRequirements()
        {
            Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(OnRaceRestart);
            switch (stageType)
            {
                case TutorialStageType.Acceleration:
                    // Lane switches come from the player vehicle's own event aggregator rather
                    // than the global one, so only the player's lane changes count; if any link in
                    // this chain is null, lane changes go uncounted for the race.
                    if (TrackController != null && TrackController.PlayerVehicle != null && TrackController.PlayerVehicle.ActionProcessor != null && TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator != null)
                    {
                        TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<LaneSwitchEvent>().Subscribe(OnLaneChange);
                    }
                    break;
                case TutorialStageType.Stunts: Quavarel.EventAggregator.GetEvent<TrickCompletedEvent>().Subscribe(OnTrickCompleted); break;
                case TutorialStageType.Items: Quavarel.EventAggregator.GetEvent<SubActionActivatedEvent>().Subscribe(OnPowerupUsed); break;
                case TutorialStageType.Boost: Quavarel.EventAggregator.GetEvent<StartPowerupPressedEvent>().Subscribe(OnStartBoostUse); break;

                case TutorialStageType.Overall:
                    if (TrackController != null && TrackController.PlayerVehicle != null && TrackController.PlayerVehicle.ActionProcessor != null && TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator != null)
                    {
                        TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<LaneSwitchEvent>().Subscribe(OnLaneChange);
                    }
                    Quavarel.EventAggregator.GetEvent<TrickCompletedEvent>().Subscribe(OnTrickCompleted);
                    Quavarel.EventAggregator.GetEvent<SubActionActivatedEvent>().Subscribe(OnPowerupUsed);
                    Quavarel.EventAggregator.GetEvent<StartPowerupPressedEvent>().Subscribe(OnStartBoostUse);
                    break;

            }

        }

        /// <summary>
        /// Mirrors SetTutorialStepRequirements and selects by the same stageType, so subscriptions
        /// made under another stage value stay in place.
        /// </summary>
        protected void UnsetTournamentStepRequirements()
        {
            Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(OnRaceRestart);
            switch (stageType)
            {
                case TutorialStageType.Acceleration:
                    if (TrackController != null && TrackController.PlayerVehicle != null && TrackController.PlayerVehicle.ActionProcessor != null && TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator != null)
                    {
                        TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<LaneSwitchEvent>().Unsubscribe(OnLaneChange);
                    }
                    break;
                case TutorialStageType.Stunts: Quavarel.EventAggregator.GetEvent<TrickCompletedEvent>().Unsubscribe(OnTrickCompleted); break;
                case TutorialStageType.Items: Quavarel.EventAggregator.GetEvent<SubActionActivatedEvent>().Unsubscribe(OnPowerupUsed); break;
                case TutorialStageType.Boost: Quavarel.EventAggregator.GetEvent<StartPowerupPressedEvent>().Unsubscribe(OnStartBoostUse); break;

                case TutorialStageType.Overall:
                    if (TrackController != null && TrackController.PlayerVehicle != null && TrackController.PlayerVehicle.ActionProcessor != null && TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator != null)
                    {
                        TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<LaneSwitchEvent>().Unsubscribe(OnLaneChange);
                    }
                    Quavarel.EventAggregator.GetEvent<TrickCompletedEvent>().Unsubscribe(OnTrickCompleted);
                    Quavarel.EventAggregator.GetEvent<SubActionActivatedEvent>().Unsubscribe(OnPowerupUsed);
                    Quavarel.EventAggregator.GetEvent<StartPowerupPressedEvent>().Unsubscribe(OnStartBoostUse);
                    break;
            }
        }

        protected void OnPowerupUsed()
        {
            powerupUseCount++;
        }

        protected void OnManualBoostUsed()
        {
            manualBoostUseCount++;
        }

        protected void OnLaneChange(int laneChangeDir)
        {
            // The direction is ignored; every lane change counts the same.
            laneChangeCount++;
        }

        /// <summary>
        /// Only player tricks count. Example: at stageCount 0 in the Stunts stage, a back flip is
        /// ignored while a wheelie raises wheelieCount; in Overall every trick counts.
        /// </summary>
        protected void OnTrickCompleted(TrickCompletedEventArguments argument)
        {
            if (argument.Vehicle.IsPlayer)
            {
                if (argument.CompletedTrick == TrickType.Wheelie)
                {
                    if(stageCount >= 0 || stageType == TutorialStageType.Overall)// Wheelie count counts in stunt tutorial
                        wheelieCount++;
                }
                else
                if (argument.CompletedTrick == TrickType.FrontFlip || argument.CompletedTrick == TrickType.BackFlip)
                {
                    if (stageCount >= 1 || stageType == TutorialStageType.Overall)
                        flipCount++;
                }
                else
                {
                    if (stageCount >= 1 || stageType == TutorialStageType.Overall)
                        stuntCount++;
                }
            }
        }

        /// <summary>
        /// Boost example: a 60-second time limit sets raceTimeLeft to 60 and startTime to MinValue
        /// plus 60 seconds, the value the countdown shows first.
        /// </summary>
        protected void OnRaceStart()
        {
            SetTutorialStepRequirements();
            if (stageType == TutorialStageType.Boost)
            {
                raceTimeLeft = TrackController.TrackInfo.TimeLimit;
                startTime = DateTime.MinValue.AddSeconds(raceTimeLeft);
            }
            else if(stageType == TutorialStageType.Overall)
            {
                // Unlink start boost because driven boost does the same;
                StartCoroutine(UnlinkStartBoostEvent());
            }
        }

        /// <summary>
        /// After one frame, checks whether a start boost has already been reported; if so, the
        /// start boost listener is dropped one second later, otherwise it stays subscribed for the
        /// rest of the race.
        /// </summary>
        protected IEnumerator UnlinkStartBoostEvent()
        {
            yield return null;
            if (StartBoostTutorialCompleted)
            {
                yield return new WaitForSeconds(1f);
                Quavarel.EventAggregator.GetEvent<StartPowerupPressedEvent>().Unsubscribe(OnStartBoostUse);
            }
        }

        /// <summary>
        /// Stops the countdown and freezes the shown time at startTime; if no Boost race start has
        /// set startTime, the display gets default(DateTime), which is DateTime.MinValue.
        /// </summary>
        protected void OnRaceFinished(RaceFinishedEventArguments args)
        {
            updateTime = false;
            TrackController.PlayerTrackVehicle.RaceCountdownTime = startTime;

            string analyticKey = string.Empty;
            switch (stageType)
            {
                case TutorialStageType.Acceleration:
                case TutorialStageType.Overall:
                    analyticKey = "acceleration";
                    break;
                case TutorialStageType.Stunts:
                    analyticKey = "stunts";
                    break;
                case TutorialStageType.Boost:
                    analyticKey = "boost";
                    break;
                case TutorialStageType.Items:
                    analyticKey = "items";
                    break;
                case TutorialStageType.Final:
                    analyticKey = "final";
                    break;
            }
        }

        /// <summary>
        /// Builds one analytics event per stage with counters bucketed by GetAnalyticRangeValue,
        /// and Final reports the finish place as text. Overall logs five events inside its case,
        /// clearing the shared parameter collection between them, and the closing guard keeps it
        /// from logging a sixth, empty one.
        /// </summary>
        protected void ReportTutorialPerformanceAnalytics()
        {
            string key = string.Empty;
            var parameters = new QuaraVio.Contracts.Trace.TraceContextParameterCollection();
            switch (stageType)
            {
                case TutorialStageType.Acceleration:
                    key = "gameplay_tutorial_acceleration_count";
                    parameters.Add(new QuaraVio.Contracts.Trace.TraceContextParameter("lane changes", GetAnalyticRangeValue(laneChangeCount, false)));
                    break;
                case TutorialStageType.Stunts:
                    key = "gameplay_tutorial_stunts_count";
                    parameters.Add(new QuaraVio.Contracts.Trace.TraceContextParameter("wheelies", GetAnalyticRangeValue(wheelieCount, false)));
                    parameters.Add(new QuaraVio.Contracts.Trace.TraceContextParameter("flips", GetAnalyticRangeValue(flipCount, false)));
                    parameters.Add(new QuaraVio.Contracts.Trace.TraceContextParameter("stunts", GetAnalyticRangeValue(stuntCount, false)));
                    break;
                case TutorialStageType.Boost:
                    key = "gameplay_tutorial_boost_count";
                    parameters.Add(new QuaraVio.Contracts.Trace.TraceContextParameter("manual boosts", GetAnalyticRangeValue(manualBoostUseCount, false)));
                    // Start boost attempts use the special buckets, which keep a single attempt
                    // apart from two to four.
                    parameters.Add(new QuaraVio.Contracts.Trace.TraceContextParameter("start boost attemps", GetAnalyticRangeValue(startBoostUseCount, true)));
                    break;
                case TutorialStageType.Items:
                    key = "gameplay_tutorial_items_count";
                    parameters.Add(new QuaraVio.Contracts.Trace.TraceContextParameter("item uses", GetAnalyticRangeValue(powerupUseCount, false)));
                    break;
                case TutorialStageType.Final:
                    key = "gameplay_tutorial_final_racePlace";
                    parameters.Add(new QuaraVio.Contracts.Trace.TraceContextParameter("finish place", TrackController.PlayerTrackVehicle.RacePosition.ToString()));
                    break;
                case TutorialStageType.Overall:
                    // Overall has to visit seperate keys since Stunts and booster will only be unlock at level 3
                    key = "gameplay_tutorial_overall_laneChanges";
                    parameters.Add(new QuaraVio.Contracts.Trace.TraceContextParameter("lane changes", GetAnalyticRangeValue(laneChangeCount, false)));
                    Quavarel.LogAnalytic(key, parameters);

                    parameters.Clear();
                    key = "gameplay_tutorial_overall_stunts";
                    parameters.Add(new QuaraVio.Contracts.Trace.TraceContextParameter("wheelies", GetAnalyticRangeValue(wheelieCount, false)));
                    parameters.Add(new QuaraVio.Contracts.Trace.TraceContextParameter("flips", GetAnalyticRangeValue(flipCount, false)));
                    parameters.Add(new QuaraVio.Contracts.Trace.TraceContextParameter("stunts", GetAnalyticRangeValue(stuntCount, false)));
                    Quavarel.LogAnalytic(key, parameters);

                    parameters.Clear();
                    key = "gameplay_tutorial_overall_boost";
                    parameters.Add(new QuaraVio.Contracts.Trace.TraceContextParameter("manual boosts", GetAnalyticRangeValue(manualBoostUseCount, false)));
                    Quavarel.LogAnalytic(key, parameters);

                    parameters.Clear();
                    key = "gameplay_tutorial_overall_items";
                    parameters.Add(new QuaraVio.Contracts.Trace.TraceContextParameter("item uses", GetAnalyticRangeValue(powerupUseCount, false)));
                    Quavarel.LogAnalytic(key, parameters);

                    parameters.Clear();
                    key = "gameplay_tutorial_overall_racePlace";
                    parameters.Add(new QuaraVio.Contracts.Trace.TraceContextParameter("finish place", TrackController.PlayerTrackVehicle.RacePosition.ToString()));
                    Quavarel.LogAnalytic(key, parameters);

                    parameters.Clear();
                    break;
            }

            if (stageType != TutorialStageType.Overall)
            {
                Quavarel.LogAnalytic(key, parameters);
            }
        }

        /// <summary>
        /// Negative values clamp to 0. Normal buckets are 0, 1-2, 3-4 and 5+; special ones are 0,
        /// 1, 2-4 and 5+. Example: 2 gives 1-2 normally and 2-4 when specialReport is true.
        /// </summary>
        protected string GetAnalyticRangeValue(int value, bool specialReport = false)
        {
            string range = string.Empty;
            int reportValue = value;
            if (reportValue < 0) { reportValue = 0; }
            switch (reportValue)
            {
                case 0: range = "0";
                    break;
                case 1: if (!specialReport) { range = "1-2"; }
                    else { range = "1"; }
                    break;
                case 2: if (!specialReport) { range = "1-2"; }
                    else { range = "2-4"; }
                    break;
                case 3:
                case 4: if (!specialReport) { range = "3-4"; }
                    else { range = "2-4"; }
                    break;
                default: range = "5+";
                    break;
            }
            return range;
        }

        /// <summary>
        /// Zeroes every counter and stageCount; the stage, the caps, raceTimeLeft and startTime are
        /// kept, and only OnRaceStart reseeds the countdown.
        /// </summary>
        protected void OnRaceRestart()
        {
            powerupUseCount = 0;
            laneChangeCount = 0;
            stuntCount = 0;
            startBoostUseCount = 0;
            wheelieCount = 0;
            stageCount= 0;
            flipCount = 0;
            manualBoostUseCount = 0;
            updateTime = false;
            StartBoostTutorialCompleted = false;
        }

        /// <summary>
        /// A false report is ignored; a true one counts an attempt and marks the start boost as
        /// done.
        /// </summary>
        protected void OnStartBoostUse(bool usedStartBoost)
        {
            if (usedStartBoost)
            {
                startBoostUseCount++;
                StartBoostTutorialCompleted = true;
            }
        }

        protected override void Start()
        {
            // Registration and the race start and finish subscriptions happen before base.Start;
            // the manual boost listener is added only if stageType is already Boost or Overall at
            // this point.
            Quavarel.RegisterSingleton<TutorialResultsController>(this);
            Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Subscribe(OnRaceStart);
            Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Subscribe(OnRaceFinished);
            if (stageType == TutorialStageType.Boost || stageType == TutorialStageType.Overall)
            {
                Quavarel.EventAggregator.GetEvent<ManualBoostUsedEvent>().Subscribe(OnManualBoostUsed);
            }
            base.Start();
        }

        /// <summary>
        /// Each tick first publishes the current startTime, then subtracts the frame time.
        /// Subtracting startTime minus the new value from startTime simply makes startTime equal
        /// MinValue plus raceTimeLeft: with 60 seconds and a 0.02 s frame it becomes MinValue plus
        /// 59.98 s, shown on the next tick.
        /// </summary>
        private void UpdateRaceTimeLeft()
        {

            if (updateTime)
            {
                TrackController.PlayerTrackVehicle.RaceCountdownTime = startTime;
                raceTimeLeft -= Time.deltaTime;
                // When time runs out the countdown is pinned at MinValue, which makes Boost
                // IsVictory false, and the lap count is set to the track total before
                // CrossFinishLineEvent is published with the player's id, ending the race.
                if (raceTimeLeft <= 0)
                {
                    startTime = DateTime.MinValue;
                    TrackController.PlayerTrackVehicle.RaceCountdownTime = startTime;
                    updateTime = false;
                    // Forcefuly finish race;
                    TrackController.PlayerTrackVehicle.LapCount = TrackController.TrackInfo.TotalLaps;
                    Quavarel.EventAggregator.GetEvent<CrossFinishLineEvent>().Publish(TrackController.PlayerVehicle.GetInstanceID());
                }
                else
                {
                    DateTime time = DateTime.MinValue.AddSeconds(raceTimeLeft);

                    timeSpan = startTime - time;
                    startTime -= timeSpan;
                }
            }
        }

        /// <summary>
        /// Ticks the countdown only in the Boost stage and only while updateTime is true, using the
        /// frame time from Time.deltaTime.
        /// </summary>
        private void Update()
        {
            if (stageType == TutorialStageType.Boost)
            {
                if (updateTime)
                {
                    UpdateRaceTimeLeft();
                }
            }
        }


        /// <summary>
        /// Fills the caller's array in place with the stage defaults; it neither stores it in
        /// tutorialCaps nor changes currentTutorialCaps.
        /// </summary>
        protected void SetRewardCaps(TutorialRewardCap[] caps, TutorialStageType stage)
        {
            SetRewardCapsCategory(caps, stage);
        }
        
        protected void SetRewardCaps()
        {
            // Rows already holding three caps are kept as they are; only a missing array, a
            // missing row or a row of the wrong length is rebuilt.
            if (tutorialCaps == null || tutorialCaps.Length != 5)
            {
                tutorialCaps = new TutorialRewardCap[5][];
            }
            for (int i = 0; i < tutorialCaps.Length; i++)
            {
                TutorialRewardCap[] currentSet = tutorialCaps[i];
                if (currentSet == null || currentSet.Length != 3)
                {
                    tutorialCaps[i] = new TutorialRewardCap[3];
                    // A new row at index i is filled for the TutorialStageType whose value is i +
                    // 1.
                    SetRewardCapsCategory(tutorialCaps[i], (TutorialStageType)(i + 1));
                }
            }
            // Final, Overall and None have no case here, so currentTutorialCaps keeps whatever it
            // held before.
            switch (stageType)
            {
                case TutorialStageType.Acceleration: currentTutorialCaps = AccelerationTutorialRewardCaps; break;
                case TutorialStageType.Stunts: currentTutorialCaps = StuntsTutorialRewardCaps; break;
                case TutorialStageType.Boost: currentTutorialCaps = BoostTutorialRewardCaps; break;
                case TutorialStageType.Items: currentTutorialCaps = ItemsTutorialRewardCaps; break;
            }
        }

        /// <summary>
        /// Reuses caps already in the array and creates defaults for null slots, then overwrites
        /// only the fields for that stage, so other fields keep their defaults.
        /// </summary>
        protected void SetRewardCapsCategory(TutorialRewardCap[] rewardCapGroup, TutorialStageType stageType)
        {
            for (int i = 0; i < rewardCapGroup.Length; i++)
            {
                TutorialRewardCap cap = rewardCapGroup[i];
                if (cap == null)
                {
                    cap = TutorialRewardCap.DefaultTutorialCap();
                }
                cap.StageType = stageType;
                switch (stageType)
                {
                    // Coin targets step by 5: 10, 15 and 20 for slots 0, 1 and 2.
                    case TutorialStageType.Acceleration: cap.PickedCoins = 10 + i * 5; break;
                    // Time caps sit 0, 1 and 2 seconds past DateTime.MinValue.
                    case TutorialStageType.Boost: cap.TimeCap = DateTime.MinValue.AddSeconds(1f*i); break;
                    case TutorialStageType.Final:
                        break;
                    case TutorialStageType.Stunts:
                        // Slot 0 needs 1, slot 1 needs 3 and slot 2 needs 4, set alike for flips,
                        // stunts and wheelies.
                        int count = 0;
                        switch (i)
                        {
                            case 1:
                                count = 3;
                                break;
                            case 2:
                                count = 4;
                                break;
                            default:
                                count = 1;
                                break;
                        }
                        cap.FlipsDone = count;
                        cap.StuntsDone = count;
                        cap.WheelieCount = count;
                        break;
                    case TutorialStageType.Items:
                        // Same 1, 3, 4 progression for items used.
                        switch (i)
                        {
                            case 1:
                                cap.ItemsUsed = 3;
                                break;
                            case 2:
                                cap.ItemsUsed = 4;
                                break;
                            default:
                                cap.ItemsUsed = 1;
                                break;
                        }
                        break;
                }
                rewardCapGroup[i] = cap;
            }
        }
    }

}
