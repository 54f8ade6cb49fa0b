/*
 * Ranks racers by race time and writes a finished race into a RaceEventProfile.
 * CalculateLapPosition reorders the vehicle list in place with the time comparer and numbers it 1,
 * 2, 3. UpdateEventProfile then walks TrackController.TrackVehiclesCache by index, so stored event
 * positions match the ranking when that is the list that was sorted. For the player it keeps the
 * best time and best position reached, and posts improvements to Leaderboard. The constructor and
 * OnDestroy add and remove this instance as the rewards singleton.
 */
using System;
using System.Collections.Generic;
using QuaraVio.Core;
using QuaraVio.Core.Util;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore.Controllers.RaceEvents
{
    public class SpeedRaceResultsController : RaceResultsController
    {
        /// <summary>
        /// Unregistering first clears any controller already registered under the interface before
        /// this one registers.
        /// </summary>
        public SpeedRaceResultsController()
        {
            C2gs.UnregisterSingleton<IRaceRewardsController>();
            C2gs.RegisterSingleton<IRaceRewardsController>(this);
        }

        public override bool IsNewRecord
        {
            get
            {
                var newRecord = base.IsNewRecord;
                // Without a stored best time the base result stands. Otherwise a time equal to the
                // best also counts as a record: a run matching the stored best gives true, one a
                // tenth slower gives false.
                if (!string.IsNullOrEmpty(PlayerBestRaceTime))
                {
                    DateTime bestTime = PlayerBestRaceTime.ConvertFromShortStopWatchString();
                    newRecord = PlayerRaceTime.CompareTo(bestTime) <= 0;
                }
                return newRecord;
            }
        }

        public override void CalculateLapPosition(List<TrackVehicle> vehiclesCache)
        {
            if (vehiclesCache != null)
            {
                // Sorting race vehicles based on the ranking
                vehiclesCache.Sort(CompareTrackVehicleDistance);
                // Positions are 1-based and follow the sorted order, so vehicles with a recorded
                // time come first, fastest at position 1.
                for (int i = 0; i < vehiclesCache.Count; i++)
                {
                    vehiclesCache[i].RacePosition = i + 1;
                }
            }
        }

        protected override void UpdateEventProfile(RaceEventProfile eventProfile)
        {
            var trackVehicles = TrackController.TrackVehiclesCache;
            if (trackVehicles != null)
            {
                // Each racer's slot in RacersEventResultsList is its index here. Existing slots
                // are overwritten and missing ones appended, so the list grows to the largest
                // field seen, and entries past the current vehicle count stay as they were.
                for (var i = 0; i < trackVehicles.Count; i++)
                {
                    var racerEventScore = new EventRacerResults
                    {
                        RacerId = trackVehicles[i].Vehicle.CharacterDefinition.Id,
                        EventPosition = i + 1,
                        EventScore = new EventTimeScore
                        {
                            ScoreTime = trackVehicles[i].RaceTime
                        }
                    };

                    // updating the score results
                    if (eventProfile.RacersEventResultsList.Count > i)
                    {
                        eventProfile.RacersEventResultsList[i] = racerEventScore;
                    }
                    else
                    {
                        eventProfile.RacersEventResultsList.Add(racerEventScore);
                    }
                    // Check to see if this is a new high score and update the HighscoreProfile if it is
                    if (trackVehicles[i].Vehicle.IsPlayer)
                    {
                        // Built from PlayerTrackVehicle rather than trackVehicles[i]. This run's
                        // time is compared against both the event's overall best and the player's
                        // own stored result.
                        var bestTimeResult = new EventTimeScore
                        {
                            ScoreTime = TrackController.PlayerTrackVehicle.RaceTime
                        };

                        // A null or zero best is replaced without calling IsBetterThan.
                        if (eventProfile.BestScore == null || eventProfile.BestScore.IsScoreZero || bestTimeResult.IsBetterThan(eventProfile.BestScore))
                        {
                            eventProfile.BestScore = bestTimeResult;
                        }

                        // First time playing there wont be an player score
                        if (eventProfile.PlayerEventResult == null)
                        {
                            // Shares the object held in the list slot, and the first run's time is
                            // posted to the leaderboard without any comparison.
                            eventProfile.PlayerEventResult = eventProfile.RacersEventResultsList[i];

                            if (Leaderboard != null)
                            {
                                Leaderboard.SaveLeaderboardAsync(eventProfile.EventId, "0", bestTimeResult.ScoreTime);
                            }
                        }
                        else
                        {
                            // if the score is higher lets update it
                            var playerScoreResult = new EventRacerResults
                            {
                                RacerId = eventProfile.PlayerEventResult.RacerId
                                // Update position if the player passed him to the final position or just wrote in the current existent position
                            };
                            // Keeps the lowest nonzero position reached: stored 3 and now 2 gives
                            // 2, stored 2 and now 4 keeps 2, and a stored 0 takes any positive
                            // current position.
                            if ((eventProfile.PlayerEventResult.EventPosition == 0 && TrackController.PlayerTrackVehicle.RacePosition > 0) || eventProfile.PlayerEventResult.EventPosition > TrackController.PlayerTrackVehicle.RacePosition)
                            {
                                playerScoreResult.EventPosition = TrackController.PlayerTrackVehicle.RacePosition;
                            }
                            else
                            {
                                playerScoreResult.EventPosition = eventProfile.PlayerEventResult.EventPosition;
                            }

                            if (eventProfile.PlayerEventResult.EventScore == null)
                            {
                                C2gs.LogWarning("Event score null");
                            }
                            else
                            {
                                C2gs.Log(string.Format("Run time {0}, best time {1}", bestTimeResult.Score, eventProfile.PlayerEventResult.EventScore.Score));
                            }

                            // A missing stored score counts as beaten. Only a better time is
                            // posted to the leaderboard; otherwise the old score carries over.
                            if (eventProfile.PlayerEventResult.EventScore == null || bestTimeResult.IsBetterThan(eventProfile.PlayerEventResult.EventScore))
                            {
                                // new highscore
                                playerScoreResult.EventScore = bestTimeResult;
                                if (Leaderboard != null)
                                {
                                    Leaderboard.SaveLeaderboardAsync(eventProfile.EventId, "0", bestTimeResult.ScoreTime);
                                }
                            }
                            else
                            {
                                playerScoreResult.EventScore = eventProfile.PlayerEventResult.EventScore;
                            }
                            // A new object replaces the stored result, so the list slot written
                            // above is not changed by this merge.
                            eventProfile.PlayerEventResult = playerScoreResult;
                        }
                    }
                }
            }
        }

        protected override void OnDestroy()
        {
            // Only unregisters while not yet disposed; base.OnDestroy runs either way.
            if (!IsDisposed)
            {
                // Removing controller for rewards
                C2gs.UnregisterSingleton<IRaceRewardsController>();
            }
            base.OnDestroy();
        }

        #region PRIVATE_METHODS

        /// <summary>
        /// Sort comparer. Two vehicles with a RaceTime later than DateTime.MinValue order by
        /// ascending time. If only one has a time, it comes first, because the reversed comparison
        /// sorts MinValue after it. If neither has a time, the higher position coefficient comes
        /// first.
        /// </summary>
        private int CompareTrackVehicleDistance(TrackVehicle trackVehicle1, TrackVehicle trackVehicle2)
        {
            int compValue = 0;
            if (trackVehicle1.RaceTime > DateTime.MinValue && trackVehicle2.RaceTime > DateTime.MinValue)
            {
                compValue = trackVehicle1.RaceTime.CompareTo(trackVehicle2.RaceTime);
            }
            else if (trackVehicle1.RaceTime > DateTime.MinValue || trackVehicle2.RaceTime > DateTime.MinValue)
            {
                compValue = trackVehicle2.RaceTime.CompareTo(trackVehicle1.RaceTime);
            }
            else
            {
                // Making sure the order stays 1,2,3 and not as it is initialized
                var position1 = TrackController.CalculatePositionCoefficient(trackVehicle1);
                var position2 = TrackController.CalculatePositionCoefficient(trackVehicle2);
                compValue = position2.CompareTo(position1);
            }
            return compValue;
        }

        #endregion

        public void OnLeaderboard()
        {
        }
    }
}
