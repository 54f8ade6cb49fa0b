/*
 * Backs the race HUD and the post-race results screen. In Awake it subscribes to race lifecycle
 * events (loaded, countdown, started, finished, restart, tournament finished) and keeps flags that
 * views read through properties. Those properties raise property-changed notifications.
 * Collaborators such as LevelManager, TrackController, the profile managers and the dialog box are
 * resolved lazily from the Quavarel container and cached; LevelManager and TrackController are
 * resolved again once their cached instance is disposed. When a race ends, UpdateRaceResults
 * builds either single-race rows through CalculateResults or tournament tables through
 * FetchTournamentResults. ShowAddExperienceRewardDelayed then starts a per-frame experience-bar
 * animation in Update. The start-boost button is a timed window driven by Invoke calls from
 * EnableStartPowerupButton and DisableStartPowerupButton, and UseItemFiredStartPowerup classifies
 * the press as early, on time or late.
 */
using QuaraVio.ActionProcessing;
using QuaraVio.Contracts;
using QuaraVio.Contracts.Trace;
using QuaraVio.Contracts.UI;
using QuaraVio.Core;
using QuaraVio.Core.Audio.Events;
using QuaraVio.Core.Effects;
using QuaraVio.Core.EventAggregator;
using QuaraVio.Core.EventAggregator.Events;
using QuaraVio.Core.Interfaces;
using QuaraVio.Core.NotifyPropertyChanged;
using QuaraVio.Core.Map;
using QuaraVio.Core.SubActions;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.GameInput;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using DeltaDNA;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using QuaraVio.ObmeZaWTCore.Controllers;

namespace QuaraVio.NitroChimpWT
{
	[AddComponentMenu("NitroChimpWT/UI/HUD ViewModel")]
	public class GameHudViewModel : BaseBehaviour
	{
		#region Private attributes

		/// <summary>
		/// Set in Awake and cleared in OnDestroy; the most recently awakened component is the one
		/// exposed through Instance.
		/// </summary>
		private static GameHudViewModel instance;

		/// <summary>
		/// Snapshot of the experience row the bar animation is currently filling, taken before
		/// rewards change the profile; Update moves it forward each time the animated value crosses
		/// its maximum.
		/// </summary>
		private ExperienceRow cachedCurrentExperienceRow;

		/// <summary>
		/// Row below the cached current row; its MaxExperienceValue is the zero point of the
		/// progress bar in PreviousPlayerExpValueProgress.
		/// </summary>
		private ExperienceRow cachedPreviousExperienceRow;

		/// <summary>
		/// Opened by EnableStartPowerupButtonDelayed only when the level cache holds race pickups,
		/// and closed after any press or when the window expires.
		/// </summary>
		private bool canPressStartPowerupButton;
		private int currentCountdownValue;
		private IDialogBox dialogBox;
		/// <summary>
		/// Amount added to the animated experience value on each Update frame, chosen in
		/// ShowAddExperienceReward.
		/// </summary>
		private float experienceAdd;
		private bool finishedExperienceAdd;
		private LevelManager levelManager;
		private MapLevelInfo mapLevelInfo;
		private bool mapPointIsVictory;
		private bool menuOptionVisible;
		/// <summary>
		/// Set by SetLateButtonDelayed once the in-time part of the window has passed; a press
		/// after that point is classified as too late.
		/// </summary>
		private bool pressedlate;

		/// <summary>
		/// Records that the start-boost button was pressed at all; once set, EnableRightTiming no
		/// longer opens the in-time window.
		/// </summary>
		private bool pressedStartPowerupButton;
		/// <summary>
		/// True between EnableRightTiming and SetLateButtonDelayed, provided no press happened
		/// first.
		/// </summary>
		private bool pressedStartPowerupButtonInTime;
		/// <summary>
		/// Experience value shown by the bar; it starts at the profile's pre-reward experience and
		/// is stepped up in Update.
		/// </summary>
		private float previousPlayerExpValue;
		private ProfileExperienceManager profileExperienceManager;
		private ProfileManager profileManager;
		/// <summary>
		/// True from RaceFinished until RaceStarted; gates the experience animation, map unlocks,
		/// cup calculation and the energy charge in Restart.
		/// </summary>
		private bool raceFinished;
		private IRaceRewardsController raceRewardsController;
		private bool showCountdownUI;
		/// <summary>
		/// Handle of the scheduled ShowAddExperienceReward call, kept so that Restart and OnDestroy
		/// can stop it.
		/// </summary>
		private TimeEvent showExperienceAddEvent;
		/// <summary>
		/// While true and the other Update conditions hold, each frame steps the experience bar.
		/// </summary>
		private bool startAddExperience;
		/// <summary>
		/// Experience still to animate. It is set from FinalExperienceAdd in CalculateResults and
		/// reduced by experienceAdd every frame.
		/// </summary>
		public float totalReward;
		private bool enemyDown = false;
		public bool startBoostButtonUsed = false;

		private bool playerDown = false;
		private bool playerWasHit = false;
		private string enemyName;
		private string enemyNameHitMe;
		private string killText;
		private string killMeText;
		private CrashDetail killCrashDetail;
		private TrackController trackController;

		/// <summary>
		/// These three flags drive the early, on-time and late start-boost labels; usedButtonLate
		/// is exposed as NotUsedStartButton.
		/// </summary>
		private bool usedButtonEarly = false;
		private bool usedButtonInTime = false;
		private bool usedButtonLate = false;
		private bool raceTimeRunningOut;
		private float addedTimeAttackTime;
		/// <summary>
		/// Whether the player had already won this event, captured at race load and on restart,
		/// before the race's own result updates the event profile; reward formulas read this value.
		/// </summary>
		private bool wonEvent;
		/// <summary>
		/// Player level captured at race load, race start and restart, so the coin payout uses the
		/// level the race began at even if rewards level the player up.
		/// </summary>
		private int levelAtRaceStart;
		private ILevelLoaderCache levelLoaderCache;
		private ISocial social;
		/// <summary>
		/// Last start-boost classification, such as "Nailed it" or "Not Used"; it is only written
		/// here.
		/// </summary>
		private string startBoostResult;
		private bool gamePaused;
		/// <summary>
		/// Rows for the single-race results table, rebuilt by CalculateResults;
		/// FillRaceResultsWithtTournamentEventResults appends to it.
		/// </summary>
		public List<RaceResultItem> raceResults = new List<RaceResultItem>();
		private List<RaceResultItem> tournamentResults = new List<RaceResultItem>();
		
		#endregion Private attributes

		#region Constructor

		/// <summary>
		/// Setup happens in Awake, not here.
		/// </summary>
		public GameHudViewModel()
		{
		}

		#endregion Constructor

		#region Public properties

		public static GameHudViewModel Instance { get { return instance; } }

		public int Index { private get; set; }
		public bool DebugItemSelected { get; set; }

		/// <summary>
		/// Stays null while the container cannot resolve the cache, and resolution is retried on
		/// every later access.
		/// </summary>
		public ILevelLoaderCache LevelLoaderCache
		{
			get
			{
				if (levelLoaderCache == null && Quavarel.CanResolve<ILevelLoaderCache>())
				{
					levelLoaderCache = Quavarel.Resolve<ILevelLoaderCache>();
				}

				return levelLoaderCache;
			}
		}

		public ExperienceRow CachedCurrentExperienceRow
		{
			get { return cachedCurrentExperienceRow; }
			private set { cachedCurrentExperienceRow = value; }
		}

		public ExperienceRow CachedNextExperienceRow { get; private set; }

		public bool UserLeveledUp { get; set; }

		public bool RaceTimeRunningOut
		{
			get { return raceTimeRunningOut; }
			set
			{
				raceTimeRunningOut = value;
				OnPropertyChanged("RaceTimeRunningOut");
			}
		}

		/// <summary>
		/// Defaults to true when no ProfileManager resolves. Otherwise it loads the current event's
		/// profile as a side effect and reports whether the recorded event position is first.
		/// </summary>
		public bool AlreadyWonEvent
		{
			get
			{
				bool alreadyWonEvent = true;
				if (ProfileManager != null)
				{
					// LevelManager and its CurrentEvent are dereferenced without checks, so both
					// must exist whenever a ProfileManager does.
					ProfileManager.LoadCurrentEventProfile(LevelManager.CurrentEvent.ProfileId, false);
					alreadyWonEvent = ProfileManager.CurrentRaceEventProfile.PlayerEventResult.EventPosition == 1;
				}

				return alreadyWonEvent;
			}
		}

		/// <summary>
		/// True only while the player vehicle is racing and its race-start sub-action queue still
		/// holds actions; any missing link in the chain yields false.
		/// </summary>
		public bool CanPressConsumablePowerupButton
		{
			get
			{
				return TrackController != null &&
					  TrackController.PlayerVehicle != null &&
					  TrackController.PlayerVehicle.IsRacing &&
					  TrackController.PlayerVehicle.RaceStartPowerupSubActionManager != null &&
					  TrackController.PlayerVehicle.RaceStartPowerupSubActionManager.IsQueueWithActions;

			}
		}



		public bool CanPressStartPowerupButton
		{
			get { return canPressStartPowerupButton; }
			private set
			{
				canPressStartPowerupButton = value;
				OnPropertyChanged("CanPressStartPowerupButton");
			}
		}

		/// <summary>
		/// Returns 0 whenever the button cannot be pressed, which also keeps the sub-action manager
		/// from being dereferenced when it is null.
		/// </summary>
		public int ConsumablePowerupQuantity
		{
			get
			{
				return CanPressConsumablePowerupButton == false ?
						   0 :
						   TrackController.PlayerVehicle.RaceStartPowerupSubActionManager.CurrentSubActionActiveRemainingCount;
			}
		}

		public bool EnemyDown
		{
			get { return enemyDown; }
			set
			{
				enemyDown = value;
				OnPropertyChanged("EnemyDown");
			}
		}
		/// <summary>
		/// Unlike EnemyDown, this setter raises no change notification.
		/// </summary>
		public bool PlayerDown
		{
			get { return playerDown; }
			set { playerDown = value; }
		}

		/// <summary>
		/// Setting this raises "PlayerWasHit" so bound hit indicators refresh.
		/// </summary>
		public bool PlayerWasHit
		{
			get{ return playerWasHit; }
			set
			{ 
				playerWasHit = value;
				OnPropertyChanged ("PlayerWasHit");
			}
		}
		public string EnemyName
		{
			get{ return enemyName; }
			set{ enemyName = value; }
		}

		public string EnemyNameHitMe
		{
			get{ return enemyNameHitMe; }
			set{ enemyNameHitMe = value; }
		}

		public string KillText
		{ 
			get{ return killText; }
			set
			{ 
				killText = value; 
				OnPropertyChanged ("KillText");
			}
		}

		public string KillMeText
		{
			get { return killMeText; }
			set { killMeText = value; }
		}

		public List<CrashDetail> CrashInfoList { get; set; }

		public CrashDetail KillCrashDetail
		{
			get{ return killCrashDetail; }
			set{ killCrashDetail = value; }
		}

		public int CurrentCountdownValue
		{
			get { return currentCountdownValue; }
			set { currentCountdownValue = value; }
		}

		/// <summary>
		/// Reads TrackController.PlayerVehicle directly, so it is only valid while a track and
		/// player vehicle are resolved.
		/// </summary>
		public int CurrentGear
		{
			get { return TrackController.PlayerVehicle.CurrentGear; }
		}

		/// <summary>
		/// Returns 0 and logs a warning when the experience manager or its current row is missing.
		/// </summary>
		public int CurrentLevel
		{
			get
			{
				int currentLevel = 0;
				if (ProfileExperienceManager != null &&
				    ProfileExperienceManager.CurrentExperienceRow != null)
				{
					currentLevel = ProfileExperienceManager.CurrentExperienceRow.Level;
				}
				else
				{
					Quavarel.LogWarning("Omega: Error retrieving level data");
				}

				return currentLevel;
			}
		}

		/// <summary>
		/// Builds the label shown for the event. Inside a tournament it is the tournament code plus
		/// a 1-based race number, for example CurrentEventIndex 1 on code "T1" gives "T1.2".
		/// Special or daily tournaments use the tournament name instead of the code. Outside
		/// tournaments it is the plain event code.
		/// </summary>
		public string CurrentEventCode
		{
			get
			{
				string eventCode = string.Empty;
				if (LevelManager != null &&
					LevelManager.CurrentTournamentEvent != null && LevelManager.TournamentResultsController != null)
				{
					int eventDisplayIndex = LevelManager.TournamentResultsController.CurrentEventIndex + 1; 
					string eventCodePartOne = LevelManager.CurrentTournamentEvent.EventCode;
					if (LevelManager.CurrentTournamentEvent.IsSpecialOrDailyTournament)
					{
						// The levelManager field is already filled by the LevelManager getter in
						// the enclosing condition.
						EndgameTournamentEvent tournamentEventInfo = levelManager.CurrentTournamentEvent as EndgameTournamentEvent;
						if (tournamentEventInfo != null)
						{
							eventCodePartOne = tournamentEventInfo.Name;
							// After the last race of a special tournament, the display number is
							// the definition count; for example, with 4 definitions and
							// PreviousEventIndex 3 the label ends in ".4".
							if (LevelManager.TournamentResultsController.PreviousEventIndex == tournamentEventInfo.TournamentEventDefinitions.Length - 1)
							{
								eventDisplayIndex = tournamentEventInfo.TournamentEventDefinitions.Length;
							}
						}
					}
					else
					{
					    // Same rule for regular tournaments, using the race event count.
					    if (LevelManager.TournamentResultsController.PreviousEventIndex == LevelManager.CurrentTournamentEvent.RaceEvents.Length - 1)
					    {
                             eventDisplayIndex = LevelManager.CurrentTournamentEvent.RaceEvents.Length;
					    }
					}


					// A display index of zero or less leaves only the code part.
					eventCode = eventDisplayIndex > 0 ? string.Format("{0}.{1}", eventCodePartOne, eventDisplayIndex) : eventCodePartOne;
				}
				else
				{
					// Outside tournaments, LevelManager and CurrentEvent are assumed to exist.
					eventCode = LevelManager.CurrentEvent.EventCode;
				}

				return eventCode;
			}
		}

		/// <summary>
		/// Hard-currency amount granted by the cap of the player's current experience row, or 0
		/// when the row or the cap is missing.
		/// </summary>
		public float CurrentLevelHardCurrencyReward
		{
			get
			{
				float reward = 0;
				if (ProfileExperienceManager != null &&
				    ProfileExperienceManager.CurrentExperienceRow != null)
				{
					var capMoney = ProfileExperienceManager.CurrentExperienceRow.GetCapByResourceID(CurrencyType.HardCurrency.ToString());
					if (capMoney != null)
					{
						reward = capMoney.ValueToAdd;
					}
				}

				return reward;
			}
		}

		public IDialogBox DialogBox
		{
			get
			{
				if (dialogBox == null && Quavarel.CanResolve<IDialogBox>())
				{
					dialogBox = Quavarel.Resolve<IDialogBox>();
				}

				return dialogBox;
			}
		}

		/// <summary>
		/// True when the level loader cache holds a current tournament event; each link of the
		/// chain is null-checked.
		/// </summary>
		public bool EnteredTournament
		{
			get
			{
				bool joinedTournament = false;
				if (LevelManager != null &&
					LevelManager.LevelLoaderCache != null &&
					LevelManager.LevelLoaderCache.CurrentTournamentEvent != null)
				{
					joinedTournament = LevelManager.LevelLoaderCache.CurrentTournamentEvent != null;
				}
				return joinedTournament;
			}
		}

		/// <summary>
		/// Additionally requires that tournament to be special or daily.
		/// </summary>
		public bool EnteredSpecialTournament
		{
			get
			{
				bool joinedSpecialTournament = false;
				if (LevelManager != null &&
					LevelManager.LevelLoaderCache != null &&
					LevelManager.LevelLoaderCache.CurrentTournamentEvent != null &&
					LevelManager.LevelLoaderCache.CurrentTournamentEvent.IsSpecialOrDailyTournament)
				{
					joinedSpecialTournament = true;
				}
				return joinedSpecialTournament;
			}
		}

		/// <summary>
		/// Race count of the tournament in the level cache, or 0 outside tournaments.
		/// </summary>
		public int TournamentMaxRaceCount
		{
			get
			{
				int totalRaceCount = 0;
				if (LevelManager != null &&
					LevelManager.LevelLoaderCache != null &&
					LevelManager.LevelLoaderCache.CurrentTournamentEvent != null)
				{
					totalRaceCount = LevelManager.LevelLoaderCache.CurrentTournamentEvent.RaceEvents.Length;
				}
				return totalRaceCount;
			}
		}

		public int TournamentCurrentRaceNumber
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// Soft-currency payout for the race. Outside the tutorial it comes from the balance table
		/// for levelAtRaceStart, the final position and wonEvent. In the tutorial, the event's cash
		/// reward is paid only while the "c2.TutorialFinished" preference is still 0. The debug
		/// multiplier applies next, with values of zero or below treated as 1, and coins collected
		/// on track are added last. For example, a base of 200 with multiplier 1.5 and 20 picked-up
		/// coins gives 320.
		/// </summary>
		public float CashReward
		{
			get
			{
				float cash = 0;
				if (ProfileManager != null &&
					ProfileManager.CurrentPlayerProfile != null &&
					TrackController != null &&
					TrackController.PlayerTrackVehicle != null)
				{
					cash = 0;
					if(LevelManager.CurrentEvent.EventType != TrackEventType.Tutorial)
					{
						// Uses the level and won-event state captured at race load so the payout
						// matches the race's starting conditions.
						cash = GlobalBalanceDataManager.GetCoinPayoutRewardForRace(levelAtRaceStart, TrackController.PlayerTrackVehicle.RacePosition, wonEvent);
					}
					else if (PlayerPrefs.GetInt("c2.TutorialFinished", 0) == 0)
					{
						cash = LevelManager.CurrentEvent.CashReward;
					}

					//apply event multiplier
					if (SROptions.Current != null)
					{
						//multiply baseValue by SoftCurrencyMultiplier SR option value
						float currencyMultiplier = (float)SROptions.Current.SoftCurrencyMultiplier;
						if (currencyMultiplier <= 0)
						{
							currencyMultiplier = 1.0f;
						}
						cash *= currencyMultiplier;
					}

					//add any money picked up during the race
					if (TrackController.PlayerVehicle != null)
					{
						cash += TrackController.PlayerVehicle.PickedUpCoins;
					}
				}
				return cash;
			}
		}

		/// <summary>
		/// Rounds the controller's float amount up, so 12.1 shows as 13.
		/// </summary>
		public int FinalCashAdd
		{
			get { return Mathf.CeilToInt(RaceRewardsController.FinalCashAdd); }
		}

		/// <summary>
		/// Base track experience, scaled on a loss; for example, a reward of 100 with
		/// ExpPercentageOnLoss 0.25 yields 25. TrackInfo must be available.
		/// </summary>
		public float ExperienceReward
		{
			get
			{
				float experienceReward = TrackInfo.ExperienceReward;
				if (IsVictory == false)
				{
					experienceReward *= TrackInfo.ExpPercentageOnLoss;
				}
				return experienceReward;
			}
		}

		/// <summary>
		/// Inside a tournament the tournament results controller supplies the amount; otherwise the
		/// race rewards controller does. Both are rounded up.
		/// </summary>
		public int FinalExperienceAdd
		{
			get
			{
				// LevelManager must resolve, and in tournaments so must its
				// TournamentResultsController.
				if (LevelManager.CurrentTournamentEvent != null)
				{
					return Mathf.CeilToInt(LevelManager.TournamentResultsController.FinalExperienceAdd);
				}
				else
				{
					return Mathf.CeilToInt(RaceRewardsController.FinalExperienceAdd);
				}
			}
		}

		public bool FinishedExperienceAdd
		{
			get { return finishedExperienceAdd; }
			set
			{
				finishedExperienceAdd = value;
				OnPropertyChanged("FinishedExperienceAdd");
			}
		}

		/// <summary>
		/// Player's overall tournament position, or 0 when no tournament is entered or the
		/// controller is missing.
		/// </summary>
		public int TournamentPosition
		{
			get
			{
				int tournamentPosition = 0;
				if (EnteredTournament &&
				    LevelManager != null &&
				    LevelManager.TournamentResultsController != null)
				{
					tournamentPosition = LevelManager.TournamentResultsController.PlayerTournamentResults.EventPosition;
				}

				return tournamentPosition;
			}
		}

		public bool GotTournamentSecond
		{
			get { return TournamentPosition == 2; }
		}

		public bool GotTournamentThird
		{
			get { return TournamentPosition == 3; }
		}

		/// <summary>
		/// Because 0 means no tournament, this is false outside tournaments.
		/// </summary>
		public bool GotTournamentUnderThird
		{
			get { return TournamentPosition > 3; }
		}

		/// <summary>
		/// Reports the controller's WonTournament flag rather than a separate bronze check.
		/// </summary>
		public bool GotTournamentBronzeCup
		{
			get
			{
				bool hasBronzeCup = false;
				if (EnteredTournament &&
				    LevelManager != null &&
				    LevelManager.TournamentResultsController != null)
				{
					hasBronzeCup = LevelManager.TournamentResultsController.WonTournament;
				}

				return hasBronzeCup;
			}
		}

		public bool GotTournamentGoldCup
		{
			get
			{
				bool hasGoldCup = false;
				if (EnteredTournament &&
				    LevelManager != null &&
				    LevelManager.TournamentResultsController != null)
				{
					hasGoldCup = LevelManager.TournamentResultsController.IsGoldCup;
				}

				return hasGoldCup;
			}
		}

		public bool GotTournamentSilverCup
		{
			get
			{
				bool hasSilverCup = false;
				if (EnteredTournament &&
				    LevelManager != null &&
				    LevelManager.TournamentResultsController != null)
				{
					hasSilverCup = LevelManager.TournamentResultsController.IsSilverCup;
				}

				return hasSilverCup;
			}
		}

		/// <summary>
		/// The medal flags read false until a race rewards controller exists.
		/// </summary>
		public bool HasBronceMedal
		{
			get { return RaceRewardsController != null ? RaceRewardsController.HasBronceMedal : false; }
		}

		public bool HasGoldMedal
		{
			get { return RaceRewardsController != null ? RaceRewardsController.HasGoldMedal : false; }
		}

		public bool HasSilverMedal
		{
			get { return RaceRewardsController != null ? RaceRewardsController.HasSilverMedal : false; }
		}

		public bool AlreadyHadBronceMedal
		{
			get { return RaceRewardsController != null ? RaceRewardsController.AlreadyHadBronceMedal : false; }
		}

		public bool AlreadyHadSilverMedal
		{
			get { return RaceRewardsController != null ? RaceRewardsController.AlreadyHadSilverMedal : false; }
		}

		public bool AlreadyHadGoldMedal
		{
			get { return RaceRewardsController != null ? RaceRewardsController.AlreadyHadGoldMedal : false; }
		}

		public bool IsNewRecord
		{
			get { return RaceRewardsController != null ? RaceRewardsController.IsNewRecord : false; }
		}

		/// <summary>
		/// Only StyleCup events are scored by stunt points.
		/// </summary>
		public bool IsScoreBasedEvent
		{
			get { return TrackInfo != null ? TrackInfo.EventType == TrackEventType.StyleCup : false; }
		}

		public bool IsShowingTournamentResults { get; set; }

		/// <summary>
		/// Speed events are those neither time attack nor score based; without track info this is
		/// false.
		/// </summary>
		public bool IsSpeedEvent
		{
			get { return TrackInfo != null ? IsTimeAttackEvent == false && IsScoreBasedEvent == false : false; }
		}

		/// <summary>
		/// The Boost stage of the tutorial is treated as a time attack, so the countdown time is
		/// shown for it.
		/// </summary>
		public bool IsTimeAttackEvent
		{
			get { return TrackInfo != null ? TrackInfo.EventType == TrackEventType.TimeAttack || (TrackInfo.EventType == TrackEventType.Tutorial && TrackInfo.TutorialStage == TutorialStageType.Boost) : false; }
		}

		public bool IsTutorial
		{ get { return TrackInfo == null ? false : TrackInfo.EventType == TrackEventType.Tutorial; } }

		public bool IsTournamentHighScore
		{
			get
			{
				bool isHighScore = false;
				if (EnteredTournament &&
				    LevelManager != null &&
				    LevelManager.TournamentResultsController != null)
				{
					isHighScore = LevelManager.TournamentResultsController.IsTournamentHighScore;
				}

				return isHighScore;
			}
		}

		public bool IsVictory
		{
			get { return RaceRewardsController != null ? RaceRewardsController.IsVictory : false; }
		}

		/// <summary>
		/// With no track or player vehicle this reports true, which makes IsPositionUnderThird
		/// false in that state.
		/// </summary>
		public bool IsSecondPlace
		{
			get { return TrackController == null || TrackController.PlayerTrackVehicle == null ? true : TrackController.PlayerTrackVehicle.RacePosition == 2; }
		}

		public bool IsThirdPlace
		{
			get { return TrackController == null || TrackController.PlayerTrackVehicle == null ? true : TrackController.PlayerTrackVehicle.RacePosition == 3; }
		}

		/// <summary>
		/// -1 marks that no track or player vehicle is available.
		/// </summary>
		public int RacePosition { get { return TrackController != null && TrackController.PlayerTrackVehicle != null ? TrackController.PlayerTrackVehicle.RacePosition : -1; } }

		/// <summary>
		/// True for fourth place and below, derived from the three podium checks.
		/// </summary>
		public bool IsPositionUnderThird
		{
			get { return !IsVictory && !IsSecondPlace && !IsThirdPlace; }
		}

		public bool LevelExperienceReached { get; set; }

		/// <summary>
		/// In tournaments the event name is shown; otherwise the rewards controller's level name,
		/// or an empty string when there is no controller.
		/// </summary>
		public string LevelName
		{
			get
			{
				string levelName = string.Empty;
				if (LoadingTournament == false)
				{
					if (RaceRewardsController != null)
					{
						levelName = RaceRewardsController.LevelName;
					}
				}
				else
				{
					levelName = TournamentEventName;
				}

				return levelName;
			}
		}

		/// <summary>
		/// Reads the loading-tournament flag from the level cache; false when the manager or cache
		/// is missing.
		/// </summary>
		public bool LoadingTournament
		{
			get
			{
				bool loadingTournament = false;
				if (LevelManager != null && 
					LevelManager.LevelLoaderCache != null)
				{
					loadingTournament = LevelManager.LevelLoaderCache.LoadingTournament;
				}
				return loadingTournament;
			}
		}

		/// <summary>
		/// Lazily resolved map info, used to mark the map point complete and to queue adjacent
		/// unlocks.
		/// </summary>
		public MapLevelInfo MapLevelInfo
		{
			get
			{
				if (mapLevelInfo == null && Quavarel.CanResolve<MapLevelInfo>())
				{
					mapLevelInfo = Quavarel.Resolve<MapLevelInfo>();
				}

				return mapLevelInfo;
			}
		}

		public bool MenuOptionVisible
		{
			get { return menuOptionVisible; }
			set
			{
				menuOptionVisible = value;
				OnPropertyChanged("MenuOptionVisible");
			}
		}

		/// <summary>
		/// Same as CurrentLevelHardCurrencyReward but for the next experience row, so 0 at the top
		/// level.
		/// </summary>
		public float NextLevelHardCurrencyReward
		{
			get
			{
				float reward = 0;
				if (ProfileExperienceManager != null &&
				    ProfileExperienceManager.NextExperienceRow != null)
				{
					var capMoney = ProfileExperienceManager.NextExperienceRow.GetCapByResourceID(CurrencyType.HardCurrency.ToString());
					if (capMoney != null)
					{
						reward = capMoney.ValueToAdd;
					}
				}

				return reward;
			}
		}

		/// <summary>
		/// Backed by usedButtonLate; UseItemFiredStartPowerup sets it for a late press, and
		/// HideStartBoostLabels clears it.
		/// </summary>
		public bool NotUsedStartButton
		{
			get { return usedButtonLate; }
			private set
			{
				usedButtonLate = value;
				OnPropertyChanged("NotUsedStartButton");
			}
		}

		public PickupEffectType PickupItemGeneratorType { get; set; }

		/// <summary>
		/// Time attack events show the best countdown time instead of the best race time.
		/// </summary>
		public string PlayerBestRaceTime
		{
			get { return !IsTimeAttackEvent ? RaceRewardsController.PlayerBestRaceTime : RaceRewardsController.PlayerBestCountdownTime; }
		}

		public string PlayerBestTotalStuntScore
		{
			get { return RaceRewardsController.PlayerBestTotalStuntScore; }
		}

		public ICharacterDefinition PlayerCharacterDefinition
		{
			get { return RaceRewardsController.PlayerCharacterDefinition; }
		}

		/// <summary>
		/// Time attack events report the track's countdown time rather than the player's elapsed
		/// race time.
		/// </summary>
		public DateTime PlayerRaceTime
		{
			get { return !IsTimeAttackEvent ? RaceRewardsController.PlayerRaceTime : TrackController.CountdownTime; }
		}

		public float PlayerTotalStuntScore
		{
			get { return TricksController.PlayerTrickAction.TotalStuntScore; }
		}

		public float PreviousPlayerExpValue
		{
			get { return previousPlayerExpValue; }
			private set { previousPlayerExpValue = value; }
		}

		/// <summary>
		/// Fraction of the bar between the previous row maximum and the cached current row maximum.
		/// For example, with maxima 1000 and 1500 and a value of 1200, the result is 200 / 500 =
		/// 0.4. With no next row, the player is at the top level and the bar is full at 1. Missing
		/// rows give 0.
		/// </summary>
		public float PreviousPlayerExpValueProgress
		{
			get
			{
				float expProgress = 0;
				if (CachedNextExperienceRow == null)
				{
					expProgress = 1f;
				}
				else if (CachedCurrentExperienceRow != null && cachedPreviousExperienceRow != null && ProfileExperienceManager != null && ProfileExperienceManager.PreviousExperienceRow != null)
				{
					float minExperience = cachedPreviousExperienceRow.MaxExperienceValue;
					float value = PreviousPlayerExpValue - minExperience;
					float maxValue = CachedCurrentExperienceRow.MaxExperienceValue - minExperience;
					expProgress = value / maxValue;
				}

				return expProgress;
			}
		}

		public IList<RaceResultItem> RaceResults { get { return raceResults; } }

		/// <summary>
		/// Created once through the LevelManager factory and then reused; LevelManager must resolve
		/// on first access.
		/// </summary>
		public IRaceRewardsController RaceRewardsController
		{
			get
			{
				if (raceRewardsController == null)
				{
					raceRewardsController = LevelManager.FactoryRaceRewardsController();
				}

				return raceRewardsController;
			}
		}

		/// <summary>
		/// Powerup type chosen before the race, or 0 when nothing is selected.
		/// </summary>
		public int SelectedConsumableType
		{
			get
			{
				int powerupType = 0;
				if (LevelManager != null && LevelManager.LevelLoaderCache != null && LevelManager.LevelLoaderCache.SelectedPowerup != null)
				{
					powerupType = LevelManager.LevelLoaderCache.SelectedPowerup.PowerupType;
				}
				return powerupType;
			}
		}

		public bool ShowCountdownUI
		{
			get { return showCountdownUI; }
			set
			{
				showCountdownUI = value;
				OnPropertyChanged("ShowCountdownUI");
			}
		}

		public float TournamentBestScore
		{
			get
			{
				float bestTournamentScore = 0;
				if (EnteredTournament &&
				    LevelManager != null &&
				    LevelManager.TournamentResultsController != null)
				{
					bestTournamentScore = LevelManager.TournamentResultsController.BestTournamentScore;
				}

				return bestTournamentScore;
			}
		}

		/// <summary>
		/// Tournament cash rounded up, or 0 outside tournaments.
		/// </summary>
		public int TournamentCashAdd
		{
			get
			{
				float baseReward = 0;
				if (EnteredTournament &&
				    LevelManager != null &&
				    LevelManager.TournamentResultsController != null)
				{
					baseReward = LevelManager.TournamentResultsController.FinalCashAdd;
				}

				return Mathf.CeilToInt(baseReward);
			}
		}

		/// <summary>
		/// Unlike TournamentCashAdd this has no guard, so it needs a TournamentResultsController.
		/// The soft-currency multiplier is applied with the same rule as in CashReward.
		/// </summary>
		public float TournamentCashReward
		{
			get
			{
				float baseReward = LevelManager.TournamentResultsController.FinalCashAdd;

				//apply event multiplier
				if (SROptions.Current != null)
				{
					//multiply baseValue by SoftCurrencyMultiplier SR option value
					float currencyMultiplier = (float)SROptions.Current.SoftCurrencyMultiplier;
					if (currencyMultiplier <= 0)
					{
						currencyMultiplier = 1.0f;
					}
					baseReward *= currencyMultiplier;
				}

				return baseReward;
			}
		}
		
		/// <summary>
		/// Hard currency is granted only for a victory in an event not won before. The
		/// hard-currency multiplier applies, again with values of zero or below treated as 1; for
		/// example, 10 with multiplier 2 gives 20.
		/// </summary>
		public float CoinsReward
		{
			get
			{
				float baseReward = 0;
				if (IsVictory)
				{
					if(wonEvent == false)
					{
						baseReward = TrackInfo.HardCurrencyReward;
						
						//apply event multiplier
						if (SROptions.Current != null)
						{
							//multiply baseValue by HardCurrencyMultiplier SR option value
							float currencyMultiplier = (float)SROptions.Current.HardCurrencyMultiplier;
							if (currencyMultiplier <= 0)
							{
								currencyMultiplier = 1.0f;
							}
							baseReward *= currencyMultiplier;
						}
					}
				}

				return baseReward;
			}
		}

		public float CoinsAdd
		{
			get {
				return 0;
			}
		}

		public float TournamentCoinsAdd
		{
			get
			{
				return 0;
			}
		}
		
		/// <summary>
		/// Tournament hard currency from the results controller, scaled by the hard-currency
		/// multiplier; 0 outside tournaments.
		/// </summary>
		public float TournamentCoinsReward
		{
			get
			{
				float baseReward = 0;
				if (EnteredTournament &&
				    LevelManager != null &&
				    LevelManager.TournamentResultsController != null)
				{
					baseReward = LevelManager.TournamentResultsController.FinalCoinsReward;
					if (SROptions.Current != null)
					{
						//multiply baseValue by HardCurrencyMultiplier SR option value
						float currencyMultiplier = (float)SROptions.Current.HardCurrencyMultiplier;
						if (currencyMultiplier <= 0)
						{
							currencyMultiplier = 1.0f;
						}

						baseReward *= currencyMultiplier;
					}

				}

				return baseReward;
			}
		}

		/// <summary>
		/// Returns the current event's name, not the tournament's name; TournamentName supplies the
		/// latter.
		/// </summary>
		public string TournamentEventName
		{
			get { return LevelManager.CurrentEvent.Name; }
		}

		public int TournamentExperienceAdd
		{
			get
			{
				float baseReward = 0;
				if (EnteredTournament &&
				    LevelManager != null &&
				    LevelManager.TournamentResultsController != null)
				{
					baseReward = LevelManager.TournamentResultsController.FinalExperienceAdd;
				}

				return Mathf.CeilToInt(baseReward);
			}
		}

		/// <summary>
		/// Prefers the results controller's final amount. The fallback branch only runs when that
		/// controller is null, so GotTournamentBronzeCup is false there and the loss percentage is
		/// always applied; for example, a reward of 300 with 0.5 yields 150.
		/// </summary>
		public float TournamentExperienceReward
		{
			get
			{
				float baseReward = 0;
				if (LevelManager != null &&
					LevelManager.TournamentResultsController != null)
				{
					baseReward = LevelManager.TournamentResultsController.FinalExperienceAdd;
				}
				else
				if (LevelManager != null &&
					LevelManager.CurrentTournamentEvent != null)
				{
					baseReward = LevelManager.CurrentTournamentEvent.ExperienceReward;
					if (GotTournamentBronzeCup == false)
					{
						baseReward *= LevelManager.CurrentTournamentEvent.ExpPercentageOnLoss;
					}
				}

				return baseReward;
			}
		}

		/// <summary>
		/// Player's tournament score, or 0 outside tournaments.
		/// </summary>
		public float TournamentFinalScore
		{
			get
			{
				float finalScore = 0;
				if (EnteredTournament &&
				    LevelManager != null &&
				    LevelManager.TournamentResultsController != null)
				{
					finalScore = LevelManager.TournamentResultsController.PlayerTournamentScore;
				}

				return finalScore;
			}
		}

		public string TournamentName
		{
			get
			{
				string eventName = string.Empty;
				if (LevelManager.CurrentTournamentEvent != null)
				{
					eventName = LevelManager.CurrentTournamentEvent.Name;
				}

				return eventName;
			}
		}

		public List<RaceResultItem> TournamentResults
		{
			get { return tournamentResults; }
		}

		/// <summary>
		/// Re-resolves whenever the cached controller is missing or disposed. On a successful
		/// resolve it removes and re-adds the TargetPropertyChanged handler so that only one
		/// subscription exists. It then asks the controller to broadcast its properties, so bound
		/// views refresh. A disposed or unresolvable controller leaves the result null.
		/// </summary>
		public TrackController TrackController
		{
			get
			{
				if (trackController == null || (trackController != null && trackController.IsDisposed))
				{
					if(Quavarel.CanResolve<TrackController>())
					{
						trackController = Quavarel.Resolve<TrackController>();
						if(trackController != null && trackController.IsDisposed == false)
						{
							Quavarel.EventAggregator.GetEvent<PropertyChangedEvent>().Unsubscribe(TargetPropertyChanged);
							Quavarel.EventAggregator.GetEvent<PropertyChangedEvent>().Subscribe(TargetPropertyChanged);
							trackController.NotifyPropertyChanged ();
						}
						else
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
		/// Track data comes through the rewards controller, so it is null until that controller
		/// exists.
		/// </summary>
		public Track TrackInfo
		{
			get { return RaceRewardsController != null ? RaceRewardsController.TrackInfo : null; }
		}

		/// <summary>
		/// No null guard, so it requires the rewards controller.
		/// </summary>
		public ITricksController TricksController
		{
			get { return RaceRewardsController.TricksController; }
		}

		public bool UsedStartButtonAtTime
		{
			get { return usedButtonInTime; }
			private set
			{
				usedButtonInTime = value;
				OnPropertyChanged("UsedStartButtonAtTime");
			}
		}

		public bool UsedStartButtonEarly
		{
			get { return usedButtonEarly; }
			private set
			{
				usedButtonEarly = value;
				OnPropertyChanged("UsedStartButtonEarly");
			}
		}

		/// <summary>
		/// Reads the player's steering-button setting; false when the profile is missing.
		/// </summary>
		public bool UseSteerButtons
		{
			get { return ProfileManager != null && ProfileManager.CurrentPlayerProfile != null && ProfileManager.CurrentPlayerProfile.Settings.UseSteeringButtons; }
		}

		public float AddedTimeAttackTime
		{
			get { return addedTimeAttackTime; }
			set
			{
				addedTimeAttackTime = value;
				OnPropertyChanged("AddedTimeAttackTime");
			}
		}

		/// <summary>
		/// Enabled either by the profile's debug value being above zero or by a Unity development
		/// build.
		/// </summary>
		public bool IsDebugEnabled
		{
			get
			{
				int debugValue = 0;
				if (ProfileManager != null)
				{
					debugValue = ProfileManager.DebugEnable;
				}
				return debugValue > 0 || Debug.isDebugBuild;
			}
		}

		public bool GamePaused
		{
			get { return gamePaused; }
			// Only Pause and UnPause drive this from inside the class; TogglePause leaves it
			// unchanged.
			protected set { gamePaused = value; OnPropertyChanged("GamePaused"); }
		}

		/// <summary>
		/// Resolves again when the cached manager is missing or disposed. When the container cannot
		/// resolve, the previously cached instance is returned as it is.
		/// </summary>
		public LevelManager LevelManager
		{
			get
			{
				if (Quavarel.CanResolve<LevelManager>())
				{
					if (levelManager == null || (levelManager != null && levelManager.IsDisposed))
					{
						levelManager = Quavarel.Resolve<LevelManager>();
					}
				}
				return levelManager;
			}
		}

		/// <summary>
		/// Cached after the first successful resolve and never re-resolved.
		/// </summary>
		public ProfileExperienceManager ProfileExperienceManager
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

		#endregion Public properties

		#region Protected methods

		/// <summary>
		/// Disabling the component keeps Update, and so the experience animation, idle until
		/// RaceFinished enables it again. Registering in the container lets other code resolve this
		/// view model.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			instance = this;
			this.enabled = false;
			Quavarel.RegisterSingleton<GameHudViewModel>(this);

			Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Subscribe(RaceStarted);
			Quavarel.EventAggregator.GetEvent<RaceLoadedEvent>().Subscribe(RaceLoaded);
			Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Subscribe(RaceFinished);
			Quavarel.EventAggregator.GetEvent<RaceEndEvent>().Subscribe(RaceEnd);
			Quavarel.EventAggregator.GetEvent<RaceStartCountdownEvent>().Subscribe(FollowStartCountdown);
			Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(RestartCountdownUI);
			Quavarel.EventAggregator.GetEvent<TournamentFinishedEvent>().Subscribe(OnTournamentFinished);

			CrashInfoList = new List<CrashDetail> ();
			// Broadcasts the initial property values to bound views.
			NotifyPropertyChanged();
		}

		/// <summary>
		/// Snapshots the player's experience and the surrounding experience rows before rewards are
		/// applied. Reloading the table with the pre-reward value makes the manager's rows describe
		/// the old level. The animation later counts up from these cached rows. With no
		/// ProfileManager the start value is 0. Otherwise CurrentPlayerProfile must exist.
		/// </summary>
		protected virtual void CacheExperienceValues()
		{
			Quavarel.Log("<color=magenta>Caching experience values</color>");
			if (ProfileManager == null)
			{
				PreviousPlayerExpValue = 0;
			}
			else
			{
				PreviousPlayerExpValue = ProfileManager.CurrentPlayerProfile.Resources.Experience.Quantity;
				if (Application.isEditor)
				{
					Quavarel.Log(string.Format("<color=magenta>Omega: Cached exp. value: {0}</color>", PreviousPlayerExpValue));
				}

			}

			if (ProfileExperienceManager != null)
			{
				ProfileExperienceManager.ReloadProfileExperienceTable(PreviousPlayerExpValue, true);
				CachedCurrentExperienceRow = ProfileExperienceManager.CurrentExperienceRow;
				cachedPreviousExperienceRow = ProfileExperienceManager.PreviousExperienceRow;
				CachedNextExperienceRow = ProfileExperienceManager.NextExperienceRow;
				if (Application.isEditor)
				{
					Quavarel.Log(string.Format("<color=magenta>Cached exp row level: {0}</color>", CachedCurrentExperienceRow.Level));
					Quavarel.Log(string.Format("<color=magenta>Cached prev exp row level: {0}</color>", cachedPreviousExperienceRow.Level));
				}
			}
			else
			{
				if (Application.isEditor)
				{
					Quavarel.Log("<color=magenta>Profile Experience Manager null or current level row null</color>");
				}
			}
		}

		/// <summary>
		/// The cleanup is skipped when the component is already disposed, but the static instance
		/// is cleared in every case.
		/// </summary>
		protected override void OnDestroy()
		{
			if (IsDisposed == false)
			{
				// Stopping coroutines first prevents a pending UI-notification coroutine from
				// running against a destroyed component.
				StopAllCoroutines();

				canPressStartPowerupButton = false;
				pressedStartPowerupButton = false;

				Quavarel.EventAggregator.GetEvent<PropertyChangedEvent>().Unsubscribe(TargetPropertyChanged);
				Quavarel.EventAggregator.GetEvent<RaceLoadedEvent>().Unsubscribe(RaceLoaded);
				Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(RaceStarted);
				Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(RaceFinished);
				Quavarel.EventAggregator.GetEvent<RaceEndEvent>().Unsubscribe(RaceEnd);
				Quavarel.EventAggregator.GetEvent<RaceStartCountdownEvent>().Unsubscribe(FollowStartCountdown);
				Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(RestartCountdownUI);
				Quavarel.EventAggregator.GetEvent<TournamentFinishedEvent>().Unsubscribe(OnTournamentFinished);

				CachedCurrentExperienceRow = null;
				cachedPreviousExperienceRow = null;
				CachedNextExperienceRow = null;

				// Cancels a scheduled experience animation so it cannot fire after destruction.
				if (showExperienceAddEvent != null)
				{
					Quavarel.Timer.StopTimeEvent(showExperienceAddEvent);
					showExperienceAddEvent = null;
				}

				if (TrackController != null)
				{
				    if (TrackController.PlayerVehicle != null)
					{
						// Matches the subscription made in RaceLoaded.
						TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<StartPowerupActivatedEvent>().Unsubscribe(ConsumablePowerupActivated);
					}
					trackController = null;
				}
				levelManager = null;
				Quavarel.UnregisterSingleton<GameHudViewModel>();
			}
			instance = null;
			base.OnDestroy();
		}

		#endregion Protected methods

		#region Private methods

		/// <summary>
		/// Order matters here. Experience is cached (which reads the player's level row from the
		/// experience table) and the level is updated before CalculateRewardAdds changes the
		/// profile. The cached values then hold the pre-reward state that the animation starts from.
		/// </summary>
		private void CalculateResults()
		{
			CacheExperienceValues();
			//update player level for new levels
			RaceRewardsController.UpdatePlayerLevel(CurrentLevel);
			// Captures the experience total that Update animates, read before the reward
			// calculation changes the profile.
			totalReward = FinalExperienceAdd;
			
			Quavarel.Log("Results are being calculated");
			//calculate exp. rewards and update profile
			RaceRewardsController.CalculateRewardAdds(wonEvent);
			// Reloads the experience table with the post-reward experience, so the manager's rows
			// now describe the final level while the cached rows still hold the starting level.
			CalculateLevelUp();

			// Results are rebuilt from scratch each time, one row per cached track vehicle in
			// cache order.
			raceResults.Clear();
			if (TrackController != null)
			{
				List<TrackVehicle> vehicles = TrackController.TrackVehiclesCache;

				RaceResultItem tmpRacerResult = null;
				ITrickSummaryInfo trickSummary = null;
				for (int i = 0; i < vehicles.Count; i++)
				{
					RaceResultItem item = new RaceResultItem();
					item.RacerId = vehicles[i].Vehicle.CharacterDefinition.Id;
					item.RacerName = vehicles[i].Vehicle.CharacterDefinition.Name;
					item.RaceTeamName = vehicles[i].Vehicle.CharacterDefinition.RaceTeamName;
					item.RacePosition = vehicles[i].RacePosition;
					// Time attack rows show each racer's remaining countdown time instead of the
					// elapsed race time.
					item.TotalTime = TrackController.TrackInfo.EventType != TrackEventType.TimeAttack ? vehicles[i].RaceTime : vehicles[i].RaceCountdownTime;
					item.IsPlayerVehicle = TrackController.PlayerTrackVehicle == vehicles[i];
					item.IsTournamentResult = false;
					item.Index = i;
					item.Cylinders = vehicles[i].Vehicle.VehicleCylindersCategory;
					tmpRacerResult = item;

					// A racer whose race time is still DateTime.MinValue has not crossed the line.
					tmpRacerResult.FinishedRace = vehicles[i].RaceTime > DateTime.MinValue;

					if (TricksController != null)
					{
						trickSummary = TricksController.GetTrickActionForVehicle(vehicles[i].Vehicle.GetInstanceID());
						if (trickSummary != null)
						{
							// Stunt scores are formatted with thousands separators; racers that
							// did not finish get a score extrapolated by the rewards controller
							// relative to the player's vehicle.
							tmpRacerResult.TotalScore = trickSummary.TotalStuntScore.ToString("N0");
							if (tmpRacerResult.FinishedRace == false)
							{
								tmpRacerResult.TotalScore = RaceRewardsController.ExtrapolateScore(vehicles[i], TrackController.PlayerTrackVehicle, trickSummary.TotalStuntScore).ToString("N0");
							}
						}
					}

					if (RaceRewardsController != null)
					{
						// Saves the current event's profile on every loop pass, once per vehicle.
						RaceRewardsController.SaveEventProfile(LevelManager.CurrentEvent.ProfileId);
					}

					raceResults.Add(tmpRacerResult);
				}
				// Views listen for "RacerResult" to redraw the table.
				OnPropertyChanged("RacerResult");
			}
		}

		/// <summary>
		/// Handler for StartPowerupActivatedEvent on the player vehicle; the UI update is deferred
		/// through a coroutine.
		/// </summary>
		private void ConsumablePowerupActivated()
		{
			StartCoroutine(ConsumablePowerupActivatedCoroutine());
		}

		/// <summary>
		/// Waits two frames and then the end of the frame before raising the notifications, so
		/// views read the button state and quantity after those frames have run. The trailing
		/// yields only delay the end of the coroutine.
		/// </summary>
		private IEnumerator ConsumablePowerupActivatedCoroutine()
		{
			yield return 0;
			yield return 0;

			//wait until the end of the current frame before updating UI
			yield return new WaitForEndOfFrame();

			OnPropertyChanged("CanPressConsumablePowerupButton");
			OnPropertyChanged("ConsumablePowerupQuantity");

			yield return 0;
			yield return 0;
		}

		/// <summary>
		/// Closes the start-boost window. An on-time press fires the first race pickup with
		/// auto-activation on the player vehicle and publishes a pressed event with true. In any
		/// other case it records "Not Used" when the button was never pressed, publishes false and
		/// closes the window. It runs through Invoke at the end of the window, or directly from
		/// UseItemFiredStartPowerup on an on-time press.
		/// </summary>
		public void DisableStartPowerupButtonDelayed()
		{
			if (pressedStartPowerupButton == true && pressedStartPowerupButtonInTime == true)
			{
				// Index 0 is safe only because the window opens solely when RacePickups has at
				// least one entry.
				SubActionFiredArgument firedPowerup = LevelManager.LevelLoaderCache.RacePickups[0];
				if(firedPowerup != null)
				{
					firedPowerup.AutoActivate = true;
					if(TrackController != null && TrackController.PlayerVehicle != null)
					{
						TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<SubActionFiredEvent>().Publish(firedPowerup);
					}
				}
				Quavarel.EventAggregator.GetEvent<StartPowerupPressedEvent>().Publish(true);
			}
			else
			{
				if (pressedStartPowerupButton == false)
				{
					startBoostResult = "Not Used";
				}

				Quavarel.EventAggregator.GetEvent<StartPowerupPressedEvent>().Publish(false);
				CanPressStartPowerupButton = false;
			}
		}

		/// <summary>
		/// Opens the in-time part of the window only if no press has happened yet, so an early
		/// press keeps its early classification.
		/// </summary>
		private void EnableRightTiming()
		{
			if (pressedStartPowerupButton == false)
			{
				pressedStartPowerupButtonInTime = true;
			}
		}

		/// <summary>
		/// Opens the start-boost window when the level cache holds race pickups; any missing
		/// manager, cache or pickup array logs and returns with the window unchanged. The vehicle
		/// checks that follow only log and return, so they do not alter CanPressStartPowerupButton.
		/// </summary>
		private void EnableStartPowerupButtonDelayed()
		{
			if (LevelManager == null)
			{
				Quavarel.Log("[DebugCheck]LevelManager == null");
				return;
			}
			if (LevelManager.LevelLoaderCache == null)
			{
				Quavarel.Log("[DebugCheck]LevelManager.LevelLoaderCache == null");
				return;
			}
			if (LevelManager.LevelLoaderCache.RacePickups == null)
			{
				Quavarel.Log("[DebugCheck]LevelManager.LevelLoaderCache.RacePickups == null");
				return;
			}
			if (LevelManager != null)
			{
				CanPressStartPowerupButton = LevelManager.LevelLoaderCache.RacePickups.Length > 0;
			}
			else
			{
				Quavarel.Log("-->> level manager es null");
			}

			if (CanPressStartPowerupButton == true)
			{
				if (TrackController == null)
				{
					Quavarel.Log("[DebugCheck]TrackController == null");
					return;
				}
				if (TrackController.PlayerVehicle == null)
				{
					Quavarel.Log("[DebugCheck]TrackController.PlayerVehicle == null");
					return;
				}
				if (TrackController.PlayerVehicle.IsDisposed == true)
				{
					Quavarel.Log("[DebugCheck]TrackController.PlayerVehicle.IsDisposed");
					return;
				}
				if (TrackController.PlayerVehicle.ActionProcessor == null)
				{
					Quavarel.Log("[DebugCheck]TrackController.PlayerVehicle.ActionProcessor == null");
					return;
				}
				if (TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator == null)
				{
					Quavarel.Log("[DebugCheck]TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator == null");
					return;
				}
			}
		}

		/// <summary>
		/// Rebuilds tournamentResults. With showCalculatedResults false it reads the
		/// finish-position table and shows pre-scores. With true it reads the tournament profile's
		/// racer list and shows final scores. The player row is recognized by vehicle character id,
		/// by the profile's FacebookId, or by the "localPlayer" id. Other racers are looked up in
		/// the endgame definitions or in the event's characters, and a match must exist because the
		/// definition is dereferenced below.
		/// </summary>
		private void FetchTournamentResults(bool showCalculatedResults)
		{
			if (LevelManager != null &&
				LevelManager.TournamentResultsController != null &&
				LevelManager.CurrentTournamentEvent != null &&
				LevelManager.TournamentResultsController.EventFinishPositionTournamentTable != null)
			{
				tournamentResults.Clear();

				RaceResultItem tmpRacerResult = null;
				EndgameTournamentEvent eventInfo = LevelManager.CurrentTournamentEvent as EndgameTournamentEvent;

				List<EventRacerResults> eventResultsList = showCalculatedResults == false 
					? LevelManager.TournamentResultsController.EventFinishPositionTournamentTable 
					: LevelManager.TournamentResultsController.CurrentTournamentProfile.RacersEventResultsList;

				for (int i = 0; i < eventResultsList.Count; i++)
				{
					EventRacerResults racerResult = eventResultsList[i];
					bool isPlayerVehicle = false;
					//get racer info
					ICharacterDefinition characterDefinition = null;
					if (racerResult.RacerId == TrackController.PlayerVehicle.CharacterDefinition.Id ||
						racerResult.RacerId.Equals (ProfileManager.CurrentPlayerProfile.FacebookId) ||
						racerResult.RacerId.Equals("localPlayer"))
					{
						characterDefinition = TrackController.PlayerVehicle.CharacterDefinition;
						isPlayerVehicle = true;
					}
					else
					{
						if (eventInfo != null)
						{
							for (int j = 0; j < eventInfo.EventCharacterDefinitions.Length; j++)
							{
								ICharacterDefinition definition = eventInfo.EventCharacterDefinitions[j];
								if (definition.Id == racerResult.RacerId)
								{
									characterDefinition = definition;
									break;
								}
							}
						}
						else
						{
							for (int j = 0; j < LevelManager.CurrentTournamentEvent.EventCharacters.Length; j++)
							{
								ICharacterDefinition definition = LevelManager.CurrentTournamentEvent.EventCharacters[j].Definition;
								if (definition.Id == racerResult.RacerId)
								{
									characterDefinition = definition;
									break;
								}
							}
						}
					}

					tmpRacerResult = new RaceResultItem();

					//the localPlayer Id will be set only when player has not connected facebook
					tmpRacerResult.RacerId = isPlayerVehicle == false ? characterDefinition.Id : "localPlayer";
					tmpRacerResult.IsPlayerVehicle = isPlayerVehicle;
					tmpRacerResult.RacerName = characterDefinition.Name;
					tmpRacerResult.RaceTeamName = characterDefinition.RaceTeamName;
					tmpRacerResult.RacePosition = racerResult.EventPosition;
					tmpRacerResult.TotalScore = showCalculatedResults == false ? racerResult.EventScore.PreScore : racerResult.EventScore.Score;
					// The player row is always a tournament result; other rows are marked only
					// when their id equals the controller's PlayerId.
					tmpRacerResult.IsTournamentResult = isPlayerVehicle == false ? characterDefinition.Id == LevelManager.TournamentResultsController.PlayerId : true;

					// Endgame tournaments keep the raw racer id from the results, replacing the id
					// chosen above.
					if (eventInfo != null)
					{
						tmpRacerResult.RacerId = racerResult.RacerId;
					}

					// Calculated results find cylinders by scanning the cached vehicles for the
					// racer's id; if there is no match, Cylinders keeps its default.
					if (showCalculatedResults)
					{
						int racerCylinders = 888;
						for (int j = 0; j < TrackController.TrackVehiclesCache.Count; j++)
						{
							if (TrackController.TrackVehiclesCache[j].Vehicle.CharacterDefinition.Id == characterDefinition.Id)
							{
								racerCylinders = TrackController.TrackVehiclesCache[j].Vehicle.VehicleCylindersCategory;
								tmpRacerResult.Cylinders = racerCylinders;
							}
						}
					}
					else
					{
						// The finish table may hold one more row than there are track vehicles. In
						// that case, vehicle indices are shifted down by one and clamped at 0; for
						// example, with 6 rows and 5 vehicles, row 3 is compared with vehicle 2.
						// Cylinders are copied only when the ids at that index match.
						int index = 0;
						if (eventResultsList.Count > TrackController.TrackVehiclesCache.Count)
						{
							//EventFinishPositionTournamentTable results contains player results as well
							index = Mathf.Max(i - 1, 0);
						}
						else
						{
							index = i;
						}

						if (isPlayerVehicle)
						{
							// The player's cylinders come from the first player vehicle in the
							// level cache.
							tmpRacerResult.Cylinders = LevelManager.LevelLoaderCache.PlayerVehicles[0].Cylinders;
						}
						else if(TrackController.TrackVehiclesCache[index].Vehicle.CharacterDefinition.Id == characterDefinition.Id)
						{
							tmpRacerResult.Cylinders = TrackController.TrackVehiclesCache[index].Vehicle.VehicleCylindersCategory;
						}
					}

					// An empty score falls back to "0 + " followed by the racer's final score.
					if(string.IsNullOrEmpty(tmpRacerResult.TotalScore))
					{
						tmpRacerResult.TotalScore = string.Format("0 + {0}", racerResult.EventScore.Score);
					}

					tournamentResults.Add(tmpRacerResult);
				}
			}
		}

		/// <summary>
		/// Appends the previous tournament event's racer results to raceResults, resolving each
		/// racer's definition the same way as FetchTournamentResults, except that the player is
		/// matched by the controller's PlayerId and uses the first cached player character.
		/// </summary>
		private void FillRaceResultsWithtTournamentEventResults()
		{
			if (LevelManager != null &&
				LevelManager.TournamentResultsController != null &&
				LevelManager.TournamentResultsController.PreviousEventResults != null &&
				LevelManager.TournamentResultsController.PreviousEventResults.EventRacersResultsList != null &&
				LevelManager.CurrentTournamentEvent != null &&
				LevelManager.CurrentTournamentEvent.EventCharacters != null)
			{
				EndgameTournamentEvent eventInfo = LevelManager.CurrentTournamentEvent as EndgameTournamentEvent;

				for (int i = 0; i < LevelManager.TournamentResultsController.PreviousEventResults.EventRacersResultsList.Count; i++)
				{
					bool isPlayerVehicle = false;
					EventRacerResults racerResult = LevelManager.TournamentResultsController.PreviousEventResults.EventRacersResultsList[i];

					//get racer info
					ICharacterDefinition characterDefinition = null;
					if (racerResult.RacerId == LevelManager.TournamentResultsController.PlayerId)
					{
						characterDefinition = LevelManager.LevelLoaderCache.PlayerCharacters[0];
						isPlayerVehicle = true;
					}
					else
					{
						if (eventInfo != null)
						{
							for (int j = 0; j < eventInfo.EventCharacterDefinitions.Length; j++)
							{
								ICharacterDefinition definition = eventInfo.EventCharacterDefinitions[j];
								Quavarel.Log(string.Format("<color=teal>Comparing event character ID {0} with event result character ID {1}</color>", racerResult.RacerId, definition.Id));
								if (definition.Id == racerResult.RacerId)
								{
									characterDefinition = definition;
									break;
								}
							}
						}
						else
						{
							for (int j = 0; j < LevelManager.CurrentTournamentEvent.EventCharacters.Length; j++)
							{
								ICharacterDefinition definition = LevelManager.CurrentTournamentEvent.EventCharacters[j].Definition;
								Quavarel.Log(string.Format("<color=teal>Comparing event character ID {0} with event result character ID {1}</color>", racerResult.RacerId, definition.Id));
								if (definition.Id == racerResult.RacerId)
								{
									characterDefinition = definition;
									break;
								}
							}
						}
					}

					RaceResultItem tmpRacerResult = new RaceResultItem();

					//the localPlayer Id will be set only when player has not connected facebook
					tmpRacerResult.RacerId = isPlayerVehicle == false ? characterDefinition.Id : "localPlayer";
					tmpRacerResult.RacerName = characterDefinition.Name;
					tmpRacerResult.RaceTeamName = characterDefinition.RaceTeamName;
					tmpRacerResult.RacePosition = racerResult.EventPosition;
					// A row counts as the player's when its id matches either the tournament
					// player id or the profile's FacebookId.
					tmpRacerResult.IsPlayerVehicle = racerResult.RacerId == LevelManager.TournamentResultsController.PlayerId || 
						racerResult.RacerId == ProfileManager.CurrentPlayerProfile.FacebookId;

					// Score events copy the score; other events need the score object to be an
					// EventTimeScore, because the cast throws otherwise.
					if (IsScoreBasedEvent)
					{
						tmpRacerResult.TotalScore = racerResult.EventScore.Score;
					}
					else
					{
						tmpRacerResult.TotalTime = ((EventTimeScore)racerResult.EventScore).ScoreTime;
					}

					raceResults.Add(tmpRacerResult);
				}
			}
		}

		/// <summary>
		/// The first countdown event shows the UI at 3, and each later event decrements the value,
		/// so four events display 3, 2, 1, 0.
		/// </summary>
		private void FollowStartCountdown()
		{
			if (ShowCountdownUI == false)
			{
				ShowCountdownUI = true;
				CurrentCountdownValue = 3;
			}
			else
			{
				CurrentCountdownValue = CurrentCountdownValue - 1;
			}
		}

		private void HideCountdownUIDelayed()
		{
			ShowCountdownUI = false;
		}

		/// <summary>
		/// Each label flag is cleared only when set, so unchanged flags raise no notification.
		/// </summary>
		private void HideStartBoostLabels()
		{
			if (UsedStartButtonAtTime)
			{
				UsedStartButtonAtTime = false;
			}

			if (UsedStartButtonEarly)
			{
				UsedStartButtonEarly = false;
			}

			if (NotUsedStartButton)
			{
				NotUsedStartButton = false;
			}
		}

		/// <summary>
		/// A first-place tournament finish marks the map point complete.
		/// </summary>
		private void OnTournamentFinished(TournamentFinishedEventArguments args)
		{
			if (args.PlayerFinishedPosition == 1)
			{
				if (mapPointIsVictory == false)
				{
					mapPointIsVictory = true;
				}
				if (MapLevelInfo != null)
				{
					MapLevelInfo.LevelComplete = mapPointIsVictory;
				}
			}
		}

		/// <summary>
		/// Only a victory can change map state. For a finished non-tournament race that has not
		/// been handled yet, it queues the adjacent-point unlocks the event defines. The point
		/// counts as complete only when the event unlocks at least one specific direction or any
		/// adjacent point. The mapPointIsVictory flag makes repeated calls from RaceFinished,
		/// Garage and LoadMap apply the unlocks once.
		/// </summary>
		private void MapPointIsVictory(bool victory)
		{
			if(!victory)
			{
				return;
			}
			if (MapLevelInfo != null)
			{
				Debug.Log("*************MapPointIsVictory, victory = " + victory
						+ " mapPointIsVictory = " + mapPointIsVictory + " raceFinished = " + raceFinished);
				if (mapPointIsVictory == false && raceFinished && LevelManager != null && LevelManager.CurrentTournamentEvent == null)
				{
					if (LevelManager.CurrentEvent.UnlockSomeAdjacentPoint)
					{
						mapPointIsVictory = true;
						if (LevelManager.CurrentEvent.UnlockLeftPoint)
						{
							MapLevelInfo.UnlockLeftPointOnComplete = true;
						}
						if (LevelManager.CurrentEvent.UnlockRightPoint)
						{
							MapLevelInfo.UnlockRightPointOnComplete = true;
						}
						if (LevelManager.CurrentEvent.UnlockUpPoint)
						{
							MapLevelInfo.UnlockUpPointOnComplete = true;
						}
						if (LevelManager.CurrentEvent.UnlockDownPoint)
						{
							MapLevelInfo.UnlockDownPointOnComplete = true;
						}
					}

					// Copied even when false, so a stale value from earlier is overwritten.
					MapLevelInfo.UnlockAnyAdjacentPointOnComplete = LevelManager.CurrentEvent.UnlockAnyAdjacentPoint;
					if (MapLevelInfo.UnlockAnyAdjacentPointOnComplete)
					{
						mapPointIsVictory = true;
					}
				}
			}

			if (MapLevelInfo != null)
			{
				MapLevelInfo.LevelComplete = mapPointIsVictory;
			}
		}

		private void NoEnoughEnergyToRestartDialogConfirm(bool confirmed)
		{
			if (confirmed)
			{
				Garage();
			}
		}

		private void PlayStartPowerupButtonEffects(VisualEffectBase buttonEffects)
		{
			if (buttonEffects != null)
			{
				buttonEffects.PlayIntro();
			}
		}

		/// <summary>
		/// Enabling the component lets Update start or finish the experience animation; the
		/// coroutine refreshes the consumable button state.
		/// </summary>
		private void RaceFinished(RaceFinishedEventArguments args)
		{
			raceFinished = true;
			MapPointIsVictory(RaceRewardsController != null ? RaceRewardsController.IsVictory : false);
			this.enabled = true;
			StartCoroutine(ConsumablePowerupActivatedCoroutine());
		}

		private void RaceEnd()
		{
		}

		/// <summary>
		/// Subscribes the consumable handler on the freshly loaded player vehicle. It captures
		/// wonEvent and the starting level before the race can change the profile.
		/// </summary>
		private void RaceLoaded()
		{
			if (TrackController != null && TrackController.PlayerVehicle != null)
			{
				TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<StartPowerupActivatedEvent>().Subscribe(ConsumablePowerupActivated);
			}

			wonEvent = AlreadyWonEvent;
			levelAtRaceStart = ProfileManager.CurrentPlayerProfile.CurrentLevel;
		}

		/// <summary>
		/// Resets per-race flags so the results and map logic of the previous race do not carry
		/// over; the map is flagged to load from the map scene afterwards.
		/// </summary>
		private void RaceStarted()
		{
			levelAtRaceStart = ProfileManager.CurrentPlayerProfile.CurrentLevel;

			IsShowingTournamentResults = false;
			mapPointIsVictory = false;
			raceFinished = false;
			CurrentCountdownValue = 0;
			StartCoroutine(ConsumablePowerupActivatedCoroutine());

			if (MapLevelInfo != null)
			{
				MapLevelInfo.LoadMapFromSceneType = MapLevelInfo.LoadMapFrom.Map;
			}
		}

		/// <summary>
		/// Cancels a pending hide and hides the countdown, so the next countdown event starts it
		/// again at 3.
		/// </summary>
		private void RestartCountdownUI()
		{
			CancelInvoke("HideCountdownUIDelayed");
			CurrentCountdownValue = 3;
			ShowCountdownUI = false;
		}
	
		/// <summary>
		/// After this call, a press is classified as too late and the in-time window is closed.
		/// </summary>
		public void SetLateButtonDelayed()
		{
			pressedlate = true;
			pressedStartPowerupButtonInTime = false;
		}

		/// <summary>
		/// Starts the bar animation. With more than 100 experience to add, each frame adds 5% of
		/// the total; for example, 400 adds 20 per frame over 20 frames. Otherwise each frame adds
		/// 1, so 60 takes 60 frames. With no reward, or at the top level where there is no next
		/// row, the animation is skipped and marked finished.
		/// </summary>
		private void ShowAddExperienceReward()
		{
			startAddExperience = true;
			LevelExperienceReached = false;
			FinishedExperienceAdd = false;

			if (Application.isEditor)
			{
				Quavarel.Log(string.Format("<color=green>Omega: Cached next exp. row level: {0}</color>", CachedNextExperienceRow != null ? CachedNextExperienceRow.Level.ToString() : "MAX"));
			}
			if (totalReward > 0 && CachedNextExperienceRow != null)
			{
				experienceAdd = totalReward > 100 ? totalReward * .05f : 1;
			}
			else 
			{
				//ignore add process because there are no exp. rewards
				totalReward = 0;
				FinishedExperienceAdd = true;
			}

			if (Application.isEditor)
			{
				Quavarel.Log(string.Format("<color=green>Omega: Experience to add value: {0}</color>", experienceAdd));
			}
		}

		/// <summary>
		/// Forwards property changes only when they come from an object whose type name matches
		/// TrackController's, so the HUD re-raises the track's own property names.
		/// </summary>
		private void TargetPropertyChanged(PropertyChangedEventArgs e)
		{
			if (string.IsNullOrEmpty(e.TypeName) == false && string.Compare(e.TypeName, TrackController.GetType().Name, StringComparison.Ordinal) == 0 &&
				string.IsNullOrEmpty(e.PropertyName) == false)
			{
				OnPropertyChanged(e.PropertyName);
			}
		}

		/// <summary>
		/// Runs only while the component is enabled. Each frame it adds experienceAdd to the
		/// displayed value and subtracts it from the remaining reward. When the value reaches the
		/// cached current row's maximum it flags a level-up and stops stepping. Any frame where the
		/// conditions fail marks the animation finished.
		/// </summary>
		private void Update()
		{
			if (ProfileExperienceManager != null && 
				CachedNextExperienceRow != null &&
				raceFinished == true && 
				totalReward > 0 &&
				startAddExperience == true)
			{
				if (Application.isEditor)
				{
					Quavarel.Log(string.Format("<color=magenta>Omega: GameHUDViewModel: TotalReward : {0}</color>", totalReward));
					Quavarel.Log(string.Format("<color=magenta>Omega: GameHUDViewModel: CurrentExperience difference : {0}</color>",
											   (ProfileExperienceManager.PreviousExperienceRow.MaxExperienceValue - PreviousPlayerExpValue)));
					Quavarel.Log(string.Format("<color=magenta>Omega: GameHUDViewModel: MaxExperience difference : {0}</color>", 
											   (CachedCurrentExperienceRow.MaxExperienceValue - cachedPreviousExperienceRow.MaxExperienceValue)));

					Quavarel.Log(string.Format("<color=magenta>Omega: GameHUDViewModel: Adding {0} to previousExpValue: {1}</color>", experienceAdd, PreviousPlayerExpValue));
				}

				LevelExperienceReached = false;
				// Adds experienceAdd once to the displayed value.
				PreviousPlayerExpValue = PreviousPlayerExpValue += experienceAdd;
				totalReward -= experienceAdd;
				if (Application.isEditor)
				{
					Quavarel.Log(string.Format("<color=magenta>Omega: GameHUDViewModel: PrevPlayerExpProgress: {0}</color>", PreviousPlayerExpValueProgress));
					Quavarel.Log(string.Format("<color=magenta>Omega: GameHUDViewModel: PrevPlayerExp: {0} / PrevExpRow max level: {1}</color>", PreviousPlayerExpValue , CachedCurrentExperienceRow.MaxExperienceValue));
				}
				if (PreviousPlayerExpValue >= CachedCurrentExperienceRow.MaxExperienceValue)
				{
					LevelExperienceReached = true;

					startAddExperience = false;
					float experienceValueToEvaluate = PreviousPlayerExpValue;

					if (Application.isEditor)
					{
						Quavarel.Log(string.Format("<color=green>Omega: Evaluating current exp. value with limit for level {1}: {0} / {2}</color>", experienceValueToEvaluate, ProfileExperienceManager.PreviousExperienceRow.Level, ProfileExperienceManager.PreviousExperienceRow.MaxExperienceValue));
					}

					// The manager's rows describe the post-reward level. If the value is still
					// below the manager's previous-row maximum, more levels remain between the
					// two, so the cached rows shift up by one. Otherwise the cached rows take the
					// manager's final rows.
					if (experienceValueToEvaluate < ProfileExperienceManager.PreviousExperienceRow.MaxExperienceValue)
					{
						cachedPreviousExperienceRow = CachedCurrentExperienceRow;
						CachedCurrentExperienceRow = ProfileExperienceManager.PreviousExperienceRow;
						CachedNextExperienceRow = ProfileExperienceManager.CurrentExperienceRow;
					}
					else
					{
						CachedCurrentExperienceRow = ProfileExperienceManager.CurrentExperienceRow;
						cachedPreviousExperienceRow = ProfileExperienceManager.PreviousExperienceRow;
						CachedNextExperienceRow = ProfileExperienceManager.NextExperienceRow;
					}
					// stepping stays stopped here until ShowAddExperienceReward sets
					// startAddExperience again.
					UserLeveledUp = true;
                    Quavarel.EventAggregator.GetEvent<UserLevelUpEvent>().Publish();
				}


				// The animation ends normally when the reward is used up without crossing a level
				// boundary on this frame.
				if (LevelExperienceReached == false && totalReward <= 0)
				{
					startAddExperience = false;
					FinishedExperienceAdd = true;
				}
			}
			else
			{
				// This branch also runs on every frame after the animation ends while the
				// component stays enabled.
				startAddExperience = false;
				FinishedExperienceAdd = true;
			}
		}

		#endregion Private methods

		#region Virtual Protected methods

		protected override void Start()
		{
			base.Start();

			// Refreshes the tournament's already-won state at scene start; Restart repeats this.
			if (LevelManager.TournamentResultsController != null)
			{
				LevelManager.TournamentResultsController.UpdateAlreadyWonTournament();
			}
		}
		#endregion Virtual Protected methods

		#region Public methods

		public void PlayViewVisualEffect(VisualEffectBase effect)
		{
			if (effect != null)
			{
				effect.PlayIntro();
			}
		}

		/// <summary>
		/// Publishes on the vehicle's own aggregator; ConsumablePowerupActivated, subscribed in
		/// RaceLoaded, then refreshes the button.
		/// </summary>
		public void ActivateConsumableItem()
		{
			if (TrackController != null && TrackController.PlayerVehicle != null)
			{
				TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<StartPowerupActivatedEvent>().Publish();
			}
		}

		/// <summary>
		/// Publishes the activation to the vehicle and to the global aggregator, classifying a
		/// pending start-boost press in between.
		/// </summary>
		public void ActivateItem()
		{
			if (TrackController != null && TrackController.PlayerVehicle != null)
			{
				Quavarel.Log("-->> **3 activate item");
				TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<SubActionActivatedEvent>().Publish();
				UseItemFiredStartPowerup();
				Quavarel.EventAggregator.GetEvent<SubActionActivatedEvent>().Publish();				
			}
		}

		public void ActivateOvertake()
		{
			Quavarel.Log("-->> avivate overtake");
			Quavarel.EventAggregator.GetEvent<OvertakeEvent> ().Publish ();
		}

		public void EnableTurbo()
		{
			TouchInput.EnableTurbo();
		}

		/// <summary>
		/// These three methods only log the time cap of reward cap 0, 1 or 2 of the current event.
		/// </summary>
		public void AutomaticWinBronzeCup()
		{
			if (LevelManager != null &&
				LevelManager.CurrentEvent != null && 
				LevelManager.CurrentEvent.RewardCaps.Length > 0)
			{
				Quavarel.Log("-->> caps bronze " + LevelManager.CurrentEvent.RewardCaps[0].TimeCap);
			}
		}

		public void AutomaticWinSilverCup()
		{
			if (LevelManager != null &&
				LevelManager.CurrentEvent != null && 
				LevelManager.CurrentEvent.RewardCaps.Length > 0)
			{
				Quavarel.Log("-->> caps silver " + LevelManager.CurrentEvent.RewardCaps[1].TimeCap);
			}

		}

		public void AutomaticWinGoldCup()
		{
			if (LevelManager != null &&
				LevelManager.CurrentEvent != null && 
				LevelManager.CurrentEvent.RewardCaps.Length > 0)
			{
				Quavarel.Log("-->> caps gold " + LevelManager.CurrentEvent.RewardCaps[2].TimeCap);
			}
		}

		/// <summary>
		/// Forces a finish by putting the player one lap past the total, for example lap 4 of 3.
		/// Running distance becomes that lap count times the track length. The rewards controller
		/// then sets the automatic-win score, the game is unpaused, and the vehicle's instance id
		/// is published as having crossed the finish line.
		/// </summary>
		public void AutomaticWin()
		{
			if (TrackController != null && TrackController.PlayerTrackVehicle != null)
			{
				TrackController.PlayerTrackVehicle.LapCount = TrackController.TrackInfo.TotalLaps + 1;
				TrackController.PlayerTrackVehicle.RunningDistance = TrackController.PlayerTrackVehicle.LapCount * TrackController.TrackLength;
				if (RaceRewardsController != null)
				{
					RaceRewardsController.SetPlayerAutomaticWinScore();
				}
				UnPause();
				Quavarel.EventAggregator.GetEvent<CrossFinishLineEvent>().Publish(TrackController.PlayerTrackVehicle.Vehicle.GetInstanceID());
			}
		}

		/// <summary>
		/// Same forced finish as AutomaticWin without null checks and without setting a win score.
		/// </summary>
		public void Win()
		{
			TrackController.PlayerTrackVehicle.LapCount = TrackController.TrackInfo.TotalLaps + 1;
			TrackController.PlayerTrackVehicle.RunningDistance = TrackController.PlayerTrackVehicle.LapCount * TrackController.TrackLength;
			UnPause();
			Quavarel.EventAggregator.GetEvent<CrossFinishLineEvent>().Publish(TrackController.PlayerTrackVehicle.Vehicle.GetInstanceID());
		}

		/// <summary>
		/// Reloads the experience table from the profile's current experience. After
		/// CalculateRewardAdds, this reflects the post-reward level.
		/// </summary>
		public void CalculateLevelUp()
		{
			if (ProfileExperienceManager != null)
			{
				ProfileExperienceManager.ReloadProfileExperienceTable(ProfileManager.CurrentPlayerProfile.Resources.Experience.Quantity, true);
			}
		}

		public void DeactivatePickupItemGenerator()
		{
			if (TrackController != null && TrackController.PlayerVehicle != null)
			{
				PickupItemGeneratorType = PickupEffectType.None;
				TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<ChangePickupItemGeneratorEvent>().Publish(PickupEffectType.None);
			}
		}

		/// <summary>
		/// Schedules the end of the window. For example, a disableTime of 2 seconds ends the
		/// in-time part at 0.4 s and closes the window at 2 s. Invoke targets methods by name, so
		/// renaming them breaks the timing.
		/// </summary>
		public void DisableStartPowerupButton(float disableTime)
		{
			Invoke("SetLateButtonDelayed", disableTime * .2f);
			Invoke("DisableStartPowerupButtonDelayed", disableTime);
		}

		/// <summary>
		/// The window opens after spawnButtonTimingVal seconds and the in-time part after
		/// rightTimingVal seconds; both are relative to this call.
		/// </summary>
		public void EnableStartPowerupButton(float spawnButtonTimingVal, float rightTimingVal)
		{
			Invoke("EnableStartPowerupButtonDelayed", spawnButtonTimingVal);
			Invoke("EnableRightTiming", rightTimingVal);
		}

		/// <summary>
		/// Shows the loading process, settles map unlocks and unpauses before loading the store
		/// half a second later.
		/// </summary>
		public void Garage()
		{
			Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("LoadEvent", BackgroundProcessPhase.Start));
			MapPointIsVictory(RaceRewardsController != null ? RaceRewardsController.IsVictory : false);
			UnPause();
			Invoke("LoadGarage", .5f);
		}

		public void HideCountdownUI(float delay)
		{
			Invoke("HideCountdownUIDelayed", delay);
		}

		public void LoadGarage()
		{
			LevelManager.LoadStore();
		}

		/// <summary>
		/// Settles cup rewards only for a finished race, using the tournament or single-race
		/// calculation, and then applies map unlocks before leaving.
		/// </summary>
		public void LoadMap()
		{
			if (RaceRewardsController != null &&
				raceFinished == true)
			{
				if (LevelManager.CurrentTournamentEvent != null)
				{
					LevelManager.TournamentResultsController.CalculateCupsAddsTournament();
				}
				else
				{
					RaceRewardsController.CalculateCupsAdds();
				}
			}

			MapPointIsVictory(RaceRewardsController != null ? RaceRewardsController.IsVictory : false);
			LevelManager.LoadMap();
		}

		/// <summary>
		/// Saves the tournament profile and counts the tournament's races. It opens the load screen
		/// only while the current event index is below that count and nothing else is loading.
		/// </summary>
		public void LoadNextTournamentEvent()
		{
			Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("LoadEvent", BackgroundProcessPhase.Start));
			UnPause();

			TournamentEvent currentTournament = LevelManager.CurrentTournamentEvent;
			if (currentTournament != null)
			{
				//save tournament profile
				LevelManager.TournamentResultsController.ProfileManager.SaveTournamentProfile();

				int raceNumber = 0;
				if (currentTournament.IsSpecialOrDailyTournament)
				{
					EndgameTournamentEvent specialTournament = currentTournament as EndgameTournamentEvent;
					if (specialTournament != null)
					{
						raceNumber = specialTournament.TournamentEventDefinitions.Length;
					}
				}
				else
				{
					raceNumber = currentTournament.RaceEvents.Length;
				}

				if (LevelManager.TournamentResultsController.CurrentEventIndex < raceNumber && 
				    !LoadScreenController.Instance.IsLoading)
				{
					// The handler removes itself in LoadScreenFadeComplete, so each opened load
					// screen triggers one event load.
					LoadScreenController.onLoadscreenFadeInComplete += LoadScreenFadeComplete;
					LoadScreenController.Instance.OpenLoadscreen();
				}
			}
		}
			
		private void LoadScreenFadeComplete()
		{
			LoadScreenController.onLoadscreenFadeInComplete -= LoadScreenFadeComplete;
			//load the other tournament events
			TournamentEvent currentTournament = LevelManager.CurrentTournamentEvent;
			LevelManager.LoadEvent(currentTournament, true, true);
		}
			
		/// <summary>
		/// Leaves the race for the map. An unfinished race is first reported as a failed mission
		/// with termination reason "LoadMap", together with FPS, quality, device and experience
		/// data.
		/// </summary>
		public void Map()
		{
			Quavarel.EventAggregator.GetEvent<RaceEndEvent>().Publish();
			Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("LoadEvent", BackgroundProcessPhase.Start));
			Quavarel.EventAggregator.GetEvent<LeaveRaceEvent>().Publish();

			//report race termination analytics
			if (raceFinished == false)
			{
				if (TrackController != null && TrackController.PlayerTrackVehicle != null)
				{
					string missionName = LevelManager.CurrentEvent.EventCode;
					TraceContextParameterCollection contextParameters = new TraceContextParameterCollection();
					contextParameters.Add(new TraceContextParameter("isTutorial", TrackController.TrackInfo.EventType == TrackEventType.Tutorial));
					contextParameters.Add(new TraceContextParameter("missionName", missionName));
					contextParameters.Add(new TraceContextParameter("platform", ReportAnalytics.GetDDNAPlatformName()));
					contextParameters.Add(new TraceContextParameter("thumbMissionID", ReportAnalytics.GetDDNAThumbMissionId(missionName)));
					contextParameters.Add(new TraceContextParameter("terminationReason", "LoadMap"));
					int averageFPS = 0;
					if (NitroAverageFPSCounter.Instance != null)
					{
						averageFPS = NitroAverageFPSCounter.Instance.FinalAvgFPS;
					}
					contextParameters.Add(new TraceContextParameter("averageFPS", averageFPS));
					contextParameters.Add(new TraceContextParameter("qualityLevel", ((QualityLevel)QualitySettings.GetQualityLevel()).ToString()));
					contextParameters.Add(new TraceContextParameter("deviceName", SystemInfo.deviceModel));
					if (ProfileExperienceManager != null)
					{
						int percentExperienceToNextLevel = 
							Mathf.CeilToInt(ProfileExperienceManager.GetCurrentLevelProgress(ProfileManager.CurrentPlayerProfile.Resources.Experience.Quantity) * 100);
						contextParameters.Add(new TraceContextParameter("userLevel", ProfileExperienceManager.CurrentPlayerLevel));
						contextParameters.Add(new TraceContextParameter("userXP", percentExperienceToNextLevel));
					}

					Quavarel.LogAnalytic("missionFailed", contextParameters);
				}
				else
				{
					Quavarel.LogError("Couldn't report quit analytic. Player data has errors");
				}
			}
			LoadMap();
			UnPause();
		}

		/// <summary>
		/// Pausing also mutes effects and music through the audio events; UnPause reverses both.
		/// </summary>
		public void Pause()
		{
			GamePaused = true;
			MenuOptionVisible = true;
			PauseGame.Pause();

			//mute everything to set battle volume to total mute to avoid battle traces while pausing
			Quavarel.EventAggregator.GetEvent<MasterMuteSFXEvent>().Publish(true);
			Quavarel.EventAggregator.GetEvent<MasterMuteBGMEvent>().Publish(true);
		}

		/// <summary>
		/// With no LevelManager the application exits; otherwise the level is unloaded after half a
		/// second.
		/// </summary>
		public void Quit()
		{
			if (LevelManager == null)
			{
				Application.Quit();
			}
			else
			{
				Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("LoadEvent", BackgroundProcessPhase.Start));
				UnPause();
				Invoke("UnloadLevel", .5f);
			}
		}

		public void RecalculateTournamentResults()
		{
			FetchTournamentResults(true);
		}
		
		/// <summary>
		/// Restarts the current event. After a finished race, the event's energy cost is charged;
		/// when energy is short, a dialog offers the store instead. An unfinished race is reported
		/// as a failed mission and restarted without charge. The start-boost state is reset, the
		/// effects volume is restored from the settings, RaceEndEvent is published, and cups are
		/// settled for a finished race.
		/// </summary>
		public void Restart()
		{
            wonEvent = AlreadyWonEvent;
			levelAtRaceStart = ProfileManager.CurrentPlayerProfile.CurrentLevel;

			if (LevelManager.TournamentResultsController != null)
			{
				LevelManager.TournamentResultsController.UpdateAlreadyWonTournament();
			}

			RaceTimeRunningOut = false;
			this.enabled = false;

			if (showExperienceAddEvent != null)
			{
				Quavarel.Timer.StopTimeEvent(showExperienceAddEvent);
				showExperienceAddEvent = null;
			}

			if (ProfileManager != null && LevelManager != null &&
				ProfileManager.CurrentPlayerProfile != null &&
				LevelManager.CurrentEvent != null)
			{
				// A fresh resolve into a local variable that shadows the field.
				LevelManager levelManager = Quavarel.Resolve<LevelManager>();
				if (levelManager != null)
				{
					if(raceFinished)
					{
						if (ProfileManager.CurrentPlayerProfile.Resources.Energy.Quantity >= LevelManager.CurrentEvent.RequiredEnergy)
						{
							// The energy is deducted before restarting, so the check above
							// guarantees the quantity never drops below zero here.
							ProfileManager.CurrentPlayerProfile.Resources.Energy.Quantity -= LevelManager.CurrentEvent.RequiredEnergy;

							levelManager.Restart();
							UnPause();
						}
						else
						{
							if (raceFinished)
							{
								if (DialogBox != null)
								{
									DialogBox.ShowDialog(Quavarel.Language.Get("NOT_ENOUGH_ENERGY", "MessageDialogs"), false, confirmed =>
									{
										if (confirmed)
										{
											Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("LoadStore", BackgroundProcessPhase.Start));
											Garage();
										}
									});
								}
							}
						}
					}
					else
					{
						if (raceFinished == false)
						{
							if (TrackController != null && TrackController.PlayerTrackVehicle != null)
							{
								string missionName = LevelManager.CurrentEvent.EventCode;
								TraceContextParameterCollection contextParameters = new TraceContextParameterCollection();
								contextParameters.Add(new TraceContextParameter("isTutorial", TrackController.TrackInfo.EventType == TrackEventType.Tutorial));
								contextParameters.Add(new TraceContextParameter("missionName", LevelManager.CurrentEvent.EventCode));
								contextParameters.Add(new TraceContextParameter("platform", ReportAnalytics.GetDDNAPlatformName()));
								contextParameters.Add(new TraceContextParameter("thumbMissionID", ReportAnalytics.GetDDNAThumbMissionId(missionName)));
								contextParameters.Add(new TraceContextParameter("terminationReason", "Restart"));
								int averageFPS = 0;
								if (NitroAverageFPSCounter.Instance != null)
								{
									averageFPS = NitroAverageFPSCounter.Instance.FinalAvgFPS;
								}
								contextParameters.Add(new TraceContextParameter("averageFPS", averageFPS));
								contextParameters.Add(new TraceContextParameter("qualityLevel", ((QualityLevel)QualitySettings.GetQualityLevel()).ToString()));
								contextParameters.Add(new TraceContextParameter("deviceName", SystemInfo.deviceModel));
								if (ProfileExperienceManager != null)
								{
									int percentExperienceToNextLevel = 
										Mathf.CeilToInt(ProfileExperienceManager.GetCurrentLevelProgress(ProfileManager.CurrentPlayerProfile.Resources.Experience.Quantity) * 100);
									contextParameters.Add(new TraceContextParameter("userLevel", ProfileExperienceManager.CurrentPlayerLevel));
									contextParameters.Add(new TraceContextParameter("userXP", percentExperienceToNextLevel));
								}

								Quavarel.LogAnalytic("missionFailed", contextParameters);
							}
							else
							{
								Quavarel.LogError("Couldn't report restart analytic. Player data has errors");
							}
						}

						levelManager.Restart();
						UnPause();
					}
				}

				// Clears the start-boost window so the next race begins with it closed.
				pressedlate = false;
				pressedStartPowerupButton = false;
				CanPressStartPowerupButton = false;
				pressedStartPowerupButtonInTime = false;

				startAddExperience = false;
				FinishedExperienceAdd = false;
				
				HideStartBoostLabels();

				Quavarel.EventAggregator.GetEvent<MasterVolumeSFXEvent>().Publish
				(
					new MasterVolumeSFXArgument()
					{
						SFXVolume = ProfileManager.CurrentPlayerProfile.Settings.VolumeSFX,
						IgnoreLayerEvaluation = false
					}
				);

				Quavarel.EventAggregator.GetEvent<RaceEndEvent>().Publish();
			}

			if (RaceRewardsController != null &&
			    raceFinished == true)
			{
				if (LevelManager.CurrentTournamentEvent != null)
				{
					LevelManager.TournamentResultsController.CalculateCupsAddsTournament();
				}
				else
				{
					RaceRewardsController.CalculateCupsAdds();
				}
			}
		}

		/// <summary>
		/// Reports a rate-us analytic with client version, platform, the optional UI location and
		/// the player's level progress.
		/// </summary>
		public void ReportRateUsAnalytic(string uiLocation)
		{
			TraceContextParameterCollection contextParameters = new TraceContextParameterCollection();

			contextParameters.Add(new TraceContextParameter("clientVersion", Singleton<DDNA>.Instance.ClientVersion));
			contextParameters.Add(new TraceContextParameter("platform", ReportAnalytics.GetDDNAPlatformName()));

			if(!String.IsNullOrEmpty(uiLocation))
			{
				contextParameters.Add(new TraceContextParameter("UILocation", uiLocation));
			}

			if (ProfileExperienceManager != null)
			{
				int percentExperienceToNextLevel = 
					Mathf.CeilToInt(ProfileExperienceManager.GetCurrentLevelProgress(ProfileManager.CurrentPlayerProfile.Resources.Experience.Quantity) * 100);
				contextParameters.Add(new TraceContextParameter("userLevel", ProfileExperienceManager.CurrentPlayerLevel));
				contextParameters.Add(new TraceContextParameter("userXP", percentExperienceToNextLevel));
			}

			Quavarel.LogAnalytic("rateUs", contextParameters);
		}
			
		/// <summary>
		/// Clears the level-up flag and schedules the animation start on Quavarel.Timer, keeping
		/// the handle so it can be cancelled.
		/// </summary>
		public void ShowAddExperienceRewardDelayed(float delay)
		{
			UserLeveledUp = false;
			showExperienceAddEvent = Quavarel.Timer.ScheduleTimeEvent(ShowAddExperienceReward, delay);
		}

		public void SwitchCamera()
		{
			if (ToggleCameras.Instance != null)
			{
				ToggleCameras.Instance.ToggleCamera();
			}
		}

		public int GetCurrentCameraIndex()
		{
			int index = -1;
			if (ToggleCameras.Instance != null)
			{
				index = ToggleCameras.Instance.CurrentCameraIndex;
			}
			return index;
		}
		
		/// <summary>
		/// Flips the menu and the game pause, leaving GamePaused and the audio mute unchanged.
		/// </summary>
		public void TogglePause()
		{
			MenuOptionVisible = !MenuOptionVisible;
			if (MenuOptionVisible)
			{
				PauseGame.Pause();
			}
			else
			{
				PauseGame.Unpause();
			}
		}

		/// <summary>
		/// Cycles the pickup generator through the enum values, skipping value 0. For example, with
		/// 4 values the next value after 3 is 1, and after 0 it is 1. The new type is published to
		/// the player vehicle.
		/// </summary>
		public void TogglePickupItemType()
		{
			int maxItemTypes = Enum.GetValues(typeof(PickupEffectType)).Length;
			int index = (int)PickupItemGeneratorType + 1;
			if (index == maxItemTypes)
			{
				index = 1;
			}

			PickupItemGeneratorType = 
				(PickupEffectType)Mathf.Clamp(index, 1, maxItemTypes - 1);

			if (TrackController != null && TrackController.PlayerVehicle != null)
			{
				TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<ChangePickupItemGeneratorEvent>().Publish(PickupItemGeneratorType);
			}
		}

		public void UnloadLevel()
		{
			LevelManager.UnloadLevel();
		}

		public void UnPause()
		{
			//start unpausing the game
			GamePaused = false;
			MenuOptionVisible = false;
			PauseGame.Unpause();

			//unmute everything to set battle volume back
			Quavarel.EventAggregator.GetEvent<MasterMuteSFXEvent>().Publish(false);
			Quavarel.EventAggregator.GetEvent<MasterMuteBGMEvent>().Publish(false);
		}

		/// <summary>
		/// Copy racer results or fetch and update tournament results.
		/// </summary>
		public void UpdateRaceResults()
		{
			// Final times are calculated before any results are read.
			RaceRewardsController.CalculateFinalTimeResults();

			if (LevelManager != null &&
				LevelManager.LevelLoaderCache != null &&
				LevelManager.LevelLoaderCache.LoadingTournament &&
				LevelManager.TournamentResultsController != null)
			{
				// Tournament path: update the level and snapshot experience before the stage score
				// is stored and the profile saved, then build both result tables.
				LevelManager.TournamentResultsController.UpdatePlayerLevel(CurrentLevel);

				CacheExperienceValues();

				LevelManager.TournamentResultsController.StoreStageScore(LevelManager.CurrentEvent.EventType, LevelManager.CurrentTournamentEvent.EventCharacters);

				//save last ended stage to profile
				LevelManager.TournamentResultsController.ProfileManager.SaveTournamentProfile();

				LevelManager.ValidateTournamentProgression();

				FetchTournamentResults(false);
				FillRaceResultsWithtTournamentEventResults();
			}
			else
			{
				// Single-race path; the race-end analytic is sent only here.
				CalculateResults();
				ReportDDNARaceEndAnalytics(false);
			}
		}

		/// <summary>
		/// Reports a completed mission. It counts the trophies held (0 to 3), uses CurrentEventCode
		/// as the mission name, and takes the thumbnail mission id from the tournament code when in
		/// a tournament. The user score is added only when above zero. Reward currencies are
		/// included only when the track defines a reward of that kind.
		/// </summary>
		public void ReportDDNARaceEndAnalytics(bool isTournamentReport = false)
		{	
			int cupsachieved = 0;
			int currencyExchanged = -1;
			bool userSpendGoldMoney = false;
			string missionName = string.Empty;

			if(LevelManager.HasBronceTrophy)
			{
				cupsachieved ++;
			}

			if(LevelManager.HasSilverTrophy)
			{
				cupsachieved ++;
			}

			if(LevelManager.HasGoldTrophy)
			{
				cupsachieved ++;
			}

			if(string.IsNullOrEmpty(missionName))
			{
				missionName = CurrentEventCode;
			}

			// currencyExchanged starts at -1, so the thumbnail mission id lookup always runs.
			if(currencyExchanged < 0)
			{
				string missionId = missionName;

				if( LevelManager.CurrentTournamentEvent != null )
				{
					missionId = LevelManager.CurrentTournamentEvent.EventCode;
				}

				currencyExchanged = ReportAnalytics.GetDDNAThumbMissionId(missionId);
			}

			int userScore = 0;
			
			// The score is the tournament score in tournaments, otherwise the player vehicle's
			// stunt score.
			if(LevelManager.IsScoreEvent)
			{		
				if(LevelManager.CurrentTournamentEvent != null && LevelManager.TournamentResultsController != null){
					userScore = (int)LevelManager.TournamentResultsController.PlayerTournamentScore;
				}else if(TricksController != null){
					userScore = (int)TricksController.GetTrickActionForVehicle(TrackController.PlayerVehicle.GetInstanceID()).TotalStuntScore;
				}
			}
			
			TraceContextParameterCollection contextParameters = new TraceContextParameterCollection();

			contextParameters.Add(new TraceContextParameter("clientVersion", Singleton<DDNA>.Instance.ClientVersion));
			contextParameters.Add(new TraceContextParameter("cupsAchieved", cupsachieved));
			contextParameters.Add(new TraceContextParameter("isTutorial", TrackController.TrackInfo.EventType == TrackEventType.Tutorial));
			contextParameters.Add(new TraceContextParameter("missionName", missionName));
			contextParameters.Add(new TraceContextParameter("platform", ReportAnalytics.GetDDNAPlatformName()));
			contextParameters.Add(new TraceContextParameter("thumbMissionID", currencyExchanged));

			if(userScore > 0)
			{
				contextParameters.Add(new TraceContextParameter("userScore", userScore));
			}
			
			Product thumbProduct = new Product();

			Product rewardObject = new Product();

			if(LevelManager.CurrentTrack.HardCurrencyReward > 0)
			{
				thumbProduct.AddVirtualCurrency("Gems", ReportAnalytics.DDNAVirtualCurrencyType.PREMIUM_GRIND.ToString(), (int)CoinsReward);
				userSpendGoldMoney = true;
			}
			
			if(LevelManager.CurrentTrack.CashReward > 0)
			{
				thumbProduct.AddVirtualCurrency("Coins", ReportAnalytics.DDNAVirtualCurrencyType.GRIND.ToString(), (int)CashReward);
				userSpendGoldMoney = true;
			}
			
			rewardObject.AddParam("rewardProducts", thumbProduct);
			rewardObject.AddParam("rewardName", "Race end reward");
			
			contextParameters.Add(new TraceContextParameter("reward", rewardObject));
			
			int averageFPS = 0;
			if(NitroAverageFPSCounter.Instance != null)
			{
				averageFPS = NitroAverageFPSCounter.Instance.FinalAvgFPS;
			}

			contextParameters.Add(new TraceContextParameter("averageFPS", averageFPS));
			contextParameters.Add(new TraceContextParameter("qualityLevel", ((QualityLevel)QualitySettings.GetQualityLevel()).ToString()));
			contextParameters.Add(new TraceContextParameter("deviceName", SystemInfo.deviceModel));

			if (ProfileExperienceManager != null)
			{
				int percentExperienceToNextLevel = 
					Mathf.CeilToInt(ProfileExperienceManager.GetCurrentLevelProgress(ProfileManager.CurrentPlayerProfile.Resources.Experience.Quantity) * 100);
				contextParameters.Add(new TraceContextParameter("userLevel", ProfileExperienceManager.CurrentPlayerLevel));
				contextParameters.Add(new TraceContextParameter("userXP", percentExperienceToNextLevel));
			}

			Quavarel.LogAnalytic("missionCompleted", contextParameters);
		}

		#endregion Public methods

		/// <summary>
		/// Classifies a start-boost press while the window is open. It is late if
		/// SetLateButtonDelayed has fired, on time if EnableRightTiming has opened the in-time
		/// part, and early otherwise. An on-time press cancels the scheduled close and fires the
		/// pickup immediately. In every case the labels hide after 1.5 s and the window closes, so
		/// only the first press counts.
		/// </summary>
		public void UseItemFiredStartPowerup()
		{
			string tmpStartBoosterResult = string.Empty;
			if (CanPressStartPowerupButton)
			{
				pressedStartPowerupButton = true;
				if (pressedlate)
				{
					//button  pressed late
					NotUsedStartButton = true;
					tmpStartBoosterResult = "Too late";
					Quavarel.Log("<color=cyan> -->> Boost button pressed too late</color>");
				}
				else if (pressedStartPowerupButtonInTime)
				{
					//button pressed on time
					UsedStartButtonAtTime = true;
					tmpStartBoosterResult = "Nailed it";
					CancelInvoke("DisableStartPowerupButtonDelayed");
					DisableStartPowerupButtonDelayed();
				}
				else
				{
					//button pressed too early
					tmpStartBoosterResult = "Too early";
					UsedStartButtonEarly = true;
				}
				Quavarel.Log("Startup power pressed on time");
			}

			Invoke("HideStartBoostLabels", 1.5f);

			if (false == String.IsNullOrEmpty(tmpStartBoosterResult))
			{
				// An empty result leaves the previous value, such as "Not Used", in place.
				startBoostResult = tmpStartBoosterResult;
			}

			CanPressStartPowerupButton = false;
		}

		/// <summary>
		/// Delegates the cap check for the given index to the rewards controller.
		/// </summary>
		private bool ValidateRewardCap(int index)
		{
			return RaceRewardsController.ValidateRewardCap(index);
		}
	}
}
