/*
 * Shows trick feedback during a race. While a combo runs, it displays the combo text and the
 * running stunt score. When the combo finishes, it shows a rating, the final score and a
 * background, then hides everything after a delay. It subscribes to race and crash events through
 * the event aggregator. On race start it attaches its handlers to the tricks controller's three
 * notify delegates. A dedicated camera renders this HUD; it is turned on at race start and on
 * restore, and off on crash, finish and restart.
 */
using UnityEngine;

using QuaraVio.Core;
using QuaraVio.Core.Effects;

using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Events;

using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWT
{

	public class TricksView : MonoBehaviour 
	{
		/// <summary>
		/// Seconds between showing a finished combo and the timed HideAll call.
		/// </summary>
		private const float TRICK_FEEDBACK_DELAY = 2;

		[SerializeField]
		private SpriteText					valorationLabel;
	
		[SerializeField]
		private Camera                      tricksCamera;

		[SerializeField]
		private SpriteText					stuntComboLabel;

		[SerializeField]
		private SpriteText					stuntScoreLabel;

		[SerializeField]
		private SpriteText					finalStuntScoreLabel;

		[SerializeField]
		private GameHudViewModel			viewModel;

		[SerializeField]
		private SpriteRoot					valorationBGSprite;

		/// <summary>
		/// Each cached object is set in Awake only when its label is assigned, and the Hide methods
		/// use it as a guard.
		/// </summary>
		private GameObject                  comboLabelGameObject;
		private GameObject				    valorationLabelGameObject;
		private GameObject			        scoreLabelGameObject;
		private GameObject				    finalScoreLabelGameObject;
		
		private ITricksController			tricksController;
		
		private VisualEffectBase            valorationEffects;
		private VisualEffectBase            scoreEffects;
		private VisualEffectBase            finalScoreEffects;
        private VisualEffectBase            comboEffects;

		private TrackController             trackController;
		
		private bool raceStartFlag;

		/// <summary>
		/// Read through the view model on each access, so this is null whenever viewModel is
		/// unassigned or exposes no controller.
		/// </summary>
		private ITricksController TricksController
		{
			get{
				ITricksController ret = null;
				if(viewModel != null)
					ret = viewModel.TricksController;
				
				return ret;
			}
		}

		public TrackController TrackController
		{
			get{	
				// Re-resolves when nothing is cached or the cached controller is disposed. A null
				// or disposed result is dropped, so callers get null rather than a disposed
				// controller.
				if(trackController == null 
					|| (trackController != null && trackController.IsDisposed))
				{
					if(Quavarel.CanResolve<TrackController>())
					{
						trackController = Quavarel.Resolve<TrackController>();
						if(trackController == null || trackController.IsDisposed)
						{
							trackController = null;
						}
					}
					else
						trackController = null;
				}
				return trackController;
			}
		}
		
		private void Awake()
		{
			// Each subscription has a matching Unsubscribe with the same handler in OnDestroy.
			Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Subscribe(RaceStart);					
			Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Subscribe(RaceFinished);
			Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(RaceRestart);
            Quavarel.EventAggregator.GetEvent<VehicleCrashedEvent>().Subscribe(VehicleCrashed);
	        Quavarel.EventAggregator.GetEvent<VehicleRestoreCrashEvent>().Subscribe(RestoreVehicle);
			
			if(stuntComboLabel != null)
            {
                comboLabelGameObject = stuntComboLabel.gameObject;
                comboEffects        = comboLabelGameObject.GetComponent<VisualEffectBase>();
                // Labels are hidden at start, so nothing shows before the first trick.
                stuntComboLabel.Hide(true);
            }
			
			if(valorationLabel != null
            )
			{
                valorationLabelGameObject   = valorationLabel.gameObject;
                valorationEffects           = valorationLabelGameObject.GetComponent<VisualEffectBase>();
                valorationLabel.Hide(true);
			}
			
			if(stuntScoreLabel != null
            )
			{
				scoreLabelGameObject        = stuntScoreLabel.gameObject;
                scoreEffects                = scoreLabelGameObject.GetComponent<VisualEffectBase>();
                stuntScoreLabel.Hide(true);
			}
			
			if(finalStuntScoreLabel != null
            )
			{
				finalScoreLabelGameObject   = finalStuntScoreLabel.gameObject;
                finalScoreEffects           = finalScoreLabelGameObject.GetComponent<VisualEffectBase>();
                finalStuntScoreLabel.Hide(true);
			}
			
			if(valorationBGSprite != null)
			{
				valorationBGSprite.Hide(true);
			}
		}
		
		private void OnDestroy()
		{
			// this view is dependent on being disabled.  If by chance it somehow gets disposed
			// early, this keeps a pending invoke from running on basically disposed objects.
			CancelInvoke();
			
			Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(RaceStart);					
			Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(RaceFinished);
			Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(RaceRestart);
            Quavarel.EventAggregator.GetEvent<VehicleCrashedEvent>().Unsubscribe(VehicleCrashed);
			Quavarel.EventAggregator.GetEvent<VehicleRestoreCrashEvent>().Unsubscribe(RestoreVehicle);
			
			// Clears whatever handlers are assigned, so the tricks controller no longer calls into
			// this destroyed view.
			if(TricksController != null)
			{
				TricksController.OnNotifyScoreChanged 	 = null;
				TricksController.OnNotifyComboFinished 	 = null;
				TricksController.OnNotifyComboCancelled  = null;
			}
		}

		private void RaceStart()
		{
			// While this flag is set, RestoreVehicle can re-enable the camera; RaceRestart and
			// RaceFinished clear it.
			raceStartFlag = true;
			
			if(TricksController != null)
			{
				if(tricksCamera != null)
					tricksCamera.enabled = true;
				
				// Assignment replaces any handler already set on these delegates rather than
				// adding to it.
				TricksController.OnNotifyScoreChanged = ShowTrickInfo;
				TricksController.OnNotifyComboFinished = ShowTrickValoration;
				TricksController.OnNotifyComboCancelled = HideAll;
			}
		}

	    private void RestoreVehicle(bool obj)
	    {
            if (tricksCamera != null && raceStartFlag)
                tricksCamera.enabled = true;
	    }

		private void VehicleCrashed(CrashDetail obj)
		{
			// Only the player's crash counts, matched by instance id. This line needs
			// TrackController to resolve with a player vehicle.
			if (obj.VehicleID != TrackController.PlayerVehicle.GetInstanceID()) 
                return;

			if (tricksCamera != null)
				tricksCamera.enabled = false;
		}

		private void ShowTrickInfo()
		{	
			// Cancels a pending timed hide from an earlier finished combo, so it cannot blank the
			// new score mid-combo.
			CancelInvoke("HideAll");
			// The rating and final score from the previous combo are cleared before the running
			// values go up.
			HideValorationLabel();
			HideFinalScoreLabel();
			HideComboLabel();
			
			if(stuntComboLabel != null)
			{
				stuntComboLabel.Text = TricksController.PlayerComboString;
				stuntComboLabel.Hide(false);
                // Effects come from each label's own object in Awake, so each label needs a
                // VisualEffectBase component.
                comboEffects.PlayIntro();
			}
			
			if(stuntScoreLabel != null
			)
			{
				// "{0:N0}" adds group separators and drops decimals; for example, 12345 shows as
				// "12,345" in an English culture.
				stuntScoreLabel.Text = string.Format("{0:N0}", TricksController.PlayerTrickAction.CurrentStuntScore);
				stuntScoreLabel.Hide(false);
                scoreEffects.PlayIntro();
			}
		}
		
		private void HideComboLabel()
		{
			if(stuntComboLabel != null && comboLabelGameObject != null)
			{
				// The hide effect starts and the label is hidden in the same call.
				comboEffects.PlayEffect();
				stuntComboLabel.Hide(true);
			}
		}
		
		private void HideValorationLabel()
		{
			if(valorationLabel != null 
			&& valorationLabelGameObject != null)
			{
                valorationEffects.PlayEffect();
				valorationLabel.Hide(true);
			}
			
			if(valorationBGSprite != null)
			{
				valorationBGSprite.Hide(true);
			}
		}
		
		private void HideFinalScoreLabel()
		{
			if(finalStuntScoreLabel != null 
			&& finalScoreLabelGameObject != null)
			{
                finalScoreEffects.PlayEffect();
				finalStuntScoreLabel.Hide(true);
			}
		}
		
		private void HideScoreLabel()
		{
			if(stuntScoreLabel != null 
			&& scoreLabelGameObject != null
			)
			{
                scoreEffects.PlayEffect();
				stuntScoreLabel.Hide(true);
			}
		}
		
		private void HideComboAnimDone(EZAnimation anim)
		{
			// Hides only if still visible, so a repeated call is harmless.
			if(!stuntComboLabel.IsHidden())
				stuntComboLabel.Hide(true);
		}
		
		private void HideScoreAnimDone(EZAnimation anim)
		{
			if(!stuntScoreLabel.IsHidden())
				stuntScoreLabel.Hide(true);
		}
		
		private void HideValorationAnimDone(EZAnimation anim)
		{
			if(!valorationLabel.IsHidden())
				valorationLabel.Hide(true);
		}
		
		private void ShowTrickValoration()
		{
			// A new finished combo restarts the delay: the pending hide is cancelled and all
			// labels are cleared before the new values are shown.
			CancelInvoke("HideAll");
			HideAll();
			
			if(stuntComboLabel != null)
			{
				stuntComboLabel.Text = TricksController.PlayerComboString;
				stuntComboLabel.Hide(false);
                comboEffects.PlayIntro();
			}
			
			if(valorationLabel != null)
			{
			    // The rating text is built by the tricks controller from the same score that fills
			    // the final score label.
			    valorationLabel.Text = TricksController.UpdateComboValorationString(TricksController.PlayerTrickAction.CurrentStuntScore);
				valorationLabel.Hide(false);
                valorationEffects.PlayIntro();
			}
			
			
			if(finalStuntScoreLabel != null
			)
			{
				finalStuntScoreLabel.Text = string.Format("{0:N0}", TricksController.PlayerTrickAction.CurrentStuntScore);
				finalStuntScoreLabel.Hide(false);
                finalScoreEffects.PlayIntro();
			}
			
			if(valorationBGSprite != null)
			{
				valorationBGSprite.Hide(false);
			}
			
			// hide with a small delay
			Invoke("HideAll", TRICK_FEEDBACK_DELAY);
		}
		
		/// <summary>
		/// Runs by name through Invoke and CancelInvoke, so renaming it breaks those string calls.
		/// It is also the combo-cancelled handler.
		/// </summary>
		private void HideAll()
		{
			HideValorationLabel();
			HideFinalScoreLabel();
			HideScoreLabel();
			HideComboLabel();
		}

		private void RaceFinished(RaceFinishedEventArguments args)
		{
			// Finishing a race is handled like a restart.
			RaceRestart();
		}

		
		private void RaceRestart()
		{
			// Clearing the flag stops RestoreVehicle from turning the camera back on outside a
			// race.
			raceStartFlag = false;
			//deactivate the HUD camera

			if (tricksCamera != null)
				tricksCamera.enabled = false;

			HideAll();			
		}
		
	}
}
