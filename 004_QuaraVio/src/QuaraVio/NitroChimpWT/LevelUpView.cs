/*
 * Shows a level-up panel half a second after a UserLevelUpEvent and closes it on request. Start
 * subscribes to the level-up and race-restart events, and OnDestroy removes both subscriptions.
 * Dismissing closes the panel and its integration and asks the shared game HUD to resume its
 * experience reward display after continueAddExperienceAnimDelay. A race restart or destruction
 * stops any pending timers, so a queued bring-in cannot fire afterwards.
 */
using UnityEngine;
using QuaraVio.Core;
using QuaraVio.Contracts;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.Store;
using QuaraVio.NitroChimpWTCore.Events;

namespace QuaraVio.NitroChimpWT
{
	public class LevelUpView : UI.BaseView 
	{
		[SerializeField]
		private GameHudViewModel viewModel;
		public LevelUpIntegration levelUpIntegration;

		[SerializeField]
		private UIPanel levelUpPanel;
		
		[SerializeField]
		private Core.Effects.VisualEffectBase starVisualEffect;

		[SerializeField]
		private float dismissPanelDelay;

		[SerializeField]
		private float playVisualEffectsDelay;
		
		[SerializeField]
		private float continueAddExperienceAnimDelay;

		private TimeEvent dismissPanelEvent;
		private TimeEvent bringPanelEvent;
		private TimeEvent playVisualEffectsEvent;

		private GameHudViewModel gameHudViewModel;

		/// <summary>
		/// Reads the shared GameHudViewModel.Instance on every access; no field is consulted.
		/// </summary>
		public GameHudViewModel GameHudViewModel 
		{
			get 
			{
				return GameHudViewModel.Instance;
			}
		}

		public void BringInLevelUpPanel()
		{
			if(levelUpPanel != null)
			{
				// BringInPanelDelayed runs after a fixed 0.5 seconds. The handle is kept so
				// ResetTimeEvents can cancel the bring-in if the race restarts or the view is
				// destroyed first.
				bringPanelEvent = C2gs.Timer.ScheduleTimeEvent(BringInPanelDelayed, 0.5f);
			}
			else
			{
				if(Debug.isDebugBuild || Application.isEditor)
				{
                    C2gs.LogWarning("LevelUpView: Level up panel or panel manager are null");
				}
			}
		}
		
		public void DismissLevelUpPanel()
		{
			C2gs.Timer.StopTimeEvent(dismissPanelEvent);
			
			if(levelUpPanel != null) 
			{
				levelUpPanel.Dismiss();
			}

			if (GameHudViewModel != null)
			{
				// Hands over continueAddExperienceAnimDelay so the HUD resumes the experience
				// reward display that much later.
				GameHudViewModel.ShowAddExperienceRewardDelayed(continueAddExperienceAnimDelay);
			}

			if (levelUpIntegration != null)
			{
				levelUpIntegration.Dismiss();
			}
		}
		
		protected override void OnDestroy()
		{
			// When the base view reports itself disposed, this cleanup is skipped. Otherwise both
			// handlers added in Start are removed, so the aggregator stops calling into this
			// destroyed object.
			if (!IsDisposed)
			{
				C2gs.EventAggregator.GetEvent<UserLevelUpEvent>().Unsubscribe(BringInLevelUpPanel);
				C2gs.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(ResetTimeEvents);
				ResetTimeEvents();
			}
			
			base.OnDestroy();
		}

		/// <summary>
		/// Stops each timer that still has a handle and then nulls the handle, so a second call
		/// does nothing. It runs as the RaceRestartEvent handler and from OnDestroy.
		/// </summary>
		void ResetTimeEvents()
		{
			if (dismissPanelEvent != null)
			{
				C2gs.Timer.StopTimeEvent(dismissPanelEvent);
				dismissPanelEvent = null;
			}

			if (bringPanelEvent != null)
			{
				C2gs.Timer.StopTimeEvent(bringPanelEvent);
				bringPanelEvent = null;
			}

			if (playVisualEffectsEvent != null)
			{
				C2gs.Timer.StopTimeEvent(playVisualEffectsEvent);
				playVisualEffectsEvent = null;
			}
		}

		void Start()
		{
			C2gs.EventAggregator.GetEvent<UserLevelUpEvent>().Subscribe(BringInLevelUpPanel);
			C2gs.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(ResetTimeEvents);
		}
		
		public void BringInPanelDelayed()
		{
			if (levelUpIntegration != null)
			{
				levelUpIntegration.BringIn();
			}

			if (levelUpPanel != null)
			{
				levelUpPanel.BringIn();
			}
		}
		
		public void PlayVisualEffects()
		{
			if (starVisualEffect != null)
			{							
				starVisualEffect.PlayIntro();
			}
		}
	}
}
