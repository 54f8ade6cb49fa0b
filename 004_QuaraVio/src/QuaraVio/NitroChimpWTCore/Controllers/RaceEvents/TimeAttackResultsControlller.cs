/*
 * Runs the scoring for a time-attack race: the player's clock counts down from the track's time
 * limit, and each checkpoint the player crosses adds time back. On construction the controller
 * takes over the IRaceRewardsController singleton and subscribes to race and checkpoint events.
 * OnRaceStart must run first to seed the clock. After that, Unity's Update drains the clock every
 * frame and copies it onto the player's RaceCountdownTime. Checkpoint and finish-line events raise
 * checkpointsPassed, which IsVictory compares with ActualTotalCheckpoints. Remaining time is the
 * score throughout: more time left ranks higher, sets records and meets reward caps.
 */
using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.Core.Util;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Controllers.RaceEvents
{
    public class TimeAttackResultsControlller : RaceResultsController
    {
        #region Fields

        /// <summary>
        /// Seconds still on the player's clock; checkpoint bonuses raise it and frame time lowers
        /// it.
        /// </summary>
        private float raceTimeLeft;
        /// <summary>
        /// Gates UpdateRaceTimeLeft. Race start sets it; restart, finish and time-out clear it.
        /// </summary>
        private bool updateTime;
        /// <summary>
        /// Counts PublishTimeAttackCheckpointEvent notifications received; restart does not reset
        /// it.
        /// </summary>
        private int totalCheckpoints;
        private int checkpointsPassed;
        /// <summary>
        /// Seconds of remaining time at or below which the running-out announcement is published.
        /// </summary>
        private float minimumSafeTime = 6f;
        /// <summary>
        /// Remaining time held as a DateTime offset from DateTime.MinValue, so 45.5 seconds left is
        /// MinValue plus 45.5 seconds; this is the form written to RaceCountdownTime.
        /// </summary>
        private DateTime startTime;
        /// <summary>
        /// Scratch difference used to pull startTime back in step with raceTimeLeft.
        /// </summary>
        private TimeSpan timeSpan;

        #endregion

        #region Constructor

        public TimeAttackResultsControlller()
        {
            // Unregistering first lets this instance replace any earlier rewards controller rather
            // than collide with it.
            Quavarel.UnregisterSingleton<IRaceRewardsController>();
            Quavarel.RegisterSingleton<IRaceRewardsController>(this);
            Quavarel.EventAggregator.GetEvent<CheckpointCrossedEvent>().Subscribe(OnCheckpointCrossed);
            Quavarel.EventAggregator.GetEvent<PublishTimeAttackCheckpointEvent>().Subscribe(RegisterCheckpoints);
            Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Subscribe(OnRaceStart);
            Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(OnRaceRestart);
            Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Subscribe(OnRaceFinished);

            // Finish-line crosses arrive here and also through the player vehicle's own
            // aggregator, which OnRaceStart subscribes.
            Quavarel.EventAggregator.GetEvent<CrossFinishLineEvent>().Subscribe(OnFinishLineCross);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Each lap's finish-line pass counts as one more checkpoint, so the total is registered
        /// checkpoints plus laps: 5 checkpoints on a 3-lap track give 8.
        /// </summary>
        public int ActualTotalCheckpoints
        {
            get
            {
                int actualTotalCheckpoints = totalCheckpoints;
                if (TrackInfo != null)
                {
                    actualTotalCheckpoints = actualTotalCheckpoints + TrackInfo.TotalLaps;
                }

                return actualTotalCheckpoints;
            }
        }

        /// <summary>
        /// A stored best countdown string overrides the base result. The run is a record when its
        /// remaining time equals or exceeds the best, so a tie also counts.
        /// </summary>
        public override bool IsNewRecord
        {
            get
            {
                bool isNewRecord = base.IsNewRecord;

                if (!string.IsNullOrEmpty(PlayerBestCountdownTime))
                {
                    DateTime playerBestDateTime = PlayerBestCountdownTime.ConvertFromShortStopWatchString();
                    isNewRecord = PlayerRaceTime.CompareTo(playerBestDateTime) >= 0;
                }

                return isNewRecord;
            }
        }

        /// <summary>
        /// All three conditions must hold: enough checkpoints, all laps done and the base
        /// conditions. Time-out zeroes checkpointsPassed, so running out of time fails the first
        /// test even though the lap count is forced to the total.
        /// </summary>
        public override bool IsVictory
        {
            get
            {
                return checkpointsPassed >= ActualTotalCheckpoints && TrackController.PlayerTrackVehicle.LapCount >= TrackInfo.TotalLaps && base.IsVictory;
            }
        }

        /// <summary>
        /// Time left = total time on time countdown - run time
        /// </summary>
        /// <value>The player race time.</value>
        public override DateTime PlayerRaceTime
        {
            // Reads the vehicle's value, which UpdateRaceTimeLeft writes each frame while the
            // clock runs.
            get
            {
                return TrackController.PlayerTrackVehicle.RaceCountdownTime;
            }
        }

        /// <summary>
        /// Set when remaining time first drops to minimumSafeTime or below. A checkpoint bonus that
        /// lifts the time above the threshold clears it, as does a restart, so each drop is
        /// announced once.
        /// </summary>
        public bool AnnouncedTimeRunningOut { get; private set; }

        #endregion

        #region Methods

        public override void SetPlayerAutomaticWinScore()
        {
            base.SetPlayerAutomaticWinScore();

            // One more than the total ensures the checkpoint test in IsVictory passes.
            checkpointsPassed = ActualTotalCheckpoints + 1;
        }

        /// <summary>
        /// Sorts the list in place, most remaining time first, then numbers positions from 1; a
        /// null list is ignored.
        /// </summary>
        public override void CalculateLapPosition(List<TrackVehicle> vehiclesCache)
        {
            if (vehiclesCache != null)
            {
                vehiclesCache.Sort(CompareTrackVehicleTime);
                for (int i = 0; i < vehiclesCache.Count; i++)
                {
                    vehiclesCache[i].RacePosition = i + 1;
                }
            }
        }

        /// <summary>
        /// The first reward is granted on any victory. Later rewards also need a non-null cap at
        /// that index that the remaining time and stunt score meet. With two caps, index 2 is never
        /// granted.
        /// </summary>
        public override bool ValidateRewardCap(int index)
        {
            return (IsVictory && index == 0) ||
                (IsVictory && TrackInfo.RewardCaps != null && TrackInfo.RewardCaps.Length > index && TrackInfo.RewardCaps[index] != null && ValidateRewardCap(PlayerRaceTime, PlayerTotalStuntScore, TrackInfo.RewardCaps[index]));
        }

        #region Overriding base

        protected override void OnDestroy()
        {
            // Unsubscribing and removing the singleton are skipped when the controller is already
            // disposed; the base teardown runs either way.
            if (!IsDisposed)
            {
                Quavarel.EventAggregator.GetEvent<CheckpointCrossedEvent>().Unsubscribe(OnCheckpointCrossed);
                Quavarel.EventAggregator.GetEvent<PublishTimeAttackCheckpointEvent>().Unsubscribe(RegisterCheckpoints);
                Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(OnRaceStart);
                Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(OnRaceRestart);
                Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(OnRaceFinished);

                Quavarel.EventAggregator.GetEvent<CrossFinishLineEvent>().Unsubscribe(OnFinishLineCross);

                Quavarel.UnregisterSingleton<IRaceRewardsController>();
            }

            base.OnDestroy();
        }

        protected override void UpdateEventProfile(RaceEventProfile eventProfile)
        {
            // Racer results are rewritten in cache order, with position equal to list index plus
            // one. Positions therefore only reflect standings if the cache is already in ranked
            // order.
            List<TrackVehicle> vehiclesCache = TrackController.TrackVehiclesCache;
            if (vehiclesCache != null)
            {
                for (int i = 0; i < vehiclesCache.Count; i++)
                {
                    EventRacerResults newEventResults = new EventRacerResults()
                    {
                        RacerId = vehiclesCache[i].Vehicle.CharacterDefinition.Id,
                        EventPosition = i + 1,
                        EventScore = new EventTimeScore()
                        {
                            ScoreTime = vehiclesCache[i].RaceCountdownTime
                        }
                    };

                    // Existing slots are overwritten and missing ones appended, so a longer
                    // previous list keeps its extra tail entries.
                    if (eventProfile.RacersEventResultsList.Count > i)
                        eventProfile.RacersEventResultsList[i] = newEventResults;
                    else
                        eventProfile.RacersEventResultsList.Add(newEventResults);

                    if (vehiclesCache[i].Vehicle.IsPlayer)
                    {
                        EventTimeScore timeAttackScore = new EventTimeScore()
                        {
                            ScoreTime = TrackController.PlayerTrackVehicle.RaceCountdownTime
                        };
                        // BestScore is replaced when it is absent or zero, or when IsBetterThan
                        // reports the new score as not better than the stored one.
                        if (eventProfile.BestScore == null || eventProfile.BestScore.IsScoreZero || !timeAttackScore.IsBetterThan(eventProfile.BestScore))
                        {
                            eventProfile.BestScore = timeAttackScore;
                        }

                        // On the first recorded run, this entry is adopted as the player's result
                        // and submitted to the leaderboard.
                        if (eventProfile.PlayerEventResult == null)
                        {
                            eventProfile.PlayerEventResult = eventProfile.RacersEventResultsList[i];
                            // DateTime.MinValue is the value set when the clock ran out, so such a
                            // run is not posted.
                            if (Leaderboard != null && timeAttackScore.ScoreTime != DateTime.MinValue)
                            {
                                Leaderboard.SaveLeaderboardAsync(eventProfile.EventId, "0", timeAttackScore.ScoreTime);
                            }
                        }
                        else
                        {
                            // Later runs build a fresh result that merges the stored result with
                            // this run.
                            EventRacerResults playerEventResult = new EventRacerResults()
                            {
                                RacerId = eventProfile.PlayerEventResult.RacerId
                            };

                            // Keeps the lower position. The current one is taken when none was
                            // stored (0) and one exists, or when the stored number is larger.
                            // Example: stored 3, now 2 gives 2; stored 1, now 4 keeps 1.
                            if ((eventProfile.PlayerEventResult.EventPosition == 0 && TrackController.PlayerTrackVehicle.RacePosition > 0) || eventProfile.PlayerEventResult.EventPosition > TrackController.PlayerTrackVehicle.RacePosition)
                                playerEventResult.EventPosition = TrackController.PlayerTrackVehicle.RacePosition;
                            else
                                playerEventResult.EventPosition = eventProfile.PlayerEventResult.EventPosition;

                            if (eventProfile.PlayerEventResult.EventScore == null)
                            {
                                Quavarel.LogWarning("Event score null");
                            }
                            else
                            {
                                Quavarel.Log(string.Format("Run time {0}, best time {1}", timeAttackScore.Score, eventProfile.PlayerEventResult.EventScore.Score));
                            }

                            // The same IsBetterThan test as for BestScore decides whether this
                            // run's time replaces the stored score. A replacing time is also sent
                            // to the leaderboard unless the clock ran out.
                            if (eventProfile.PlayerEventResult.EventScore == null || !timeAttackScore.IsBetterThan(eventProfile.PlayerEventResult.EventScore))
                            {
                                playerEventResult.EventScore = timeAttackScore;
                                if (Leaderboard != null && timeAttackScore.ScoreTime != DateTime.MinValue)
                                {
                                    Leaderboard.SaveLeaderboardAsync(eventProfile.EventId, "0", timeAttackScore.ScoreTime);
                                }
                            }
                            else
                            {
                                playerEventResult.EventScore = eventProfile.PlayerEventResult.EventScore;
                            }

                            eventProfile.PlayerEventResult = playerEventResult;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For Time attack Time is on the Cap
        /// </summary>
        /// <returns><c>true</c>, if reward cap was validated, <c>false</c> otherwise.</returns>
        protected override bool ValidateRewardCap(DateTime raceTime, float score, RewardCap cap)
        {
            // The score cap must be reached first. A TimeCap left at DateTime.MinValue means there
            // is no time requirement.
            bool validate = score >= cap.ScoreCap;

            if (validate && cap.TimeCap != DateTime.MinValue)
            {
                // Both values are remaining times, so the player needs at least the cap's time
                // left: 20 s left meets a 15 s cap, 10 s does not.
                validate = raceTime >= cap.TimeCap;
            }

            return validate;
        }
        #endregion

        #region Event handlers

        private void OnCheckpointCrossed(CheckpointPassedArguments arguments)
        {
            IVehicleActionObject vehicle = arguments.Vehicle;
            float timeToAdd = arguments.TimeToAdd;

            // Only the player's crossings change the count and the clock; AI crossings are just
            // logged.
            if (vehicle == TrackController.PlayerVehicle)
            {
                checkpointsPassed++;
                raceTimeLeft += timeToAdd;
                // startTime moves with raceTimeLeft so both keep representing the same remaining
                // time.
                startTime = startTime.AddSeconds(timeToAdd);

                // Leaving the danger zone retracts an earlier announcement. Example: with 3 s
                // left, a 5 s bonus gives 8 s, which is above the 6 s threshold.
                if (raceTimeLeft > minimumSafeTime)
                {
                    if (AnnouncedTimeRunningOut)
                    {
                        Quavarel.EventAggregator.GetEvent<EventFactAriseEvent>().Publish(new EventFactArgument()
                        {
                            TimeIsRunningOut = false
                        });

                        AnnouncedTimeRunningOut = false;
                    }
                }
            }

            Quavarel.Log(string.Format("<color=cyan>Omega: Passed: {0} / Total: {1} checkpoints</color>", checkpointsPassed, ActualTotalCheckpoints));
            Quavarel.Log(string.Format("<color=cyan>Omega: Counted: {0} / Total: {1} laps</color>", TrackController.PlayerTrackVehicle.LapCount, TrackInfo.TotalLaps));
        }

        /// <summary>
        /// Does a cross finish dependent system.
        /// </summary>
        /// <param name="vehicleId">Vehicle identifier.</param>
        private void OnFinishLineCross(int vehicleId)
        {
            Quavarel.Log("<color=cyan>Omega: Vehicle crossed finish line</color>");

            TrackVehicle vehicle = TrackController.GetVehicleByID(vehicleId);
            // A finish-line cross counts only once the vehicle has completed all laps.
            if (vehicle.LapCount >= TrackController.TrackInfo.TotalLaps)
            {
                if (vehicle == TrackController.PlayerTrackVehicle)
                {
                    // The player's qualifying crossing adds one to checkpointsPassed.
                    checkpointsPassed++;
                }
                else
                {
                    // An AI vehicle's score is frozen at the track's current CountdownTime when it
                    // finishes.
                    vehicle.RaceCountdownTime = TrackController.CountdownTime;
                    Quavarel.Log(string.Format("AI vehicle finished race with {0} time left", vehicle.RaceCountdownTime));
                }
            }
        }

        private void OnRaceStart()
        {
            // Seeds the clock from the track limit. Example: TimeLimit 60 gives raceTimeLeft 60
            // and startTime of MinValue plus one minute.
            raceTimeLeft = TrackController.TrackInfo.TimeLimit;
            startTime = DateTime.MinValue.AddSeconds(raceTimeLeft);

            if (TrackController != null && TrackController.PlayerVehicle != null)
            {
                // Lets the player vehicle's own finish-line events reach the same handler as the
                // global ones.
                TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<CrossFinishLineEvent>().Subscribe(OnFinishLineCross);
            }
            else
            {
                Quavarel.LogWarning("Omega: Could not register cross finish line event to player vehicle.");
            }

            updateTime = true;
        }

        private void OnRaceRestart()
        {
            // totalCheckpoints is left as is; the next OnRaceStart reseeds the clock.
            updateTime = false;
            checkpointsPassed = 0;
            AnnouncedTimeRunningOut = false;
        }

        private void OnRaceFinished(RaceFinishedEventArguments args)
        {
            Quavarel.Log(String.Format("Omega: Passed {0} / {1} Total checks", checkpointsPassed, ActualTotalCheckpoints));
            Quavarel.Log(String.Format("Omega: Counted {0} / {1} Total laps", TrackController.PlayerTrackVehicle.LapCount, TrackInfo.TotalLaps));
            updateTime = false;
        }

        /// <summary>
        /// Runs from Update every frame while updateTime is set. The vehicle receives startTime
        /// before this frame's decrement, so its value trails raceTimeLeft by one frame.
        /// </summary>
        private void UpdateRaceTimeLeft()
        {
            if (updateTime)
            {
                TrackController.PlayerTrackVehicle.RaceCountdownTime = startTime;
                raceTimeLeft -= Time.deltaTime;
                // On time-out the clock is zeroed and stopped, all laps are marked done and
                // checkpoints reset so IsVictory fails. Then a finish-line cross is published for
                // the player vehicle.
                if (raceTimeLeft <= 0)
                {
                    startTime = DateTime.MinValue;
                    TrackController.PlayerTrackVehicle.RaceCountdownTime = startTime;
                    updateTime = false;
                    TrackController.PlayerTrackVehicle.LapCount = TrackController.TrackInfo.TotalLaps;
                    checkpointsPassed = 0;
                    Quavarel.EventAggregator.GetEvent<CrossFinishLineEvent>().Publish(TrackController.PlayerVehicle.GetInstanceID());
                }
                else
                {
                    // The announcement goes out once per drop below the threshold;
                    // AnnouncedTimeRunningOut blocks repeats.
                    if (raceTimeLeft <= minimumSafeTime && !AnnouncedTimeRunningOut)
                    {
                        Quavarel.EventAggregator.GetEvent<EventFactAriseEvent>().Publish(new EventFactArgument()
                        {
                            TimeIsRunningOut = true
                        });
                        AnnouncedTimeRunningOut = true;
                    }

                    // Together these two lines set startTime to MinValue plus raceTimeLeft.
                    // Example: startTime at 60 s and 59.98 s left give a timeSpan of 0.02 s, and
                    // startTime becomes 59.98 s.
                    timeSpan = startTime - DateTime.MinValue.AddSeconds(raceTimeLeft);
                    startTime -= timeSpan;
                }
            }
        }

        private void RegisterCheckpoints()
        {
            // Each PublishTimeAttackCheckpointEvent adds one, and repeated publishes each count.
            totalCheckpoints++;
            Quavarel.Log(String.Format("<color=cyan>Registered new checkpoint for a total of {0}</color>", ActualTotalCheckpoints));
        }

        #endregion

        private int CompareTrackVehicleTime(TrackVehicle trackVehicle1, TrackVehicle trackVehicle2)
        {
            // Swapping the arguments in CompareTo orders vehicles by remaining time, descending.
            int comparer = trackVehicle2.RaceCountdownTime.CompareTo(trackVehicle1.RaceCountdownTime);
            // On a tie the player sorts after the other vehicle, so an AI vehicle with equal time
            // takes the higher position.
            if (comparer == 0 && trackVehicle1 != trackVehicle2)
            {
                if (trackVehicle1 == TrackController.PlayerTrackVehicle)
                    comparer = 1;
                else if (trackVehicle2 == TrackController.PlayerTrackVehicle)
                    comparer = -1;
            }

            return comparer;
        }

        /// <summary>
        /// Unity calls this once per frame; it drives the countdown.
        /// </summary>
        private void Update()
        {
            UpdateRaceTimeLeft();
        }

        #endregion

    }
}
