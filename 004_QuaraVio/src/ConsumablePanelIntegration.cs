/*
 * Drives the pre-race consumables panel through its PlayMaker state machines. Before each Refresh
 * event it copies the race name, the race type and the list of computer racers from
 * container-resolved view models into FSM variables and a RacersList. BringIn shows the panel and
 * refreshes it, and StartRace dismisses it and starts the race countdown. Start must run first: it
 * fetches the two FSM string variables that UpdateVariables writes, hands ToggleHierarchy to
 * RaceUIFlowIntegration, and hides the object. Orientation changes show or hide the racers list,
 * which stays hidden in portrait when portrait mode is enabled.
 */
using UnityEngine;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWT.Cameras;
using System.Linq;
using HutongGames.PlayMaker;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWT.UI.Store.ViewModels;

public class ConsumablePanelIntegration : MonoBehaviour 
{	
  	public PlayMakerFSM mainFSM;
	public PlayMakerFSM racersListFSM;
	public GameObject racersListPanel;
	public RacersList racersList;

	public float dismissTimer;

	public GameObject opponentsLabel;

	private const string raceNameVariableName = "raceName";
	private const string raceTypeVariableName = "RaceType";

	/// <summary>
	/// Handles into mainFSM's variables, fetched in Start; UpdateVariables writes through them, so
	/// they are only usable once Start has run.
	/// </summary>
	private FsmString raceNameVariable;
	private FsmString raceTypeVariable;
	
	
	private GameHudViewModel gameHudViewModel;
	public GameHudViewModel GameHudViewModel {
		get {
			return GameHudViewModel.Instance;
		}
	}

	private PreRaceView preRaceView;
	/// <summary>
	/// Resolved afresh on every read, so it becomes null as soon as the container can no longer
	/// resolve a PreRaceView; UpdateVariables reads it several times per call.
	/// </summary>
	public PreRaceView PreRaceView {
		get {
			if (C2gs.CanResolve<PreRaceView>()) {
				preRaceView = C2gs.Resolve<PreRaceView>();
			} else {
				preRaceView = null;
			}
			return preRaceView;
		}
	}
	
	private RaceStartCameraAnimator raceStartCameraAnimator;
	/// <summary>
	/// Keeps the cached animator until it is missing or disposed, then re-resolves; a freshly
	/// resolved instance that is already disposed is dropped, so callers see either a live animator
	/// or null.
	/// </summary>
	public RaceStartCameraAnimator RaceStartCameraAnimatior {
		get {	
			if (raceStartCameraAnimator == null || (raceStartCameraAnimator != null && raceStartCameraAnimator.IsDisposed) ) {
				if (C2gs.CanResolve<RaceStartCameraAnimator>()) {
					raceStartCameraAnimator = C2gs.Resolve<RaceStartCameraAnimator>();
					if(raceStartCameraAnimator != null)
					{
						if(raceStartCameraAnimator.IsDisposed)
						{
							raceStartCameraAnimator=null;
						}
					}
				} else {
					raceStartCameraAnimator = null;
				}	
			}
			return raceStartCameraAnimator;
		}
	}

	private RaceResultPicture raceResultPicture;
	/// <summary>
	/// Re-resolved on each read when possible, but unlike PreRaceView it keeps the last instance
	/// when resolution fails, and stays null if resolution never succeeded.
	/// </summary>
	public RaceResultPicture RacePicture {
		get {			
			if (C2gs.CanResolve<RaceResultPicture>()) {
				raceResultPicture = C2gs.Resolve<RaceResultPicture>();				
			}	
			return raceResultPicture;
		}
	}

	public void BringIn()
	{
		mainFSM.SendEvent("BringIn");
		Refresh();
	}

	public void Dismiss()
	{
		mainFSM.SendEvent("Dismiss");
	}

	/// <summary>
	/// Also callable from the Inspector context menu; variables are written before the Refresh
	/// event so the FSM reads the new values.
	/// </summary>
	[ContextMenu("Refresh")]
	public void Refresh()
	{
		if(opponentsLabel)
		{			
			//we need only one amount, and we have a list of vehicles from the start, so we will use the Amount from there
			var amount = GameHudViewModel.TrackController.TrackVehiclesCache.Count;
			// The label shows only with more than one vehicle in the track cache: a count of 2
			// shows it, while 1 or 0 hides it.
			if(amount>1)
			{
				opponentsLabel.SetActive(true);
			}
			else
			{
				opponentsLabel.SetActive(false);
			}
		}
		
		UpdateVariables();
		mainFSM.SendEvent("Refresh");
	}
	
	void UpdateVariables()
	{
		if(PreRaceView !=null && PreRaceView.raceIntroViewModel != null)
		{
			raceNameVariable.Value = PreRaceView.raceIntroViewModel.EventName;
			raceTypeVariable.Value = PreRaceView.raceIntroViewModel.RaceEvent.Name;
		}
		
		if(GameHudViewModel != null)
		{
			// One list entry per computer character; the array is rebuilt on each call, so earlier
			// entries are discarded.
			var amount = GameHudViewModel.LevelManager.LevelLoaderCache.ComputerCharacters.Length;
			racersList.racersListItem = new RacersList.RacersListItem[amount];
			
			for (int i=0; i<amount; i++)
			{
				var racerName = GameHudViewModel.LevelManager.LevelLoaderCache.ComputerCharacters[i].Name;
				var cylinders = GameHudViewModel.LevelManager.LevelLoaderCache.ComputerVehicles[i].Cylinders.ToString();
				var racerID = GameHudViewModel.LevelManager.LevelLoaderCache.ComputerCharacters[i].Id;
				var avatar = RacePicture.GetPicture(racerID);
				var customRacerName = RacePicture.GetName(racerID);
				var customRacerCilinders = cylinders;
				
				// Cylinders default to the vehicle at the same index, but a vehicle whose Id
				// equals the character Id overrides that, and the last match wins: character 0
				// with Id 7 takes vehicle 2's cylinders if vehicle 2 has Id 7.
				for(int j=0;j<GameHudViewModel.LevelManager.LevelLoaderCache.ComputerVehicles.Length;j++)
				{
					if(GameHudViewModel.LevelManager.LevelLoaderCache.ComputerVehicles[j].Id==racerID)
					{
						customRacerCilinders = GameHudViewModel.LevelManager.LevelLoaderCache.ComputerVehicles[j].Cylinders.ToString();
					}	
				}

				// A custom name from RacePicture replaces the character name only when it is
				// non-empty.
				if(!string.IsNullOrEmpty(customRacerName))
				{
										
					racerName = customRacerName;
				}
				
				racersList.racersListItem[i] = new RacersList.RacersListItem();
				racersList.racersListItem[i].racerName = racerName;
				// The cylinder count gets a cc suffix, so 4 becomes 4cc.
				racersList.racersListItem[i].cylinders = customRacerCilinders + "cc";
				racersList.racersListItem[i].racerID = racerID;
				racersList.racersListItem[i].profilePicture = avatar;
			}
			
			// In portrait with portrait mode enabled the racers list is dismissed; otherwise the
			// FSM is told the list is loaded.
			if(OrientationCheck.IsPortraitEnabled && OrientationCheck.Instance.GetCurrentDeviceOrientation() == DeviceOrientation.Portrait)
			{
				racersListFSM.SendEvent("Dismiss");
			}
			else
			{
				racersListFSM.SendEvent("RacersListLoaded");
			}
		}
	}

	private void Start()
	{
		OrientationCheck.OnOrientationChange+= UpdatePanelForCurrentOrientation;
		raceNameVariable = mainFSM.FsmVariables.GetFsmString(raceNameVariableName);
		raceTypeVariable = mainFSM.FsmVariables.GetFsmString(raceTypeVariableName);
		transform.position = new Vector3(0,100,0);
		
		// Registers ToggleHierarchy so the race UI flow can show or hide this panel, then hides it
		// until that delegate reactivates it.
		RaceUIFlowIntegration.consumableUIToggleDelegate = ToggleHierarchy;
		ToggleHierarchy(false);
	}
	
	/// <summary>
	/// Dismisses the panel, broadcasts LoadCountDown to every PlayMaker FSM, then starts the level
	/// countdown.
	/// </summary>
	public void StartRace()
	{
		Dismiss();
		PlayMakerFSM.BroadcastEvent("LoadCountDown");
		LevelManager.Instance.StartRaceCountDown();

	}
	
	public void ReportOpenAnalytic()
	{
		
	}
	
	private void ToggleHierarchy(bool val)
	{
		 this.gameObject.SetActive(val);
	}
	
	private void OnDestroy()
	{
		OrientationCheck.OnOrientationChange -= UpdatePanelForCurrentOrientation;
	}
	
	/// <summary>
	/// Does nothing when portrait mode is disabled; Portrait dismisses the racers list, and every
	/// other orientation value, including face up or face down, brings it back.
	/// </summary>
	private void UpdatePanelForCurrentOrientation(DeviceOrientation orientation)
	{
		if(!OrientationCheck.IsPortraitEnabled)
			return;
		
		if ( orientation == DeviceOrientation.Portrait )
			{
				racersListFSM.SendEvent("Dismiss");
			}
		else
			{
				racersListFSM.SendEvent("BringIn");
			}
	}
}
