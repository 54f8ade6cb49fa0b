/*
 * Fills the race results leaderboard from the game HUD view model and drives the results screen
 * through PlayMaker events. Start caches two boolean FSM variables, registers ToggleHierarchy as
 * the race UI flow's show and hide delegate, and hides the object. BringIn and Refresh then call
 * UpdateVariables, which writes those booleans and rebuilds the RaceResultList array from either
 * tournament or single-race results before the FSMs are told to redraw. RaceResultPicture and
 * RaceResultsView are looked up through Quavarel when read, and reward and tournament actions
 * reach the view only when one is available.
 */
using UnityEngine;
using System;
using HutongGames.PlayMaker;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.Core;

public class RaceResultsIntegration : MonoBehaviour {
    public PlayMakerFSM mainFSM;
    public PlayMakerFSM leaderBoardFSM;
    
    private const string loadingTournamentVariableName = "loadingTournament";
    private const string inTournamentVariableName = "tournament";
    
    /// <summary>
    /// These are cached in Start, and UpdateVariables dereferences them, so UpdateVariables must
    /// not run before Start.
    /// </summary>
    private FsmBool loadingTournamentVariable;
    private FsmBool inTournamentVariable;
    
    public RaceResultList leaderboard;
    
    RaceResultsView raceResultsView;
    RaceResultPicture raceResultPicture;
    GameHudViewModel gameHudViewModel;
    
    /// <summary>
    /// Re-resolves on every read when Quavarel can resolve it; otherwise it returns the last
    /// resolved instance, which is null if none was ever found.
    /// </summary>
    public RaceResultPicture RacePicture
    {
        get
        {
            if (Quavarel.CanResolve<RaceResultPicture>()) {
                raceResultPicture = Quavarel.Resolve<RaceResultPicture>();
            }
            
            return raceResultPicture;
        }
    }
    
    public RaceResultsView RaceResultsView
    {
        get
        {
            // Keeps the cached view until it is disposed, then resolves again. It returns null
            // when nothing resolves or the freshly resolved view is already disposed, so callers
            // null-check instead of touching a disposed view.
            if (raceResultsView == null || (raceResultsView != null && raceResultsView.IsDisposed)) {
                if (Quavarel.CanResolve<RaceResultsView>()) {
                    raceResultsView = Quavarel.Resolve<RaceResultsView>();
                    if (raceResultsView != null && raceResultsView.IsDisposed) {
                        raceResultsView = null;
                    }
                }
                else {
                    raceResultsView = null;
                }
            }
            
            return raceResultsView;
        }
    }
    public GameHudViewModel GameHudViewModel
    {
        get
        {
            return GameHudViewModel.Instance;
        }
    }
    
    void Start() {
        loadingTournamentVariable = mainFSM.FsmVariables.GetFsmBool(loadingTournamentVariableName);
        inTournamentVariable = mainFSM.FsmVariables.GetFsmBool(inTournamentVariableName);
        // The delegate is registered before the object hides itself, so outside flow code can show
        // it again through ToggleHierarchy.
        RaceUIFlowIntegration.resultsUIToggleDelegate = ToggleHierarchy;
        ToggleHierarchy(false);
    }
    
    public void RaceFinished() {
        BringIn();
    }
    
    public void BringIn() {
        mainFSM.SendEvent("BringIn");
        Refresh();
    }
    
    public void Dismiss() {
        mainFSM.SendEvent("Dismiss");
    }
    
    [ContextMenu("Refresh")]
    public void Refresh() {
        // Variables and rows are written before the Refresh event is sent, so the FSM states read
        // current values.
        UpdateVariables();
        mainFSM.SendEvent("Refresh");
    }
    
    private void UpdateVariables() {
        // When the view model instance is null, nothing is written and the previous rows and flags
        // stay.
        if (GameHudViewModel != null) {
            loadingTournamentVariable.Value = GameHudViewModel.LoadingTournament;
            inTournamentVariable.Value = GameHudViewModel.EnteredTournament;
            
            Quavarel.Log("-->> in tournament? " + inTournamentVariable.Value);
            Quavarel.Log("-->> is loading tournament? " + loadingTournamentVariable.Value);
            Quavarel.Log("cont de la lista " + GameHudViewModel.RaceResults.Count);
            

            // Each pass allocates a new array sized to the result count, so no rows carry over.
            // With zero results the array is empty and RaceResultLoaded is still sent.
            if (inTournamentVariable.Value) {
                leaderboard.resultItemList = new RaceResultList.RaceResultListItem[GameHudViewModel.TournamentResults.Count];
                for (int index = 0; index < GameHudViewModel.TournamentResults.Count; index++) {
                    string playerName = GameHudViewModel.TournamentResults[index].RacerName;
                    DateTime time = GameHudViewModel.TournamentResults[index].TotalTime;
                    string timeText = ConvertToRaceTime(time);
                    // Tournament scores are already strings, and a null or empty one is shown as
                    // Error.
                    string score = !string.IsNullOrEmpty(GameHudViewModel.TournamentResults[index].TotalScore) ? GameHudViewModel.TournamentResults[index].TotalScore : "Error";
                    // A Cylinders value of 250 becomes 250cc.
                    string cylinders = string.Format("{0}{1}", (GameHudViewModel.TournamentResults[index].Cylinders).ToString(), "cc");
                    string position = GameHudViewModel.TournamentResults[index].RacePosition.ToString();
                    bool isPlayerVehicle = GameHudViewModel.TournamentResults[index].IsPlayerVehicle;
                    // Tournament rows are always marked as scored events.
                    bool isScoredEvent = true;
                    string racerID = GameHudViewModel.TournamentResults[index].RacerId;
                    // RacePicture is read again for each row, so the service may be resolved
                    // several times per refresh.
                    Texture profilePicture = RacePicture.GetPicture(racerID);
                    string opponentName = RacePicture.GetName(racerID);
                    // A non-empty name from the picture service replaces the racer name from the
                    // results.
                    if (!string.IsNullOrEmpty(opponentName)) {
                        playerName = opponentName;
                    }
                    leaderboard.resultItemList[index] = new RaceResultList.RaceResultListItem();
                    leaderboard.resultItemList[index].playerName = playerName;
                    leaderboard.resultItemList[index].time = timeText;
                    leaderboard.resultItemList[index].score = score;
                    leaderboard.resultItemList[index].position = position;
                    leaderboard.resultItemList[index].cylinders = cylinders;
                    leaderboard.resultItemList[index].isPlayerVehicle = isPlayerVehicle;
                    leaderboard.resultItemList[index].isScoredEvent = isScoredEvent;
                    leaderboard.resultItemList[index].racerID = racerID;
                    leaderboard.resultItemList[index].profilePicture = profilePicture;
                }
                
                leaderBoardFSM.SendEvent("RaceResultLoaded");
            }
            else {
                leaderboard.resultItemList = new RaceResultList.RaceResultListItem[GameHudViewModel.RaceResults.Count];
                for (int index = 0; index < GameHudViewModel.RaceResults.Count; index++) {
                    string playerName = GameHudViewModel.RaceResults[index].RacerName;
                    DateTime time = GameHudViewModel.RaceResults[index].TotalTime;
                    string timeText = ConvertToRaceTime(time);
                    string score = GameHudViewModel.RaceResults[index].TotalScore.ToString();
                    string cylinders = string.Format("{0}{1}", (GameHudViewModel.RaceResults[index].Cylinders).ToString(), "cc");
                    string position = GameHudViewModel.RaceResults[index].RacePosition.ToString();
                    bool isPlayerVehicle = GameHudViewModel.RaceResults[index].IsPlayerVehicle;
                    // Single-race rows take the scored flag from the event as a whole, so every
                    // row shares the same value.
                    bool isScoredEvent = GameHudViewModel.IsScoreBasedEvent;
                    string racerID = GameHudViewModel.RaceResults[index].RacerId;
                    Texture profilePicture = RacePicture.GetPicture(racerID);
                    
                    string opponentName = RacePicture.GetName(racerID);
                    if (!string.IsNullOrEmpty(opponentName)) {
                        playerName = opponentName;
                    }
                    leaderboard.resultItemList[index] = new RaceResultList.RaceResultListItem();
                    leaderboard.resultItemList[index].playerName = playerName;
                    leaderboard.resultItemList[index].time = timeText;
                    leaderboard.resultItemList[index].score = score;
                    leaderboard.resultItemList[index].position = position;
                    leaderboard.resultItemList[index].cylinders = cylinders;
                    leaderboard.resultItemList[index].isPlayerVehicle = isPlayerVehicle;
                    leaderboard.resultItemList[index].isScoredEvent = isScoredEvent;
                    leaderboard.resultItemList[index].racerID = racerID;
                    leaderboard.resultItemList[index].profilePicture = profilePicture;
                }
                
                leaderBoardFSM.SendEvent("RaceResultLoaded");
            }
        }
    }
    
    public void ShowRaceRewards() {
        // The results screen is dismissed before any reward is requested.
        Dismiss();
        
        if (GameHudViewModel != null) {

            // The experience reward is requested with a 1.5 delay argument instead of being shown
            // at once.
            GameHudViewModel.ShowAddExperienceRewardDelayed(1.5f);
        }
        
        if (RaceResultsView != null) {
            // The broadcast reaches every PlayMaker FSM, but it is sent only when a live results
            // view resolves.
            PlayMakerFSM.BroadcastEvent("LoadRaceRewards");
        }
    }
    /// <summary>
    /// Only the minute, second and millisecond components are read, and milliseconds are cut to
    /// hundredths by integer division. Minute 1, second 5, millisecond 237 gives 1:05.23, and
    /// minute 0, second 7, millisecond 40 gives 7.04. The ## pattern prints nothing for zero, so
    /// zero seconds under a minute gives .04.
    /// </summary>
    public string ConvertToRaceTime(DateTime originalValue)
    {
        var timeToConvert = originalValue;
        int Milliseconds = timeToConvert.Millisecond / 10;
        if (timeToConvert.Minute > 0) return string.Format("{0:##}:{1:00}.{2:00}", timeToConvert.Minute, timeToConvert.Second, Milliseconds).ToString();
        else return (string.Format("{0:##}.{1:00}", timeToConvert.Second, Milliseconds)).ToString();
    }

    public void AnimateTournamentRewards() {
        // Results are recalculated first, so UpdateVariables rebuilds the leaderboard from the new
        // totals before RefreshTournament is broadcast.
        GameHudViewModel.RecalculateTournamentResults();
        UpdateVariables();

        PlayMakerFSM.BroadcastEvent("RefreshTournament");
        
        if (RaceResultsView != null) {
            RaceResultsView.AnimateTournamentRewards();
        }
        
        // The advance button is enabled even when no results view was available to animate.
        PlayMakerFSM.BroadcastEvent("EnableAdvanceButton");
    }
    
    public void AdvanceInTournament() {
        // Nothing happens when no live results view resolves.
        if (RaceResultsView != null) {
            RaceResultsView.AdvanceInTournament();
        }
    }
    
    /// <summary>
    /// Shows or hides this whole GameObject. Start hides it, and the registered delegate lets the
    /// race UI flow show it again.
    /// </summary>
    private void ToggleHierarchy(bool val) {
        gameObject.SetActive(val);
    }
}
