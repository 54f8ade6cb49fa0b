/*
 * Runs the end-of-race results screen. A race-finished event hides the background and waits
 * endRaceDelay, then DisplayInitialPanel refreshes the race results and shows the finish label.
 * After finishPanelDelay, ShowResults replaces the label with the initial results panel, rebinds,
 * shows the background and pauses the view model. The reward animations start the cup and
 * high-score effects one after another by adding up delays, then pass the total delay to the view
 * model for the experience reward. In tournaments, a timer or the player triggers a recalculated
 * results table, and a later advance loads the next event.
 */
using UnityEngine;
using System;
using QuaraVio.Core;
using QuaraVio.Core.Effects;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.Core.SocialScoring;
using QuaraVio.NitroChimpWT.UI;

namespace QuaraVio.NitroChimpWT
{
	public class RaceResultsView : BaseView
	{
		//---------------------------------------
		// Inspector fields
		//---------------------------------------
		[SerializeField] private GameHudViewModel viewModel = null;
		[SerializeField] private UIPanelManager panelManager = null;
		[SerializeField] private UIPanel initialPanel = null;
		[SerializeField] private UIPanel finishLabelPanel = null;
		[SerializeField] private GameObject background = null;

		/// <summary>
		/// Seconds the finish label stays up before ShowResults replaces it with the results panel.
		/// </summary>
		[SerializeField] private float finishPanelDelay = 3.0f;
		/// <summary>
		/// Seconds between the race-finished event and DisplayInitialPanel.
		/// </summary>
		[SerializeField] private float endRaceDelay = 0.75f; 

		[SerializeField] private VisualEffectBase bronzeCupVisualEffect = null;
		[SerializeField] private VisualEffectBase silverCupVisualEffect = null;
		[SerializeField] private VisualEffectBase goldCupVisualEffect = null;
		
		/// <summary>
		/// These all start at the same moment, after the last active cup, and they add nothing to
		/// the running delay.
		/// </summary>
		[SerializeField] private VisualEffectBase[] highScoreGameVisualEffects;
		[SerializeField] private VisualEffectBase winTextVisualEffect = null;


		[SerializeField] private VisualEffectBase tournamentBronzeCupVisualEffect = null;
		[SerializeField] private VisualEffectBase tournamentSilverCupVisualEffect = null;
		[SerializeField] private VisualEffectBase tournamentGoldCupVisualEffect = null;
		
		[SerializeField] private VisualEffectBase[] tournamentHighScoreGameVisualEffects;
		[SerializeField] private VisualEffectBase tournamentWinTextVisualEffect = null;
		
		/// <summary>
		/// Start offset for the first cup. delayWinText is both the win text's own start time and
		/// an extra offset added before the cups.
		/// </summary>
		[SerializeField] private float delayCupsIntroPlay = 0.5f;
		[SerializeField] private float delayBetweenCups = 0.5f;
		[SerializeField] private float delayWinText = 0.5f;
		/// <summary>
		/// Seconds RefreshTournamentResultsList waits before ShowCalculatedTournamentResults runs
		/// on its own.
		/// </summary>
		[SerializeField] private float showCalculatedTournamentTableDelay = 5.0f;
		
		[SerializeField] private UIScrollList resultList = null;
		
		//---------------------------------------
		// Private fields
		//---------------------------------------
		private bool totalTournamentResultsSeen = false;
		
		/// <summary>
		/// Handle to the scheduled recalculation, kept so that showing the results early, or
		/// destroying the view, can stop it.
		/// </summary>
		private TimeEvent showCalculatedTournamentTable = null;
		private LevelManager levelManager;
		private LeaderboardsManager platformLeaderboardManager;

		//---------------------------------------
		// Properties
		//---------------------------------------
		public LevelManager LevelManagerInstance
		{
			// Resolves the level manager lazily and caches it. If it can't be resolved yet, this
			// returns null and tries again on the next access.
			get
			{
				if (levelManager == null && Quavarel.CanResolve<LevelManager>())
				{
				    levelManager = Quavarel.Resolve<LevelManager>();
				}
				return levelManager;
			}
		}

		public LeaderboardsManager PlatformLeaderboardManager
		{
			get
			{
				if (platformLeaderboardManager == null && Quavarel.CanResolve<LeaderboardsManager>())
				{
					platformLeaderboardManager = Quavarel.Resolve<LeaderboardsManager>();
				}
			    return platformLeaderboardManager;
			}
		}

		protected string LeaderboardId
		{
			get
			{
				// An empty string means there is no platform leaderboard to show. A real ID is
				// returned only when a leaderboard manager exists and the current event has a
				// platform leaderboard with an Android ID.
				string leaderboardId = string.Empty;
				if (PlatformLeaderboardManager != null && LevelManagerInstance.CurrentEvent.HasPlatformLeaderboard && !string.IsNullOrEmpty(LevelManagerInstance.CurrentEvent.AndroidLeaderboardID))
			    {
			        leaderboardId = LevelManagerInstance.CurrentEvent.AndroidLeaderboardID;
			    }
			    return leaderboardId;
			}
		}
		//---------------------------------------
		// Public methods
		//---------------------------------------
		public void RaceFinished(RaceFinishedEventArguments args) 
		{
			{
				// Cancelling first means a repeated finish event restarts the wait instead of
				// queueing a second DisplayInitialPanel.
				CancelInvoke("DisplayInitialPanel");
				if (background != null)
				{
					// The background stays hidden during the delay and the finish label;
					// ShowResults turns it back on.
					background.SetActive(false);
				}
				Invoke("DisplayInitialPanel", endRaceDelay); 
			}
		}
		
		[ContextMenu("Display Panel")]
		public void DisplayInitialPanel()
		{
			if (panelManager != null && initialPanel != null)
			{
				viewModel.UpdateRaceResults();				
				
				panelManager.BringIn(finishLabelPanel);
				// ForceShowResults can cancel this pending call and run ShowResults at once.
				Invoke("ShowResults", finishPanelDelay);
					
			}
		}
		
		[ContextMenu("Animate Rewards")]
		public void AnimateRewards()
		{
			RepositionPanels();
			
			// Example with the default 0.5 delays, win text present and all cups active: win text
			// at 0.5, bronze at 1.0, silver at 1.5, gold at 2.0, and high-score effects and the
			// experience reward at 2.5.
			float totalDelay = delayCupsIntroPlay;
			
			if (winTextVisualEffect != null)
			{
				winTextVisualEffect.PlayIntro( delayWinText );
				totalDelay += delayWinText;
			}
			
			
			// Inactive cups are skipped and add no delay, so the next active cup moves up into the
			// freed slot.
			if (bronzeCupVisualEffect != null && bronzeCupVisualEffect.gameObject.activeInHierarchy )
			{
				bronzeCupVisualEffect.PlayIntro( totalDelay );
				totalDelay += delayBetweenCups;
			}			

			if (silverCupVisualEffect != null && silverCupVisualEffect.gameObject.activeInHierarchy )
			{
				silverCupVisualEffect.PlayIntro( totalDelay );
				totalDelay += delayBetweenCups;
			}			

			if (goldCupVisualEffect != null && goldCupVisualEffect.gameObject.activeInHierarchy )
			{
				goldCupVisualEffect.PlayIntro( totalDelay );
				totalDelay += delayBetweenCups;
			}			
			
			if (highScoreGameVisualEffects != null)
			{
				for (int i=0; i < highScoreGameVisualEffects.Length; ++i)
				{
					if (highScoreGameVisualEffects[i] != null && highScoreGameVisualEffects[i].gameObject.activeInHierarchy)
					{
						highScoreGameVisualEffects[i].PlayIntro( totalDelay );
					}
				}
			}
			
			if (viewModel != null)
			{
				viewModel.ShowAddExperienceRewardDelayed( totalDelay );
			}
		}

		[ContextMenu("Animate Tournament Rewards")]
		public void AnimateTournamentRewards()
		{
			// Same timing as AnimateRewards, applied to the tournament set of effects.
			RepositionPanels();
			
			float totalDelay = delayCupsIntroPlay;
			
			if (tournamentWinTextVisualEffect != null)
			{
				tournamentWinTextVisualEffect.PlayIntro( delayWinText );
				totalDelay += delayWinText;
			}
			
			
			if (tournamentBronzeCupVisualEffect != null && tournamentBronzeCupVisualEffect.gameObject.activeInHierarchy)
			{
				tournamentBronzeCupVisualEffect.PlayIntro( totalDelay );
				totalDelay += delayBetweenCups;
			}			

			if (tournamentSilverCupVisualEffect != null && tournamentSilverCupVisualEffect.gameObject.activeInHierarchy)
			{
				tournamentSilverCupVisualEffect.PlayIntro( totalDelay );
				totalDelay += delayBetweenCups;
			}			

			
			if (tournamentGoldCupVisualEffect != null && tournamentGoldCupVisualEffect.gameObject.activeInHierarchy)
			{
				tournamentGoldCupVisualEffect.PlayIntro( totalDelay );
				totalDelay += delayBetweenCups;
			}			
			
			if (tournamentHighScoreGameVisualEffects != null)
			{
				for (int i=0; i < tournamentHighScoreGameVisualEffects.Length; ++i)
				{
					if (tournamentHighScoreGameVisualEffects[i] != null && tournamentHighScoreGameVisualEffects[i].gameObject.activeInHierarchy )
					{
						tournamentHighScoreGameVisualEffects[i].PlayIntro( totalDelay );
					}
				}
			}
			
			if (viewModel != null)
			{
				viewModel.ShowAddExperienceRewardDelayed( totalDelay );
			}
		}
		
		public void RefreshTournamentResultsList()
		{
			if(viewModel != null)
			{
				viewModel.IsShowingTournamentResults = true;
				
				// This overwrites any earlier handle. The timer calls
				// ShowCalculatedTournamentResults after showCalculatedTournamentTableDelay
				// seconds.
				showCalculatedTournamentTable = Quavarel.Timer.ScheduleTimeEvent(ShowCalculatedTournamentResults, showCalculatedTournamentTableDelay);
			}
			
			
			// The rebind runs even without a view model, so the list shows current data at once
			// and again after the recalculation.
			Bind();
		}
		
		public void AdvanceInTournament()
		{
			// On the first call, the calculated table appears immediately and the pending timer is
			// stopped. Later calls, or calls after the timer has already fired, move to the next
			// event.
			if (!totalTournamentResultsSeen)
			{
				Quavarel.Log("-->> AdvanceInTournament");
		
				totalTournamentResultsSeen = true;
				ShowCalculatedTournamentResults();
			}
			else if (viewModel != null)
			{
				viewModel.LoadNextTournamentEvent();
			}
		}
		
		public void ForceShowResults()
		{
			// Cancelling the pending Invoke keeps ShowResults from running a second time when the
			// finish-panel delay ends.
			CancelInvoke("ShowResults");
			ShowResults();
		}
		
		//---------------------------------------
		// Monobehaviour methods
		//---------------------------------------
		protected override void Awake ()
		{
			base.Awake ();
			// OnDestroy undoes this registration.
			Quavarel.RegisterSingleton(this);

			// Without a panel manager and an initial panel, the view logs an error and deactivates
			// itself, so it subscribes to no events.
			if (panelManager != null && initialPanel != null)
			{
				// unsubscribe first in case they've already been subscribed.  This can happend during
				// restarts on an event that didn't know it would be finished.
				Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(RaceFinished);
				Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(RaceRestarted);
				
				Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Subscribe(RaceFinished);
				Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(RaceRestarted);
				// A level-up rebinds the bindings so the shown values pick up the change.
				Quavarel.EventAggregator.GetEvent<UserLevelUpEvent>().Subscribe(OnLevelUpAnimation);
			}
			else
			{
				Quavarel.LogError("No manager to use");
				gameObject.SetActive(false);
			}
		}
		
		[ContextMenu("Update Child Bindings")]
		protected override void UpdateChildBindings ()
		{
			base.UpdateChildBindings ();
			
			if (Bindings != null)
			{
				for(int i = 0; i < Bindings.Length; ++i)
				{
					if (!Bindings[i].ExcludeBindSettingsChange)
					{
						Bindings[i].UpdateRate = 0;
					}
				}
			}
		}
		
		protected override void OnDestroy ()
		{
			CancelInvoke("DisplayInitialPanel");

			StopEffects();
			
			Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(RaceFinished);
			Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(RaceRestarted);
			Quavarel.EventAggregator.GetEvent<UserLevelUpEvent>().Unsubscribe(OnLevelUpAnimation);
			
			// Stopping the timer keeps its callback from reaching a destroyed view.
			Quavarel.Timer.StopTimeEvent( showCalculatedTournamentTable );
			showCalculatedTournamentTable = null;
			
			Quavarel.UnregisterSingleton<RaceResultsView>();
		}
		
		protected override void Bind()
		{
			if(Bindings != null)
			{
				for(int i = 0; i < Bindings.Length; ++i)
				{
					// This flag is set on every binding just before it binds.
					Bindings[i].BindGameObjectInactive = true;
					Bindings[i].Bind(true);
				}
			}
			
			// Every rebind lays out the panels again, whether it comes from a level-up, the
			// tournament recalculation or ShowResults.
			RepositionPanels();
		}
		
		[ContextMenu("Close results")]
		private void CloseResults()
		{
			StopEffects();
			
			if (panelManager != null)
			{
				panelManager.BringIn(0);
			}
			
			if (background != null)
			{
				background.SetActive(false);
			}
			
			// unpause anyway, in case it wasn't unpaused during and end race sequence
			// before viewing the results.
			if (viewModel != null)
			{
				viewModel.UnPause();
			}
		}
		
		private void OnLevelUpAnimation()
		{
			Bind();
		}
		
		private void RaceRestarted()
		{
			if (PlatformLeaderboardManager != null)
			{
				// The report flag is reset before the results close, so the restarted race starts
				// with it cleared.
				PlatformLeaderboardManager.ResetReportFlag();
			}

			CloseResults();
		}
		
		private void StopEffects()
		{
			if (bronzeCupVisualEffect != null)
			{
				bronzeCupVisualEffect.StopEffect();
			}

			if (silverCupVisualEffect != null)
			{
				silverCupVisualEffect.StopEffect();
			}			

			if (goldCupVisualEffect != null)
			{
				goldCupVisualEffect.StopEffect();
			}			
			
			if (highScoreGameVisualEffects != null)
			{
				for (int i=0; i < highScoreGameVisualEffects.Length; ++i)
				{
					if (highScoreGameVisualEffects[i] != null)
					{
						highScoreGameVisualEffects[i].StopEffect();
					}
				}
			}
		}
		
		
		private void ShowCalculatedTournamentResults()
		{
			// Setting this here means AdvanceInTournament loads the next event once the timer has
			// already shown the table.
			totalTournamentResultsSeen = true;
			
			if(viewModel != null)
			{
				viewModel.RecalculateTournamentResults();
			}
			
			Bind();
			
			
			// Called from AdvanceInTournament, this cancels the still-pending scheduled call.
			// Called by the timer itself, it just clears the handle.
			Quavarel.Timer.StopTimeEvent( showCalculatedTournamentTable );
			showCalculatedTournamentTable = null;
		}
		
		private void ShowResults()
		{
			// The steps run in order: dismiss the label, bind data, show the background, pause,
			// then bring in the results panel.
			finishLabelPanel.Dismiss();

			Quavarel.Log("Update results view");
			Bind();
			
			if (background != null)
			{
				background.SetActive(true);
			}
			
			if(viewModel != null)
			{
				// Gameplay stays paused while results are up; CloseResults unpauses it.
				viewModel.Pause();
			}
			
			panelManager.BringIn(initialPanel);
		}

		public void ShowPlatformLeaderboardUI()
		{
		    if (LevelManagerInstance.CurrentEvent != null)
		    {
                Quavarel.Log(string.Format("Omega: Showing leaderboard for event {1} with ID: {0} and has Platform id: {2}",
                    (!string.IsNullOrEmpty(LevelManagerInstance.CurrentEvent.AndroidLeaderboardID) ? LevelManagerInstance.CurrentEvent.AndroidLeaderboardID : "NONE"),
                    LevelManagerInstance.CurrentEvent.Name,
                    LevelManagerInstance.CurrentEvent.HasPlatformLeaderboard));
                // LeaderboardId repeats these checks and returns empty when any of them fails.
                if (PlatformLeaderboardManager != null && LevelManagerInstance.CurrentEvent.HasPlatformLeaderboard && !string.IsNullOrEmpty(LeaderboardId))
                {
                    Quavarel.Log("Showing leadeboard ID = " + LeaderboardId);
                    PlatformLeaderboardManager.ShowLeaderboard(LeaderboardId);
                }
            }
		}
	}
}
