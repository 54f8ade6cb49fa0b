/*
 * Ranks racers by total stunt score and writes a finished stunt race into a RaceEventProfile.
 * Scores come from TricksController per vehicle instance ID. They are used both when
 * CalculateLapPosition sorts the list in place and numbers it from 1, and when UpdateEventProfile
 * records each racer by index from TrackController.TrackVehiclesCache. For the player it keeps the
 * highest score and best position reached, and posts positive improvements to Leaderboard. Victory
 * also needs a minimum score, and the constructor and OnDestroy add and remove this instance as
 * the rewards singleton.
 */
using System;
using System.Collections.Generic;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore.Interfaces;

namespace QuaraVio.NitroChimpWTCore.Controllers.RaceEvents
{
    public class StyleRaceResultsController : RaceResultsController
    {
        /// <summary>
        /// Lowest total stunt score that can count as a win; see IsVictory.
        /// </summary>
        const float MIN_WINNING_SCORE = 100.0f;

        public StyleRaceResultsController()
        {
            // Registering controller for rewards
            C2gs.UnregisterSingleton<IRaceRewardsController>();
            C2gs.RegisterSingleton<IRaceRewardsController>(this);
        }

        public override bool IsNewRecord
        {
            get
            {
                var baseResult = base.IsNewRecord;
                // The stored best is parsed with Convert.ToSingle, which uses the current culture
                // and throws on a non-numeric string. A score equal to the best counts as a
                // record, so 250 against 250 gives true.
                if (!string.IsNullOrEmpty(PlayerBestTotalStuntScore))
                {
                    float bestStuntScore = Convert.ToSingle(PlayerBestTotalStuntScore);
                    baseResult = PlayerTotalStuntScore >= bestStuntScore;
                }
                return baseResult;
            }
        }

        public override bool IsVictory
        {
            get
            {
                // Both conditions must hold: 99.5 points is never a victory, and 150 points wins
                // only if the base result also says so.
                return PlayerTotalStuntScore >= MIN_WINNING_SCORE && base.IsVictory;
            }
        }

        public override void CalculateLapPosition(List<TrackVehicle> vehiclesCache)
        {
            if (vehiclesCache != null)
            {
                // Sorting race vehicles based on the ranking
                vehiclesCache.Sort(CompareTrackVehicleScore);
                // Positions run from 1 for the highest score. Vehicles that compare equal may land
                // in either order, since List.Sort is not stable.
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
                // As in the speed controller, slot i of RacersEventResultsList is overwritten or
                // appended, so the list never shrinks and its order follows the current vehicle
                // order.
                for (var i = 0; i < trackVehicles.Count; i++)
                {
                    var racerEventScore = new EventRacerResults
                    {
                        RacerId = trackVehicles[i].Vehicle.CharacterDefinition.Id,
                        EventPosition = i + 1,
                        EventScore = new EventPointsScore
                        {
                            PointsScore = TricksController.GetTrickActionForVehicle(trackVehicles[i].Vehicle.GetInstanceID()).TotalStuntScore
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
                        // Looked up through TrackController.PlayerVehicle, not trackVehicles[i]. A
                        // null or zero BestScore is replaced without calling IsBetterThan.
                        var bestScoreResult = new EventPointsScore
                        {
                            PointsScore = TricksController.GetTrickActionForVehicle(TrackController.PlayerVehicle.GetInstanceID()).TotalStuntScore
                        };
                        if (eventProfile.BestScore == null || eventProfile.BestScore.IsScoreZero || bestScoreResult.IsBetterThan(eventProfile.BestScore))
                        {
                            eventProfile.BestScore = bestScoreResult;
                        }

                        // First time playing there wont be an player score
                        if (eventProfile.PlayerEventResult == null)
                        {
                            eventProfile.PlayerEventResult = eventProfile.RacersEventResultsList[i];
                            // A zero score is recorded in the profile but never posted to the
                            // leaderboard. Unlike the time version, the save passes only the event
                            // ID and Score.
                            if (Leaderboard != null && bestScoreResult.PointsScore > 0)
                            {
                                Leaderboard.SaveLeaderboardAsync(eventProfile.EventId, bestScoreResult.Score);
                            }
                        }
                        else
                        {
                            // if the score is higher lets update it
                            var playerScoreResult = new EventRacerResults
                            {
                                RacerId = eventProfile.PlayerEventResult.RacerId
                            };
                            // Update position if the player passed him to the final position or just wrote in the current existent position
                            if ((eventProfile.PlayerEventResult.EventPosition == 0 && TrackController.PlayerTrackVehicle.RacePosition > 0) || eventProfile.PlayerEventResult.EventPosition > TrackController.PlayerTrackVehicle.RacePosition)
                            {
                                // Keeps the lowest nonzero position: stored 4 and now 1 gives 1,
                                // stored 1 and now 3 keeps 1, and a stored 0 takes any positive
                                // position.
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
                                C2gs.Log(string.Format("Run score {0}, best score {1}", bestScoreResult.Score, eventProfile.PlayerEventResult.EventScore.Score));
                            }
                            // A missing stored score counts as beaten, so it is only logged as a
                            // warning above, and this branch takes the new score.
                            if (eventProfile.PlayerEventResult.EventScore == null || bestScoreResult.IsBetterThan(eventProfile.PlayerEventResult.EventScore))
                            {
                                // new highscore
                                playerScoreResult.EventScore = bestScoreResult;
                                // Only a better, positive score is posted; otherwise the stored
                                // score carries over unchanged.
                                if (Leaderboard != null && bestScoreResult.PointsScore > 0)
                                {
                                    Leaderboard.SaveLeaderboardAsync(eventProfile.EventId, bestScoreResult.Score);
                                }
                            }
                            else
                            {
                                playerScoreResult.EventScore = eventProfile.PlayerEventResult.EventScore;
                            }
                            // Replaces the stored result with a new object, leaving the list slot
                            // written earlier untouched.
                            eventProfile.PlayerEventResult = playerScoreResult;
                        }
                    }
                }
            }
        }

        protected override void OnDestroy()
        {
            // Only unregisters while not disposed; base.OnDestroy runs in both cases.
            if (!IsDisposed)
            {
                // Removing controller for rewards
                C2gs.UnregisterSingleton<IRaceRewardsController>();
            }
            base.OnDestroy();
        }

        #region PRIVATE_METHODS

        /// <summary>
        /// Sort comparer giving descending stunt score, so the higher scorer sorts first. Each call
        /// fetches both scores from TricksController again, so every comparison during a sort makes
        /// two lookups.
        /// </summary>
        private int CompareTrackVehicleScore(TrackVehicle trackVehicle1, TrackVehicle trackVehicle2)
        {
            int compValue = 0;
            float stuntScoreVehicle1 = TricksController.GetTrickActionForVehicle(trackVehicle1.Vehicle.GetInstanceID()).TotalStuntScore;
            float stuntScoreVehicle2 = TricksController.GetTrickActionForVehicle(trackVehicle2.Vehicle.GetInstanceID()).TotalStuntScore;
            // Adding 1 only breaks the tie: equal scores of 250 become 251 for the farther
            // vehicle. With equal distances the scores stay equal and the vehicles compare as
            // equal.
            if (stuntScoreVehicle1 == stuntScoreVehicle2)
            {
                // Setting generating some difference for the ranking
                if (trackVehicle1.RunningDistance > trackVehicle2.RunningDistance)
                {
                    stuntScoreVehicle1++;
                }
                else if (trackVehicle2.RunningDistance > trackVehicle1.RunningDistance)
                {
                    stuntScoreVehicle2++;
                }
            }
            // Arguments are reversed for descending order: scores 300 and 250 give
            // 250.CompareTo(300) = -1, which puts vehicle 1 ahead.
            compValue = stuntScoreVehicle2.CompareTo(stuntScoreVehicle1);
            return compValue;
        }
        #endregion
    }
}
