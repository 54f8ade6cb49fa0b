/*
 * Shows the end-of-race panel when a RaceFinishedEvent is published: it reactivates its own
 * GameObject, sends BringIn to the FSM, broadcasts LoadFinishLabel and copies the tournament flags
 * from GameHudViewModel into FSM variables. ShowRaceResults and ShowRaceRewards dismiss the panel
 * and hand off through broadcast events. The event subscription is made in Awake and kept until
 * OnDestroy, so it stays in place after the object deactivates itself in Start.
 */
using QuaraVio.NitroChimpWTCore.Events;
using UnityEngine;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWT;
using QuaraVio.Core;
using HutongGames.PlayMaker;

public class FinishRacePanelIntegration : MonoBehaviour
{
	public PlayMakerFSM mainFSM;

	// Game Variables
	FsmBool loadingTournamentVariable;
	FsmBool inTournamentVariable;

	// Variables
	const string loadingTournamentVariableName = "loadingTournament";
	const string inTournamentVariableName = "tournament";
	
	GameHudViewModel gameHudViewModel;
	/// <summary>
	/// Reads the shared Instance on each access instead of caching it, so it can be null; callers
	/// check before use.
	/// </summary>
	public GameHudViewModel GameHudViewModel
	{
		get
		{
			return GameHudViewModel.Instance;
		}
	}
	
	GameHudView gameHudView;
	public GameHudView GameHudView
	{
		get
		{
			return GameHudView.Instance;
		}
	}
	
	RaceResultsView raceResultsView;
	public RaceResultsView RaceResultsView
	{
		get
		{
			// Re-resolves when nothing is cached or the cached view is disposed. A freshly
			// resolved view that is already disposed is dropped, so the result is either a live
			// view or null.
			if ( raceResultsView == null || ( raceResultsView != null && raceResultsView.IsDisposed ))
			{
				if ( C2gs.CanResolve<RaceResultsView>() )
				{
					raceResultsView = C2gs.Resolve<RaceResultsView>();
					if ( null != raceResultsView && raceResultsView.IsDisposed )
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

	void Awake()
	{
        C2gs.EventAggregator.GetEvent<RaceFinishedEvent>().Subscribe(RaceFinished);
		// Lets RaceUIFlowIntegration show or hide this panel through the same method the event
		// handler uses.
		RaceUIFlowIntegration.finishUIToggleDelegate = ToggleHierarchy;
	}

	void OnDestroy()
	{
        C2gs.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(RaceFinished);
	}

	void Start ()
	{
    	loadingTournamentVariable = mainFSM.FsmVariables.GetFsmBool (loadingTournamentVariableName);
		inTournamentVariable = mainFSM.FsmVariables.GetFsmBool (inTournamentVariableName);
		
		ToggleHierarchy(false);
	}

    public void RaceFinished(RaceFinishedEventArguments args)
    {
        ToggleHierarchy(true);
        C2gs.Log("-->> raceFinished tournament");
        BringIn();
    }

	public void BringIn ()
    {
        C2gs.Log("-->> Bring in finish panel");
        mainFSM.SendEvent("BringIn");
        PlayMakerFSM.BroadcastEvent("LoadFinishLabel");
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

	public void ShowRaceResults()
	{
		Dismiss();

		if ( RaceResultsView != null )
		{
			C2gs.Log("-->> showRaceResults");
			GameHudViewModel.UpdateRaceResults();
            PlayMakerFSM.BroadcastEvent("LoadRaceResults");
		}
	}

	public void ShowRaceRewards()
	{
		// Results are refreshed whenever the HUD model exists, but the LoadRaceRewards broadcast
		// also needs a live results view.
		Dismiss();
		
		if ( GameHudViewModel != null )
		{
			GameHudViewModel.UpdateRaceResults();
            GameHudViewModel.ShowAddExperienceRewardDelayed(1.5f);
		}
		
		if ( RaceResultsView != null )
		{
			PlayMakerFSM.BroadcastEvent("LoadRaceRewards");
		}
	}
	
	public void Pause()
	{
		if ( GameHudView != null )
		{
			GameHudView.Pause();
		}
	}

    void ToggleHierarchy(bool val)
    {
        gameObject.SetActive(val);
    }

	public void UpdateVariables()
	{
		if ( GameHudViewModel == null )
			return;

		loadingTournamentVariable.Value = GameHudViewModel.LoadingTournament;
		inTournamentVariable.Value = GameHudViewModel.EnteredTournament;
	}
}
