/*
 * Drives a level-up popup whose visuals live in a PlayMaker FSM. Start binds three FSM variables
 * by name, hides the GameObject and waits for race events: a finished race turns the object back
 * on, and a restart hides it again. BringIn switches the Android softkey state to LevelUp, copies
 * level and reward figures from the game HUD view model into the FSM and sends "BringIn". Dismiss
 * reverts the softkey state, clears the view model's leveled-up flag and sends "Dismiss".
 */
using QuaraVio.Core;
using QuaraVio.Core.Audio;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Events;
using HutongGames.PlayMaker;
using UnityEngine;

public class LevelUpIntegration : MonoBehaviour
{
	#region Inspector variables

	public PlayMakerFSM mainFSM;
	public AudioManager audioManager;

	#endregion

	#region Private variables

	// properties names
	private string levelVariableName = "Level";
	private string currentRewardVariableName = "CurrentRewardValue";
	private string nextRewardVariableName = "NextReward";
	// FSM variables
	private FsmString levelVariable;
	private FsmInt currentRewardVariable;
	private FsmString nextRewardVariable;
	
	private GameHudViewModel gameHudViewModel;

	#endregion

    #region Properties

	public GameHudViewModel GameHudViewModel
	{
		// This resolves to the type's static Instance, so it can be null, and every caller checks
		// for null before use.
		get { return GameHudViewModel.Instance; }
	}
	

	#endregion

    #region Public methods

	public void BringIn()
	{
		AndroidSoftkeyController.State = AndroidSoftkeyController.UIState.LevelUp;
		// The variables are filled before the event so the FSM state entered on "BringIn" reads
		// current values.
		UpdateVariables();
		mainFSM.SendEvent("BringIn");
	}

	public void Dismiss()
	{
		AndroidSoftkeyController.RevertState();
		
		if (GameHudViewModel != null)
		{
			GameHudViewModel.UserLeveledUp = false;	
		}
		
		mainFSM.SendEvent("Dismiss");
	}

	[ContextMenu("Refresh")]
	public void Refresh()
	{
		UpdateVariables();
		mainFSM.SendEvent("Refresh");
	}

	public void UpdateVariables()
	{
		// This needs Start to have bound the FSM variables first. Level and next reward are
		// written as strings, and the current reward is cast to int to fit the FsmInt.
		if (GameHudViewModel != null)
		{
			levelVariable.Value = GameHudViewModel.CachedCurrentExperienceRow.Level.ToString();
			currentRewardVariable.Value = (int)GameHudViewModel.CurrentLevelHardCurrencyReward;
			nextRewardVariable.Value = GameHudViewModel.NextLevelHardCurrencyReward.ToString();
		}
	}

	#endregion

    #region Mono methods

		void Start ()
		{
			levelVariable = mainFSM.FsmVariables.GetFsmString(levelVariableName);
			currentRewardVariable = mainFSM.FsmVariables.GetFsmInt(currentRewardVariableName);
			nextRewardVariable = mainFSM.FsmVariables.GetFsmString(nextRewardVariableName);

			Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Subscribe(OnRaceFinished);
			Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(OnRaceRestart);
			
			// The GameObject is deactivated, but the event subscriptions stay live, so
			// OnRaceFinished can turn it back on.
			ToggleHierarchy(false);
			// Update stays off until OnBackStateChange sees the LevelUp state, so Escape is
			// handled only while this popup owns the back key.
			enabled = false;
			
			AndroidSoftkeyController.onStateChange += OnBackStateChange;
		}
		

		public void PlayAudio(string clipName)
		{
			audioManager.Play(clipName);
		}

		void OnRaceRestart()
		{
			ToggleHierarchy(false);
		}

		void OnRaceFinished(RaceFinishedEventArguments obj)
		{
			ToggleHierarchy(true);
		}

		void OnDestroy()
		{
			Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(OnRaceFinished);
			Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(OnRaceRestart);

			AndroidSoftkeyController.onStateChange -= OnBackStateChange;
		}

		void ToggleHierarchy(bool val)
		{
			this.gameObject.SetActive(val);			
		}
		
		void OnBackStateChange(AndroidSoftkeyController.UIState state) {
			this.enabled = state == AndroidSoftkeyController.UIState.LevelUp;
		}
		
		void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				Dismiss();
			}
		}

	#endregion
}
