using System;
using QuaraVio.Core;
using QuaraVio.Core.SocialScoring;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserialize.Containers;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Interfaces.Repository;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;
using System.Collections.Generic;
using QuaraVio.ObmeZaWTCore.Controllers;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
    /// <summary>
    /// Clase base que proporciona la logica de negocios para el controlador de resultados de la carrera
    /// </summary>
    public abstract class RaceResultsController : BaseBehaviour, IRaceRewardsController, ILapPositionCalculator
    {
        #region Private Members

        /// <summary>
        /// refencia del repositorio de leaderboard
        /// </summary>
        private ILeaderboard leaderboard;

        /// <summary>
        /// manager para los perfiles
        /// </summary>
        private ProfileManager profileManager;

        /// <summary>
        /// manager para los manejadores de experiencias obtenidas
        /// </summary>
        private ProfileExperienceManager profileExperienceManager;

        /// <summary>
        /// modelo de maestro-alumno
        /// </summary>
        private MentorStudentViewModel menStuViewModel;

        /// <summary>
        /// Manejador de niveles
        /// </summary>
        private LevelManager levelManager;

        /// <summary>
        /// controlador de pista
        /// </summary>
        private TrackController trackController;

        /// <summary>
        /// controlador de los trucos
        /// </summary>
        private ITricksController tricksController;

        /// <summary>
        /// El manager de leaderboards de la plataforma (ej Google Play Games Leaderboard)
        /// </summary>
        private LeaderboardsManager platformLeaderboardManager;

        /// <summary>
        /// indica si es un cupo debug
        /// </summary>
        private bool isDebugCups;

        /// <summary>
        /// cantidad de cupos debug a ganar
        /// </summary>
        private int debugCupsQuantity;

        #endregion

        #region Abstract Methods

        /// <summary>
        /// Calcula la posicion por vuelta
        /// </summary>
        /// <param name="vehiclesCache">todos los vehiculos de la carrera</param>
        public abstract void CalculateLapPosition(List<TrackVehicle> vehiclesCache);

        /// <summary>
        /// Actualiza el perfil del evento
        /// </summary>
        /// <param name="eventProfile">perfil del evento</param>
        protected abstract void UpdateEventProfile(RaceEventProfile eventProfile);

        #endregion

        #region IRaceRewardsController Implementation

        /// <summary>
        /// Experience reward container
        /// </summary>
        public ExperienceRewardContainer ExperienceRewardContainer
        {
            // Reads the shared balance data on every access; nothing is cached here.
            get
            {
                return GlobalBalanceDataManager.ExperienceRewardContainer;
            }
        }

        /// <summary>
        /// referencia del Leaderboard
        /// </summary>
        protected ILeaderboard Leaderboard
        {
            get
            {
                // The resolved value is cached only when non-null, so a failed resolve is retried
                // on the next access.
                if (leaderboard == null)
                {
                    if (Quavarel.CanResolve<ILeaderboard>())
                    {
                        leaderboard = Quavarel.Resolve<ILeaderboard>();
                    }
                }

                return leaderboard;
            }
        }

        /// <summary>
        /// referencia del ProfileManager
        /// </summary>
        public ProfileManager ProfileManager
        {
            get
            {
                if (profileManager == null)
                {
                    // Resolved without a CanResolve check, unlike the other accessors, so this
                    // relies on a ProfileManager being registered.
                    profileManager = Quavarel.Resolve<ProfileManager>();
                }

                return profileManager;
            }
        }

        /// <summary>
        /// referencia del administrador de experiencias del player
        /// </summary>
        public ProfileExperienceManager ProfileExperienceManager
        {
            get
            {
                if (profileExperienceManager == null)
                {
                    if (Quavarel.CanResolve<ProfileExperienceManager>())
                    {
                        profileExperienceManager = Quavarel.Resolve<ProfileExperienceManager>();
                    }
                }

                return profileExperienceManager;
            }
        }

        /// <summary>
        /// referencia del modelo de maestro-alumno
        /// </summary>
        protected MentorStudentViewModel MenStuViewModel
        {
            get
            {
                if (menStuViewModel == null)
                {
                    if (Quavarel.CanResolve<MentorStudentViewModel>())
                    {
                        menStuViewModel = Quavarel.Resolve<MentorStudentViewModel>();
                        // A disposed view model is treated as absent so callers never use a stale
                        // instance; the next access tries to resolve again.
                        if (menStuViewModel != null && menStuViewModel.IsDisposed)
                        {
                            menStuViewModel = null;
                        }
                    }
                }

                return menStuViewModel;
            }
        }

        /// <summary>
        /// referencia del manejador de niveles
        /// </summary>
        public LevelManager LevelManager
        {
            get
            {
                if (levelManager == null)
                {
                    if (Quavarel.CanResolve<LevelManager>())
                    {
                        levelManager = Quavarel.Resolve<LevelManager>();
                    }
                }

                return levelManager;
            }
        }

        /// <summary>
        /// referencia del controlador de pista
        /// </summary>
        public TrackController TrackController
        {
            get
            {
                // A cached controller that was disposed, for example after a scene change, is
                // dropped and resolved again.
                if ((trackController == null) || (trackController != null && trackController.IsDisposed))
                {
                    if (Quavarel.CanResolve<TrackController>())
                    {
                        trackController = Quavarel.Resolve<TrackController>();
                        // A resolved but already disposed instance is discarded, so callers see
                        // null rather than a dead controller.
                        if (trackController == null || trackController.IsDisposed)
                        {
                            trackController = null;
                        }
                    }
                    else
                    {
                        trackController = null;
                    }
                }

                return trackController;
            }
        }

        /// <summary>
        /// referencia del controlador de truncos
        /// </summary>
        public ITricksController TricksController
        {
            get
            {
                // Same refresh rule as TrackController: a disposed cached instance forces a new
                // resolve.
                if (tricksController == null || (tricksController != null && tricksController.IsDisposed))
                {
                    if (Quavarel.CanResolve<ITricksController>())
                    {
                        tricksController = Quavarel.Resolve<ITricksController>();
                        if (tricksController == null || tricksController.IsDisposed)
                        {
                            tricksController = null;
                        }
                    }
                    else
                    {
                        tricksController = null;
                    }
                }

                return tricksController;
            }
        }

        /// <summary>
        /// Referencia del administrador de las tablas de resultados de la plataforma
        /// </summary>
        /// <value>The platform leaderboard manager.</value>
        public LeaderboardsManager PlatformLeaderboardManager
        {
            get
            {
                if (platformLeaderboardManager == null && Quavarel.CanResolve<LeaderboardsManager>())
                {
                    platformLeaderboardManager = Quavarel.Resolve<LeaderboardsManager>();
                }

                return platformLeaderboardManager;
            }
        }

        /// <summary>
        /// Cantidad de puntaje final de posibles trucos realizados por el jugador
        /// </summary>
        public float PlayerTotalStuntScore
        {
            get
            {
                // Returns zero when there is no tricks controller or no player trick action, so
                // race modes without stunts score zero.
                if (TricksController == null || TricksController.PlayerTrickAction == null)
                {
                    return 0.0f;
                }

                return TricksController.PlayerTrickAction.TotalStuntScore;
            }
        }

        /// <summary>
        /// Tiempo que el jugador demoro terminando la carrera
        /// </summary>
        public virtual DateTime PlayerRaceTime
        {
            get
            {
                return TrackController.PlayerTrackVehicle.RaceTime;
            }
        }

        /// <summary>
        /// Puntaje a enviar al leaderboard de la plataforma
        /// </summary>
        /// <value>The score to submit.</value>
        public long ScoreToSubmit
        {
            get
            {
                var score = 0L;
                // Style cups rank by stunt score; every other mode submits race time in
                // milliseconds, e.g. a RaceTime of 1:23.450 past DateTime.MinValue gives 83450.
                if (LevelManager.CurrentEvent.EventType == TrackEventType.StyleCup)
                {
                    score = (long)PlayerTotalStuntScore;
                }
                else
                {
                    // RaceTime stores a duration as an offset from DateTime.MinValue, so
                    // subtracting MinValue yields the elapsed time.
                    score = (long)(PlayerRaceTime - DateTime.MinValue).TotalMilliseconds;
                }
                return score;
            }
        }

        /// <summary>
        /// Mejor puntaje de trucos del jugador en el evento actual
        /// </summary>
        public string PlayerBestTotalStuntScore
        {
            get
            {
                var bestTotalStuntScore = RetrieveEventScore();
                // All three best-score properties read the same stored string and differ only in
                // the fallback text shown when nothing is stored.
                return !string.IsNullOrEmpty(bestTotalStuntScore) ? bestTotalStuntScore : "0";
            }
        }

        /// <summary>
        /// Tiempo que el jugador demoro en terminar la carrera en su intento mas rapido
        /// </summary>
        public string PlayerBestRaceTime
        {
            get
            {
                var bestRaceTime = RetrieveEventScore();
                return !string.IsNullOrEmpty(bestRaceTime) ? bestRaceTime : "00:00.00";
            }
        }

        /// <summary>
        /// indica si es cupo debug
        /// </summary>
        public bool IsDebugCups
        {
            get
            {
                return isDebugCups;
            }
            set
            {
                isDebugCups = value;
            }
        }

        /// <summary>
        /// cantidad de cupos debug a ganar
        /// </summary>
        public int DebugCupsQuantity
        {
            get
            {
                return debugCupsQuantity;
            }
            set
            {
                debugCupsQuantity = value;
            }
        }

        /// <summary>
        /// Mejor tiempo de cuenta regresiva del jugador en el evento actual
        /// </summary>
        public string PlayerBestCountdownTime
        {
            get
            {
                var bestTime = RetrieveEventScore();
                return !string.IsNullOrEmpty(bestTime) ? bestTime : "00:00.00";
            }
        }

        /// <summary>
        /// Nombre del nivel a mostrar en resultados de carrera
        /// </summary>
        public string LevelName
        {
            get
            {
                return TrackController.TrackInfo.Name;
            }
        }

        /// <summary>
        /// Indica si la carrera que acaba de terminar el jugador el nuevo record o no
        /// </summary>
        public virtual bool IsNewRecord
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Indica si el jugador gano un Cup Bronce en la carrera
        /// </summary>
        public bool HasBronceMedal
        {
            get
            {
                // Debug cups override normal validation: a quantity of 1 grants bronze, 2 adds
                // silver, 3 adds gold.
                if (IsDebugCups && DebugCupsQuantity >= 1)
                {
                    return true;
                }
                else
                {
                    // Bronze, silver and gold map to reward cap indices 0, 1 and 2.
                    return ValidateRewardCap(0);
                }
            }
        }

        /// <summary>
        /// Indica si el jugador gano un Cup Plata en la carrera
        /// </summary>
        public bool HasSilverMedal
        {
            get
            {
                var hasSilverMedal = false;

                if (IsDebugCups)
                {
                    if (DebugCupsQuantity >= 2)
                    {
                        hasSilverMedal = true;
                    }
                    else if (DebugCupsQuantity < 2)
                    {
                        hasSilverMedal = false;
                    }
                }
                else
                {
                    hasSilverMedal = ValidateRewardCap(1);
                }

                return hasSilverMedal;
            }
        }

        /// <summary>
        /// Indica si el jugador gano un Cup Dorado en la carrera
        /// </summary>
        public bool HasGoldMedal
        {
            get
            {
                var hasGoldMedal = false;

                if (IsDebugCups)
                {
                    if (DebugCupsQuantity >= 3)
                    {
                        hasGoldMedal = true;
                    }
                    else if (DebugCupsQuantity < 3)
                    {
                        hasGoldMedal = false;
                    }
                }
                else
                {
                    hasGoldMedal = ValidateRewardCap(2);
                }

                return hasGoldMedal;
            }
        }

        /// <summary>
        /// Indica si el jugador ya ha previamente ganado el primer slot de premios en el actual evento
        /// </summary>
        public bool AlreadyHadBronceMedal
        {
            get
            {
                // Passing false to GetEventProfileById; a missing profile is treated as no medal
                // earned.
                var eventProfile = ProfileManager.GetEventProfileById(LevelManager.CurrentEvent.ProfileId, false);

                if (eventProfile != null && eventProfile.HasBronceMedal)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Indica si el jugador ya ha previamente ganado el segundo slot de premios en el actual evento
        /// </summary>
        public bool AlreadyHadSilverMedal
        {
            get
            {
                var eventProfile = ProfileManager.GetEventProfileById(LevelManager.CurrentEvent.ProfileId, false);

                if (eventProfile != null && eventProfile.HasSilverMedal)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Indica si el jugador ya ha previamente ganado el tercer slot de premios en el actual evento
        /// </summary>
        public bool AlreadyHadGoldMedal
        {
            get
            {
                var eventProfile = ProfileManager.GetEventProfileById(LevelManager.CurrentEvent.ProfileId, false);

                if (eventProfile != null && eventProfile.HasGoldMedal)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Referencia a la informacion de pista para el jugador actual
        /// </summary>
        public Track TrackInfo
        {
            get
            {
                return TrackController.TrackInfo;
            }
        }

        /// <summary>
        /// Referencia a la definicion del personaje del jugador actual
        /// </summary>
        public ICharacterDefinition PlayerCharacterDefinition
        {
            get
            {
                return TrackController.PlayerVehicle.CharacterDefinition;
            }
        }

        /// <summary>
        /// Cantidad de soft currency que el jugador actual recibira por esta carrera
        /// </summary>
        public float CashReward
        {
            get
            {
                var rewardAdd = 0.0f;

                // Non-tutorial payout depends on player level, finishing position and whether the
                // event was already won.
                if (LevelManager.CurrentEvent.EventType != TrackEventType.Tutorial)
                {
                    rewardAdd = GlobalBalanceDataManager.GetCoinPayoutRewardForRace(
                        ProfileManager.CurrentPlayerProfile.CurrentLevel
                      , TrackController.PlayerTrackVehicle.RacePosition
                      , AlreadyWonEvent);
                }
                else
                {
                    // Tutorial cash is paid only while the tutorial-finished preference is still
                    // 0, so replays of the tutorial give nothing.
                    if (PlayerPrefs.GetInt("c2.TutorialFinished", 0) == 0)
                    {
                        rewardAdd = LevelManager.CurrentEvent.CashReward;
                    }
                }


                //Modificadores de recompensa.
                if (SROptions.Current != null)
                {
                    var multiplier = (float)SROptions.Current.SoftCurrencyMultiplier;
                    // A debug multiplier of zero or below is ignored and treated as 1, so the
                    // option can never wipe out or negate the reward.
                    if (multiplier <= 0.0f)
                    {
                        multiplier = 1.0f;
                    }

                    rewardAdd = rewardAdd * multiplier;
                }

                return rewardAdd;
            }
        }

        /// <summary>
        /// Cantidad de soft currency que el jugador actual finalmente recibira por esta carrera. Aplica modificadores de ecuacion y coins que uno haya agarrado en la carrera.
        /// </summary>
        public float FinalCashAdd
        {
            get
            {
                var finalCashAdd = 0.0f;

                if (TrackController != null && TrackController.PlayerVehicle != null)
                {
                    // Coins picked up during the race are added before the mentor multiplier, so
                    // the multiplier also scales them.
                    finalCashAdd = finalCashAdd + TrackController.PlayerVehicle.PickedUpCoins;
                }

                finalCashAdd = finalCashAdd + CashReward;

                // Status 2 with a linked id gets the currency multiplier; status 1 gets the
                // experience multiplier in FinalExperienceAdd.
                if (MenStuViewModel != null && MenStuViewModel.MyInfo.Status == 2
                    && !string.IsNullOrEmpty(MenStuViewModel.MyInfo.FbIdRelated))
                {
                    finalCashAdd = finalCashAdd * MentorStudentViewModel.CurrencyMultiplier;
                }

                return finalCashAdd;
            }
        }

        /// <summary>
        /// Cantidad de experiencia que el jugador actual finalmente recibira por esta carrera. Aplica modificadores de ecuacion y coins que uno haya agarrado en la carrera.
        /// </summary>
        public float FinalExperienceAdd
        {
            get
            {
                var expAdd = 0.0f;

                // Players at or above the level cap get zero experience, and mentor experience is
                // not saved for them either.
                if (ProfileManager.CurrentPlayerProfile.CurrentLevel < ProfileExperienceManager.LevelCap)
                {
                    if (LevelManager.CurrentEvent.EventType != TrackEventType.Tutorial)
                    {
                        if (ExperienceRewardContainer == null || ExperienceRewardContainer.ItemList.Length < 1)
                        {
                            // Percent-based fallback: e.g. ExperienceReward 100 with a character
                            // bonus of 120 gives 120, then scaled by ExpPercentageOnLoss on a
                            // loss.
                            expAdd = TrackInfo.ExperienceReward
                                * (PlayerCharacterDefinition.TotalPercentExperiencePointsAdd / 100.0f);

                            if (!IsVictory)
                            {
                                expAdd = expAdd * TrackInfo.ExpPercentageOnLoss;
                            }
                        }
                        else
                        {
                            expAdd = GetExperienceRewardFromPlayerLevel();
                        }
                    }

                    if (MenStuViewModel != null)
                    {
                        // Mentor experience is saved from the value before the student multiplier,
                        // and this runs on every read of this property.
                        MenStuViewModel.SaveMentorXp((int)expAdd);
                        if (MenStuViewModel.MyInfo.Status == 1
                            && !string.IsNullOrEmpty(MenStuViewModel.MyInfo.FbIdRelated))
                        {
                            expAdd = expAdd * MentorStudentViewModel.ExperienceMultiplier;
                        }
                    }
                }

                return expAdd;
            }
        }

        /// <summary>
        /// Indica si el jugador gano la carrera
        /// </summary>
        public virtual bool IsVictory
        {
            get
            {
                var isVictory = false;

                if (TrackController != null)
                {
                    var isTutorial = TrackController.TrackInfo != null
                        && TrackController.TrackInfo.EventType == TrackEventType.Tutorial;
                    // A tutorial always counts as a victory regardless of position; otherwise only
                    // first place wins.
                    isVictory = isTutorial
                        || (TrackController.PlayerTrackVehicle != null
                            && TrackController.PlayerTrackVehicle.RacePosition == 1);
                }

                return isVictory;
            }
        }

        /// <summary>
        /// LeaderboardId correspondiente a la pista que se acaba de completar
        /// </summary>
        protected string LeaderboardId
        {
            get
            {
                var leaderboardId = string.Empty;

                if (PlatformLeaderboardManager != null
                    && LevelManager.CurrentEvent.HasPlatformLeaderboard
                    && !string.IsNullOrEmpty(LevelManager.CurrentEvent.AndroidLeaderboardID))
                {
                    leaderboardId = LevelManager.CurrentEvent.AndroidLeaderboardID;
                }

                return leaderboardId;
            }
        }

        /// <summary>
        /// indica si el jugador ya ha ganado el evento antes
        /// </summary>
        protected virtual bool AlreadyWonEvent
        {
            get
            {
                // Defaults to true when there is no profile manager, which selects the already-won
                // payout and skips the hard currency reward.
                var alreadyWonEvent = true;

                if (ProfileManager != null)
                {
                    // Loading the event profile first makes CurrentRaceEventProfile refer to the
                    // current event before its position is read.
                    ProfileManager.LoadCurrentEventProfile(
                        LevelManager.CurrentEvent.ProfileId, false);

                    alreadyWonEvent = ProfileManager.CurrentRaceEventProfile.PlayerEventResult.EventPosition == 1;
                }

                return alreadyWonEvent;
            }
        }

        /// <summary>
        /// Valida si la cantidad de reward cap es valida
        /// </summary>
        /// <param name="index">index del reward</param>
        /// <returns>true si se cumple</returns>
        public virtual bool ValidateRewardCap(int index)
        {
            // Index 0 needs only a victory; higher indices also need a non-null cap whose score
            // and time limits the player meets. Any index fails on a loss.
            var validation = (IsVictory && index == 0)
                || (IsVictory
                && TrackInfo.RewardCaps != null
                && TrackInfo.RewardCaps.Length > index
                && TrackInfo.RewardCaps[index] != null
                && ValidateRewardCap(
                    TrackController.PlayerTrackVehicle.RaceTime
                    , PlayerTotalStuntScore
                    , TrackInfo.RewardCaps[index]));

            return validation;
        }

        /// <summary>
        /// Indica el nivel actual del jugador
        /// </summary>
        public virtual int CurrentPlayerLevel { get; protected set; }

        /// <summary>
        /// Extrapolar el tiempo que mencionado vehiculo de IA hubiera recorrido la carrera. Este tiempo es el que comparte como puntaje en el leaderboard
        /// </summary>
        public virtual System.DateTime ExtrapolateTime(TrackVehicle trackVehicle
          , TrackVehicle playerTrackVehicle)
        {
            // Argument order is swapped here to match ExtrapolateRaceTime's parameter order.
            return ExtrapolateRaceTime(playerTrackVehicle, trackVehicle);
        }

        /// <summary>
        /// Extrapolar el tiempo que mencionado vehiculo de IA hubiera recorrido la carrera. Este tiempo es el que comparte como puntaje en el leaderboard
        /// </summary>
        protected virtual System.DateTime ExtrapolateRaceTime(TrackVehicle playerTrackVehicle
          , TrackVehicle trackVehicle)
        {
            var extrapolatedTime = DateTime.MinValue;
            var totalLaps = (float)TrackController.TrackInfo.TotalLaps;
            var playerRaceTime = playerTrackVehicle.RaceTime;

            var playerRaceSeconds = (float)(playerRaceTime - DateTime.MinValue).TotalSeconds;

            // Despite the name this is seconds per lap: a 90 s race over 3 laps gives 30.
            var playerTimePerSec = playerRaceSeconds / totalLaps;
            // Rival progress as a fraction of the whole race, e.g. 0.5 of a lap on lap 2 of 3
            // gives 1/3.
            var rivalMissingAmount = (trackVehicle.RunningPercentage * trackVehicle.LapCount) / totalLaps;
            // Remaining time is the player's race time times the missing fraction, e.g.
            // 90 * (1 - 1/3) = 60 seconds added.
            var timeExtrapolation = playerRaceSeconds * (1.0f - rivalMissingAmount);

            if (TrackController.TrackInfo.EventType == TrackEventType.TimeAttack)
            {
                playerRaceTime = playerTrackVehicle.RaceCountdownTime;
                var countdownTotalTicks = (float)(playerRaceTime - DateTime.MinValue).TotalSeconds;
                // In time attack the remaining estimate is subtracted from the player's countdown
                // and floored at zero.
                var extrapolationCountdown = countdownTotalTicks - timeExtrapolation;
                if (extrapolationCountdown < 0) extrapolationCountdown = 0;
                // The seconds value is added as a duration from DateTime.MinValue.
                extrapolatedTime = DateTime.MinValue.AddSeconds(extrapolationCountdown);
            }
            else
            {
                extrapolatedTime = playerRaceTime.AddSeconds(timeExtrapolation);
            }

            return extrapolatedTime;
        }

        /// <summary>
        /// Extrapolar el tiempo que mencionado vehiculo de IA hubiera recorrido la carrera. Este tiempo es el que comparte como puntaje en el leaderboard
        /// </summary>
        public virtual DateTime ExtrapolateTime(TrackVehicle playerTrackVehicle
          , float rivalRunningDistance
          , AIProfile rivalAIProfile)
        {
            var extrapolatedTime = DateTime.MinValue;

            //Calculremos la extrapolacion basados en un factor aleatorio, mas override del perfil de la IA.

            var extrapolarationSkill = 0.2f;
            if (rivalAIProfile != null)
            {
                // Each AI trait adds a weighted share to the pace; with no profile a flat 0.2 is
                // used.
                extrapolarationSkill = rivalAIProfile.ObsticleDodger * 0.08f
                + rivalAIProfile.VehicleCrasher * 0.015f
                + rivalAIProfile.Overtaker * 0.015f
                + rivalAIProfile.PickupStealer * 0.03f
                + rivalAIProfile.ItemUser * 0.07f
                + rivalAIProfile.OffRoader * 0.02f
                + rivalAIProfile.StuntMaster * 0.07f;
            }

            // Pace factor is 0.65 plus skill plus a random 0 to 0.5, e.g. 0.65 + 0.2 + 0.25 = 1.1
            // of the player's max speed.
            var randomIaCarPace = 0.65f //Constante para hacer pareja la carrera
                + extrapolarationSkill //Perfil de nuestro rival IA
                + UnityEngine.Random.Range(0.0f, 0.5f); //Randomizador que hara variar los tiempos cada carrera

            // The absolute gap is used, so the order of the two vehicles does not change the time
            // difference.
            var runningDistanceDifference = System.Math.Abs(playerTrackVehicle.RunningDistance - rivalRunningDistance);

            var velocity = playerTrackVehicle.Vehicle.MaxSpeed * randomIaCarPace;

            // A zero max speed or zero pace makes this divide by zero.
            var timeDifference = runningDistanceDifference / velocity;

            var playerRaceTime = playerTrackVehicle.RaceTime;
            if (this.TrackController.TrackInfo.EventType == TrackEventType.TimeAttack)
            {
                playerRaceTime = this.TrackController.PlayerTrackVehicle.RaceCountdownTime;

                // With a countdown still running the rival is assumed to have less time left, so
                // the difference is subtracted.
                if (playerRaceTime > DateTime.MinValue)
                {
                    //cambiamos el signo
                    timeDifference *= -1;
                }

                var playerRaceTimeTicks = playerRaceTime.Ticks;

                // The difference in seconds is converted to ticks and the result floored at zero.
                var timeDifferenceTicks = System.Convert.ToInt64((double)timeDifference * TimeSpan.TicksPerSecond); //convertir el double a long

                playerRaceTimeTicks = System.Math.Max(0L, playerRaceTimeTicks + timeDifferenceTicks);

                extrapolatedTime = new DateTime(playerRaceTimeTicks);
            }
            else
            {
                extrapolatedTime = playerRaceTime.AddSeconds(timeDifference);
            }
            return extrapolatedTime;
        }

        /// <summary>
        /// Extrapolar el score que mencionado vehiculo de IA hubiera recorrido en el Track. 
        /// Este score es el que comparte como puntaje en el leaderboard
        /// </summary>
        public virtual float ExtrapolateScore(TrackVehicle trackVehicle
          , TrackVehicle playerTrackVehicle
          , float totalStuntScore)
        {
            return ExtrapolateScore(playerTrackVehicle, trackVehicle.RunningDistance, totalStuntScore);
        }

        /// <summary>
        /// Extrapolar el score que mencionado vehiculo de IA hubiera recorrido en el Track. 
        /// Este score es el que comparte como puntaje en el leaderboard
        /// </summary>
        public virtual float ExtrapolateScore(TrackVehicle playerTrackVehicle
          , float rivalRunningDistance
          , float totalStuntScore)
        {
            var extrapolatedScore = 0.0f;
            // Each unit of distance the rival trails adds a tenth of the wheelie base score; a
            // rival ahead gets a negative adjustment.
            var wheelieBaseScore = TricksController.GetTrickData(TrickType.Wheelie).BaseScore;
            var extraStuntDist = 0.1f;

            //Calculamos el puntaje que debie haber obtenido la IA
            var extraScore = wheelieBaseScore * extraStuntDist;
            var runningDistanceDifference = playerTrackVehicle.RunningDistance - rivalRunningDistance;
            // The result is rounded to a whole number though the return type is float.
            extrapolatedScore = System.Convert.ToInt32(totalStuntScore + (runningDistanceDifference * extraScore));

            return extrapolatedScore;
        }

        /// <summary>
        /// Actualizar el nivel del jugador
        /// </summary>
        /// <param name="playerLevel">Nivel actual del Jugador</param>
        public virtual void UpdatePlayerLevel(int playerLevel)
        {
            CurrentPlayerLevel = playerLevel;
        }

        /// <summary>
        /// Actualiza la experiencia, coins, etc de los rewards que el jugador actual acaba de ganar
        /// </summary>
        /// <param name="alreadyWonEvent">variable que indica si el jugador acaba de ganar el evento por primera vez</param>
        public void CalculateRewardAdds(bool alreadyWonEvent)
        {
            AddExperienceToPlayerProfile();
            AddCashToPlayerProfile();

            // Hard currency is granted only the first time the event is won; experience and cash
            // are always granted.
            if (!alreadyWonEvent)
            {
                AddHardCurrencyRewardToPlayerProfile();
            }
        }

        /// <summary>
        /// Calculamos los cups a añadir
        /// </summary>
        public void CalculateCupsAdds()
        {
            if (TrackInfo != null
                && ProfileManager != null
                && LevelManager != null && LevelManager.CurrentEvent != null && LevelManager.CurrentEvent.ProfileId != null)
            {
                // Each medal adds one cup only once per event, since the stored flag blocks
                // repeats; eventProfile is created here when missing.
                var eventProfile = LoadEventProfile(LevelManager.CurrentEvent.ProfileId);

                if (HasBronceMedal && !eventProfile.HasBronceMedal)
                {
                    ProfileManager.CurrentPlayerProfile.Resources.EventsCups.Quantity += 1;

                    eventProfile.HasBronceMedal = true;
                }

                if (HasSilverMedal && !eventProfile.HasSilverMedal)
                {
                    ProfileManager.CurrentPlayerProfile.Resources.EventsCups.Quantity += 1;

                    eventProfile.HasSilverMedal = true;
                }

                if (HasGoldMedal && !eventProfile.HasGoldMedal)
                {
                    ProfileManager.CurrentPlayerProfile.Resources.EventsCups.Quantity += 1;

                    eventProfile.HasGoldMedal = true;
                }

                // Saving also updates the event profile and may report the score to the platform
                // leaderboard.
                SaveEventProfile(LevelManager.CurrentEvent.ProfileId);
            }
        }

        /// <summary>
        /// Calcular los tiempos finales de los perfiles extrapolados de IA usando el algoritomo de extrapolacion
        /// </summary>
        public void CalculateFinalTimeResults()
        {
            // Vehicles must be sorted by lap position first, because each unfinished vehicle is
            // compared with the one before it.
            TrackController.SortTrackVehiclesAccordingLapPositions();

            for (int trackVehiclesIndex = 0; trackVehiclesIndex < TrackController.TrackVehiclesCache.Count; trackVehiclesIndex++)
            {
                var trackVehicle = TrackController.TrackVehiclesCache[trackVehiclesIndex];

                Quavarel.Log(string.Format("<color=green>Calculating final results, index {0} position {1}, running distance {2}, " +
                "race time {3}</color>", trackVehiclesIndex, trackVehicle.RacePosition, trackVehicle.RunningDistance, trackVehicle.RaceTime));

                // A vehicle with a recorded race time finished; only those with no time left at
                // MinValue get an extrapolated time.
                var trackVehicleIsAI = trackVehicle.RaceTime > DateTime.MinValue;
                var isTimeAttack = TrackController.TrackInfo.EventType == TrackEventType.TimeAttack;

                if (!trackVehicleIsAI)
                {
                    DateTime otherRaceTime;
                    if (trackVehiclesIndex > 0)
                    {
                        var previousVehicle = TrackController.TrackVehiclesCache[trackVehiclesIndex - 1];
                        otherRaceTime = !isTimeAttack ? previousVehicle.RaceTime : previousVehicle.RaceCountdownTime;
                    }
                    else
                    {
                        // The first vehicle in order compares against the track's overall race
                        // time, or its own countdown in time attack.
                        otherRaceTime = !isTimeAttack ? TrackController.RaceTime : TrackController.TrackVehiclesCache[trackVehiclesIndex].RaceCountdownTime;
                    }
                    var extrapolatedRaceTime = ExtrapolateTime(trackVehicle, TrackController.PlayerTrackVehicle);
                    // se valida si el tiempo de la extrapolacion es mayor al tiempo de carrera del otro track vehicle 
                    // o es menor y es timeattack
                    if (extrapolatedRaceTime > otherRaceTime || (extrapolatedRaceTime < otherRaceTime && isTimeAttack != false))
                    {
                        trackVehicle.RaceTime = extrapolatedRaceTime;
                    }
                    else
                    {
                        // Otherwise the time is pinned just behind the vehicle ahead with a random
                        // 0 to 150 ms offset, keeping finish order consistent.
                        float milliExtrapolationRange = UnityEngine.Random.Range(0.0f, 150.0f);

                        if (isTimeAttack)
                        {
                            // In time attack the offset is subtracted while countdown time
                            // remains, and dropped to zero when it has run out.
                            milliExtrapolationRange *= otherRaceTime > DateTime.MinValue ? -1 : 0;
                        }

                        trackVehicle.RaceTime = otherRaceTime.AddMilliseconds(milliExtrapolationRange);

                        Quavarel.Log("Added milliseconds to extrapolation");

                    }
                }
            }
        }

        /// <summary>
        /// Guardar un perfil de un evento, si el perfil no existe se va a crear automaticamente
        /// </summary>
        /// <param name="eventId">id del evento</param>
        public void SaveEventProfile(string eventId)
        {
            // Loading creates and registers a default profile when none exists, so
            // UpdateEventProfile always receives one.
            var raceEventProfile = LoadEventProfile(eventId);

            UpdateEventProfile(raceEventProfile);

            // The profile is saved before leaderboard reporting, so a failed or skipped report
            // does not lose progress.
            ProfileManager.SaveCurrentPlayerProfile();

            if (LevelManager.CurrentEvent != null
                && LevelManager.CurrentEvent.HasPlatformLeaderboard
                && !string.IsNullOrEmpty(LeaderboardId))
            {
                var scoreToPublish = ScoreToSubmit;
                Quavarel.Log(
                    "Reporting score to platform leadeboard, ID = " + LeaderboardId + " score = " + scoreToPublish);

                // The score is reported only for authenticated players; otherwise it is just
                // logged.
                if (PlatformLeaderboardManager != null && PlatformLeaderboardManager.IsPlayerAuthenticated)
                {
                    PlatformLeaderboardManager.ReportScore(LeaderboardId, scoreToPublish);
                }
            }
        }

        /// <summary>
        /// Seteamos el puntaje de stunts en caso de que utilicemos chequeadores de win
        /// </summary>
        public virtual void SetPlayerAutomaticWinScore()
        {
            // Si el jugador esta utilizando SRDebugger para hacer automatico el win completamos el puntaje en 
            // el reward cap maximo + 1
            if (TricksController != null)
            {
                // 999 is the fallback when there are no caps; with caps the score becomes one more
                // than the last cap's ScoreCap.
                TricksController.PlayerTrickAction.TotalStuntScore = 999.0f;
                if (TrackInfo != null && TrackInfo.RewardCaps != null)
                {
                    // Assumes the last cap is the highest and that the array is not empty.
                    TricksController.PlayerTrickAction.TotalStuntScore = 
                        TrackInfo.RewardCaps[TrackInfo.RewardCaps.Length - 1].ScoreCap + 1;
                }
            }
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Actualiza la experiencia ganada por el jugador actual
        /// </summary>
        protected virtual void AddExperienceToPlayerProfile()
        {
            var expAdd = 0.0f;
            if (ExperienceRewardContainer == null || ExperienceRewardContainer.ItemList.Length < 1)
            {
                Quavarel.Log("Omega: Exp container is null. Rewarding default XP");
                // Fallback: losers get ExperienceReward times the loss percentage; winners get the
                // base reward plus FinalExperienceAdd.
                expAdd = TrackInfo.ExperienceReward * TrackInfo.ExpPercentageOnLoss;
                if (IsVictory)
                {
                    expAdd = TrackInfo.ExperienceReward + FinalExperienceAdd;
                }
            }
            else
            {
                Quavarel.Log("Omega: Rewarding Exp from container data");
                expAdd = FinalExperienceAdd;
            }

            Quavarel.Log(string.Format("<color=orange>Omega: Exp to add: {0}</color>", expAdd));

            // Zero or negative amounts are never added to the profile.
            if (expAdd > 0.0f)
            {
                //Añadimos a nuestro profile de jugador
                ProfileManager.CurrentPlayerProfile.Resources.Experience.Quantity += expAdd;
            }
        }

        /// <summary>
        /// Obtenemos la recompensa de experiencia a añadir al jugador usando su container y el nivel actual del jugador y la 
        /// misma posicion que ha cumplido en el evento.
        /// </summary>
        /// <returns>The experience reward from player level.</returns>
        public virtual float GetExperienceRewardFromPlayerLevel()
        {
            var expAdd = 0.0f;

            if (TrackController != null && TrackController.PlayerTrackVehicle != null)
            {
                // capturamos las variables requeridas y llamamos directamente
                expAdd = GlobalBalanceDataManager.GetExperienceRewardFromPlayerLevel(
                    CurrentPlayerLevel
                  , TrackController.PlayerTrackVehicle.RacePosition);
            }
            return expAdd;
        }

        /// <summary>
        /// Actualiza la recompensa de coins para el usuario
        /// </summary>
        protected virtual void AddCashToPlayerProfile()
        {
            // FinalCashAdd is read once so the logged, added and published amounts all match.
            var currencyAdd = FinalCashAdd;

            Quavarel.Log(string.Format("Cash before add / Cash to add: {0} / {1}"
                , ProfileManager.CurrentPlayerProfile.Resources.SoftCurrency.Quantity
                , currencyAdd));

            ProfileManager
                .CurrentPlayerProfile.Resources.SoftCurrency.Quantity += currencyAdd;

            var dataCurrencyAwardedEvent = Quavarel.EventAggregator.GetEvent<CurrencyAwardedEvent>();
            var data = new CurrencyAwardedArguments();

            data.Amount = currencyAdd;
            data.Type = CurrencyType.SoftCurrency;
            data.Purchased = false;

            // Published after the profile is updated, so listeners see the new balance.
            dataCurrencyAwardedEvent.Publish(data);
        }

        /// <summary>
        /// Actualiza la recompensa de Hard currency del usuario
        /// </summary>
        protected virtual void AddHardCurrencyRewardToPlayerProfile()
        {
            //Esta recompensa solo concedemos al igual que los cups si es una victoria.
            if (IsVictory)
            {
                //Modificadores de recompensa.
                float finalHardAdd = TrackInfo.HardCurrencyReward;
                if (SROptions.Current != null)
                {
                    var multiplier = (float)SROptions.Current.HardCurrencyMultiplier;
                    // As with soft currency, a non-positive debug multiplier is treated as 1.
                    if (multiplier <= 0.0f)
                    {
                        multiplier = 1.0f;
                    }

                    finalHardAdd = finalHardAdd * multiplier;
                }

                // añadimos la recompensa de hard currency
                ProfileManager
                    .CurrentPlayerProfile.Resources.HardCurrency.Quantity += finalHardAdd;

                var dataCurrencyAwardedEvent = Quavarel.EventAggregator.GetEvent<CurrencyAwardedEvent>();
                var data = new CurrencyAwardedArguments();
                data.Amount = finalHardAdd;
                data.Type = CurrencyType.HardCurrency;
                data.Purchased = false;

                dataCurrencyAwardedEvent.Publish(data);
            }
        }

        /// <summary>
        /// Valida un reward cap
        /// </summary>
        /// <param name="raceTime">The playerRacetime</param>
        /// <param name="score">El score actual</param>
        /// <param name="cap">El reward cap</param>
        protected virtual bool ValidateRewardCap(DateTime raceTime
          , float score
          , RewardCap cap)
        {
            var validation = score >= cap.ScoreCap;

            // A TimeCap equal to DateTime.MinValue means no time limit; otherwise the race time
            // must be at or under the cap.
            if (validation && cap.TimeCap != DateTime.MinValue)
            {
                validation = raceTime <= cap.TimeCap;
            }

            return validation;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Carga el perfil del evento por medio de su id
        /// </summary>
        /// <param name="eventId">identificador unico del evento</param>
        /// <returns></returns>
        private RaceEventProfile LoadEventProfile(string eventId)
        {
            var raceEventProfile = ProfileManager.GetEventProfileById(eventId, false);

            if (raceEventProfile == null)
            {
                // A new default profile is added to the player's list, so reading the best score
                // can itself create a profile.
                raceEventProfile = RaceEventProfile.DefaultRaceEventProfile();
                raceEventProfile.EventId = eventId;
                ProfileManager.CurrentPlayerProfile.RaceEventProfilesList.Add(raceEventProfile);
            }

            return raceEventProfile;
        }

        /// <summary>
        /// Recupera el puntaje actual de mejor record del evento actual
        /// </summary>
        /// <returns></returns>
        private string RetrieveEventScore()
        {
            var bestScore = string.Empty;

            if (LevelManager != null && LevelManager.CurrentEvent != null)
            {
                var raceEventProfile = LoadEventProfile(LevelManager.CurrentEvent.ProfileId);
                if (raceEventProfile != null)
                {
                    // A missing BestScore yields an empty string, which callers replace with their
                    // own default.
                    if (raceEventProfile.BestScore != null)
                    {
                        bestScore = raceEventProfile.BestScore.Score;
                    }
                }
            }

            return bestScore;
        }
        #endregion
    }
}
