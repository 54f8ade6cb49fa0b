/*
 * Runs an in-race pause panel whose visuals are driven by a PlayMaker FSM. Start caches named FSM
 * variables, and each Refresh fills them with cup requirements, trophy flags, event kind and a
 * randomly picked image before sending "Refresh" to the FSM. Button handlers broadcast PlayMaker
 * events and call into GameHudView or GameHudViewModel to resume, restart, open settings, leave
 * for the map or force a debug win. The Android softkey state decides whether the component is
 * enabled, so Update reacts to Escape only while the pause or exit-confirm state is active. Start
 * must run before any Refresh, because UpdateVariables writes through the cached variable
 * references.
 */
using System;
using QuaraVio.Core;
using QuaraVio.Core.Interfaces;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using TMPro;
using QuaraVio.NitroChimpWT.UI;
using UnityEngine;
using Random = UnityEngine.Random;
using HutongGames.PlayMaker;
using QuaraVio.NitroChimpWTCore.Controllers;
using Prime31;
using QuaraVio.Core.Util;

public class PausePanelIntegration : MonoBehaviour
{
    #region Static Fields

    /// <summary>
    /// One entry the panel can show: GetURL pushes the texture to the FSM and keeps the URL for
    /// OpenWebUrl.
    /// </summary>
    [Serializable]
    public class Imginfo {
        public string name;
        public Texture image;
        public string url;
    }

    /// <summary>
    /// Name of the FSM bool that Start sets when the current track is a tutorial.
    /// </summary>
    private const string ISTUTORIAL_VAR_NAME = "isTutorialEvent";

	/// <summary>
	/// Shared by all instances; GetURL draws from it to pick an imgInfo entry.
	/// </summary>
	private static System.Random rnd = new System.Random();

    /// <summary>
    /// Set to true by AutomaticWin and by each WinWith method; nothing in this class sets it back
    /// to false.
    /// </summary>
    public static bool wonWithCheat = false;

    #endregion

    #region Static Properties

    /// <summary>
    /// Assigned in Awake and set to null in OnDestroy.
    /// </summary>
    private static PausePanelIntegration instance;

    public static PausePanelIntegration Instance { get { return instance; } }

    /// <summary>
    /// True between Settings and Unpause; while it is true, Refresh leaves the softkey state
    /// unchanged.
    /// </summary>
    private static bool selectedSettings;

    public static bool SelectedSettings { get { return selectedSettings; } }

    #endregion

    #region Exposed Fields

    /// <summary>
    /// Pool for GetURL; with an empty array the FSM texture and serverUrl keep whatever values they
    /// already had.
    /// </summary>
    public Imginfo[] imgInfo;

    /// <summary>
    /// FSM whose variables and events this component drives; it must be assigned before Start runs.
    /// </summary>
    public PlayMakerFSM mainFSM;

    /// <summary>
    /// Outside tutorials, supplies the race event, the time and score cup conditions and the trophy
    /// flags.
    /// </summary>
    public RaceIntroViewModel raceIntroViewModel;
    #endregion

    #region Variable Names

    /// <summary>
    /// Each name must match a variable declared in mainFSM, because Start looks the variables up by
    /// these strings.
    /// </summary>
    private static string isScoredEventVariableName = "isScoredEvent";

    private static string isTimedEventVariableName = "isTimedEvent";

    private static string isTournamentVariableName = "isTournament";

    private static string hasSilverTrophyVariableName = "hasSilverTrophy";

    private static string hasGoldTrophyVariableName = "hasGoldTrophy";

    private static string hasBronzeTrophyVariableName = "hasBronzeTrophy";

    private static string scoreSilverRequirementVariableName = "scoreSilver";

    private static string scoreGoldRequirementVariableName = "scoreGold";

    private static string scoreBronzeRequirementVariableName = "scoreBronze";

    private static string timeSilverRequirementVariableName = "timeSilver";

    private static string timeGoldRequirementVariableName = "timeGold";

    private static string timeBronzeRequirementVariableName = "timeBronze";

    private static string isDebugVariableName = "isDebug";

    private static string goToMapVariableName = "goToMap";

    private static string debugItemLableVariableName = "debugItemLabel";

    private static string imgTextureVariableName = "imgTexture";

    private static string isSpecialTournamentVariableName = "isSpecialTournament";

    private static string isPortraitVariableName = "isPortrait";
    #endregion

    #region Variables

    /// <summary>
    /// Filled once in Start; setting Value on these references changes what the FSM shows.
    /// </summary>
    private FsmString debugItemLableVariable;

    private FsmBool isScoredEventVariable;

    private FsmBool isTimedEventVariable;

    private FsmBool isTournamentVariable;

    private FsmBool goToMapVariable;

    private FsmBool hasSilverTrophyVariable;

    private FsmBool hasGoldTrophyVariable;

    private FsmBool hasBronzeTrophyVariable;

    private FsmString scoreSilverVariable;

    private FsmString scoreGoldVariable;

    private FsmString scoreBronzeVariable;

    private FsmString timeSilverVariable;

    private FsmString timeGoldVariable;

    private FsmString timeBronzeVariable;

    private FsmTexture imgTextureVariable;

    private FsmBool isDebugVariable;

    private FsmBool isSpecialTournamentVariable;

    private FsmBool isTutorialEventVariable;

    private FsmBool isPortraitVariable;
    #endregion

    #region Exposed Fields
    /// <summary>
    /// Shown in OnEnable and BringIn, and hidden by Restrart.
    /// </summary>
    public UnityEngine.Transform restartButton;
    #endregion

	#region VWO

	/// <summary>
	/// URL of the entry GetURL last picked; OpenWebUrl opens it.
	/// </summary>
	private string serverUrl;
	
	#endregion

    #region Local Fields

    /// <summary>
    /// Localisation keys that GetWinCondition looks up in the "HUD" table; the speed cup and enduro
    /// cross entries share the same key.
    /// </summary>
    private string vsText = "RULE_VS";
    private string speedCupText = "RULE_RACE";
    private string tournamentText = "RULE_TOURNAMENT";
    private string timeAttackText = "RULE_TIME_ATTACK";
    private string eliminationText = "RULE_ELIMINATION";
    private string enduroCrossText = "RULE_RACE";
    private string styleCupText = "RULE_STYLE";

    /// <summary>
    /// Read by Unpause to rebroadcast "EnableSlotMachineCanvas" when it is true.
    /// </summary>
    private bool toggleItemSelected;

    /// <summary>
    /// Copy of raceIntroViewModel.RaceEvent, taken on each UpdateVariables.
    /// </summary>
    private RaceEvent currentRaceEvent;

    /// <summary>
    /// Backing field that is overwritten on every read of TournamentManager.
    /// </summary>
    private EndgameTournamentManager tournamentManager;
    #endregion

    #region Properties

    /// <summary>
    /// Resolves lazily and caches the result. The cast yields null when the registered controller
    /// is not a TutorialResultsController, so resolution is tried again on the next read.
    /// UpdateVariables treats a non-null result as meaning the race is a tutorial.
    /// </summary>
    protected TutorialResultsController TutorialResultsController
    {
        get
        {
            if (tutorialResultsController == null && Quavarel.CanResolve<IRaceRewardsController>())
            {
                tutorialResultsController = Quavarel.Resolve<IRaceRewardsController>() as TutorialResultsController;
            }

            return tutorialResultsController;
        }
    }

    /// <summary>
    /// Re-resolves on every read, so the result always matches the current registration, and it is
    /// null when nothing is registered.
    /// </summary>
    public EndgameTournamentManager TournamentManager
    {
        get
        {
            if (Quavarel.CanResolve<EndgameTournamentManager>())
            {
                tournamentManager = Quavarel.Resolve<EndgameTournamentManager>();
            }
            else
            {
                tournamentManager = null;
            }

            return tournamentManager;
        }
    }

    /// <summary>
    /// Passes through to the static instance each time; the gameHudViewModel field plays no part in
    /// this getter.
    /// </summary>
    public GameHudViewModel GameHudViewModel
    {
        get
        {
            return GameHudViewModel.Instance;
        }
    }

    public GameHudView GameHudView
    {
        get
        {
            return GameHudView.Instance;
        }
    }

    /// <summary>
    /// Re-resolves whenever it can; otherwise it returns the last cached view, which may be null.
    /// </summary>
    public PowerupSlotMachineView PowerupSlotMachineView
    {
        get
        {
            if(Quavarel.CanResolve<PowerupSlotMachineView>())
            {
                powerupSlotMachineView = Quavarel.Resolve<PowerupSlotMachineView>();
            }

            return powerupSlotMachineView;
        }
    }

    /// <summary>
    /// Resolves again when the cache is empty or the cached manager reports IsDisposed, so a
    /// replacement LevelManager is picked up. Unlike the other getters, it calls Resolve without
    /// first checking CanResolve.
    /// </summary>
    public LevelManager LevelManager
    {
        get
        {
            if (levelManager == null || (levelManager != null && levelManager.IsDisposed))
            {
                levelManager = Quavarel.Resolve<LevelManager>();
            }

            return levelManager;
        }
    }
    #endregion
    #region Unity Methods
    /// <summary>
    /// Registers the singleton and the orientation listener; OnDestroy undoes both.
    /// </summary>
    private void Awake()
    {
        instance = this;

        OrientationCheck.OnOrientationChange += OrientationChanged;
    }

    private void Start()
    {
        // Looks up every FSM variable by name once, so later updates only set values.
        debugItemLableVariable = mainFSM.FsmVariables.GetFsmString(debugItemLableVariableName);
        isScoredEventVariable = mainFSM.FsmVariables.GetFsmBool(isScoredEventVariableName);
        isTimedEventVariable = mainFSM.FsmVariables.GetFsmBool(isTimedEventVariableName);
        isTournamentVariable = mainFSM.FsmVariables.GetFsmBool(isTournamentVariableName);
        goToMapVariable = mainFSM.FsmVariables.GetFsmBool(goToMapVariableName);
        hasSilverTrophyVariable = mainFSM.FsmVariables.GetFsmBool(hasSilverTrophyVariableName);
        hasGoldTrophyVariable = mainFSM.FsmVariables.GetFsmBool(hasGoldTrophyVariableName);
        hasBronzeTrophyVariable = mainFSM.FsmVariables.GetFsmBool(hasBronzeTrophyVariableName);
        scoreSilverVariable = mainFSM.FsmVariables.GetFsmString(scoreSilverRequirementVariableName);
        scoreGoldVariable = mainFSM.FsmVariables.GetFsmString(scoreGoldRequirementVariableName);
        scoreBronzeVariable = mainFSM.FsmVariables.GetFsmString(scoreBronzeRequirementVariableName);
        timeSilverVariable = mainFSM.FsmVariables.GetFsmString(timeSilverRequirementVariableName);
        timeGoldVariable = mainFSM.FsmVariables.GetFsmString(timeGoldRequirementVariableName);
        timeBronzeVariable = mainFSM.FsmVariables.GetFsmString(timeBronzeRequirementVariableName);
        isDebugVariable = mainFSM.FsmVariables.GetFsmBool(isDebugVariableName);
        imgTextureVariable = mainFSM.FsmVariables.GetFsmTexture(imgTextureVariableName);
        isSpecialTournamentVariable = mainFSM.FsmVariables.GetFsmBool(isSpecialTournamentVariableName);
        isTutorialEventVariable = mainFSM.FsmVariables.GetFsmBool(ISTUTORIAL_VAR_NAME);
        isPortraitVariable = mainFSM.FsmVariables.GetFsmBool(isPortraitVariableName);

        // The tutorial flag is written only when the FSM declares that variable;
        // LevelManager.CurrentTrack must already be set.
        if (isTutorialEventVariable != null)
        {
            isTutorialEventVariable.Value = LevelManager.CurrentTrack.EventType == TrackEventType.Tutorial;
        }

        // Clears the debug-cup flag that the WinWith methods set, so it does not stay set when
        // this panel starts.
        if (GameHudViewModel != null && GameHudViewModel.RaceRewardsController != null)
        {
            GameHudViewModel.RaceRewardsController.IsDebugCups = false;
        }

        // Hands ToggleHierarchy to RaceUIFlowIntegration as its show and hide callback, then
        // deactivates the GameObject until that callback is called with true.
        RaceUIFlowIntegration.pauseUIToggleDelegate = ToggleHierarchy;
        ToggleHierarchy(false);

        // Disabling the component stops Update until OnBackStateChange turns it back on for a
        // pause state.
        AndroidSoftkeyController.onStateChange += OnBackStateChange;

        enabled = false;
    }

    /// <summary>
    /// Detaches the softkey handler and drops every cached service reference along with the
    /// singleton.
    /// </summary>
    private void OnDestroy()
    {
        AndroidSoftkeyController.onStateChange -= OnBackStateChange;
        tutorialResultsController = null;
        tournamentManager = null;
        gameHudViewModel = null;
        gameHudView = null;
        powerupSlotMachineView = null;
        levelManager = null;
        instance = null;

        OrientationCheck.OnOrientationChange -= OrientationChanged;
    }

    /// <summary>
    /// Does nothing unless portrait mode is enabled. Orientations other than portrait and the two
    /// landscapes leave isPortrait unchanged, but the FSM still gets "Refresh".
    /// </summary>
    private void OrientationChanged(DeviceOrientation orientation)
    {
        if (!OrientationCheck.IsPortraitEnabled)
        {
            return;
        }

        if (orientation == DeviceOrientation.Portrait)
        {
            isPortraitVariable.Value = true;
        }
        else if (orientation == DeviceOrientation.LandscapeLeft ||
            orientation == DeviceOrientation.LandscapeRight)
        {
            isPortraitVariable.Value = false;
        }

        mainFSM.SendEvent("Refresh");
    }

    /// <summary>
    /// Runs both when OnBackStateChange enables the component and when the GameObject is
    /// reactivated, so the restart button reappears each time.
    /// </summary>
    private void OnEnable()
    {
        if (restartButton != null)
            restartButton.gameObject.SetActive(true);
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Plays the FSM entry transition, restores the restart button, then fills the variables
    /// through Refresh.
    /// </summary>
    public void BringIn()
    {
        mainFSM.SendEvent("BringIn");
        if (restartButton != null)
            restartButton.gameObject.SetActive(true);
        Refresh();
    }

    public void Dismiss()
    {
        mainFSM.SendEvent("Dismiss");
    }

    /// <summary>
    /// Also available from the Inspector context menu.
    /// </summary>
    [ContextMenu("Refresh")]
    public void Refresh()
    {
        // While the settings panel is open, the softkey state belongs to it; otherwise Escape is
        // mapped to RacePause, so Update will unpause.
        if (!selectedSettings)
        {
            AndroidSoftkeyController.State = AndroidSoftkeyController.UIState.RacePause;
        }

		
		UpdateVariables();

		mainFSM.SendEvent("Refresh");
    }

    /// <summary>
    /// Chooses one of three branches: tutorial requirements when a TutorialResultsController
    /// resolves, otherwise timed or scored requirements depending on
    /// raceIntroViewModel.IsScoreEvent. In the scored branch, a silver score of 5000 turns the
    /// "&lt;X&gt;" placeholder of STYLE_CUP_REQ_2 into "5000".
    /// </summary>
    private void UpdateVariables()
    {
		// Picks the image and URL before the other variables are filled.
		GetURL ();
        debugItemLableVariable.Value = GameHudViewModel.PickupItemGeneratorType.ToString();

        currentRaceEvent = raceIntroViewModel.RaceEvent;
        isScoredEventVariable.Value = raceIntroViewModel.IsScoreEvent;

        isDebugVariable.Value = GameHudViewModel.IsDebugEnabled;

        if (LevelManager != null &&
            LevelManager.CurrentTournamentEvent != null &&
            LevelManager.CurrentTournamentEvent.IsSpecialOrDailyTournament)
        {
            isSpecialTournamentVariable.Value = true;
        }
        else
        {
            isSpecialTournamentVariable.Value = false;
        }

        // Written only when a tournament event exists; otherwise the FSM variable keeps its
        // previous value.
        if (LevelManager.CurrentTournamentEvent != null)
        {
            isTournamentVariable.Value = true;
        }

        // In tutorials the three time variables carry the stage requirement texts, and the trophy
        // flags come from LevelManager instead of the intro view model.
        if (TutorialResultsController != null)
        {
            timeSilverVariable.Value = ResolveTutorialEventSilverCupRequirement(LevelManager.CurrentTrack.TutorialStage);
            timeGoldVariable.Value = ResolveTutorialEventGoldCupRequirement(LevelManager.CurrentTrack.TutorialStage);
            timeBronzeVariable.Value = ResolveTutorialEventBronzeCupRequirement(LevelManager.CurrentTrack.TutorialStage);

            hasSilverTrophyVariable.Value = LevelManager.HasSilverTrophy;
            hasGoldTrophyVariable.Value = LevelManager.HasGoldTrophy;
            hasBronzeTrophyVariable.Value = LevelManager.HasBronceTrophy;
        }
        else
        {
            // In timed events the bronze line is the event's rule text from GetWinCondition, and
            // silver and gold are race times wrapped in a TextMeshPro colour tag.
            if (!isScoredEventVariable.Value)
            {
                isTimedEventVariable.Value = true;

                if (currentRaceEvent != null)
                {
                    timeBronzeVariable.Value = GetWinCondition(currentRaceEvent);
                }

                // Time attack, whether a regular or a tournament event, puts the time between a
                // prefix and a postfix; every other timed event uses the "beat time" prefix only.
                if ((LevelManager.CurrentEvent != null && LevelManager.CurrentEvent.EventType == TrackEventType.TimeAttack) ||
                    (LevelManager.CurrentTournamentEvent != null && LevelManager.CurrentTournamentEvent.EventType == TrackEventType.TimeAttack))
                {
                    timeSilverVariable.Value = Quavarel.Language.Get("CUP_REQUIREMENTS_TIMED_PREFIX", "HUD") +   "<#00FFEB>"+ LevelManager.ConvertToRaceTime(raceIntroViewModel.SilverTrophyCondition) + "</color> " + Quavarel.Language.Get("CUP_REQUIREMENTS_TIMED_POSTFIX", "HUD");
                    timeGoldVariable.Value = Quavarel.Language.Get("CUP_REQUIREMENTS_TIMED_PREFIX", "HUD") + "<#00FFEB>"+ LevelManager.ConvertToRaceTime(raceIntroViewModel.GoldTrophyCondition) + "</color> " + Quavarel.Language.Get("CUP_REQUIREMENTS_TIMED_POSTFIX", "HUD") ;
                }
                else
                {
                    timeSilverVariable.Value = Quavarel.Language.Get("CUP_REQUIREMENTS_BEAT_TIME_PREFIX", "HUD") + "<#00FFEB>"+ LevelManager.ConvertToRaceTime(raceIntroViewModel.SilverTrophyCondition) + " </color> ";
                    timeGoldVariable.Value = Quavarel.Language.Get("CUP_REQUIREMENTS_BEAT_TIME_PREFIX", "HUD") +  "<#00FFEB>" + LevelManager.ConvertToRaceTime(raceIntroViewModel.GoldTrophyCondition) + " </color> ";
                }

            }
            else
            {
                // Silver and gold insert their score thresholds into the same localised text; the
                // bronze text is set only when there is a race event.
                scoreSilverVariable.Value = Quavarel.Language.Get("STYLE_CUP_REQ_2", "InRace").Replace("<X>", raceIntroViewModel.SilverTrophyConditionScore.ToString());
                scoreGoldVariable.Value = Quavarel.Language.Get("STYLE_CUP_REQ_2", "InRace").Replace("<X>", raceIntroViewModel.GoldTrophyConditionScore.ToString());

                if (currentRaceEvent != null)
                {
                    scoreBronzeVariable.Value = Quavarel.Language.Get("STYLE_CUP_REQ_1", "InRace");
                }
            }

            hasSilverTrophyVariable.Value = raceIntroViewModel.HasSilverTrophy;
            hasGoldTrophyVariable.Value = raceIntroViewModel.HasGoldTrophy;
            hasBronzeTrophyVariable.Value = raceIntroViewModel.HasBronceTrophy;
        }

        // Keeps the camera label in step with the current camera on every refresh.
        if (currentCameraLabel != null)
        {
            currentCameraLabel.text = GetCurrentCameraIndex().ToString();
        }
    }

	/// <summary>
	/// rnd.Next(n) returns 0 to n-1, so with three entries r is 0, 1 or 2. Texture and URL are read
	/// from the same entry, so they always belong together.
	/// </summary>
	private void GetURL()
	{
		if (imgInfo.Length > 0) {
						int r = rnd.Next (imgInfo.Length);
						imgTextureVariable.Value = imgInfo [r].image;
						serverUrl = imgInfo[r].url;
				}

	}

	private bool getUrlFlag = false;
	private WWW www;

    /// <summary>
    /// getUrlFlag is only cleared here. Because the component is enabled only in pause states, the
    /// Escape check runs only while the panel is active.
    /// </summary>
    private void Update()
    {
        if (getUrlFlag)
        {
		getUrlFlag = false;
	
        }

        //Hack to check for the back key being pressed on the pause page
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            // RacePause resumes the race. RacePauseExit calls Refresh, which sets the state back
            // to RacePause and leaves the exit confirmation. Any other state disables the
            // component.
            switch (AndroidSoftkeyController.State)
            {
                case AndroidSoftkeyController.UIState.RacePause:
                    Unpause();
                    break;
                case AndroidSoftkeyController.UIState.RacePauseExit:
                    Refresh();
                    break;
                default:
                    enabled = false;
                    break;
            }
        }
    }

	/// <summary>
	/// Optional label that shows the camera index; every write to it checks for null.
	/// </summary>
	public TMPro.TextMeshProUGUI currentCameraLabel;

    /// <summary>
    /// Returns an empty string when raceEvent is null. Tournaments are checked before EventType, so
    /// a tournament always gets the tournament rule. Any unlisted type keeps "RULE_RACE".
    /// </summary>
    public string GetWinCondition(RaceEvent raceEvent)
    {
        string result = string.Empty;

        if (raceEvent != null)
        {
            string ruleKey = "RULE_RACE";

            if (raceEvent is TournamentEvent)
            {
                ruleKey = tournamentText;
            }
            else
            {
                switch (raceEvent.EventType)
                {
                    case TrackEventType.SpeedCup:
                        ruleKey = speedCupText;
                        break;
                    case TrackEventType.HeadToHead:
                        ruleKey = vsText;
                        break;
                    case TrackEventType.TimeAttack:
                        ruleKey = timeAttackText;
                        break;
                    case TrackEventType.Elimination:
                        ruleKey = eliminationText;
                        break;
                    case TrackEventType.EnduroCross:
                        ruleKey = enduroCrossText;
                        break;
                    case TrackEventType.StyleCup:
                        ruleKey = styleCupText;
                        break;
                    default:
                        break;
                }
            }

            result = Quavarel.Language.Get(ruleKey, "HUD");
        }

        return result;
    }

    /// <summary>
    /// Formats with the ConvertToShortStopWatchString extension; UpdateVariables formats through
    /// LevelManager.ConvertToRaceTime instead.
    /// </summary>
    public string ConvertToRaceTime(DateTime originalValue)
    {
        DateTime value = originalValue;
        return value.ConvertToShortStopWatchString().ToString();
    }

    /// <summary>
    /// Clears the settings flag before the panel closes, so the next Refresh again sets the softkey
    /// state to RacePause; then it loads the race UI, dismisses the panel and resumes through
    /// GameHudView.
    /// </summary>
    public void Unpause()
    {
        if (GameHudView != null)
        {
            selectedSettings = false;

            PlayMakerFSM.BroadcastEvent("LoadRaceUI");
            Dismiss();
            GameHudView.UnPause();

            if (toggleItemSelected)
            {
                PlayMakerFSM.BroadcastEvent("EnableSlotMachineCanvas");
            }
        }
    }

    /// <summary>
    /// Restarts through GameHudView, hides the restart button, loads the pre-race UI and dismisses
    /// the panel, all only when GameHudView exists.
    /// </summary>
    public void Restrart()
    {
        if (GameHudView != null)
        {
            PlayMakerFSM.BroadcastEvent("RestartDontShowFinish");
            GameHudView.Restart();

            if (restartButton != null)
                restartButton.gameObject.SetActive(false);
            PlayMakerFSM.BroadcastEvent("LoadPreRace");
            Dismiss();
        }
    }

    /// <summary>
    /// Setting selectedSettings first stops later Refresh calls from taking the softkey state back
    /// from the settings panel.
    /// </summary>
    public void Settings()
    {
        if (GameHudView != null)
        {
            selectedSettings = true;

            GameHudView.ShowSettings();
            PlayMakerFSM.BroadcastEvent("LoadSettingsPanel");
        }
    }

    /// <summary>
    /// Moving to RacePauseExit makes Escape in Update call Refresh, which returns to the pause
    /// view.
    /// </summary>
    public void AskForConfirmation()
    {
        AndroidSoftkeyController.State = AndroidSoftkeyController.UIState.RacePauseExit;
        mainFSM.SendEvent("ConfirmExit");
    }

    /// <summary>
    /// Records the tournament progress before leaving for the map, and clears LoadingTournament.
    /// </summary>
    public void GoToMap()
    {
        if (GameHudView != null)
        {
            CheckFlowSpecialTournament();

            GameHudView.viewModel.LevelManager.LevelLoaderCache.LoadingTournament = false;

            GameHudView.viewModel.Map();
        }
    }

    /// <summary>
    /// Acts only for a special or daily endgame tournament that has a tournament profile. With five
    /// event definitions, index 3 records the tournament as still in progress, while index 5 marks
    /// it completed.
    /// </summary>
    private void CheckFlowSpecialTournament()
    {
        if (LevelManager != null &&
           LevelManager.CurrentTournamentEvent != null &&
           LevelManager.CurrentTournamentEvent.IsSpecialOrDailyTournament &&
           LevelManager.ProfileManager != null &&
           LevelManager.ProfileManager.CurrentTournamentProfile != null &&
           LevelManager.CurrentTournamentEvent is EndgameTournamentEvent)
        {
            var endgameEvent = LevelManager.CurrentTournamentEvent as EndgameTournamentEvent;

            if (LevelManager.ProfileManager.CurrentTournamentProfile.CurrentEventIndex < endgameEvent.TournamentEventDefinitions.Length)
            {
                TournamentManager.IsInMiddleOfTournament = true;
                TournamentManager.CurrentPlayedTournamentID = endgameEvent.ProfileId;
                TournamentManager.CurrentPlayedTournament = endgameEvent;
            }
            else
            {
                TournamentManager.IsTournamentCompleted = true;
            }
        }
    }

    /// <summary>
    /// Dismisses and resumes before forcing the win, then loads the end-race UI and sets
    /// wonWithCheat.
    /// </summary>
    public void AutomaticWin()
    {
        if (GameHudViewModel != null)
        {
            Dismiss();
            GameHudView.UnPause();
            GameHudViewModel.AutomaticWin();
            PlayMakerFSM.BroadcastEvent("LoadEndRace");
            wonWithCheat = true;
        }
    }

    /// <summary>
    /// The debug cup count is 1 here, 2 in WinWithSilver and 3 in WinWithGold. It is set on the
    /// rewards controller before Win runs, in the same dismiss, resume and end-race order as
    /// AutomaticWin.
    /// </summary>
    public void WinWithBronze()
    {
        if (GameHudViewModel != null)
        {
            Quavarel.Log("-->> win bronze");
            Dismiss();
            GameHudView.UnPause();
            GameHudViewModel.RaceRewardsController.IsDebugCups = true;
            GameHudViewModel.RaceRewardsController.DebugCupsQuantity = 1;
            GameHudViewModel.Win();
            PlayMakerFSM.BroadcastEvent("LoadEndRace");
            wonWithCheat = true;
        }
    }

    public void WinWithSilver()
    {
        if (GameHudViewModel != null)
        {
            Quavarel.Log("-->> win silver");
            Dismiss();
            GameHudView.UnPause();
            GameHudViewModel.RaceRewardsController.IsDebugCups = true;
            GameHudViewModel.RaceRewardsController.DebugCupsQuantity = 2;
            GameHudViewModel.Win();
            PlayMakerFSM.BroadcastEvent("LoadEndRace");
            wonWithCheat = true;
        }
    }

    public void WinWithGold()
    {
        if (GameHudViewModel != null)
        {
            Quavarel.Log("-->> win gold");
            Dismiss();
            GameHudView.UnPause();
            GameHudViewModel.RaceRewardsController.IsDebugCups = true;
            GameHudViewModel.RaceRewardsController.DebugCupsQuantity = 3;
            GameHudViewModel.Win();
            PlayMakerFSM.BroadcastEvent("LoadEndRace");
            wonWithCheat = true;
        }
    }

    /// <summary>
    /// Marks a debug item as chosen and cycles the pickup type. Refresh then shows the new type
    /// name in the debug label, and the surprise pickup plays if the slot machine view resolves.
    /// </summary>
    public void TogglePickUpItem()
    {
        if (GameHudViewModel != null)
        {
            Quavarel.Log("-->> test toggle item");
            GameHudViewModel.DebugItemSelected = true;
            GameHudViewModel.TogglePickupItemType();
            Refresh();

            if (this.PowerupSlotMachineView != null)
            {
                this.PowerupSlotMachineView.StartPlaySurprisePickup();
            }
            
        }
    }

    public void SwitchCamera()
    {
        if (GameHudViewModel != null)
        {
            GameHudViewModel.SwitchCamera();

            if (currentCameraLabel != null)
            {
                currentCameraLabel.text = GetCurrentCameraIndex().ToString();
            }
        }
    }

    /// <summary>
    /// Returns -1 when there is no view model, so the label shows "-1".
    /// </summary>
    public int GetCurrentCameraIndex()
    {
        int result = -1;
        if (GameHudViewModel != null)
        {
            result = GameHudViewModel.GetCurrentCameraIndex();
        }

        return result;
    }

    /// <summary>
    /// Clears the debug selection before the generator is deactivated.
    /// </summary>
    public void DeactivatePickUpItemGenerator()
    {
        if (GameHudViewModel != null)
        {
            GameHudViewModel.DebugItemSelected = false;
            GameHudViewModel.DeactivatePickupItemGenerator();
        }
    }

    /// <summary>
    /// Opens the URL of the entry GetURL picked in a web view through EtceteraAndroid; it does
    /// nothing when no URL was set.
    /// </summary>
    public void OpenWebUrl() {

	
	
		if (!string.IsNullOrEmpty(serverUrl)){
			EtceteraAndroid.showWebView(serverUrl);
		}


        
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Silver reads tier index 1 of CurrentTutorialCaps, gold reads index 2 and bronze reads index
    /// 0. For example, Stunts with StuntsDone of 6 at index 1 turns the "&lt;X&gt;" of STUNT_CUP_2
    /// into "6". Boost silver always inserts "4". Overall and Final format the silver trophy time
    /// from LevelManager. Unlisted stages, or no tutorial controller, give an empty string.
    /// </summary>
    private string ResolveTutorialEventSilverCupRequirement(TutorialStageType tutorialStage)
    {
        var result = string.Empty;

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
                case TutorialStageType.Overall:
                case TutorialStageType.Final:
                    result = LevelManager.ConvertToRaceTime(LevelManager.SilverTrophyCondition);
                    break;
                default:
                    break;
            }
        }

        return result;
    }

    /// <summary>
    /// Same mapping as silver but with tier index 2; the Boost gold text has no placeholder.
    /// </summary>
    private string ResolveTutorialEventGoldCupRequirement(TutorialStageType tutorialStage)
    {
        var result = string.Empty;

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
                case TutorialStageType.Overall:
                case TutorialStageType.Final:
                    result = LevelManager.ConvertToRaceTime(LevelManager.GoldTrophyCondition);
                    break;
                default:
                    break;
            }
        }
        return result;
    }

    /// <summary>
    /// Acceleration inserts DefaulLaneChangeCount instead of a caps tier. Final uses the current
    /// event's win condition from LevelManager, and Overall uses fixed localised text.
    /// </summary>
    private string ResolveTutorialEventBronzeCupRequirement(TutorialStageType tutorialStage)
    {
        var result = string.Empty;

        if (TutorialResultsController != null)
        {
            switch (tutorialStage)
            {
                case TutorialStageType.Acceleration:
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
                default:
                    break;
            }
        }

        return result;
    }

    #endregion

    #region Toggle Hierarchy UI Events

    /// <summary>
    /// Registered in Start as RaceUIFlowIntegration.pauseUIToggleDelegate, so other UI can show or
    /// hide the whole panel GameObject.
    /// </summary>
    private void ToggleHierarchy(bool val)
    {
        gameObject.SetActive(val);
    }

    /// <summary>
    /// Enables Update only in RacePause or RacePauseExit, so Escape is handled by this panel only
    /// while it is paused.
    /// </summary>
    private void OnBackStateChange(AndroidSoftkeyController.UIState state)
    {
        enabled = state == AndroidSoftkeyController.UIState.RacePause || 
            state == AndroidSoftkeyController.UIState.RacePauseExit;
    }
    #endregion

	#region Local Variables

    /// <summary>
    /// Backing fields for the lazy properties above; OnDestroy sets each one to null.
    /// </summary>
    private TutorialResultsController tutorialResultsController;

	private GameHudViewModel gameHudViewModel;
	private GameHudView gameHudView;
	private PowerupSlotMachineView powerupSlotMachineView;
	private LevelManager levelManager;

    #endregion
}
