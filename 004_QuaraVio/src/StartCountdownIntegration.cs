/*
 * Passes the race start countdown state from startCountdownView.GameHudViewModel into PlayMaker
 * variables and label events. Awake sets the RaceUIFlowIntegration countdown toggle to
 * ToggleHierarchy and subscribes to the countdown, start and restart events and to orientation
 * changes; OnDestroy undoes the event and orientation subscriptions. Start caches the FSM
 * variables by name and sets the special-tournament and tutorial flags from LevelManager. It then
 * turns the GameObject off, and the Awake subscriptions stay in place while it is off. While the
 * object is active, Update copies the countdown and start-boost flags each frame and sends
 * boostStateLabelFSM a label event whenever a flag changes.
 */
using UnityEngine;
using System;
using System.Collections;
using QuaraVio.Core;
using QuaraVio.Core.Audio;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWT.Map;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Model;
using HutongGames.PlayMaker;
using QuaraVio.NitroChimpWTCore.Events.AnalyticsEvent;

public class StartCountdownIntegration : MonoBehaviour
{
	public PlayMakerFSM mainFSM;
	public PlayMakerFSM boostStateLabelFSM;
	public PlayMakerFSM orientationChangeFSM;

	public StartCountdownView startCountdownView;

	public AudioManager SFX;
	
	private string vsText = "RULE_VS";
	private string speedCupText = "RULE_RACE";
	private string tournamentText = "RULE_TOURNAMENT";
	private string timeAttackText = "RULE_TIME_ATTACK";
	private string eliminationText = "RULE_ELIMINATION";
	private string enduroCrossText = "RULE_RACE";
	private string styleCupText = "RULE_STYLE";

	private const string ISTUTORIAL_VAR_NAME = "isTutorialEvent";

	FsmBool startButtonNotTouchedVariable;
    FsmBool showCountdownVariable;
    FsmBool showTouchIconVariable;
 	public FsmInt currentCountDownValueVariable;
	FsmBool startButtonEarlyVariable;
	FsmBool startButtonSuccesVariable;
	FsmBool startButtonLateVariable;
	FsmBool canPressStartPowerUpButtonVariable;
	FsmString currentCountdownTextVariable;
	FsmBool isSpecialTournamentVariable;
	FsmBool isTutorialEventVariable;

	FsmBool isPortraitVariable;
	FsmBool isPortraitVariableOrientationFSM;

	/// <summary>
	/// The last flag values that Update saw. A change against them triggers the matching label
	/// event.
	/// </summary>
	private bool earlyTempState = false;
	private bool succesTempState = false;
	private bool lateTempState = false;
	private LevelManager levelManager;

	/// <summary>
	/// Resolves again through C2gs when nothing is cached or the cached manager has been disposed.
	/// </summary>
	protected LevelManager LevelManager {
		get { 
			if (levelManager == null || (levelManager != null && levelManager.IsDisposed))
				levelManager = C2gs.Resolve<LevelManager>();
			return levelManager;
		}
	}

	private static string showCountdownVariableName = "showCountdown";
	private static string currentCountdownValueVariableName = "currentCountdown";
	private static string showTouchIconVariableName = "showTouchIcon";
	private static string startButtonEarlyVariableName = "startButtonEarly";
	private static string startButtonSuccesVariableName = "startButtonSucces";
	private static string startButtonLateVariableName = "startButtonLate";
	private static string canPressStartPowerUpButtonVariableName = "canPressStartPowerUpButton";
	private static string currentCountdownTextVariableName = "currentCountdownText";
	private static string startButtonNotTouchedVariableName = "startButtonNotTouched";
	private static string isSpecialTournamentVariableName = "isSpecialTournament";
	private static string isPortraitVariableName = "isPortrait";

	private void Awake ()
	{
		RaceUIFlowIntegration.countdownToggleDelegate = ToggleHierarchy;
		C2gs.EventAggregator.GetEvent<RaceStartCountdownEvent> ().Subscribe (PlayCountDownSound);
		C2gs.EventAggregator.GetEvent<RaceRestartEvent> ().Subscribe (OnRaceRestart);
		C2gs.EventAggregator.GetEvent<RaceStartEvent> ().Subscribe (OnRaceStart);
		OrientationCheck.OnOrientationChange += OrientationChanged;
	}

	private void OnDestroy ()
	{
		C2gs.EventAggregator.GetEvent<RaceStartCountdownEvent> ().Unsubscribe (PlayCountDownSound);
		C2gs.EventAggregator.GetEvent<RaceStartEvent> ().Unsubscribe (OnRaceStart);
		C2gs.EventAggregator.GetEvent<RaceRestartEvent> ().Unsubscribe (OnRaceRestart);
		OrientationCheck.OnOrientationChange -= OrientationChanged;
	}

	private void Start ()
	{
		if (startCountdownView != null) {
			startCountdownView.GameHudViewModel.startBoostButtonUsed = false;
		}

		// These fields stay null until Start runs, so Update and UpdateVariables depend on Start
		// having run.
		showCountdownVariable = mainFSM.FsmVariables.GetFsmBool(showCountdownVariableName);
		currentCountDownValueVariable  = mainFSM.FsmVariables.GetFsmInt(currentCountdownValueVariableName);
		showTouchIconVariable = mainFSM.FsmVariables.GetFsmBool (showTouchIconVariableName);
		startButtonLateVariable = mainFSM.FsmVariables.GetFsmBool (startButtonLateVariableName);
		startButtonSuccesVariable = mainFSM.FsmVariables.GetFsmBool (startButtonSuccesVariableName);
		startButtonEarlyVariable = mainFSM.FsmVariables.GetFsmBool (startButtonEarlyVariableName);
		canPressStartPowerUpButtonVariable = mainFSM.FsmVariables.GetFsmBool (canPressStartPowerUpButtonVariableName);
		currentCountdownTextVariable =  mainFSM.FsmVariables.GetFsmString (currentCountdownTextVariableName);
		startButtonNotTouchedVariable = boostStateLabelFSM.FsmVariables.GetFsmBool (startButtonNotTouchedVariableName);
		isSpecialTournamentVariable = mainFSM.FsmVariables.GetFsmBool (isSpecialTournamentVariableName);
		isTutorialEventVariable = mainFSM.FsmVariables.GetFsmBool (ISTUTORIAL_VAR_NAME);

		isPortraitVariable = mainFSM.FsmVariables.GetFsmBool (isPortraitVariableName);
		isPortraitVariableOrientationFSM = orientationChangeFSM.FsmVariables.GetFsmBool (isPortraitVariableName);

		if (LevelManager != null && LevelManager.CurrentTournamentEvent != null
			&& LevelManager.CurrentTournamentEvent.IsSpecialOrDailyTournament)
			isSpecialTournamentVariable.Value = true;
		else
			isSpecialTournamentVariable.Value = false;

		isTutorialEventVariable.Value = LevelManager.CurrentTrack.EventType == TrackEventType.Tutorial;

		// Turns the object off until RaceUIFlowIntegration calls the delegate set in Awake, or
		// until a race restart.
		ToggleHierarchy(false);
	}

	private void OrientationChanged(DeviceOrientation orientation)
	{
		// When portrait is not enabled, both FSMs get landscape regardless of the device
		// orientation.
		if (!OrientationCheck.IsPortraitEnabled) {
			isPortraitVariable.Value = false;
			isPortraitVariableOrientationFSM.Value = false;
			return;
		}
		if (orientation == DeviceOrientation.Portrait) {
			isPortraitVariable.Value = true;
			isPortraitVariableOrientationFSM.Value = true;
		} else if (orientation == DeviceOrientation.LandscapeLeft || orientation == DeviceOrientation.LandscapeRight) {
			isPortraitVariable.Value = false;
			isPortraitVariableOrientationFSM.Value = false;
		}

		C2gs.Log ("portraits state "+isPortraitVariableOrientationFSM.Value);
	}

	private void Update()
	{
		if (startCountdownView.GameHudViewModel != null) {
			currentCountDownValueVariable.Value = startCountdownView.GameHudViewModel.CurrentCountdownValue;
			startButtonEarlyVariable.Value = startCountdownView.GameHudViewModel.UsedStartButtonEarly;
			startButtonLateVariable.Value = startCountdownView.GameHudViewModel.NotUsedStartButton;
			startButtonSuccesVariable.Value = startCountdownView.GameHudViewModel.UsedStartButtonAtTime;
			startButtonNotTouchedVariable.Value = startCountdownView.GameHudViewModel.startBoostButtonUsed;

			// The early label is sent on any flip of the flag, including true to false.
			if (startButtonEarlyVariable.Value != earlyTempState) {
				earlyTempState = startButtonEarlyVariable.Value;
				boostStateLabelFSM.SendEvent("ShowEarlyLabel");
			}
			// The late change is recorded only while startBoostButtonUsed is true. A change seen
			// while it is false stays pending and fires once the button has been used.
			if (startButtonLateVariable.Value != lateTempState && startCountdownView.GameHudViewModel.startBoostButtonUsed) {
				C2gs.Log("-->> no deberia de entrar!!!");
				lateTempState = startButtonLateVariable.Value;
				boostStateLabelFSM.SendEvent("ShowLateLabel");
			}
			if (startButtonSuccesVariable.Value != succesTempState ) {                
				succesTempState = startButtonSuccesVariable.Value;
				boostStateLabelFSM.SendEvent("ShowSuccesLabel");
			}
		}
	}
	
	public void BringIn ()
	{
		mainFSM.SendEvent ("BringIn");
		Refresh ();
	}
	
	public void ReportRaceStartAnalytics()
	{
		C2gs.EventAggregator.GetEvent<RemoteReportStartAnalyticsEvent>().Publish();
	}
	
	public void Dismiss ()
	{
		mainFSM.SendEvent ("Dismiss");
	}
	
	[ContextMenu ("Refresh")]
	public void Refresh ()
	{
		UpdateVariables ();
	}
	
	private void UpdateVariables ()
	{	
		showCountdownVariable.Value = startCountdownView.GameHudViewModel.ShowCountdownUI;
		currentCountDownValueVariable.Value  = startCountdownView.GameHudViewModel.CurrentCountdownValue;
		// The text is the countdown number as a string, so 3 becomes "3".
		currentCountdownTextVariable.Value = currentCountDownValueVariable.Value.ToString ();
		startButtonEarlyVariable.Value = startCountdownView.GameHudViewModel.UsedStartButtonEarly;
		startButtonLateVariable.Value = startCountdownView.GameHudViewModel.NotUsedStartButton;
		canPressStartPowerUpButtonVariable.Value = startCountdownView.GameHudViewModel.CanPressStartPowerupButton;
	}
	
	public void PlayCountDownSound ()
	{
		if(SFX != null) {
			SFX.Play(0);
		}
	}
	
	public void OnRaceStart ()
	{
		if(SFX != null) {
			SFX.Play(1);
		}
	}
	
	/// <summary>
	/// The object must be active again before StartCoroutine, since Unity cannot start a coroutine
	/// on an inactive GameObject. Reset goes to boostStateLabelFSM one frame later rather than at
	/// once.
	/// </summary>
	private void OnRaceRestart()
	{
		gameObject.SetActive (true);
		StartCoroutine(EnableCountDownCR());
	}
	
	private IEnumerator EnableCountDownCR()
	{
		yield return null;
		boostStateLabelFSM.SendEvent("Reset");
	}

	IEnumerator DisableCountDownCR()
	{
		yield return new WaitForSeconds (1);
		gameObject.SetActive (false);
	}
	
	public void SetLateState()
	{
		if (startCountdownView != null && startCountdownView.GameHudViewModel) {
		}
	}

	public RaceEvent RaceEvent
	{
		get
		{
			return LevelManager.CurrentEvent;
		}
	}
	
	public bool IsScoreEvent
	{
		get
		{
			// This is true for a TournamentEvent, a StyleCup event, or when the level loader cache
			// holds a tournament event.
			return (RaceEvent is TournamentEvent || RaceEvent.EventType == TrackEventType.StyleCup || LevelManager.LevelLoaderCache.CurrentTournamentEvent != null);
		}
	}
	
	private void ToggleHierarchy (bool val)
	{
		gameObject.SetActive (val);
	}
}
