/*
 * Connects the event-selection screen's view models to its PlayMaker state machines. Start looks
 * up FSM variables by name and subscribes to the leaderboard callbacks. After one frame it turns
 * off two sub-FSMs and this component, which is re-enabled only while the softkey state is
 * EventSelect or EventSelectCups, so Escape is handled only then. ShowUI, SelectEvent and Refresh
 * all pass through UpdateVariables, which copies the current race event's cups, zone image,
 * reward, trophies and cup requirement texts into FSM variables; SetEvents then fills the per-slot
 * FSMs and buttons. Selection keeps a UI slot index into eventFSM apart from a list index into
 * MapPointTouch.RaceEventList.
 */
using System;
using System.Collections;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWT.UI.Store.ViewModels;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Model;
using HutongGames.PlayMaker;
using UnityEngine;

public class EventSelectIntegration : MonoBehaviour
{
    /// <summary>
    /// Names of variables read from cupsRequirementsFSM in Start; each must match a variable in
    /// that FSM, because every lookup is by exact string.
    /// </summary>
    static string scoreSilverRequirementVariableName = "scoreSilver";
    static string scoreGoldRequirementVariableName = "scoreGold";
    static string scoreBronzeRequirementVariableName = "scoreBronze";
    static string timeSilverRequirementVariableName = "timeSilver";
    static string timeGoldRequirementVariableName = "timeGold";
    static string timeBronzeRequirementVariableName = "timeBronze";
    static string isScoredEventVariableName = "isScoredEvent";

    /// <summary>
    /// Cached FSM variables filled in by Start; every public method that reads them therefore
    /// expects Start to have run its first pass.
    /// </summary>
    FsmBool hasSilverTrophyVariable;
    FsmBool hasGoldTrophyVariable;
    FsmBool hasBronzeTrophyVariable;
    FsmString scoreSilverVariable;
    FsmString scoreGoldVariable;
    FsmString scoreBronzeVariable;
    FsmString timeSilverVariable;
    FsmString timeGoldVariable;
    FsmString timeBronzeVariable;
    FsmBool isScoredEventVariable;
    FsmBool isCCNerfVariable;

    /// <summary>
    /// Main screen FSM: it holds the track, cups, reward, tournament and zone variables and
    /// receives the ShowUI, Dismiss, Refresh and OkToGoToBikeUpgrade events.
    /// </summary>
    public PlayMakerFSM eventSelectMainFSM;
    public PlayMakerFSM leaderboardFSM;

    public EventViewModel eventSelectViewModel;
    public EventLeaderboardListUI leaderboard;
    public LeaderboardViewModel leaderboardViewModel;
    public PlayMakerFSM selectedEventControllerFSM;
    public PlayMakerFSM cupsRequirementsFSM;


    /// <summary>
    /// Resolved lazily through C2gs on first access; it stays null, and is retried on the next
    /// access, while C2gs cannot resolve a ProfileManager.
    /// </summary>
    private ProfileManager profileManager;
    public ProfileManager ProfileManager
    {
        get
        {
            if (profileManager == null)
            {
                if (C2gs.CanResolve<ProfileManager>())
                    profileManager = C2gs.Resolve<ProfileManager>();
            }
            return profileManager;
        }
    }

    /// <summary>
    /// Resolved lazily like ProfileManager; LoadRace is the only reader of the property in this
    /// class.
    /// </summary>
    private StoreViewModel storeViewModel;
    public StoreViewModel StoreViewModel
    {
        get
        {
            if (storeViewModel == null)
            {
                if (C2gs.CanResolve<StoreViewModel>())
                    storeViewModel = C2gs.Resolve<StoreViewModel>();
            }
            return storeViewModel;
        }
    }

    FsmString cupsWonVariable;
    FsmString trackIDVariable;
    FsmString trackNameVariable;
    FsmString eventNameVariable;
    FsmString eventRewardVariable;
    FsmString eventHardCurrencyVariable;

    /// <summary>
    /// The int holds how many of the three trophies are owned, 0 to 3, computed in UpdateVariables.
    /// </summary>
    FsmInt eventCupsWonVariable;
    FsmInt selectedRaceEventVariable;
    FsmBool isTournamentVar;
    FsmTexture zoneImgTextureVariable;
    FsmBool hasHardCurrencyRewardVariable;
    FsmBool hasLeaderboardVariable;

    const string cupsWonVariableName = "CupsWon";
    const string trackIDVariableName = "TrackID";
    const string eventCupsWonVariableName = "EventCupsWon";
    const string trackNameVariableName = "TrackName";
    const string eventNameVariableName = "EventType";
    const string eventRewardVariableName = "Reward";
    const string eventHardCurrencyVariableName = "RewardHard";
    const string selectedEventIndexVariableName = "SelectedRaceEvent";
    const string isCCNerfVariableName = "isCCNerf";
    const string zoneImgTextureVariableName = "ZoneTexture";

    const string hasHardCurrencyRewardVariableName = "hasHardCurrency";
    const string hasGoldTrophyVariableName = "hasGoldTrophy";
    const string hasSilverTrophyVariableName = "hasSilverTrophy";
    const string hasBronzeTrophyVariableName = "hasBronzeTrophy";
    const string hasLeaderboardVariableName = "hasLeaderboard";

    /// <summary>
    /// selectedEventListIndex indexes the race event list, selectedEventUI indexes eventFSM and
    /// eventSelections, and currentSelectedEventIndex is the list index that UpdateLeaderboard
    /// reads to choose between times and scores.
    /// </summary>
    int selectedEventListIndex = 0;
    int selectedEventUI = 0;
    public Texture zoneEventTexture;
    int currentSelectedEventIndex;

    /// <summary>
    /// Localization keys picked by GetWinCondition; the speed cup and enduro cross keys are the
    /// same, so both event types show the same rule text.
    /// </summary>
    string vsText = "RULE_VS";
    string speedCupText = "RULE_RACE";
    string tournamentText = "RULE_TOURNAMENT";
    string timeAttackText = "RULE_TIME_ATTACK";
    string eliminationText = "RULE_ELIMINATION";
    string enduroCrossText = "RULE_RACE";
    string styleCupText = "RULE_STYLE";

    /// <summary>
    /// Literal English text that is not localized; beatTimeConditionPrefix is the one read in this
    /// class, by the Final and Overall tutorial stages.
    /// </summary>
    string timedConditionPrefix = "Finish the race with +";
    string timerConditionPostFix = " seconds remaining";
    string scoreConditionPrefix = "Beat this score: ";
    string beatTimeConditionPrefix = "Beat this time: ";

    /// <summary>
    /// Runs as a coroutine. All variable lookups and subscriptions happen in the first frame, and
    /// the disabling happens in the second.
    /// </summary>
    IEnumerator Start()
    {
        cupsWonVariable = eventSelectMainFSM.FsmVariables.GetFsmString(cupsWonVariableName);
        trackIDVariable = eventSelectMainFSM.FsmVariables.GetFsmString(trackIDVariableName);
        trackNameVariable = eventSelectMainFSM.FsmVariables.GetFsmString(trackNameVariableName);
        eventNameVariable = eventSelectMainFSM.FsmVariables.GetFsmString(eventNameVariableName);
        eventRewardVariable = eventSelectMainFSM.FsmVariables.GetFsmString(eventRewardVariableName);
        eventCupsWonVariable = eventSelectMainFSM.FsmVariables.GetFsmInt(eventCupsWonVariableName);
        selectedRaceEventVariable = selectedEventControllerFSM.FsmVariables.GetFsmInt(selectedEventIndexVariableName);

        isCCNerfVariable = eventSelectMainFSM.FsmVariables.GetFsmBool(isCCNerfVariableName);
        isTournamentVar = eventSelectMainFSM.FsmVariables.GetFsmBool("isTournament");
        eventHardCurrencyVariable = eventSelectMainFSM.FsmVariables.GetFsmString(eventHardCurrencyVariableName);
        zoneImgTextureVariable = eventSelectMainFSM.FsmVariables.GetFsmTexture(zoneImgTextureVariableName);


        hasHardCurrencyRewardVariable = eventSelectMainFSM.FsmVariables.GetFsmBool(hasHardCurrencyRewardVariableName);

        hasSilverTrophyVariable = cupsRequirementsFSM.FsmVariables.GetFsmBool(hasSilverTrophyVariableName);
        hasGoldTrophyVariable = cupsRequirementsFSM.FsmVariables.GetFsmBool(hasGoldTrophyVariableName);
        hasBronzeTrophyVariable = cupsRequirementsFSM.FsmVariables.GetFsmBool(hasBronzeTrophyVariableName);
        scoreSilverVariable = cupsRequirementsFSM.FsmVariables.GetFsmString(scoreSilverRequirementVariableName);
        scoreGoldVariable = cupsRequirementsFSM.FsmVariables.GetFsmString(scoreGoldRequirementVariableName);
        scoreBronzeVariable = cupsRequirementsFSM.FsmVariables.GetFsmString(scoreBronzeRequirementVariableName);
        timeSilverVariable = cupsRequirementsFSM.FsmVariables.GetFsmString(timeSilverRequirementVariableName);
        timeGoldVariable = cupsRequirementsFSM.FsmVariables.GetFsmString(timeGoldRequirementVariableName);
        timeBronzeVariable = cupsRequirementsFSM.FsmVariables.GetFsmString(timeBronzeRequirementVariableName);
        isScoredEventVariable = cupsRequirementsFSM.FsmVariables.GetFsmBool(isScoredEventVariableName);

        hasLeaderboardVariable = eventSelectMainFSM.FsmVariables.GetFsmBool(hasLeaderboardVariableName);

        // Subscribed here and removed in OnDestroy; from now on UpdateLeaderboard and
        // SocialPictureLoaded can run at any time the view model raises them.
        leaderboardViewModel.onLeaderboardLoaded += UpdateLeaderboard;
        leaderboardViewModel.onSocialPictureLoaded += SocialPictureLoaded;
        yield return null;

        // These two FSMs are switched off after they have been active for one frame; ShowUI turns
        // the selection controller back on and OpenCupsRequirementsCR turns the cups FSM back on.
        cupsRequirementsFSM.enabled = false;
        selectedEventControllerFSM.enabled = false;

        // Subscribed before the component disables itself, so later softkey state changes can turn
        // it back on through OnBackStateChange.
        AndroidSoftkeyController.onStateChange += OnBackStateChange;

        // Turning the component off stops Update, so Escape is ignored until the softkey state
        // enters one of the two event-select states.
        this.enabled = false;
    }

    void OnDestroy()
    {
        // The softkey event is static, so without this removal it would still hold a reference to
        // this destroyed instance.
        AndroidSoftkeyController.onStateChange -= OnBackStateChange;
        leaderboardViewModel.onLeaderboardLoaded -= UpdateLeaderboard;
        leaderboardViewModel.onSocialPictureLoaded -= SocialPictureLoaded;
    }

    /// <summary>
    /// Only true switches the softkey state to EventSelect; false leaves the state as it is. Either
    /// value is passed on to MapHUDIntegration.
    /// </summary>
    public void SetLoadedStore(bool val)
    {
        if (val) AndroidSoftkeyController.State = AndroidSoftkeyController.UIState.EventSelect;

        MapHUDIntegration.SetLoadedStore(val);
    }

    [ContextMenu("ShowUI")]
    public void ShowUI()
    {
        AndroidSoftkeyController.State = AndroidSoftkeyController.UIState.EventSelect;

        selectedEventControllerFSM.enabled = true;

        // The selection variable can be null if the controller FSM has no SelectedRaceEvent
        // variable; in that case the whole initial-selection step is skipped.
        if (selectedRaceEventVariable != null)
        {
            int index = 0;

            if (eventSelectViewModel.IsTournament == false)
            {
                index = GetInitialSelectedEventIndex();
                StartCoroutine(SetInitialEventCR(index));
            }

            selectedRaceEventVariable.Value = index;
            selectedEventControllerFSM.SendEvent("Refresh");
        }

        // HideUI sets this flag back to false.
        eventSelectViewModel.OpenUIOnMapPointArrival = true;

        // Variables are written before the ShowUI event, so the FSM reads up-to-date values when
        // it handles it.
        UpdateVariables();
        eventSelectMainFSM.SendEvent("ShowUI");
    }

    /// <summary>
    /// SelectEvent ends in Refresh, so the variables are rebuilt a second time once the selection
    /// has been applied.
    /// </summary>
    IEnumerator SetInitialEventCR(int eventIndex)
    {
        yield return null; //wait a frame so the widow can be initialized

        SelectEvent(eventIndex);
    }

    /// <summary>
    /// Returns the list index of the first event that IsNewEvent accepts, or 0 when none does.
    /// Example: with [played, new, new] it returns 1. The caller hands this list index to
    /// SelectEvent, which maps a one-event list to slot 2.
    /// </summary>
    int GetInitialSelectedEventIndex()
    {
        int index = 0;

        for (int i = 0; i < MapPointTouch.RaceEventList.Count; i++)
        {
            RaceEventAsset raceEvent = MapPointTouch.RaceEventList[i];

            if (IsNewEvent(raceEvent) == true)
            {
                index = i;
                return index;
            }
        }

        return 0;
    }

    /// <summary>
    /// An event counts as new when its profile has no finishing position yet (EventPosition of 0 or
    /// less) and the view model allows it to be shown. A null or destroyed asset fails the Unity
    /// bool check and gives false.
    /// </summary>
    public bool IsNewEvent(RaceEventAsset raceEvent)
    {
        if (raceEvent)
        {
            RaceEventProfile eventProfile = ProfileManager.GetEventProfileById(raceEvent.Definition.ProfileId, false);

            if (eventProfile.PlayerEventResult.EventPosition <= 0 &&
                eventSelectViewModel.CanShowEvent(raceEvent) == true)
            { //no position we consider it new
                return true;
            }
        }

        return false;
    }

    [ContextMenu("HideUI")]
    public void HideUI()
    {
        // Clearing this flag reverses what ShowUI set.
        eventSelectViewModel.OpenUIOnMapPointArrival = false;
        eventSelectMainFSM.SendEvent("Dismiss");
    }

    [ContextMenu("Refresh")]
    public void Refresh()
    {
        // Variables are updated before the Refresh event so the FSM redraws with current data.
        UpdateVariables();
        eventSelectMainFSM.SendEvent("Refresh");
    }

    public void GoBack()
    {
        // Map is not one of the states for which OnBackStateChange keeps this component enabled.
        AndroidSoftkeyController.State = AndroidSoftkeyController.UIState.Map;
        eventSelectViewModel.RemoveEvent();
    }

    public void GoForward()
    {
        // Tutorial events skip the bike check and go straight to race loading.
        if (eventSelectViewModel.RaceEvent.IsTutorial == true)
        {
            GoToRace();
            return;
        }

        // When validation fails, the view model is given BikeCCsRequirementsNotMetDialogResult as
        // the callback for the player's answer.
        if (eventSelectViewModel.ValidateBikeCCs(BikeCCsRequirementsNotMetDialogResult) == true)
        {
            eventSelectViewModel.GoToBikeUpgrade();
            eventSelectMainFSM.SendEvent("OkToGoToBikeUpgrade");
        }
    }

    void GoToRace()
    {
        // The guard stops a second LoadRace subscription and a second load screen while one is
        // already loading.
        if (LoadScreenController.Instance.IsLoading == false)
        {
            LoadScreenController.onLoadscreenFadeInComplete += LoadRace;
            LoadScreenController.Instance.OpenLoadscreen(null);
        }
    }

    void LoadRace()
    {
        // LoadRace removes itself first so it runs only once per fade-in.
        LoadScreenController.onLoadscreenFadeInComplete -= LoadRace;
        // The event is marked as not a network challenge before the race load starts.
        eventSelectViewModel.RaceEvent.NetworkChallenge = false;
        eventSelectViewModel.GoToRaceLoad();
        StoreViewModel.GoToRace();
    }

    void BikeCCsRequirementsNotMetDialogResult(bool result)
    {
        // Only a positive answer opens the bike store, by broadcasting to every FSM and hiding
        // this screen; a negative answer does nothing.
        if (result == true)
        { //show store
            PlayMakerFSM.BroadcastEvent("LoadBikeStore");
            HideUI();
        }
    }

    /// <summary>
    /// Zones 0 to 3 load fixed Resources paths. Any other number leaves zoneEventTexture as it was,
    /// so the texture of an earlier zone or the one set in the inspector remains. A missing asset
    /// or a non-texture asset yields null.
    /// </summary>
    void GetZoneImage(int zoneNumber)
    {
        switch (zoneNumber)
        {
            case 0:
                zoneEventTexture = Resources.Load("ZoneEventImages/Tutorial/Tutorial_Img") as Texture;
                break;

            case 1:
                zoneEventTexture = Resources.Load("ZoneEventImages/West_Zone/Zone_1_Img") as Texture;
                break;

            case 2:
                zoneEventTexture = Resources.Load("ZoneEventImages/Desert_Zone/Zone_2_Img") as Texture;
                break;

            case 3:
                zoneEventTexture = Resources.Load("ZoneEventImages/Jungle_Zone/Zone_3_Img") as Texture;
                break;
        }
    }

    /// <summary>
    /// Copies the view model's current race event into the FSM variables, then refreshes the event
    /// slots and the cup requirement texts. The tournament flag is set before
    /// LoadCurrentEventProfile because that call reads isTournamentVar.Value.
    /// </summary>
    void UpdateVariables()
    {
        if (eventSelectViewModel.RaceEvent == null)
            return; //can be null when he goes to log in

        cupsWonVariable.Value = eventSelectViewModel.TotalUnlockedCups;
        trackIDVariable.Value = eventSelectViewModel.PointNumber;

        GetZoneImage(eventSelectViewModel.ZoneNumber);

        // The FSM texture is written only when a texture loaded, so a null result keeps whatever
        // image the FSM already had.
        if (zoneEventTexture != null)
        {
            C2gs.Log("-->> zone texture no es null");
            zoneImgTextureVariable.Value = zoneEventTexture;
        }
        else
        {
            C2gs.Log("-->> zone texture es null");
        }

        if (eventSelectViewModel.IsTournament == true)
        {
            if (isTournamentVar != null)
            {
                isTournamentVar.Value = true;
            }

            // Tournaments always select slot 2 of the selection controller.
            if (selectedRaceEventVariable != null)
            {
                selectedRaceEventVariable.Value = 2;
                selectedEventControllerFSM.SendEvent("Refresh");
            }
        }
        else
        {
            if (isTournamentVar != null)
                isTournamentVar.Value = false;
        }

        trackNameVariable.Value = eventSelectViewModel.PointName;

        // The reward starts as the balance payout for the player's level, with 1 and firstPlace
        // passed as the other arguments. If the player has not placed first and the event
        // overrides rewards, CashReward replaces it. A tutorial event that overrides rewards pays
        // CashReward only while the PlayerPrefs flag is 0 or missing, and 0 afterwards, whatever
        // the position. Example: tutorial with override and flag 1 gives 0.
        float reward = 0;
        eventSelectViewModel.ProfileManager.LoadCurrentEventProfile(
            eventSelectViewModel.RaceEvent.ProfileId,
            isTournamentVar.Value);

        bool firstPlace = false;
        int eventPosition = eventSelectViewModel.ProfileManager.CurrentRaceEventProfile.PlayerEventResult.EventPosition;

        firstPlace = eventPosition == 1;

        reward = GlobalBalanceDataManager.GetCoinPayoutRewardForRace(
            eventSelectViewModel.ProfileManager.CurrentPlayerProfile.CurrentLevel, 1, firstPlace);

        if (firstPlace == false)
        {
            if (eventSelectViewModel.RaceEvent.OverrideRewards == true)
            {
                reward = eventSelectViewModel.RaceEvent.CashReward;
            }
        }

        if (eventSelectViewModel.RaceEvent.EventType == TrackEventType.Tutorial &&
           eventSelectViewModel.RaceEvent.OverrideRewards == true)
        {
            if (PlayerPrefs.GetInt("c2.TutorialFinished", 0) <= 0)
            {
                reward = eventSelectViewModel.RaceEvent.CashReward; //only gives reward first time
            }
            else
            {
                reward = 0;
            }
        }

        eventNameVariable.Value = eventSelectViewModel.RaceEvent.EventType.ToString();
        // The float is turned into text with default formatting; a payout of 150 becomes "150".
        eventRewardVariable.Value = reward.ToString();

        //HARD CURRENCY REWARD
        if (eventSelectViewModel.RaceEvent.HardCurrencyReward > 0 && firstPlace == false)
        {
            hasHardCurrencyRewardVariable.Value = true;
            eventHardCurrencyVariable.Value = eventSelectViewModel.RaceEvent.HardCurrencyReward.ToString();
        }
        else
        {
            hasHardCurrencyRewardVariable.Value = false;
        }

        // Each medal adds one, whatever the others are; bronze and gold without silver give 2.
        int trophies = 0;

        if (eventSelectViewModel.HasBronceMedal)
        {
            trophies++;
        }

        if (eventSelectViewModel.HasSilverMedal)
        {
            trophies++;
        }

        if (eventSelectViewModel.HasGoldMedal)
        {
            trophies++;
        }

        eventCupsWonVariable.Value = trophies;

        hasLeaderboardVariable.Value = eventSelectViewModel.RaceEvent.HasPlatformLeaderboard ? true : false;

        // Slots are filled first, and the win conditions are built after them.
        SetEvents();
        GetEventWinConditions();
    }

    /// <summary>
    /// isScoredEventVariable is written first because the gold and silver description builders and
    /// the score getters branch on it. Only the time set or only the score set of variables is
    /// written; the other set keeps its earlier values.
    /// </summary>
    void GetEventWinConditions()
    {
        isScoredEventVariable.Value = eventSelectViewModel.IsScoreEvent;

        if (isScoredEventVariable.Value == false)
        {
            if (eventSelectViewModel != null && eventSelectViewModel.RaceEvent != null)
            {
                timeBronzeVariable.Value = GetBronzeCupRequirementDesc();
            }

            timeSilverVariable.Value = GetSilverCupRequirementDesc();
            timeGoldVariable.Value = GetGoldCupRequirementDesc();

        }
        else
        {
            if (eventSelectViewModel != null && eventSelectViewModel.RaceEvent != null)
            {
                scoreBronzeVariable.Value = GetBronzeCupRequirementDesc();
            }

            scoreSilverVariable.Value = GetSilverCupRequirementDesc();
            scoreGoldVariable.Value = GetGoldCupRequirementDesc();
        }

        // The trophy flags in the cups FSM mirror the view model's medal state.
        hasSilverTrophyVariable.Value = eventSelectViewModel.HasSilverMedal;
        hasGoldTrophyVariable.Value = eventSelectViewModel.HasGoldMedal;
        hasBronzeTrophyVariable.Value = eventSelectViewModel.HasBronceMedal;
    }

    /// <summary>
    /// Setting EventSelectCups makes Update's Escape handling close this panel instead of leaving
    /// the screen.
    /// </summary>
    public void OpenCupsRequirements()
    {
        AndroidSoftkeyController.State = AndroidSoftkeyController.UIState.EventSelectCups;

        StartCoroutine(OpenCupsRequirementsCR());
    }

    IEnumerator OpenCupsRequirementsCR()
    {
        // The FSM is enabled and given one frame to start before it receives the show event.
        cupsRequirementsFSM.enabled = true;

		yield return null;

        cupsRequirementsFSM.SendEvent("ShowCupsRequirements");
    }

    public void CloseCupRequirements()
    {
        // The state goes back to EventSelect, so the next Escape leaves the screen; the cups FSM
        // is dismissed but stays enabled.
        AndroidSoftkeyController.State = AndroidSoftkeyController.UIState.EventSelect;
        cupsRequirementsFSM.SendEvent("Dismiss");
    }

    /// <summary>
    /// Gold uses the tightest cap, RewardCaps[2]. Branches are tried in order: tutorial stage text,
    /// scored events (style cups fill &lt;X&gt; in their own text), time attack (prefix, time,
    /// postfix), and otherwise a beat-this-time line. Times are wrapped in a rich-text colour tag.
    /// </summary>
    string GetGoldCupRequirementDesc()
    {
        string condition = string.Empty;

        if (eventSelectViewModel.RaceEvent.EventType == TrackEventType.Tutorial)
        {
            condition = ResolveTutorialEventGoldCupRequirement(eventSelectViewModel.RaceEvent.TutorialStage);
        }
        else if (isScoredEventVariable.Value == true)
        {
            //Override units for Style Cup
            if (eventSelectViewModel.RaceEvent.EventType == TrackEventType.StyleCup)
            {
                condition = C2gs.Language.Get("STYLE_CUP_REQ_2", "InRace")
                    .Replace("<X>", GetFirstTrophyRequirementsScore(eventSelectViewModel.RaceEvent).ToString());
            }
            else
            {
                condition = C2gs.Language.Get("CUP_REQUIREMENTS_SCORE_PREFIX", "HUD") +
                    GetFirstTrophyRequirementsScore(eventSelectViewModel.RaceEvent);
            }
        }
        else if (eventSelectViewModel.RaceEvent != null && eventSelectViewModel.RaceEvent.EventType == TrackEventType.TimeAttack ||
            (eventSelectViewModel.IsTournament == true && eventSelectViewModel.RaceEvent.EventType == TrackEventType.TimeAttack))
        {
            condition = C2gs.Language.Get("CUP_REQUIREMENTS_TIMED_PREFIX", "HUD") + " <#00FFEB> " +
               ConvertToRaceTime(GetFirstTrophyRequirementsTimed(eventSelectViewModel.RaceEvent)) + " </color> " +
                C2gs.Language.Get("CUP_REQUIREMENTS_TIMED_POSTFIX", "HUD");
        }
        else
        {
            condition = C2gs.Language.Get("CUP_REQUIREMENTS_BEAT_TIME_PREFIX", "HUD") + " <#00FFEB>" +
                ConvertToRaceTime(GetFirstTrophyRequirementsTimed(eventSelectViewModel.RaceEvent)) + " </color> ";
        }

        return condition;

    }

    /// <summary>
    /// Same branch order as the gold text, but it reads RewardCaps[1]. Style cups reuse the
    /// STYLE_CUP_REQ_2 text with the silver score.
    /// </summary>
    string GetSilverCupRequirementDesc()
    {
        string condition = string.Empty;

        if (eventSelectViewModel.RaceEvent.EventType == TrackEventType.Tutorial)
        {
            condition = ResolveTutorialEventSilverCupRequirement(eventSelectViewModel.RaceEvent.TutorialStage);
        }
        else if (isScoredEventVariable.Value == true)
        {
            //Override unites for Style Cup
            if (eventSelectViewModel.RaceEvent.EventType == TrackEventType.StyleCup)
            {
                condition = C2gs.Language.Get("STYLE_CUP_REQ_2", "InRace")
                    .Replace("<X>", GetSecondTrophyRequirementsScore(eventSelectViewModel.RaceEvent).ToString());
            }
            else
            {
                condition = C2gs.Language.Get("CUP_REQUIREMENTS_SCORE_PREFIX", "HUD") +
                  GetSecondTrophyRequirementsScore(eventSelectViewModel.RaceEvent);
            }
        }
        else if (eventSelectViewModel.RaceEvent != null && eventSelectViewModel.RaceEvent.EventType == TrackEventType.TimeAttack ||
            (eventSelectViewModel.IsTournament == true && eventSelectViewModel.RaceEvent.EventType == TrackEventType.TimeAttack))
        {
            condition = C2gs.Language.Get("CUP_REQUIREMENTS_TIMED_PREFIX", "HUD") + " <#00FFEB>" +
                ConvertToRaceTime(GetSecondTrophyRequirementsTimed(eventSelectViewModel.RaceEvent)) + "</color>" +
                C2gs.Language.Get("CUP_REQUIREMENTS_TIMED_POSTFIX", "HUD");
        }
        else
        {
            condition = C2gs.Language.Get("CUP_REQUIREMENTS_BEAT_TIME_PREFIX", "HUD") + " <#00FFEB>" +
                ConvertToRaceTime(GetSecondTrophyRequirementsTimed(eventSelectViewModel.RaceEvent)) + "</color>";
        }
        return condition;
    }

    /// <summary>
    /// Bronze has no numeric cap. Tutorials use their stage text, style cups a fixed text, and
    /// every other event the rule text from GetWinCondition.
    /// </summary>
    string GetBronzeCupRequirementDesc()
    {
        string condition = string.Empty;

        if (eventSelectViewModel.RaceEvent.EventType == TrackEventType.Tutorial)
        {
            condition = ResolveTutorialEventBronzeCupRequirement(eventSelectViewModel.RaceEvent.TutorialStage);
        }
        else if (eventSelectViewModel.RaceEvent.EventType == TrackEventType.StyleCup)
        {
            condition = C2gs.Language.Get("STYLE_CUP_REQ_1", "InRace");
        }
        else
        {
            condition = GetWinCondition(eventSelectViewModel.RaceEvent);
        }

        return condition;
    }

    /// <summary>
    /// Returns the gold time, RewardCaps[2].TimeCap. A null event, null caps, tournaments and style
    /// cups give DateTime.MinValue, which ConvertToRaceTime turns into ".00" because the "##"
    /// format prints nothing for 0.
    /// </summary>
    DateTime GetFirstTrophyRequirementsTimed(RaceEvent raceEvent)
    {
        if (raceEvent != null && raceEvent.RewardCaps != null)
        {
            if (raceEvent is TournamentEvent || raceEvent.EventType == TrackEventType.StyleCup)
            {
                return DateTime.MinValue;
            }
            else
            {
                return raceEvent.RewardCaps[2].TimeCap;
            }
        }
        return DateTime.MinValue;
    }

    /// <summary>
    /// Same rules as the gold time, but it reads the silver entry, RewardCaps[1].
    /// </summary>
    DateTime GetSecondTrophyRequirementsTimed(RaceEvent raceEvent)
    {
        if (raceEvent != null && raceEvent.RewardCaps != null)
        {
            if (raceEvent is TournamentEvent || raceEvent.EventType == TrackEventType.StyleCup)
            {
                return DateTime.MinValue;
            }
            else
            {
                return raceEvent.RewardCaps[1].TimeCap;
            }
        }
        return DateTime.MinValue;
    }

    /// <summary>
    /// Despite its return type, this gives the localized bronze text, picked by whether the event
    /// is scored, not a time value.
    /// </summary>
    string GetThirdTrophyRequirementsTimed(RaceEvent raceEvent)
    {
        if (isScoredEventVariable.Value)
        {
            return C2gs.Language.Get("BRONCE_CUP_REQUIREMENT_SCORE", "HUD");
        }
        else
        {
            return C2gs.Language.Get("BRONCE_CUP_REQUIREMENT_TIMED", "HUD");
        }
    }

    /// <summary>
    /// Reads RewardCaps[2].ScoreCap only for scored events, with no null check, so a scored event
    /// needs a non-null RewardCaps with at least three entries. Unscored events give 0.
    /// </summary>
    float GetFirstTrophyRequirementsScore(RaceEvent raceEvent)
    {
        if (isScoredEventVariable.Value)
        {
            return raceEvent.RewardCaps[2].ScoreCap;
        }
        else
        {
            return 0f;
        }
    }

    /// <summary>
    /// Silver counterpart, reading RewardCaps[1].ScoreCap under the same conditions.
    /// </summary>
    float GetSecondTrophyRequirementsScore(RaceEvent raceEvent)
    {
        if (isScoredEventVariable.Value)
        {
            return raceEvent.RewardCaps[1].ScoreCap;
        }
        else
        {
            return 0f;
        }
    }

    /// <summary>
    /// Always returns the score-based bronze text, whatever the event.
    /// </summary>
    string GetThirdTrophyRequirementsScore(RaceEvent raceEvent)
    {
        return C2gs.Language.Get("BRONCE_CUP_REQUIREMENT_SCORE", "HUD");
    }

    /// <summary>
    /// Returns the localized rule text for the event type. Tournaments take priority over the event
    /// type. Types not listed keep "RULE_RACE".
    /// </summary>
    public string GetWinCondition(RaceEvent raceEvent)
    {
        // A null event returns an empty string, and no localization lookup is made.
        string condition = string.Empty;
        if (raceEvent != null)
        {
            string conditionCategory = "RULE_RACE";
            //display win conditions
            if (raceEvent is TournamentEvent)
            {
                conditionCategory = tournamentText;
            }
            else
            {
                switch (raceEvent.EventType)
                {
                    case TrackEventType.SpeedCup:
                        {
                            conditionCategory = speedCupText;
                        }
                        break;

                    case TrackEventType.HeadToHead:
                        {
                            conditionCategory = vsText;

                        }
                        break;

                    case TrackEventType.TimeAttack:
                        {
                            conditionCategory = timeAttackText;
                        }
                        break;

                    case TrackEventType.Elimination:
                        {
                            conditionCategory = eliminationText;
                        }
                        break;

                    case TrackEventType.EnduroCross:
                        {
                            conditionCategory = enduroCrossText;
                        }
                        break;

                    case TrackEventType.StyleCup:
                        {
                            conditionCategory = styleCupText;
                        }
                        break;
                }
            }

            condition = C2gs.Language.Get(conditionCategory, "HUD");
        }
        return condition;
    }

    /// <summary>
    /// ResetEvents first clears every slot. Tournaments stop there, with all slots reset. Otherwise
    /// all slots are hidden and min(slots, events) are shown again. Example: 3 slots and 5 events
    /// show events 0 to 2 in slots 0 to 2, while 1 event is shown in slot 2. id is the UI slot and
    /// j the list index.
    /// </summary>
    void SetEvents()
    {
        ResetEvents();

        if (eventSelectViewModel.IsTournament == true)
        {
        }
        else
        {
            int amountOfEvents = Mathf.Min(eventFSM.Length, MapPointTouch.RaceEventList.Count);

            for (int j = 0; j < eventFSM.Length; j++)
            {
                eventFSM[j].gameObject.SetActive(false);
            }

            for (int j = 0; j < amountOfEvents; j++)
            {
                int id = j;

                if (amountOfEvents == 1)
                {
                    // A single event always uses slot 2, so this needs at least three entries in
                    // eventFSM and eventSelections.
                    id = 2;
                }
                eventFSM[id].gameObject.SetActive(true);

                FsmInt eventTypeVariable = eventFSM[id].FsmVariables.GetFsmInt("eventTypeID");
                FsmBool eventEnabledVariable = eventFSM[id].FsmVariables.GetFsmBool("eventEnabled");
                FsmBool isNewVariable = eventFSM[id].FsmVariables.GetFsmBool("IsNew");
                // This local has the same name as the field and hides it, so writes in this loop
                // go to the slot's FSM, not the main FSM.
                FsmBool hasLeaderboardVariable = eventFSM[id].FsmVariables.GetFsmBool("HasPlatformLeaderboard");

                RaceEventAsset raceEvent = MapPointTouch.RaceEventList[j];
                EventSelectionButton raceEventButton = eventSelections[id];

                if (raceEvent)
                {
                    eventTypeVariable.Value = (int)raceEvent.Definition.EventType;
                    raceEventButton.EventType = raceEvent.Definition.EventType;

                    bool eventIsUnlocked = false;

                    // An event is unlocked only when its definition is found among the map point's
                    // PointEvents, compared with ==.
                    for (int i = 0; i < eventSelectViewModel.PointEvents.Count; i++)
                    {
                        //the point event can be another event, careful
                        if (MapPointTouch.RaceEventList[j].Definition == eventSelectViewModel.PointEvents[i])
                        {
                            eventIsUnlocked = true;
                            break;
                        }
                    }

                    eventEnabledVariable.Value = eventIsUnlocked;
                    raceEventButton.ToggleEventState(eventIsUnlocked);

                    if (eventIsUnlocked == true)
                    {
                        isNewVariable.Value = IsNewEvent(raceEvent);
                        raceEventButton.ToggleNew(IsNewEvent(raceEvent));
                    }
                    else
                    {
                        isNewVariable.Value = false;
                        raceEventButton.ToggleNew(false);
                    }

                    // The currently selected slot hides its special leaderboard indicator; every
                    // other slot shows it when its definition has a platform leaderboard.
                    if (id == selectedRaceEventVariable.Value)
                    {
                        hasLeaderboardVariable.Value = false;
                        raceEventButton.ToggleSpecialLeaderboardIndicator(false);
                    }
                    else
                    {
                        hasLeaderboardVariable.Value = raceEvent.Definition.HasPlatformLeaderboard;
                        raceEventButton.ToggleSpecialLeaderboardIndicator(raceEvent.Definition.HasPlatformLeaderboard);
                    }

                    // The debug bypass forces the slot enabled after the unlock check. The IsNew
                    // flag keeps the value the check gave, which is false for a locked event.
                    if (SROptions.Current != null && SROptions.Current.EnableEventUnlockBypass)
                    {
                        eventEnabledVariable.Value = true;
                        raceEventButton.ToggleEventState(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Parallel arrays: eventSelections[id] is the button for the slot driven by eventFSM[id], so
    /// both must have the same length.
    /// </summary>
    public EventSelectionButton[] eventSelections;
    public PlayMakerFSM[] eventFSM;

    /// <summary>
    /// Sets every slot's type to 0 and its enabled flag to false, skipping variables that are
    /// missing, then sends Refresh to each slot.
    /// </summary>
    void ResetEvents()
    {
        for (int i = 0; i < eventFSM.Length; i++)
        {
            FsmInt eventTypeVariable = eventFSM[i].FsmVariables.GetFsmInt("eventTypeID");
            FsmBool eventEnabledVariable = eventFSM[i].FsmVariables.GetFsmBool("eventEnabled");

            if (eventTypeVariable != null)
            {
                eventTypeVariable.Value = 0;
            }

            if (eventEnabledVariable != null)
            {
                eventEnabledVariable.Value = false;
            }

            eventFSM[i].SendEvent("Refresh");
        }
    }

    /// <summary>
    /// Replaces the whole item array with one sized to the results. Each row shows a formatted
    /// time, or the raw score text for style cups, judged by the event at
    /// currentSelectedEventIndex. Pictures are set only for results that already have a snapshot;
    /// later ones arrive through SocialPictureLoaded.
    /// </summary>
    void UpdateLeaderboard()
    {
        leaderboard.leaderboardList = new EventLeaderboardListUI.EventLeaderboardListItem[leaderboardViewModel.RaceResults.Count];

        for (int i = 0; i < leaderboardViewModel.RaceResults.Count; i++)
        {
            string racerName = leaderboardViewModel.RaceResults[i].RacerName;
            string racerScoreOrTime = string.Empty;
            
            // The event does not depend on i, so every row uses the same time-or-score choice.
            RaceEventAsset raceEvent = MapPointTouch.RaceEventList[currentSelectedEventIndex];

            if (raceEvent.Definition.EventType != TrackEventType.StyleCup)
            {
                DateTime racerTime = leaderboardViewModel.RaceResults[i].TotalTime;
                racerScoreOrTime = ConvertToRaceTime(racerTime);
            }
            else
            {
                racerScoreOrTime = leaderboardViewModel.RaceResults[i].TotalScore;
            }

            leaderboard.leaderboardList[i] = new EventLeaderboardListUI.EventLeaderboardListItem();
            leaderboard.leaderboardList[i].playerName = racerName;
            leaderboard.leaderboardList[i].score = racerScoreOrTime;
            
            if(leaderboardViewModel.RaceResults[i].HasSnapShot)
            {
                leaderboard.leaderboardList[i].profilePicture = leaderboardViewModel.RaceResults[i].SocialSnapShot;
            }
        }

        Debug.Log("Current event ID "+leaderboardViewModel.CurrentRaceEvent.ProfileId);

        // The FSM is told only after every row has been filled.
        leaderboardFSM.SendEvent("LeaderboardLoaded");
    }

    public void SelectEventButtonPressed(int index)
    {
        // Pressing the slot that is already selected, when it is enabled, moves forward to the
        // bike or the race; any other press selects. With a single event the button sends 2,
        // SelectEvent stores slot 2, and a second press on slot 2 continues forward.
        FsmBool eventEnabledVariable = eventFSM[selectedEventUI].FsmVariables.GetFsmBool("eventEnabled");

        if (index == selectedEventUI && eventEnabledVariable.Value == true)
        { //pressing the selected event with

            GoForward();
        }
        else
        {
            SelectEvent(index);
        }
    }

    public void SelectEvent(int index)
    {
        selectedEventListIndex = index;
        selectedEventUI = index;

        // When the map point has a single event, it is shown in slot 2 of the UI (the same slot
        // SetEvents activates), while the data still comes from index 0 of the event list;
        // selectedEventUI indexes eventFSM and selectedEventListIndex indexes the view model's events.
        if (MapPointTouch.RaceEventList.Count == 1)
        { //we always select the first event, with the reference to the second one
            selectedEventListIndex = 0;
            selectedEventUI = 2;
        }

        // UpdateLeaderboard reads this index later to pick the event.
        currentSelectedEventIndex = selectedEventListIndex;

        FsmBool eventEnabledVariable = eventFSM[selectedEventUI].FsmVariables.GetFsmBool("eventEnabled");

        // Locked slots do not change the selection; they show the blocked panel for the touched
        // event instead. The event is looked up by the list index, like the selection.
        if (eventEnabledVariable.Value == true)
        {
            // The slot index is written before Refresh so the controller FSM highlights the new
            // slot.
            selectedRaceEventVariable.Value = selectedEventUI;
            selectedEventControllerFSM.SendEvent("Refresh");
            eventSelectViewModel.SelectEvent(selectedEventListIndex);
        }
        else
        {
            eventSelectViewModel.touchedRaceEvent = eventSelectViewModel.GetRaceEvent(selectedEventListIndex);
            EventBlockedPanelIntegration.Instance.ShowBlockeLevelPanel();
        }

        // Runs for locked slots too. Their indexes stay stored, so pressing the same locked slot
        // again reopens the blocked panel.
        Refresh();
    }

    /// <summary>
    /// The nerf flag is set only when the selected vehicle's Cylinders exceeds RequiredCylinders.
    /// Example: a 450 bike on a 250 event gives true, and an equal value gives false. The flag is
    /// left unchanged when the view model is null.
    /// </summary>
    public void CheckCcConciditons()
    {
        if (eventSelectViewModel != null)
        {
            if (eventSelectViewModel.RaceEvent.RequiredCylinders < eventSelectViewModel.PlayerSelectedVehicle.Cylinders)
            {
                isCCNerfVariable.Value = true;
                C2gs.Log("-->> CC condition no paso");
            }
            else
            {
                C2gs.Log("-->> player cc " + eventSelectViewModel.PlayerSelectedVehicle.Cylinders);
                C2gs.Log("-->> track cc " + eventSelectViewModel.RaceEvent.RequiredCylinders);
                C2gs.Log("-->> CC condition paso ");
                isCCNerfVariable.Value = false;
            }
        }
    }

    /// <summary>
    /// Both checks must hold. The level requirement comes from the argument, while the cups
    /// requirement comes from the view model's current RaceEvent.
    /// </summary>
    bool CheckEventEnabled(RaceEvent raceEvent)
    {
        bool isEnabled = false;

        if (eventSelectViewModel.ProfileManager.CurrentPlayerProfile.CurrentLevel >= raceEvent.RequiredLevel &&
            eventSelectViewModel.ProfileManager.CurrentPlayerProfile.Resources.EventsCups.Quantity >= eventSelectViewModel.RaceEvent.RequiredCups)
        {
            isEnabled = true;
        }

        return isEnabled;
    }

    /// <summary>
    /// Pictures for another event are ignored by comparing ProfileId, so late loads from an earlier
    /// leaderboard are dropped. An index past the current item array is also skipped. On a match,
    /// the item, its FSM texture variable and its display are all updated.
    /// </summary>
    public void SocialPictureLoaded(string eventID, int index, Texture picture)
    {
        Debug.Log("SocialPictureLoaded, currentEventID = " + leaderboardViewModel.CurrentRaceEvent.ProfileId + " eventID = " + eventID + " index = " + index);

        if (leaderboardViewModel.CurrentRaceEvent.ProfileId == eventID && leaderboardViewModel.RaceResults[index].HasSnapShot)
        {
            if (index < leaderboard.leaderboardList.Length)
            {
                leaderboard.leaderboardList[index].profilePicture = picture;
                FsmTexture pictureVariable = leaderboard.leaderboardList[index].ItemFSM.FsmVariables.GetFsmTexture("ProfilePicture");
                pictureVariable.Value = picture;
                leaderboard.leaderboardList[index].ItemFSM.SendEvent("RefreshItem");
            }
        }
    }

    /// <summary>
    /// Formats minutes, seconds and hundredths, where hundredths are milliseconds / 10. Minutes
    /// appear only when above 0, and the hour part is never shown. Example: 1:05.437 gives
    /// "1:05.43" and 0:07.250 gives "7.25".
    /// </summary>
    public string ConvertToRaceTime(DateTime originalValue)
    {
        DateTime result = originalValue;
        int snap = result.Millisecond / 10;

        if (result.Minute > 0)
        {
            return string.Format("{0:##}:{1:00}.{2:00}", result.Minute, result.Second, snap).ToString();
        }
        else
        {
            return string.Format("{0:##}.{1:00}", result.Second, snap).ToString();
        }
    }

    /// <summary>
    /// Tutorial silver texts fill &lt;X&gt; with fixed numbers per stage. Final and Overall show
    /// the silver time cap instead. Stages not listed return an empty string.
    /// </summary>
    string ResolveTutorialEventSilverCupRequirement(TutorialStageType tutorialStage)
    {
        string condition = string.Empty;

        switch (tutorialStage)
        {
            case TutorialStageType.Acceleration:
                condition = C2gs.Language.Get("ACCEL_CUP_2", "Tutorial").Replace("<X>", "15");
                break;
            case TutorialStageType.Stunts:
                condition = C2gs.Language.Get("STUNT_CUP_2", "Tutorial").Replace("<X>", "3");
                break;
            case TutorialStageType.Boost:
                condition = C2gs.Language.Get("BOOST_CUP_2", "Tutorial").Replace("<X>", "4");
                break;
            case TutorialStageType.Items:
                condition = C2gs.Language.Get("ITEM_CUP_2", "Tutorial").Replace("<X>", "3");
                break;
            case TutorialStageType.Final:
            case TutorialStageType.Overall:
                condition = beatTimeConditionPrefix + " <#00FFEB>" +
                ConvertToRaceTime(GetSecondTrophyRequirementsTimed(eventSelectViewModel.RaceEvent)) + "</color>";
                break;
        }

        return condition;
    }

    /// <summary>
    /// Gold counterpart with higher fixed numbers; the Boost text has no &lt;X&gt; to fill. Final
    /// and Overall show the gold time cap.
    /// </summary>
    string ResolveTutorialEventGoldCupRequirement(TutorialStageType tutorialStage)
    {
        string condition = string.Empty;

        switch (tutorialStage)
        {
            case TutorialStageType.Acceleration:
                condition = C2gs.Language.Get("ACCEL_CUP_3", "Tutorial").Replace("<X>", "20");
                break;
            case TutorialStageType.Stunts:
                condition = C2gs.Language.Get("STUNT_CUP_3", "Tutorial").Replace("<X>", "4");
                break;
            case TutorialStageType.Boost:
                condition = C2gs.Language.Get("BOOST_CUP_3", "Tutorial");
                break;
            case TutorialStageType.Items:
                condition = C2gs.Language.Get("ITEM_CUP_3", "Tutorial").Replace("<X>", "4");
                break;
            case TutorialStageType.Final:
            case TutorialStageType.Overall:
                condition = beatTimeConditionPrefix + " <#00FFEB>" +
                ConvertToRaceTime(GetFirstTrophyRequirementsTimed(eventSelectViewModel.RaceEvent)) + "</color>";
                break;
        }

        return condition;
    }

    /// <summary>
    /// Bronze counterpart. Final uses the event's rule text, Overall has its own text, and unlisted
    /// stages return an empty string.
    /// </summary>
    string ResolveTutorialEventBronzeCupRequirement(TutorialStageType tutorialStage)
    {
        string condition = string.Empty;

        switch (tutorialStage)
        {
            case TutorialStageType.Acceleration:
                condition = C2gs.Language.Get("ACCEL_CUP_1", "Tutorial").Replace("<X>", "4");
                break;
            case TutorialStageType.Stunts:
                condition = C2gs.Language.Get("STUNT_CUP_1", "Tutorial").Replace("<X>", "1");
                break;
            case TutorialStageType.Boost:
                condition = C2gs.Language.Get("BOOST_CUP_1", "Tutorial");
                break;
            case TutorialStageType.Items:
                condition = C2gs.Language.Get("ITEM_CUP_1", "Tutorial").Replace("<X>", "1");
                break;
            case TutorialStageType.Final:
                condition = GetWinCondition(eventSelectViewModel.RaceEvent);
                break;
            case TutorialStageType.Overall:
                condition = C2gs.Language.Get("OVERALL_CUP_1", "Tutorial");
                break;
        }

        return condition;
    }

    /// <summary>
    /// Keeps the component enabled only in the two event-select states, which decides whether
    /// Update runs.
    /// </summary>
    void OnBackStateChange(AndroidSoftkeyController.UIState state)
    {
        this.enabled = state == AndroidSoftkeyController.UIState.EventSelect ||
                state == AndroidSoftkeyController.UIState.EventSelectCups;
    }

    /// <summary>
    /// Escape is handled only while the main FSM is active. In the cups state it closes the cups
    /// panel; in any other state it leaves the screen through GoBack.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) &&
           eventSelectMainFSM != null && eventSelectMainFSM.isActiveAndEnabled == true)
        {
            switch (AndroidSoftkeyController.State)
            {
                case AndroidSoftkeyController.UIState.EventSelectCups:
                    CloseCupRequirements();
                    break;

                default:
                    GoBack();
                    break;
            }
        }
    }
}
