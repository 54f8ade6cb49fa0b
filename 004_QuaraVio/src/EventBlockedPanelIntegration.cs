/*
 * Shows the panel explaining why a race event is locked, filling FSM string variables with the
 * required level and cups from the resolved EventViewModel before sending Refresh. One frame after
 * Start, both the FSM and this component are disabled. BringIn and ShowBlockeLevelPanel re-enable
 * the FSM and wait a frame before sending events. While the back-key state is EventBlocked, Escape
 * returns the state to EventSelect and dismisses the panel.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using System.Collections;
using QuaraVio.Contracts.Repository;
using QuaraVio.Core;
using System.Collections.Generic;
using QuaraVio.NitroChimpWT;

public class EventBlockedPanelIntegration : MonoBehaviour {
		
	public PlayMakerFSM mainFSM;

	private static EventBlockedPanelIntegration instance;
	public static EventBlockedPanelIntegration Instance { get { return instance;}}
	
	private static string requiredLevelVariableName = "requiredLevel";
	private static string requiredCupsVariableName = "requiredCups";
	private static string currentCupsVariableName = "currentCups";
	
	/// <summary>
	/// Fetched in Start; UpdateVariables writes through them, so Refresh is only usable after
	/// Start.
	/// </summary>
	private FsmString requiredLevelVariable;
	private FsmString requiredCupsVariable;
	private FsmString currentCupsVariable;
	
	private EventViewModel viewModel;
	/// <summary>
	/// Cached until missing or disposed, then re-resolved; a resolution that is already disposed
	/// yields null.
	/// </summary>
	public EventViewModel ViewModel {
		get {
			if (viewModel == null || (viewModel != null && viewModel.IsDisposed) ) {
				if (C2gs.CanResolve<EventViewModel>()) {
					viewModel = C2gs.Resolve<EventViewModel>();
					if(viewModel != null)
					{
						if(viewModel.IsDisposed)
						{
							viewModel=null;
						}
					}
				} else {
					viewModel = null;
				}	
			}
			return viewModel;
		}
	}
	
	public void ShowBlockeLevelPanel ()
	{
		StartCoroutine( ShowBlockeLevelPanelCR() );
	}
	
	private IEnumerator ShowBlockeLevelPanelCR()
	{
		//Enable playmaker fsm
		mainFSM.enabled = true;
		yield return null ;//always wait after enable playmaker.enable = true only works on next frame
		mainFSM.SendEvent("EventBlockedInfo");

	}
	
	public void BringIn()
	{
		//Enable playmaker fsm
		mainFSM.enabled = true;
		StartCoroutine( BringInCR() );
	}
	
	private IEnumerator BringInCR()
	{
		yield return null ;//always wait after enable playmaker.enable = true only works on next frame
		mainFSM.SendEvent("BringIn");
		
		// Marks the back-key state as EventBlocked, the state that OnBackStateChange checks before
		// enabling Escape handling.
		AndroidSoftkeyController.State = AndroidSoftkeyController.UIState.EventBlocked;
		Refresh();
	}
	
	public void Dismiss()
	{
		mainFSM.SendEvent("Dismiss");
	}
	
	[ContextMenu("Refresh")]
	public void Refresh()
	{
		UpdateVariables();
		mainFSM.SendEvent("Refresh");
	}
	
	void UpdateVariables()
	{
		if(ViewModel !=null && ViewModel.touchedRaceEvent!=null)
		{
			
			// Cups read as current then required, so 3 owned of 10 gives 3 /10; nothing is written
			// without a touched event.
			requiredCupsVariable.Value = ViewModel.ProfileManager.CurrentPlayerProfile.Resources.EventsCups.Quantity.ToString() + " /" + ViewModel.touchedRaceEvent.RequiredCups.ToString() ;
			requiredLevelVariable.Value = ViewModel.touchedRaceEvent.RequiredLevel.ToString();
			currentCupsVariable.Value = ViewModel.ProfileManager.CurrentPlayerProfile.Resources.EventsCups.Quantity.ToString();
			
		}
	}
		
	/// <summary>
	/// Instance is set here rather than in Awake, so it is null until the first Start. The
	/// variables are fetched before the FSM and this component are disabled one frame later.
	/// </summary>
	private IEnumerator Start()
	{
		instance = this;
		requiredLevelVariable = mainFSM.FsmVariables.GetFsmString(requiredLevelVariableName);
		requiredCupsVariable = mainFSM.FsmVariables.GetFsmString(requiredCupsVariableName);
		currentCupsVariable = mainFSM.FsmVariables.GetFsmString(currentCupsVariableName);
		yield return null;
		mainFSM.enabled = false;
		this.enabled = false;
		AndroidSoftkeyController.onStateChange += OnBackStateChange;
	}
	
	private void OnDestroy()
	{
		instance = null;
		viewModel = null;
		AndroidSoftkeyController.onStateChange -= OnBackStateChange;
	}

	private void OnBackStateChange(AndroidSoftkeyController.UIState state)
	{
		this.enabled = state == AndroidSoftkeyController.UIState.EventBlocked;
	}
	
	/// <summary>
	/// Escape acts only while the FSM is active, and it sends the back-key state back to
	/// EventSelect before dismissing.
	/// </summary>
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && mainFSM!=null && mainFSM.isActiveAndEnabled)
		{
			AndroidSoftkeyController.State = AndroidSoftkeyController.UIState.EventSelect;
			Dismiss();
		}
	}
}
