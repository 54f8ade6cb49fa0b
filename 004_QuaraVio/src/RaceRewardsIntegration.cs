/*
 * Fills the race-results panel's PlayMaker variables from the HUD view model and drives its
 * end-of-race flow: reward figures and cups, Heyzap interstitial and rewarded-video ads, a Tapjoy
 * video placement, cup-requirement dialogs, and the trip back to the map or a restart. Start must
 * run before anything else because it fetches every FsmVariable handle that UpdateVariables, the
 * ad methods and GiveDoubleReward write through. Services such as LevelManager, ProfileManager and
 * the dialog box are resolved lazily from the Quavarel container and cached in fields. Start also
 * hides the object and hands ToggleHierarchy to RaceUIFlowIntegration, so the panel is switched on
 * from outside. Refresh then pushes fresh values before the FSM reacts.
 */
using System;
using System.Collections;
using QuaraVio.Contracts;
using QuaraVio.Contracts.Trace;
using QuaraVio.Contracts.UI;
using QuaraVio.Core;
using QuaraVio.Core.Util;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWT.Adapters.Components.Commons;
using QuaraVio.NitroChimpWT.UI.Settings.ViewModels;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using Heyzap;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.UI;
using TapjoyUnity;
using QuaraVio.ObmeZaWTCore.Controllers;

/// <summary>
/// Unity component whose public methods take no FSM input and act on the cached services and FSM
/// handles, so they can be called from FSM actions or UI buttons.
/// </summary>
public class RaceRewardsIntegration : MonoBehaviour {
	
	/// <summary>
	/// Drives the results panel. It receives the BringIn, Dismiss, Refresh and
	/// InterstitialCompleted events and owns almost every variable looked up in Start.
	/// </summary>
	public PlayMakerFSM mainFSM;
	/// <summary>
	/// Receives the DobleCurrency event after a rewarded video and supplies the two video-reward
	/// string variables.
	/// </summary>
	public PlayMakerFSM doubleRewardFSM;
    [Serializable]
    public class CupsMessageItem
    {
        public string key;
        public string sheet;
        public string testText;
    }
	
	/// <summary>
	/// GetMessage picks one of these four arrays by the best medal earned. Each array must hold at
	/// least one entry: rnd.Next(0) returns 0, and indexing an empty array then throws
	/// IndexOutOfRangeException.
	/// </summary>
	public CupsMessageItem[] cupsMessageList3Cups;
    public CupsMessageItem[] cupsMessageList2Cups;
    public CupsMessageItem[] cupsMessageList1Cups;
    public CupsMessageItem[] cupsMessageListNoCups;

	
	/// <summary>
	/// Static, so every instance draws messages from one shared random sequence for the life of the
	/// app domain.
	/// </summary>
	private static System.Random rnd = new System.Random();
    /// <summary>
    /// These strings are looked up by exact name in the FSMs' variable tables in Start. A name that
    /// differs from the FSM's variable leaves the matching handle null.
    /// </summary>
    private static string isTournmentVariableName = "isTournament";
    private static string isSpecialTournamentVariableName = "isSpecialTournament";
    private static string isScoredEventVariableName = "isScoredEvent";
    private static string isWinVariableName="isWin";
    private static string isLoseVariableName="isLose";
    private static string isLoseSecondVariableName="isLoseSecond";
    private static string isLoseThridVariableName="isLoseThrird";
    private static string cashRewardVariableName="CashReward";
    private static string expRewardVariableName="ExpAwarded";
    private static string hardRewardVariableName="HardReward";
    private static string hasBronzeVariableName="HasBronze";
    private static string hasSilverVariableName="HasSilver";
    private static string hasGoldVariableName="HasGold";
    private static string alreadyHadBronceVariableName="AlreadyHadBronze";
    private static string alreadyHadSilverVariableName="AlreadyHadSilver";
    private static string alreadyHadGoldVariableName="AlreadyHadGold";
    private static string scoreVariableName="Score";
    private static string timeVariableName="Time";
    private static string raceNameVariableName="RaceName";
    private static string isPositionUnderThirdVariableName="isPositionUnderThird";
    private static string isPositionUnderThirdTextVariableName="isUnderThirdText";
	private static string cupsMessageVariableName = "cupsMessage";
    private const string levelUpVariableName = "LevelUp";
    private const string isTimeAttackVariableName="isTimeAttack";
    private const string isTutorialVariableName="isTutorial";
    private const string racePositionVariableName="racePosition";
    private const string timeAttackLoseTextVariableName="timeAttackLoseText";
    private const string canShowInterstitialVariableName = "canShowInterstitial";
    /// <summary>
    /// Written by the network callback in ShowHeyZapIncentivizedAd when an ad shows.
    /// GiveDoubleReward reports "Unknown" while it is null or empty.
    /// </summary>
    private string lastAdNetwork;
    public string zonePlacement = "rewardedVideo";
    /// <summary>
    /// Replaced by a new placement on each OpenVideo call that passes its checks.
    /// </summary>
    private TJPlacement doubleExpPlacement;

    /// <summary>
    /// One tag is used for fetching the end-of-race interstitial, checking whether it is available
    /// and showing it, so all three calls refer to the same ad slot.
    /// </summary>
    private const string interstitialTag = "nitrochimp_onendofgame";

	
	/// <summary>
	/// These handles stay null until Start runs. UpdateVariables, the interstitial methods,
	/// GiveDoubleReward and BringInLevelUpPanel all dereference them.
	/// </summary>
	private FsmString cupsMessageVariable;
    private FsmString isPositionUnderThirdTextVariable;
    private FsmBool isPositionUnderThirdVariable;
    private FsmBool isWinVariable;
    private FsmBool isLoseVariable;
    private FsmBool isLoseSecondVariable;
    private FsmBool isLoseThirdVariable;
    private FsmBool isTournamentVariable;
    private FsmBool isSpecialTournamentVariable;
    private FsmBool isScoredEventVariable;
    private FsmString cashRewardVariable;
    private FsmInt expRewardVariable;
    private FsmString hardRewardVariable;
    private FsmBool hasBronzeVariable;
    private FsmBool hasSilverVariable;
    private FsmBool hasGoldVariable;
    private FsmBool isTimeAttackVariable;
    private FsmInt racePositionVariable;
    private FsmBool alreadyHadBronceVariable;
    private FsmBool alreadyHadSilverVariable;
    private FsmBool alreadyHadGoldVariable;
    private FsmString timeAttackLoseTextVariable;
    private FsmString scoreVariable;
    private FsmString timeVariblae;
    private FsmString raceNameVariable;
    private FsmBool levelUpVariable;
    private FsmBool isTutorialVariable;
    /// <summary>
    /// These two come from doubleRewardFSM, not from mainFSM, even though their names match the
    /// main FSM's CashReward and HardReward.
    /// </summary>
    private FsmString videoHardCurrencyRewardVariable;
    private FsmString videoSoftCurrencyRewardVariable;
    private FsmBool canShowInterstitialVariable; 

	private RaceResultsView raceResultsView;
	private IDialogBox dialogBox;
    private EndgameTournamentManager tournamentManager;
	
	/// <summary>
	/// Returns null when the view cannot be resolved or the resolved instance is already disposed.
	/// A disposed cached view triggers a fresh resolve, so callers must null-check the result, as
	/// ShowPlatformLeaderBoard does.
	/// </summary>
	public RaceResultsView RaceResultsView
	{
		get
		{
            if (raceResultsView == null || (raceResultsView != null && raceResultsView.IsDisposed))
			{
				if (Quavarel.CanResolve<RaceResultsView>())
				{
                    raceResultsView = Quavarel.Resolve<RaceResultsView>();
                    if(raceResultsView != null && raceResultsView.IsDisposed)
                        raceResultsView = null;
				}
				else
				{
					raceResultsView = null;
				}
			}
			return raceResultsView;
		}
	}
    /// <summary>
    /// The cup dialogs join these texts to formatted caps. A time-attack gold requirement is built
    /// as timedConditionPrefix + ConvertToRaceTime(cap) + timerConditionPostFix.
    /// </summary>
    private string timedConditionPrefix = "Finish the race with +";
    private string timerConditionPostFix = " seconds remaining";
    private string scoreConditionPrefix = "Beat this score: ";
    private string beatTimeConditionPrefix = "Beat this time: ";
    /// <summary>
    /// Both names are resolved against doubleRewardFSM in Start.
    /// </summary>
    private string videoHardCurrencyRewardVariableName="HardReward";
    private string videoSoftCurrencyRewardVariableName="CashReward";
    /// <summary>
    /// Cleared in OnEnable and set in GiveDoubleReward. OpenVideo creates no placement once it is
    /// true, so the Tapjoy video is offered at most until one rewarded video completes while the
    /// panel is enabled.
    /// </summary>
    private bool checkVideoClaimed = false;
    private TournamentServerViewModel serverViewModel;
    private GatchaBoxIntegration gatchaBox;
    /// <summary>
    /// Caches only a non-null result, so a failed resolve is retried on the next read.
    /// </summary>
    public GatchaBoxIntegration GatchaBox
    {
        get
        {
            if (gatchaBox == null && Quavarel.CanResolve<GatchaBoxIntegration>())
                gatchaBox = Quavarel.Resolve<GatchaBoxIntegration>();
            return gatchaBox;
        }
    }
    private TutorialResultsController tutorialResultsController;
    /// <summary>
    /// Resolves the registered IRaceRewardsController and keeps it only when it is a
    /// TutorialResultsController. A non-null value is what makes the cup-requirement methods take
    /// their tutorial branch. While it is null, every read resolves again.
    /// </summary>
    protected TutorialResultsController TutorialResultsController
    {
        get
        {
            if (tutorialResultsController == null && Quavarel.CanResolve<IRaceRewardsController>())
                tutorialResultsController = Quavarel.Resolve<IRaceRewardsController>() as TutorialResultsController;
            return tutorialResultsController;
        }
    }
    public TournamentServerViewModel ServerViewModel
    {
        get
        {
            if (serverViewModel == null && Quavarel.CanResolve<TournamentServerViewModel>())
                serverViewModel = Quavarel.Resolve<TournamentServerViewModel>();
            return serverViewModel;
        }
    }
    private ProfileManager profileManager;
    private ProfileExperienceManager profileExperienceManager;
    private LevelManager levelManager;
    /// <summary>
    /// Unlike the other getters, this one calls Resolve without checking CanResolve first. It
    /// re-resolves when the cached manager is disposed.
    /// </summary>
    protected LevelManager LevelManager
    {
        get
        {
            if (levelManager == null || (levelManager !=null && levelManager.IsDisposed))
                levelManager = Quavarel.Resolve<LevelManager>();
            return levelManager;
        }
    }
    private GameHudViewModel gameHudViewModel;
    public ProfileManager ProfileManager
    {
        get
        {
            if (profileManager == null && Quavarel.CanResolve<ProfileManager>())
                profileManager = Quavarel.Resolve<ProfileManager>();
            return profileManager;
        }
    }
    /// <summary>
    /// Walks GameHudViewModel, its RaceRewardsController and that controller's
    /// ProfileExperienceManager, and returns null if any link is missing. Once found, the manager
    /// stays cached until OnDestroy clears it.
    /// </summary>
    public ProfileExperienceManager ProfileExperienceManager
    {
        get
        {
            if (profileExperienceManager == null && GameHudViewModel != null && GameHudViewModel.RaceRewardsController != null && GameHudViewModel.RaceRewardsController.ProfileExperienceManager != null)
            {
               profileExperienceManager = GameHudViewModel.RaceRewardsController.ProfileExperienceManager;
            }
            return profileExperienceManager;
        }
    }
    public EndgameTournamentManager TournamentManager
    {
        get
        {
            if (tournamentManager == null && Quavarel.CanResolve<EndgameTournamentManager>())
            {
                tournamentManager = Quavarel.Resolve<EndgameTournamentManager>();
            }
            return tournamentManager;
        }
    }
    /// <summary>
    /// Not cached: each read returns the current singleton, which may be null. UpdateVariables,
    /// LoadMap and RestartRace check for that.
    /// </summary>
    public GameHudViewModel GameHudViewModel
    {
        get
        {
            return GameHudViewModel.Instance;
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

    public RaceEvent RaceEvent
    {
        get
        {
            return LevelManager.CurrentEvent;
        }
    }
    /// <summary>
    /// True for tournament events, style cups, or whenever the level loader cache holds a
    /// tournament event. When RaceEvent is null, the type test fails and the EventType read throws,
    /// so a current event must exist.
    /// </summary>
    public bool IsScoreEvent
    {
        get
        {
            return RaceEvent is TournamentEvent || RaceEvent.EventType == TrackEventType.StyleCup || LevelManager.LevelLoaderCache.CurrentTournamentEvent != null;
        }
    }

    /// <summary>
    /// Returns the gold time cap: RewardCaps index 2 is gold and index 1 is silver, matching
    /// GetSecondTrophyRequirementsTimed. Tournaments and style cups have no time cap and yield
    /// DateTime.MinValue, as do a null event or null caps. Otherwise RewardCaps needs at least
    /// three entries.
    /// </summary>
    private DateTime GetFirstTrophyRequirementsTimed(RaceEvent raceEvent)
    {
        if (raceEvent != null && raceEvent.RewardCaps != null)
        {
            if (raceEvent is TournamentEvent || raceEvent.EventType == TrackEventType.StyleCup)
            {
                return DateTime.MinValue;
            }
            return raceEvent.RewardCaps[2].TimeCap;
        }
            
        
        return DateTime.MinValue;
        
    }

    /// <summary>
    /// Silver counterpart of the gold lookup, reading RewardCaps[1] under the same null and
    /// event-type rules.
    /// </summary>
    private DateTime GetSecondTrophyRequirementsTimed(RaceEvent raceEvent)
    {
        if (raceEvent != null && raceEvent.RewardCaps != null)
        {
            if (raceEvent is TournamentEvent || raceEvent.EventType == TrackEventType.StyleCup)
            {
                return DateTime.MinValue;
            }
            return raceEvent.RewardCaps[1].TimeCap;
        }
        
        
        return DateTime.MinValue;
        
    }

    /// <summary>
    /// Returns only localized requirement text, chosen by whether the event is score based. No cap
    /// is read.
    /// </summary>
    private string GetThirdTrophyRequirementsTimed(RaceEvent raceEvent)
    {
        if (raceEvent is TournamentEvent || raceEvent.EventType == TrackEventType.StyleCup || LevelManager.LevelLoaderCache.CurrentTournamentEvent != null)
        {
            return Quavarel.Language.Get("BRONCE_CUP_REQUIREMENT_SCORE","HUD");
        }
        return Quavarel.Language.Get("BRONCE_CUP_REQUIREMENT_TIMED", "HUD");
    }

    /// <summary>
    /// For score-based events, prefers the gold score cap of the tournament event in the level
    /// loader cache over the event's own caps. Every other event type returns 0.
    /// </summary>
    private float GetFirstTrophyRequirementsScore(RaceEvent raceEvent)
    {
        if (raceEvent is TournamentEvent || raceEvent.EventType == TrackEventType.StyleCup || LevelManager.LevelLoaderCache.CurrentTournamentEvent != null)
        {
            if(LevelManager.LevelLoaderCache.CurrentTournamentEvent != null)
                return LevelManager.LevelLoaderCache.CurrentTournamentEvent.RewardCaps[2].ScoreCap;
            return raceEvent.RewardCaps[2].ScoreCap;
        }
        return 0f;
    }

    /// <summary>
    /// Silver counterpart of GetFirstTrophyRequirementsScore: cached tournament caps win over the
    /// event's own RewardCaps[1], and events that are not score based return 0.
    /// </summary>
    private float GetSecondTrophyRequirementsScore(RaceEvent raceEvent)
    {
        if (raceEvent is TournamentEvent || raceEvent.EventType == TrackEventType.StyleCup || LevelManager.LevelLoaderCache.CurrentTournamentEvent != null)
        {
            if (LevelManager.LevelLoaderCache.CurrentTournamentEvent != null)
            {
                Quavarel.Log("-->> silver cap " + raceEvent.RewardCaps[1].ScoreCap);
                return LevelManager.LevelLoaderCache.CurrentTournamentEvent.RewardCaps[1].ScoreCap;
            }
            return raceEvent.RewardCaps[1].ScoreCap;
                 
        }
        return 0f;
        
    }

    private string GetThirdTrophyRequirementsScore(RaceEvent raceEvent)
    {
        return Quavarel.Language.Get("BRONCE_CUP_REQUIREMENT_SCORE", "HUD");
    }
	
	/// <summary>
	/// Opens the panel and then refreshes it. Refresh runs after both events are sent, so the FSM's
	/// Refresh state reads the variables just filled.
	/// </summary>
	public void BringIn()
	{
		mainFSM.SendEvent("BringIn");
        PlayMakerFSM.BroadcastEvent("ShowRewardPanel");
        Refresh();
	}
	
	public void Dismiss()
    {
		mainFSM.SendEvent("Dismiss");
    }
    
    [ContextMenu("Refresh")]
	public void Refresh()
	{
         
        // Variables are written before the Refresh event so the FSM never renders the previous
        // race's values.
        UpdateVariables();
	    mainFSM.SendEvent("Refresh");
	}

    // check if the end-of-race interstitial is available and if the ad cooldown time has been reached
    public void CheckEndRaceInterstitial()
    {
        if (TapjoyStaticController.Instance.AdCooldownMet() && !isTutorialVariable.Value)
        {
            TapjoyStaticController.Instance.racesCompleteCount++;
            Quavarel.Log("-->> race complete count " + TapjoyStaticController.Instance.racesCompleteCount);
            Quavarel.Log("-->> interstitial frequency " + TapjoyStaticController.Instance.interstitialFrequency);
            Quavarel.Log("-->> interstitial is available? "+ HZInterstitialAd.IsAvailable(interstitialTag));
            if (TapjoyStaticController.Instance.racesCompleteCount >= TapjoyStaticController.Instance.interstitialFrequency && HZInterstitialAd.IsAvailable(interstitialTag))
            {
                Quavarel.Log("-->> canShowInterstitial");
                canShowInterstitialVariable.Value = true;
                HZInterstitialAd.Fetch(interstitialTag);
                TapjoyStaticController.Instance.racesCompleteCount = 0;
            }
            else
            {
                canShowInterstitialVariable.Value = false;
            }
        }
    }

    // show end-of-race interstitial
    public void ShowInterstitialEndRace()
    {
        Debug.Log("-->> can show interstitial?  "+ canShowInterstitialVariable.Value);
        Debug.Log("--> isTutorial? " + PlayerPrefs.GetInt("TutorialComplete"));
        Debug.Log("-->> DontShowInterstitial? " + PlayerPrefs.GetInt("DontShowInterstitial"));
        // Also requires the TutorialComplete pref to be above 0, and it defaults to 0 when the
        // pref is missing. DontShowInterstitial set to 1 blocks the ad. When any condition fails,
        // this method sends no InterstitialCompleted event.
        if (canShowInterstitialVariable.Value && PlayerPrefs.GetInt("TutorialComplete") > 0 && PlayerPrefs.GetInt("DontShowInterstitial", 0) != 1)
        {
            Debug.Log("-->> Show interstitial");
            // Every handled state sends InterstitialCompleted, so a shown ad that is later hidden
            // raises the event twice. The two failure states also clear canShowInterstitial.
            HZInterstitialAd.AdDisplayListener listener = delegate (string adState, string adTag)
            {
                Debug.Log("-->> insterstitial state "+ adState);
                if (adState.Equals("show"))
                {
                    Debug.Log("-->> end race interstitial showed");
                    mainFSM.SendEvent("InterstitialCompleted");
                }
                if (adState.Equals("hide"))
                {
                    Debug.Log("-->> interstitial hide");
                    mainFSM.SendEvent("InterstitialCompleted");
                }
                if (adState.Equals("failed"))
                {
                    Debug.Log("-->> interstitial failed");
                    canShowInterstitialVariable.Value = false;
                    mainFSM.SendEvent("InterstitialCompleted");
                }
                if (adState.Equals("fetch_failed"))
                {
                    Debug.Log("-->> interstitial fetch failed");
                    canShowInterstitialVariable.Value = false;
                    mainFSM.SendEvent("InterstitialCompleted");
                }
            };
            // Set the listener for any Interstitial AdDisplayListener events.
            HZInterstitialAd.SetDisplayListener(listener);
            TapjoyStaticController.Instance.ShowInterstitial(interstitialTag);
        }
    }

    /// <summary>
    /// Does nothing while GameHudViewModel is null. Otherwise it writes either the regular-race or
    /// the tournament view of the result. Only one of scoreVariable and timeVariblae is written per
    /// call, so the other keeps whatever value it had before.
    /// </summary>
    private void UpdateVariables()
	{
		if(GameHudViewModel != null)
		{
			cupsMessageVariable.Value = GetMessage();
			isTournamentVariable.Value = GameHudViewModel.EnteredTournament;
            isSpecialTournamentVariable.Value = GameHudViewModel.EnteredSpecialTournament;
            // Requires TrackController and its TrackInfo to be non-null.
            isTutorialVariable.Value=GameHudViewModel.TrackController.TrackInfo.EventType == TrackEventType.Tutorial;
            timeAttackLoseTextVariable.Value = Quavarel.Language.Get("TIME_ATTACK_LOSE","RaceEndMessages");
			if(!isTournamentVariable.Value)
			{
				isWinVariable.Value = GameHudViewModel.IsVictory;
				isLoseVariable.Value = !isWinVariable.Value;
				isLoseSecondVariable.Value = GameHudViewModel.IsSecondPlace;
				isLoseThirdVariable.Value = GameHudViewModel.IsThirdPlace;
				racePositionVariable.Value = GameHudViewModel.RacePosition;
				
               
                // grab the double currency multiplicators from the User Engagment Events Manager when these numbers can be doubled
                if(UserEngagementEventsManager.Instance != null )
                {
                   float gemsMultiplicator = UserEngagementEventsManager.Instance.gemsMultiplicator;
                   float realGems = 0f;
                    if (UserEngagementEventsManager.Instance.CompareGemsEventTime())
                    {
                        if(gemsMultiplicator <= 0) { gemsMultiplicator = 1.0f; }
                        realGems = GameHudViewModel.CashReward * gemsMultiplicator;
                        cashRewardVariable.Value = (realGems).ToString();
                    }else
                        cashRewardVariable.Value = GameHudViewModel.CashReward.ToString();
                }else
                    cashRewardVariable.Value = GameHudViewModel.CashReward.ToString();

                expRewardVariable.Value = GameHudViewModel.FinalExperienceAdd;

                // Same scheme for hard currency, using the coins event window and
                // coinsMultiplicator. Coins 20 with multiplier 2 show as "40".
                if (UserEngagementEventsManager.Instance != null)
                {
                    float coinsMultiplicator = UserEngagementEventsManager.Instance.coinsMultiplicator;
                    float realCoins = 0f;
                    if (UserEngagementEventsManager.Instance.CompareCoinsEventTime())
                    {
                        if(coinsMultiplicator <= 0) { coinsMultiplicator = 1.0f; }
                        realCoins = GameHudViewModel.CoinsReward * coinsMultiplicator;
                        hardRewardVariable.Value = (realCoins).ToString();
                    }else
                        hardRewardVariable.Value = GameHudViewModel.CoinsReward.ToString();
                }else
                    hardRewardVariable.Value = GameHudViewModel.CoinsReward.ToString();

				isScoredEventVariable.Value = GameHudViewModel.IsScoreBasedEvent;
				raceNameVariable.Value = GameHudViewModel.LevelName;
                hasBronzeVariable.Value = GameHudViewModel.HasBronceMedal;
				hasSilverVariable.Value = GameHudViewModel.HasSilverMedal;
				hasGoldVariable.Value = GameHudViewModel.HasGoldMedal;
                alreadyHadBronceVariable.Value = GameHudViewModel.AlreadyHadBronceMedal;
				alreadyHadSilverVariable.Value = GameHudViewModel.AlreadyHadSilverMedal;
				alreadyHadGoldVariable.Value = GameHudViewModel.AlreadyHadGoldMedal;
                // Reads LevelManager.CurrentEvent through the view model, which must be non-null
                // here.
                if (GameHudViewModel.LevelManager.CurrentEvent.EventType == TrackEventType.TimeAttack)
                {
                    isTimeAttackVariable.Value = true;
                }
                else
                {
                    isTimeAttackVariable.Value = false;
                }
                isPositionUnderThirdVariable.Value = GameHudViewModel.IsPositionUnderThird;
                // Regular races show the localized LOSE_TITLE text below third place, while
                // tournaments show the numeric position instead.
                isPositionUnderThirdTextVariable.Value = Quavarel.Language.Get("LOSE_TITLE", "HUD");
				if (isScoredEventVariable.Value)
				{
					scoreVariable.Value = GameHudViewModel.PlayerTotalStuntScore.ToString();
				}
				else
				{
					timeVariblae.Value = ConvertToRaceTime(GameHudViewModel.PlayerRaceTime);
				}
			}
			else
			{
				// Tournament branch: positions, rewards and cups come from the tournament results,
				// and isScoredEvent is forced true. isTimeAttack and the time text are left
				// untouched.
				isLoseSecondVariable.Value = GameHudViewModel.GotTournamentSecond;
				isLoseThirdVariable.Value = GameHudViewModel.GotTournamentThird;
                isPositionUnderThirdVariable.Value = GameHudViewModel.GotTournamentUnderThird;
                isPositionUnderThirdTextVariable.Value = GameHudViewModel.TournamentPosition.ToString();
				// In tournaments, isLose and isWin are both set from the bronze cup result, so
				// exactly one of them is true here.
				isLoseVariable.Value = !GameHudViewModel.GotTournamentBronzeCup;
				isWinVariable.Value = GameHudViewModel.GotTournamentBronzeCup;
				racePositionVariable.Value = GameHudViewModel.TournamentPosition;
				cashRewardVariable.Value = GameHudViewModel.TournamentCashReward.ToString();
				hardRewardVariable.Value = GameHudViewModel.TournamentCoinsReward.ToString();
				// The int cast drops any fractional part of the experience reward, so 12.9 becomes
				// 12.
				expRewardVariable.Value = (int)GameHudViewModel.TournamentExperienceReward;
				isScoredEventVariable.Value = true;
				scoreVariable.Value = GameHudViewModel.TournamentFinalScore.ToString();
				hasBronzeVariable.Value = GameHudViewModel.GotTournamentBronzeCup;
				hasSilverVariable.Value = GameHudViewModel.GotTournamentSilverCup;
				hasGoldVariable.Value = GameHudViewModel.GotTournamentGoldCup;
				alreadyHadBronceVariable.Value = GameHudViewModel.AlreadyHadBronceMedal;
				alreadyHadSilverVariable.Value = GameHudViewModel.AlreadyHadSilverMedal;
				alreadyHadGoldVariable.Value = GameHudViewModel.AlreadyHadGoldMedal;
				raceNameVariable.Value = GameHudViewModel.TournamentName;
			}
		}
	}
    /// <summary>
    /// Runs whenever the panel is activated, including through ToggleHierarchy. It clears the claim
    /// flag and shows the double-reward button only while a Heyzap rewarded ad is available for
    /// that tag. doubleRewardButton must be assigned here.
    /// </summary>
    private void OnEnable()
    {
        checkVideoClaimed = false;
        //Toggle ON/OFF double reward button depending if Video is available or not
        if (!HZIncentivizedAd.IsAvailable("nitrochimp_double_reward"))
        {
            Quavarel.Log("-->> double reward video NOT available");
            doubleRewardButton.SetActive(false);
        }
        else
        {
            Quavarel.Log("-->> double reward video IS available");
            doubleRewardButton.SetActive(true);
        }
    }

    // triggered for heyzap events
    private void GiveDoubleReward()
    {
        checkVideoClaimed = true;

        // Add reward to Player Profile (double amounts) but display in HUD the amount without the double
        ProfileManager.CurrentPlayerProfile.Resources.HardCurrency.Quantity += GameHudViewModel.CoinsReward;
        ProfileManager.CurrentPlayerProfile.Resources.SoftCurrency.Quantity += GameHudViewModel.CashReward;

        videoHardCurrencyRewardVariable.Value = GameHudViewModel.CoinsReward.ToString();
        videoSoftCurrencyRewardVariable.Value = GameHudViewModel.CashReward.ToString();

        TraceContextParameterCollection tcpc = new TraceContextParameterCollection();
        // The campaign parameter is added only when present. The media source is always sent, even
        // when empty.
        if (!string.IsNullOrEmpty(AppsFlyerCommons.Instance.af_campaign))
            tcpc.Add(new TraceContextParameter("afAttrCampaign", AppsFlyerCommons.Instance.af_campaign));
        tcpc.Add(new TraceContextParameter("afAttrMediaSource", AppsFlyerCommons.Instance.af_mediaSource));
        tcpc.Add(new TraceContextParameter("adNetwork", (!string.IsNullOrEmpty(lastAdNetwork) ? lastAdNetwork : "Unknown")));
        tcpc.Add(new TraceContextParameter("UILocation", "RaceEnd"));
        tcpc.Add(new TraceContextParameter("platform", ReportAnalytics.GetDDNAPlatformName())); //Android or iphone
        tcpc.Add(new TraceContextParameter("coinsAwardedAmount", (int)GameHudViewModel.CashReward));
        string eventCode = string.Empty;
        // For a tournament the mission name is the event code plus a 1-based index. With
        // CurrentEventIndex 0, code "T7" becomes "T7.1". Otherwise the plain current event code is
        // used, which needs LevelManager.CurrentEvent.
        if (LevelManager != null && LevelManager.CurrentTournamentEvent != null && LevelManager.TournamentResultsController != null)
        {
            eventCode = string.Format("{0}.{1}", LevelManager.CurrentTournamentEvent.EventCode, LevelManager.TournamentResultsController.CurrentEventIndex + 1);
        }
        else
        {
            eventCode = LevelManager.CurrentEvent.EventCode;
        }
        tcpc.Add(new TraceContextParameter("missionName", eventCode));
        // The gems amount is reported only when some coins were awarded.
        if (GameHudViewModel.CoinsReward > 0)
        {
            tcpc.Add(new TraceContextParameter("gemsAwardedAmount", (int)GameHudViewModel.CoinsReward));
        }
        //User engagement variables
        if (ProfileExperienceManager != null)
        {
            // Progress is turned into a whole percentage rounded up, so 0.423 becomes 42.3 and
            // then 43.
            int userLevelProgress = Mathf.CeilToInt(ProfileExperienceManager.GetCurrentLevelProgress(ProfileManager.CurrentPlayerProfile.Resources.Experience.Quantity) * 100f);
            tcpc.Add(new TraceContextParameter("userLevel", ProfileExperienceManager.CurrentPlayerLevel));
            tcpc.Add(new TraceContextParameter("userXP", userLevelProgress));

        }

        Quavarel.LogAnalytic("videoRewardAwarded", tcpc);

        doubleRewardFSM.SendEvent("DobleCurrency");
    }

    /// <summary>
    /// Fetches the interstitial and reconnects Tapjoy if needed, then looks up every FSM handle
    /// before anything else can use them. It ends by deactivating its own GameObject, so the panel
    /// stays hidden until ToggleHierarchy(true) is called through RaceUIFlowIntegration.
    /// </summary>
    void Start()
    {
        HZInterstitialAd.Fetch(interstitialTag);

        if (!TapjoyUnity.Tapjoy.IsConnected)
        {
            Quavarel.Log("-->> tapjoy no esta conectado ... reconectando");
            TapjoyUnity.Tapjoy.Connect();
        }
            
        cupsMessageVariable = mainFSM.FsmVariables.GetFsmString(cupsMessageVariableName);
        isWinVariable = mainFSM.FsmVariables.GetFsmBool(isWinVariableName);
        isLoseVariable = mainFSM.FsmVariables.GetFsmBool(isLoseVariableName);       
        isLoseSecondVariable= mainFSM.FsmVariables.GetFsmBool(isLoseSecondVariableName);
        isLoseThirdVariable= mainFSM.FsmVariables.GetFsmBool(isLoseThridVariableName);
        racePositionVariable = mainFSM.FsmVariables.GetFsmInt(racePositionVariableName);
        isTournamentVariable = mainFSM.FsmVariables.GetFsmBool(isTournmentVariableName);
        isSpecialTournamentVariable = mainFSM.FsmVariables.GetFsmBool(isSpecialTournamentVariableName);
        isScoredEventVariable = mainFSM.FsmVariables.GetFsmBool(isScoredEventVariableName);
        cashRewardVariable = mainFSM.FsmVariables.GetFsmString(cashRewardVariableName);
        expRewardVariable = mainFSM.FsmVariables.GetFsmInt(expRewardVariableName);
        hardRewardVariable = mainFSM.FsmVariables.GetFsmString(hardRewardVariableName); 
        hasBronzeVariable = mainFSM.FsmVariables.GetFsmBool(hasBronzeVariableName);       
        hasSilverVariable = mainFSM.FsmVariables.GetFsmBool(hasSilverVariableName);     
        hasGoldVariable = mainFSM.FsmVariables.GetFsmBool(hasGoldVariableName);
        alreadyHadBronceVariable = mainFSM.FsmVariables.GetFsmBool(alreadyHadBronceVariableName);        
        alreadyHadSilverVariable = mainFSM.FsmVariables.GetFsmBool(alreadyHadSilverVariableName);    
        alreadyHadGoldVariable = mainFSM.FsmVariables.GetFsmBool(alreadyHadGoldVariableName);
        isTimeAttackVariable = mainFSM.FsmVariables.GetFsmBool(isTimeAttackVariableName);   
        isTutorialVariable = mainFSM.FsmVariables.GetFsmBool(isTutorialVariableName);
        timeAttackLoseTextVariable = mainFSM.FsmVariables.GetFsmString(timeAttackLoseTextVariableName);
        canShowInterstitialVariable = mainFSM.FsmVariables.GetFsmBool(canShowInterstitialVariableName);
        videoHardCurrencyRewardVariable = doubleRewardFSM.FsmVariables.GetFsmString(videoHardCurrencyRewardVariableName);
        videoSoftCurrencyRewardVariable = doubleRewardFSM.FsmVariables.GetFsmString(videoSoftCurrencyRewardVariableName);
        scoreVariable = mainFSM.FsmVariables.GetFsmString(scoreVariableName);
        timeVariblae = mainFSM.FsmVariables.GetFsmString(timeVariableName);
        raceNameVariable = mainFSM.FsmVariables.GetFsmString(raceNameVariableName);
        isPositionUnderThirdVariable = mainFSM.FsmVariables.GetFsmBool(isPositionUnderThirdVariableName);        
		isPositionUnderThirdTextVariable = mainFSM.FsmVariables.GetFsmString(isPositionUnderThirdTextVariableName);      
		levelUpVariable = mainFSM.FsmVariables.GetFsmBool(levelUpVariableName);
        // Paired with the Unsubscribe in OnDestroy. A level-up during the race sets the level-up
        // flags before the panel shows.
        Quavarel.EventAggregator.GetEvent<UserLevelUpEvent>().Subscribe(BringInLevelUpPanel);
        // A static assignment, so the most recently started instance is the one
        // RaceUIFlowIntegration toggles.
        RaceUIFlowIntegration.rewardsUIToggleDelegate = ToggleHierarchy;
        ToggleHierarchy(false);
    }

    /// <summary>
    /// Formats a race time through the ConvertToShortStopWatchString extension. The cup dialogs use
    /// it for time caps, and the results panel uses it for the player's time.
    /// </summary>
    public string ConvertToRaceTime(DateTime originalValue)
    {
        DateTime convertedValue = originalValue;
        return convertedValue.ConvertToShortStopWatchString().ToString();
    }

    /// <summary>
    /// RateUsCount goes up only for a non-tutorial event where bronze was earned. The &gt;= 0 test
    /// with default 0 skips it only when a negative count is stored. The special-tournament reward
    /// runs immediately, while LoadMap is scheduled half a second later.
    /// </summary>
    public void GoToMap()
    {
        if(LevelManager != null && LevelManager.CurrentEvent != null && LevelManager.CurrentEvent.EventType != TrackEventType.Tutorial && PlayerPrefs.GetInt("RateUsCount", 0) >= 0 && hasBronzeVariable.Value)
        {
            PlayerPrefs.SetInt("RateUsCount", PlayerPrefs.GetInt("RateUsCount") + 1);
        }

        CheckFlowSpecialTournament();
        Quavarel.Timer.ScheduleTimeEvent(LoadMap, .5f);
    }

    /// <summary>
    /// Both parameters are ignored. Each call creates a fresh "DoubleExpButton" placement, requests
    /// its content and polls for it. Nothing happens while Tapjoy is disconnected or after a
    /// rewarded video was claimed.
    /// </summary>
    public void OpenVideo(TJPlacement placementVideo, string placementName)
    {
        if (TapjoyUnity.Tapjoy.IsConnected)
        {
            Quavarel.Log("-->> double exp video");
            if(!checkVideoClaimed)
            {
                doubleExpPlacement = TJPlacement.CreatePlacement("DoubleExpButton");
                doubleExpPlacement.RequestContent();
                StartCoroutine(WaitForContent(doubleExpPlacement));
            }
        }
    }
    /// <summary>
    /// Waits one frame, then checks readiness up to five times at one-second intervals, about six
    /// seconds at most. If the content is still not ready, the coroutine ends without showing
    /// anything or reporting the failure.
    /// </summary>
    IEnumerator WaitForContent(TJPlacement placement)
    {
        if(placement != null)
        {
            Quavarel.Log("-->> placement no es null " + placement.GetName());
            yield return null;
            int count = 0;
            while (!placement.IsContentReady() && count < 5)
            {
                count++;
                yield return new WaitForSeconds(1);
            }
            if (placement.IsContentReady())
            {
                Quavarel.Log("-->> content ready");
                placement.ShowContent();
            }
        }
    }

    public GameObject doubleRewardButton;
    /// <summary>
    /// The button is hidden first so it cannot be pressed again while the ad runs. If no ad is
    /// available, it stays hidden and an error dialog is shown instead.
    /// </summary>
    public void OpenVideoDoubleReward()
    {

        if (doubleRewardButton != null)
        {
            doubleRewardButton.SetActive(false);
        }
        if (HZIncentivizedAd.IsAvailable("nitrochimp_double_reward"))
            ShowHeyZapIncentivizedAd("nitrochimp_double_reward");
        else
            DialogBox.ShowDialog("There is a problem loading the video, please try again",false,true,null);
    }

    public Image loadingImageBackground;
    /// <summary>
    /// When an ad is available, it shows the ad, fetches the next one and mutes sound. Both
    /// listeners are registered after the show call, and on every call, even when nothing was
    /// shown. A complete result with the double-reward tag grants the reward. Complete and
    /// incomplete results both turn sound back on, and the network listener records which network
    /// served the ad.
    /// </summary>
    private void ShowHeyZapIncentivizedAd(string tag)
    {
        HZIncentivizedShowOptions showOptions;
        if (HZIncentivizedAd.IsAvailable(tag))
        {
            showOptions = new HZIncentivizedShowOptions();
            showOptions.Tag = tag;
            HZIncentivizedAd.ShowWithOptions(showOptions);
            HZIncentivizedAd.Fetch(tag);
            SettingsViewModel.Instance.TurnOffSoundAndMusic();
        }
        HZIncentivizedAd.AdDisplayListener listener2 = delegate (string adState, string adTag) {
            if (adState.Equals("incentivized_result_complete"))
            {
                
                Quavarel.Log("-->> HZ video complete");
                if (string.Equals(adTag, "nitrochimp_double_reward"))
                {
                    Quavarel.Log("-->> Double reward  ads");
                    GiveDoubleReward();

                }
                SettingsViewModel.Instance.TurnOnSoundAndMusic();
            }
            if (adState.Equals("incentivized_result_incomplete"))
            {
                Quavarel.Log("-->> HZ video incomplete");
                SettingsViewModel.Instance.TurnOnSoundAndMusic();
            }
        };
        HeyzapAds.NetworkCallbackListener listener = delegate (string network, string callback) {
            if (callback.Equals("show"))
            {
                Debug.Log("The network: " + network + " showed an ad");
                lastAdNetwork = network;
            }
        };
        HeyzapAds.SetNetworkCallbackListener(listener);
        HZIncentivizedAd.SetDisplayListener(listener2);
    }

    /// <summary>
    /// Applies only to a special or daily EndgameTournamentEvent with an active tournament profile.
    /// It marks the tournament completed, which needs TournamentManager to resolve. Then it calls
    /// Reward(1) and clears the pro id when the event's ProfileId matches the current pro
    /// tournament, or Reward(0) and clears the regular id otherwise.
    /// </summary>
    private void CheckFlowSpecialTournament()
    {
        if (LevelManager != null && LevelManager.CurrentTournamentEvent != null && LevelManager.CurrentTournamentEvent.IsSpecialOrDailyTournament && LevelManager.ProfileManager != null && LevelManager.ProfileManager.CurrentTournamentProfile != null && LevelManager.CurrentTournamentEvent is EndgameTournamentEvent)
        {
            var current = LevelManager.CurrentTournamentEvent as EndgameTournamentEvent;            
            TournamentManager.IsTournamentCompleted = true;
            if (ServerViewModel != null)
            {
                if (current.ProfileId == ServerViewModel.CurrentTournamentPro())
                {
                    ServerViewModel.Reward(1);
                    ServerViewModel.SaveTournProIdActive(string.Empty);
                }
                else
                {
                    ServerViewModel.Reward(0);
                    ServerViewModel.SaveTournIdActive(string.Empty);
                }
            }
        }
        
    }

    /// <summary>
    /// Runs from the timer scheduled in GoToMap. It does nothing while the view model is missing or
    /// the user has just levelled up.
    /// </summary>
    public void LoadMap()
    {
        if(GameHudViewModel != null)
        {
            if (!GameHudViewModel.UserLeveledUp)
            {
                GameHudViewModel.Map();
            }
        }
    }
	
	/// <summary>
	/// Restart is requested first, then every FSM gets LoadPreRace, then the panel is dismissed. A
	/// level-up blocks all three steps.
	/// </summary>
	public void RestartRace()
	{
		if(GameHudViewModel != null)
		{
			if (!GameHudViewModel.UserLeveledUp)
			{
                
				GameHudViewModel.Restart();
				PlayMakerFSM.BroadcastEvent("LoadPreRace");
				Dismiss();
			}
		}
	}
	
	public void ShowPlatformLeaderBoard()
	{
		if(RaceResultsView != null)
		{
			RaceResultsView.ShowPlatformLeaderboardUI();
		}
	}

    /// <summary>
    /// Unsubscribing stops the aggregator from calling BringInLevelUpPanel on a destroyed
    /// component.
    /// </summary>
    void OnDestroy()
    {
        profileExperienceManager = null;
        Quavarel.EventAggregator.GetEvent<UserLevelUpEvent>().Unsubscribe(BringInLevelUpPanel);

    }

	/// <summary>
	/// Sets the FSM's LevelUp flag and two static flags that other components read. Nothing shown
	/// here resets them.
	/// </summary>
	private void BringInLevelUpPanel()
    {
        levelUpVariable.Value = true;
        UnlockedItemsController.leveledUp = true;
        PlayerProfileIntegration.playWidgetAnim = true;

	}
    /// <summary>
    /// Gold is checked first, so the message reflects only the best medal held: gold and silver
    /// together pick from the 3-cup list.
    /// </summary>
    private string GetMessage()
    {
        string message = String.Empty;

        if (GameHudViewModel.HasGoldMedal)
        {
            message = GetRandomMessage(cupsMessageList3Cups);
        }
        else if (GameHudViewModel.HasSilverMedal)
        {
            message = GetRandomMessage(cupsMessageList2Cups);
        }
        else if (GameHudViewModel.HasBronceMedal)
        {
            message = GetRandomMessage(cupsMessageList1Cups);
        }
        else
        {
            message = GetRandomMessage(cupsMessageListNoCups);
        }
        return message;
    }

    /// <summary>
    /// Draws one entry uniformly from the list. Only an exact empty string in key or sheet switches
    /// to testText. Any other value, including null, goes to the localization lookup.
    /// </summary>
    private string GetRandomMessage(CupsMessageItem[] cupsMessageList)
    {
        string message = String.Empty;
        int cupsMessageListCount = rnd.Next(cupsMessageList.Length);
        if (cupsMessageList[cupsMessageListCount].key == string.Empty || cupsMessageList[cupsMessageListCount].sheet == string.Empty)
        {
            message = cupsMessageList[cupsMessageListCount].testText;
        }
        else
        {
            message = Quavarel.Language.Get(cupsMessageList[cupsMessageListCount].key, cupsMessageList[cupsMessageListCount].sheet);
        }
        return message;
    }

    /// <summary>
    /// Branch order matters: tutorial results win, then score events, then time attack on either
    /// the current or the tournament event, then a plain beat-this-time text. A time-attack race
    /// therefore reads "Finish the race with +" followed by the formatted gold cap and " seconds
    /// remaining".
    /// </summary>
    private string GetGoldCupRequirementDesc()
    {
        string goldCupRequirement = string.Empty;
        if (TutorialResultsController != null)
        {
            goldCupRequirement = ResolveTutorialEventGoldCupRequirement(LevelManager.CurrentTrack.TutorialStage);
        }
        else if (IsScoreEvent)
        {
            goldCupRequirement = scoreConditionPrefix + GetFirstTrophyRequirementsScore(RaceEvent).ToString();
        }
        else if ((LevelManager.CurrentEvent != null && LevelManager.CurrentEvent.EventType == TrackEventType.TimeAttack) || (LevelManager.CurrentTournamentEvent != null && LevelManager.CurrentTournamentEvent.EventType == TrackEventType.TimeAttack))
        {
            goldCupRequirement = timedConditionPrefix + ConvertToRaceTime(GetFirstTrophyRequirementsTimed(RaceEvent)) + timerConditionPostFix;
        }
        else
        {
            goldCupRequirement = beatTimeConditionPrefix + ConvertToRaceTime(GetFirstTrophyRequirementsTimed(RaceEvent));
        }
        return goldCupRequirement;

    }

    /// <summary>
    /// Same branch order as the gold description, using the silver cap at index 1.
    /// </summary>
    private string GetSilverCupRequirementDesc()
    {
        string silverCupRequirement = string.Empty;
        if (TutorialResultsController != null)
        {
            silverCupRequirement = ResolveTutorialEventSilverCupRequirement(LevelManager.CurrentTrack.TutorialStage);
        }
        else if (IsScoreEvent)
        {
            silverCupRequirement = scoreConditionPrefix + GetSecondTrophyRequirementsScore(RaceEvent).ToString();
        }
        else if ((LevelManager.CurrentEvent != null && LevelManager.CurrentEvent.EventType == TrackEventType.TimeAttack) || (LevelManager.CurrentTournamentEvent != null && LevelManager.CurrentTournamentEvent.EventType == TrackEventType.TimeAttack))
        {
            silverCupRequirement = timedConditionPrefix + ConvertToRaceTime(GetSecondTrophyRequirementsTimed(RaceEvent)) + timerConditionPostFix;
        }
        else
        {
            silverCupRequirement = beatTimeConditionPrefix + ConvertToRaceTime(GetSecondTrophyRequirementsTimed(RaceEvent));
        }
        return silverCupRequirement;
    }

    /// <summary>
    /// Bronze has no cap text. Outside tutorials it shows the event's localized rule description.
    /// </summary>
    private string GetBronzeCupRequirementDesc()
    {
        string bronzeCupRequirement = string.Empty;
        if (TutorialResultsController != null)
        {
            bronzeCupRequirement = ResolveTutorialEventBronzeCupRequirement(LevelManager.CurrentTrack.TutorialStage);
        }
        else
        {
            bronzeCupRequirement = GetWinCondition(RaceEvent);
        }
        return bronzeCupRequirement;
    }

    /// <summary>
    /// The title text is not localized, while the button labels are. The dialog box must be
    /// resolvable, or this throws.
    /// </summary>
    public void ShowGoldCupRequirementDesc()
    {
       DialogBox.ShowDialog("To win this cup", GetGoldCupRequirementDesc(), true, true, Quavarel.Language.Get("OK"), false, Quavarel.Language.Get("CANCEL"), false, null);
    }

    public void ShowSilverCupRequirementDesc()
    {
        DialogBox.ShowDialog("To win this cup", GetSilverCupRequirementDesc(), true, true, Quavarel.Language.Get("OK"), false, Quavarel.Language.Get("CANCEL"), false, null);
    }

    public void ShowBronzeCupRequirementDesc()
    {
        DialogBox.ShowDialog("To win this cup", GetBronzeCupRequirementDesc(), true, true, Quavarel.Language.Get("OK"), false, Quavarel.Language.Get("CANCEL"), false, null);
    }

    /// <summary>
    /// Rule text keys looked up in the HUD sheet. SpeedCup and EnduroCross share the same key.
    /// </summary>
    private string vsText = "RULE_VS";
    private string speedCupText = "RULE_RACE";
    private string tournamentText = "RULE_TOURNAMENT";
    private string timeAttackText = "RULE_TIME_ATTACK";
    private string eliminationText = "RULE_ELIMINATION";
    private string enduroCrossText = "RULE_RACE";
    private string styleCupText = "RULE_STYLE";

    /// <summary>
    /// A null event gives the empty string. Any TournamentEvent uses the tournament rule whatever
    /// its type, and types without a case fall back to RULE_RACE.
    /// </summary>
    public string GetWinCondition(RaceEvent raceEvent)
    {
        string strResult = string.Empty;
        if (raceEvent != null)
        {
            string input = "RULE_RACE";
            TrackEventType eventType = raceEvent.EventType;
            if (raceEvent is TournamentEvent)
            {
                input = tournamentText;
            }
            else
            {
                switch (eventType)
                {
                    case TrackEventType.SpeedCup:
                        input = speedCupText;
                        break;
                    case TrackEventType.HeadToHead:
                        input = vsText;
                        break;
                    case TrackEventType.TimeAttack:
                        input = timeAttackText;
                        break;
                    case TrackEventType.Elimination:
                        input = eliminationText;
                        break;
                    case TrackEventType.EnduroCross:
                        input = enduroCrossText;
                        break;
                    case TrackEventType.StyleCup:
                        input = styleCupText;
                        break;
                }
            }
            strResult = Quavarel.Language.Get(input, "HUD");

        }
        return strResult;
    }

    /// <summary>
    /// Substitutes the silver tutorial cap (index 1) into the &lt;X&gt; placeholder. Boost always
    /// substitutes 4, and Final and Overall show the formatted silver time. Other stages return the
    /// empty string.
    /// </summary>
    private string ResolveTutorialEventSilverCupRequirement(TutorialStageType tutorialStage)
    {
        string result = string.Empty;
        if (TutorialResultsController != null)
        {
            switch (tutorialStage)
            {
                case TutorialStageType.Acceleration:
                    result = Quavarel.Language.Get("ACCEL_CUP_2", "Tutorial").Replace("<X>", TutorialResultsController.CurrentTutorialCaps[1].PickedCoins.ToString());
                    break;
                case TutorialStageType.Stunts:
                    result = Quavarel.Language.Get("STUNT_CUP_2", "Tutorial").Replace("<X>", TutorialResultsController.CurrentTutorialCaps[1].StuntsDone.ToString());
                    break;
                case TutorialStageType.Boost:
                    result = Quavarel.Language.Get("BOOST_CUP_2", "Tutorial").Replace("<X>", "4");
                    break;
                case TutorialStageType.Items:
                    result = Quavarel.Language.Get("ITEM_CUP_2", "Tutorial").Replace("<X>", TutorialResultsController.CurrentTutorialCaps[1].ItemsUsed.ToString());
                    break;
                case TutorialStageType.Final:
                case TutorialStageType.Overall:
                    result = LevelManager.ConvertToRaceTime(LevelManager.SilverTrophyCondition);
                    break;
            }
        }
        return result;
    }

    /// <summary>
    /// Gold uses tutorial cap index 2. The Boost text has no placeholder to fill, and Final and
    /// Overall show the formatted gold time.
    /// </summary>
    private string ResolveTutorialEventGoldCupRequirement(TutorialStageType tutorialStage)
    {
        string result = string.Empty;
        if (TutorialResultsController != null)
        {
            switch (tutorialStage)
            {
                case TutorialStageType.Acceleration:
                    result = Quavarel.Language.Get("ACCEL_CUP_3", "Tutorial").Replace("<X>", TutorialResultsController.CurrentTutorialCaps[2].PickedCoins.ToString());
                    break;
                case TutorialStageType.Stunts:
                    result = Quavarel.Language.Get("STUNT_CUP_3", "Tutorial").Replace("<X>", TutorialResultsController.CurrentTutorialCaps[2].StuntsDone.ToString());
                    break;
                case TutorialStageType.Boost:
                    result = Quavarel.Language.Get("BOOST_CUP_3", "Tutorial");
                    break;
                case TutorialStageType.Items:
                    result = Quavarel.Language.Get("ITEM_CUP_3", "Tutorial").Replace("<X>", TutorialResultsController.CurrentTutorialCaps[2].ItemsUsed.ToString());
                    break;
                case TutorialStageType.Final:
                case TutorialStageType.Overall:
                    result = LevelManager.ConvertToRaceTime(LevelManager.GoldTrophyCondition);
                    break;
            }
        }
        return result;
    }

    /// <summary>
    /// Bronze uses tutorial cap index 0, except Acceleration, which fills &lt;X&gt; with the
    /// default lane-change count; the formatted English string is replaced by the localized one.
    /// Final shows the level's win condition, and Overall uses fixed text.
    /// </summary>
    private string ResolveTutorialEventBronzeCupRequirement(TutorialStageType tutorialStage)
    {
        string result = string.Empty;
        if (TutorialResultsController != null)
        {
            switch (tutorialStage)
            {
                case TutorialStageType.Acceleration:
                    result = String.Format("Change lanes {0} times", TutorialResultsController.DefaulLaneChangeCount);
                    result = Quavarel.Language.Get("ACCEL_CUP_1", "Tutorial").Replace("<X>", TutorialResultsController.DefaulLaneChangeCount.ToString());
                    break;
                case TutorialStageType.Stunts:
                    result = Quavarel.Language.Get("STUNT_CUP_1", "Tutorial").Replace("<X>", TutorialResultsController.CurrentTutorialCaps[0].StuntsDone.ToString());
                    break;
                case TutorialStageType.Boost:
                    result = Quavarel.Language.Get("BOOST_CUP_1", "Tutorial");
                    break;
                case TutorialStageType.Items:
                    result = Quavarel.Language.Get("ITEM_CUP_1", "Tutorial").Replace("<X>", TutorialResultsController.CurrentTutorialCaps[0].ItemsUsed.ToString());
                    break;
                case TutorialStageType.Final:
                    result = LevelManager.GetWinCondition(LevelManager.CurrentEvent);
                    break;
                case TutorialStageType.Overall:
                    result = Quavarel.Language.Get("OVERALL_CUP_1", "Tutorial");
                    break;
            }
        }
        return result;
    }

	/// <summary>
	/// Activating the object runs OnEnable, which refreshes the double-reward button and clears the
	/// claim flag.
	/// </summary>
	private void ToggleHierarchy(bool val)
	{
		gameObject.SetActive(val);
	}

	/// <summary>
	/// Publishes the completion event with no payload, for whatever subscribes to
	/// RaceRewardsSequenceCompleteEvent.
	/// </summary>
	public void SendRewardsSequenceCompleteEvent()
	{
		Quavarel.EventAggregator.GetEvent<RaceRewardsSequenceCompleteEvent>().Publish();
	}
}
