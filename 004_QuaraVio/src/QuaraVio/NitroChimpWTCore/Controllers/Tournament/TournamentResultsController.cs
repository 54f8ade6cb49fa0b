using System;
using System.Collections.Generic;
using System.Linq;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.TrimProfile;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.ObmeZaWTCore.Controllers;

namespace QuaraVio.NitroChimpWTCore.Controllers.Tournament
{
    /// <summary>
    /// Keeps the results of the tournament in progress (the current TournamentProfile of the
    /// profile manager). Each stage adds the points every racer made in it to the racer's
    /// tournament total; the racers are ranked by their totals. The tournament is finished when
    /// the stage index reaches the number of stages; the player wins it when ranked first, and the
    /// silver and gold cups also need the tournament's score caps 1 and 2.
    /// </summary>
    public class TournamentResultsController
    {
        #region Private Members

        private ProfileManager profileManager;
        private ProfileExperienceManager profileExperienceManager;
        private LevelManager levelManager;
        private TrackController trackController;
        private ITricksController tricksController;
        private IRaceRewardsController raceRewardsController;
        private List<EventRacerResults> eventFinishPositionTournamentTable;
        private bool alreadyWonTournament;
        private int currentPlayerLevel;

        #endregion

        #region Dependency Properties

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

        /// <summary>
        /// A disposed manager is dropped and resolved again.
        /// </summary>
        public LevelManager LevelManager
        {
            get
            {
                if (levelManager == null || levelManager.IsDisposed)
                {
                    levelManager = null;
                    if (Quavarel.CanResolve<LevelManager>())
                    {
                        levelManager = Quavarel.Resolve<LevelManager>();
                        if (levelManager != null && levelManager.IsDisposed)
                        {
                            levelManager = null;
                        }
                    }
                }

                return levelManager;
            }
        }

        protected ProfileExperienceManager ProfileExperienceManager
        {
            get
            {
                if (profileExperienceManager == null && Quavarel.CanResolve<ProfileExperienceManager>())
                {
                    profileExperienceManager = Quavarel.Resolve<ProfileExperienceManager>();
                }

                return profileExperienceManager;
            }
        }

        /// <summary>
        /// The track controller of the race scene; null outside a race.
        /// </summary>
        protected TrackController TrackController
        {
            get
            {
                if (trackController == null || trackController.IsDisposed)
                {
                    trackController = null;
                    if (Quavarel.CanResolve<TrackController>())
                    {
                        trackController = Quavarel.Resolve<TrackController>();
                        if (trackController != null && trackController.IsDisposed)
                        {
                            trackController = null;
                        }
                    }
                }

                return trackController;
            }
        }

        protected ITricksController TricksController
        {
            get
            {
                if (tricksController == null || tricksController.IsDisposed)
                {
                    tricksController = null;
                    if (Quavarel.CanResolve<ITricksController>())
                    {
                        tricksController = Quavarel.Resolve<ITricksController>();
                        if (tricksController != null && tricksController.IsDisposed)
                        {
                            tricksController = null;
                        }
                    }
                }

                return tricksController;
            }
        }

        /// <summary>
        /// The results controller of the race just run; it estimates the points of the racers who
        /// did not finish.
        /// </summary>
        protected IRaceRewardsController RaceRewardsController
        {
            get
            {
                if (Quavarel.CanResolve<IRaceRewardsController>())
                {
                    raceRewardsController = Quavarel.Resolve<IRaceRewardsController>();
                }
                else
                {
                    raceRewardsController = null;
                }

                return raceRewardsController;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The profile of the tournament in progress, null while none is loaded.
        /// </summary>
        public TournamentProfile CurrentTournamentProfile
        {
            get { return ProfileManager != null ? ProfileManager.CurrentTournamentProfile : null; }
        }

        /// <summary>
        /// The index of the stage to run next (0 before the first one); after the last stage it
        /// equals the number of stages.
        /// </summary>
        public int CurrentEventIndex
        {
            get { return CurrentTournamentProfile != null ? CurrentTournamentProfile.CurrentEventIndex : 0; }
        }

        /// <summary>
        /// The index of the stage run last, -1 before the first one.
        /// </summary>
        public int PreviousEventIndex
        {
            get { return CurrentEventIndex - 1; }
        }

        /// <summary>
        /// The results of the stage run last, null before the first one.
        /// </summary>
        public TournamentEventResult PreviousEventResults
        {
            get
            {
                TournamentEventResult previousResults = null;
                var profile = CurrentTournamentProfile;
                int index = PreviousEventIndex;
                if (profile != null && profile.TournamentEventResultsList != null &&
                    index >= 0 && index < profile.TournamentEventResultsList.Count)
                {
                    previousResults = profile.TournamentEventResultsList[index];
                }

                return previousResults;
            }
        }

        /// <summary>
        /// The finish table of the stage stored last, one row per racer of the stage in finish
        /// order: the racer's tournament points as Score and "before + stage points" as PreScore.
        /// Null until a stage is stored.
        /// </summary>
        public List<EventRacerResults> EventFinishPositionTournamentTable
        {
            get { return eventFinishPositionTournamentTable; }
        }

        /// <summary>
        /// The racer id of the player in the tournament: the Facebook id when the player has
        /// connected Facebook, "localPlayer" otherwise.
        /// </summary>
        public string PlayerId
        {
            get
            {
                string playerId = TournamentTrimProfile.LOCAL_PLAYER_ID;
                if (ProfileManager != null && ProfileManager.CurrentPlayerProfile != null &&
                    !string.IsNullOrEmpty(ProfileManager.CurrentPlayerProfile.FacebookId))
                {
                    playerId = ProfileManager.CurrentPlayerProfile.FacebookId;
                }

                return playerId;
            }
        }

        /// <summary>
        /// The player's tournament entry: points so far and place in the ranking.
        /// </summary>
        public EventRacerResults PlayerTournamentResults
        {
            get { return CurrentTournamentProfile != null ? CurrentTournamentProfile.PlayerEventResult : null; }
        }

        /// <summary>
        /// The player's tournament points so far.
        /// </summary>
        public float PlayerTournamentScore
        {
            get { return PlayerTournamentResults != null ? GetPoints(PlayerTournamentResults.EventScore) : 0f; }
        }

        /// <summary>
        /// The best total the player has finished this tournament with.
        /// </summary>
        public float BestTournamentScore
        {
            get { return CurrentTournamentProfile != null ? GetPoints(CurrentTournamentProfile.BestScore) : 0f; }
        }

        /// <summary>
        /// True once every stage of the current tournament has been run.
        /// </summary>
        public bool IsTournamentFinished
        {
            get
            {
                int stageCount = CurrentTournamentStageCount;
                return CurrentTournamentProfile != null && stageCount > 0 && CurrentEventIndex >= stageCount;
            }
        }

        /// <summary>
        /// A finished tournament whose total reached the best total (the best is raised when the
        /// tournament ends).
        /// </summary>
        public bool IsTournamentHighScore
        {
            get { return IsTournamentFinished && PlayerTournamentScore > 0f && PlayerTournamentScore >= BestTournamentScore; }
        }

        /// <summary>
        /// The tournament is finished and the player ranks first (the bronze cup).
        /// </summary>
        public bool WonTournament
        {
            get { return IsTournamentFinished && PlayerTournamentResults != null && PlayerTournamentResults.EventPosition == 1; }
        }

        /// <summary>
        /// Won, with a total at the tournament's score cap 1.
        /// </summary>
        public bool IsSilverCup
        {
            get { return WonTournament && ReachesScoreCap(1); }
        }

        /// <summary>
        /// Silver, with a total at the tournament's score cap 2.
        /// </summary>
        public bool IsGoldCup
        {
            get { return IsSilverCup && ReachesScoreCap(2); }
        }

        /// <summary>
        /// Soft currency for the tournament: the tournament's own cash reward when it overrides the
        /// rewards (a share of it on a loss), otherwise the coin payout of the player's level and
        /// tournament place, scaled by an endgame tournament's soft currency multiplier.
        /// </summary>
        public float FinalCashAdd
        {
            get
            {
                float cashAdd = 0f;
                TournamentEvent tournament = CurrentTournamentEvent;
                if (tournament != null)
                {
                    if (tournament.OverrideRewards)
                    {
                        cashAdd = tournament.CashReward;
                        if (!WonTournament)
                        {
                            cashAdd *= tournament.CashPercentageOnLoss;
                        }
                    }
                    else
                    {
                        cashAdd = GlobalBalanceDataManager.GetCoinPayoutRewardForRace(CurrentPlayerLevel, PlayerPosition, alreadyWonTournament);

                        var endgameTournament = tournament as EndgameTournamentEvent;
                        if (endgameTournament != null && endgameTournament.BaseSoftCurrencyMultiplier > 0f)
                        {
                            cashAdd *= endgameTournament.BaseSoftCurrencyMultiplier;
                        }
                    }
                }

                return cashAdd;
            }
        }

        /// <summary>
        /// Experience for the tournament; nothing at the level cap. The tournament's own reward when
        /// it overrides the rewards or no experience table is loaded (a share of it on a loss),
        /// otherwise the table value for the player's level and tournament place, scaled by an
        /// endgame tournament's experience multiplier.
        /// </summary>
        public float FinalExperienceAdd
        {
            get
            {
                float experienceAdd = 0f;
                TournamentEvent tournament = CurrentTournamentEvent;
                bool atLevelCap = ProfileExperienceManager != null && CurrentPlayerLevel >= ProfileExperienceManager.LevelCap;
                if (tournament != null && !atLevelCap)
                {
                    var experienceTable = GlobalBalanceDataManager.ExperienceRewardContainer;
                    if (tournament.OverrideRewards || experienceTable == null || experienceTable.ItemList == null || experienceTable.ItemList.Length < 1)
                    {
                        experienceAdd = tournament.ExperienceReward;
                        if (!WonTournament)
                        {
                            experienceAdd *= tournament.ExpPercentageOnLoss;
                        }
                    }
                    else
                    {
                        experienceAdd = GlobalBalanceDataManager.GetExperienceRewardFromPlayerLevel(CurrentPlayerLevel, PlayerPosition);

                        var endgameTournament = tournament as EndgameTournamentEvent;
                        if (endgameTournament != null && endgameTournament.BaseExperienceMultiplier > 0f)
                        {
                            experienceAdd *= endgameTournament.BaseExperienceMultiplier;
                        }
                    }
                }

                return experienceAdd;
            }
        }

        /// <summary>
        /// Hard currency for the tournament: its reward, only for a win and only the first time it
        /// is won.
        /// </summary>
        public float FinalCoinsReward
        {
            get
            {
                float coinsReward = 0f;
                TournamentEvent tournament = CurrentTournamentEvent;
                if (tournament != null && WonTournament && !alreadyWonTournament)
                {
                    coinsReward = tournament.HardCurrencyReward;
                }

                return coinsReward;
            }
        }

        #endregion

        #region Private Properties

        private TournamentEvent CurrentTournamentEvent
        {
            get { return LevelManager != null ? LevelManager.CurrentTournamentEvent : null; }
        }

        private int CurrentTournamentStageCount
        {
            get { return LevelManager.GetTournamentStageCount(CurrentTournamentEvent); }
        }

        /// <summary>
        /// The level set by UpdatePlayerLevel, or the profile's level before that.
        /// </summary>
        private int CurrentPlayerLevel
        {
            get
            {
                int level = currentPlayerLevel;
                if (level <= 0 && ProfileManager != null && ProfileManager.CurrentPlayerProfile != null)
                {
                    level = ProfileManager.CurrentPlayerProfile.CurrentLevel;
                }

                return level;
            }
        }

        private int PlayerPosition
        {
            get { return PlayerTournamentResults != null ? PlayerTournamentResults.EventPosition : 0; }
        }

        #endregion

        #region Public Methods

        public void UpdatePlayerLevel(int playerLevel)
        {
            currentPlayerLevel = playerLevel;
        }

        /// <summary>
        /// Records whether the current tournament had been won before this run; the first win alone
        /// pays hard currency and the first-play coin payout.
        /// </summary>
        public void UpdateAlreadyWonTournament()
        {
            alreadyWonTournament = false;
            TournamentEvent tournament = CurrentTournamentEvent;
            if (ProfileManager != null && ProfileManager.CurrentPlayerProfile != null && tournament != null)
            {
                var eventProfile = ProfileManager.GetEventProfileById(tournament.ProfileId, true);
                alreadyWonTournament = eventProfile != null && eventProfile.HasBronceMedal;
            }
        }

        /// <summary>
        /// Adds one cup per tournament cup earned for the first time (bronze for the win, silver
        /// and gold for the score caps) and saves the tournament progress. Does nothing before the
        /// tournament is finished.
        /// </summary>
        public void CalculateCupsAddsTournament()
        {
            var profile = CurrentTournamentProfile;
            if (profile != null && ProfileManager.CurrentPlayerProfile != null && IsTournamentFinished)
            {
                if (WonTournament && !profile.HasBronceMedal)
                {
                    ProfileManager.CurrentPlayerProfile.Resources.EventsCups.Quantity += 1;
                    profile.HasBronceMedal = true;
                }

                if (IsSilverCup && !profile.HasSilverMedal)
                {
                    ProfileManager.CurrentPlayerProfile.Resources.EventsCups.Quantity += 1;
                    profile.HasSilverMedal = true;
                }

                if (IsGoldCup && !profile.HasGoldMedal)
                {
                    ProfileManager.CurrentPlayerProfile.Resources.EventsCups.Quantity += 1;
                    profile.HasGoldMedal = true;
                }

                ProfileManager.SaveTournamentProfile();
            }
        }

        /// <summary>
        /// Stores the stage just raced: every racer on the track gets the points made in the stage
        /// (stunt score, estimated for racers who did not finish) added to the tournament total,
        /// the racers are ranked by total, the stage results are kept (times, or points in a style
        /// stage) and the stage index moves on. The event's characters start the tournament with 0
        /// points, so racers not on the track keep their place in the ranking.
        /// </summary>
        public void StoreStageScore(TrackEventType eventType, CharacterAsset[] eventCharacters)
        {
            var profile = CurrentTournamentProfile;
            if (profile == null)
            {
                Quavarel.LogError("TournamentResultsController: no tournament profile to store the stage in");
                return;
            }

            if (TrackController == null || TrackController.TrackVehiclesCache == null)
            {
                Quavarel.LogError("TournamentResultsController: no track results to store");
                return;
            }

            if (profile.TournamentEventResultsList == null)
            {
                profile.TournamentEventsResults = new TournamentEventResult[0];
            }

            // Every tournament racer has an entry from the first stage on.
            if (eventCharacters != null)
            {
                for (int i = 0; i < eventCharacters.Length; i++)
                {
                    if (eventCharacters[i] != null && eventCharacters[i].Definition != null)
                    {
                        FindOrAddRacer(profile, eventCharacters[i].Definition.Id);
                    }
                }
            }

            string playerId = PlayerId;
            EventRacerResults playerEntry = FindOrAddRacer(profile, playerId);
            profile.PlayerEventResult = playerEntry;

            List<TrackVehicle> trackVehicles = TrackController.TrackVehiclesCache;
            TrackVehicle playerTrackVehicle = TrackController.PlayerTrackVehicle;
            var stageResults = new TournamentEventResult();
            eventFinishPositionTournamentTable = new List<EventRacerResults>();

            for (int i = 0; i < trackVehicles.Count; i++)
            {
                TrackVehicle trackVehicle = trackVehicles[i];
                if (trackVehicle == null || trackVehicle.Vehicle == null)
                {
                    continue;
                }

                bool isPlayer = trackVehicle.Vehicle.IsPlayer || trackVehicle == playerTrackVehicle;
                string racerId = isPlayer ? playerId : trackVehicle.Vehicle.CharacterDefinition.Id;
                int stagePosition = trackVehicle.RacePosition > 0 ? trackVehicle.RacePosition : i + 1;
                float stagePoints = GetStagePoints(trackVehicle, playerTrackVehicle);

                // Stage results: points in a style stage, the finish time otherwise.
                EventScore stageScore;
                if (eventType == TrackEventType.StyleCup)
                {
                    stageScore = new EventPointsScore { PointsScore = stagePoints };
                }
                else
                {
                    stageScore = new EventTimeScore
                    {
                        ScoreTime = eventType == TrackEventType.TimeAttack ? trackVehicle.RaceCountdownTime : trackVehicle.RaceTime
                    };
                }

                var stageResult = new EventRacerResults
                {
                    RacerId = racerId,
                    EventPosition = stagePosition,
                    EventScore = stageScore
                };
                stageResults.EventRacersResultsList.Add(stageResult);
                if (isPlayer)
                {
                    stageResults.BestScore = stageScore;
                }

                // Tournament total.
                EventRacerResults racerEntry = isPlayer ? playerEntry : FindOrAddRacer(profile, racerId);
                float previousPoints = GetPoints(racerEntry.EventScore);
                float totalPoints = previousPoints + stagePoints;
                string preScore = string.Format("{0} + {1}", previousPoints.ToString("N0"), stagePoints.ToString("N0"));
                racerEntry.EventScore = new EventPointsScore { PointsScore = totalPoints, PreScore = preScore };

                eventFinishPositionTournamentTable.Add(new EventRacerResults
                {
                    RacerId = racerId,
                    EventPosition = stagePosition,
                    EventScore = new EventPointsScore { PointsScore = totalPoints, PreScore = preScore }
                });
            }

            RankRacers(profile);

            profile.TournamentEventResultsList.Add(stageResults);
            profile.CurrentEventIndex = profile.CurrentEventIndex + 1;

            Quavarel.Log(string.Format("Tournament stage {0} stored, player has {1} points at place {2}",
                profile.CurrentEventIndex, PlayerTournamentScore, playerEntry.EventPosition));
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The points of a points score; 0 for no score or a time score.
        /// </summary>
        private static float GetPoints(EventScore eventScore)
        {
            var pointsScore = eventScore as EventPointsScore;
            return pointsScore != null ? pointsScore.PointsScore : 0f;
        }

        private bool ReachesScoreCap(int capIndex)
        {
            TournamentEvent tournament = CurrentTournamentEvent;
            return tournament != null && tournament.RewardCaps != null && tournament.RewardCaps.Length > capIndex &&
                   tournament.RewardCaps[capIndex] != null &&
                   PlayerTournamentScore >= tournament.RewardCaps[capIndex].ScoreCap;
        }

        /// <summary>
        /// The racer's stunt score of the stage; a racer who did not finish gets the score the
        /// results controller estimates for the rest of the race.
        /// </summary>
        private float GetStagePoints(TrackVehicle trackVehicle, TrackVehicle playerTrackVehicle)
        {
            float points = 0f;
            if (TricksController != null)
            {
                ITrickSummaryInfo trickSummary = TricksController.GetTrickActionForVehicle(trackVehicle.Vehicle.GetInstanceID());
                if (trickSummary != null)
                {
                    points = trickSummary.TotalStuntScore;
                }
            }

            bool finished = trackVehicle.RaceTime > DateTime.MinValue;
            if (!finished && playerTrackVehicle != null && trackVehicle != playerTrackVehicle && RaceRewardsController != null)
            {
                points = RaceRewardsController.ExtrapolateScore(trackVehicle, playerTrackVehicle, points);
            }

            return Math.Max(0f, points);
        }

        private static EventRacerResults FindOrAddRacer(TournamentProfile profile, string racerId)
        {
            EventRacerResults racerResults = profile.TournamentScoreForPlayer(racerId);
            if (racerResults == null)
            {
                racerResults = new EventRacerResults
                {
                    RacerId = racerId,
                    EventPosition = 0,
                    EventScore = new EventPointsScore { PointsScore = 0f }
                };
                profile.RacersEventResultsList.Add(racerResults);
            }

            return racerResults;
        }

        /// <summary>
        /// Orders the racers by tournament points, highest first (ties keep their order), and gives
        /// each its 1-based place.
        /// </summary>
        private static void RankRacers(TournamentProfile profile)
        {
            List<EventRacerResults> ranking = profile.RacersEventResultsList.OrderByDescending(o => GetPoints(o.EventScore)).ToList();
            for (int i = 0; i < ranking.Count; i++)
            {
                ranking[i].EventPosition = i + 1;
            }

            profile.RacersEventResults = ranking.ToArray();
        }

        #endregion
    }
}
