/*
 * Drives the in-race HUD by turning race and vehicle events into panel, button, sound and effect
 * changes, with most displayed state held in viewModel. Awake registers the view as a singleton
 * and subscribes its handlers to the event aggregator, and OnDestroy undoes both. Update polls the
 * TrackController each frame to play a lap sound once per new lap and the full-boost effect once
 * per fill. fullTurboFlag and currentLapSound carry that per-frame state between frames. The
 * time-attack checkpoint handler is subscribed only when a TimeAttack race starts, and OnDestroy
 * unsubscribes it with the rest.
 */
using System.Collections;
using QuaraVio.Core;
using QuaraVio.Core.Audio;
using QuaraVio.Core.Effects;
using QuaraVio.NitroChimpWT.UI;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.GameInput;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

namespace QuaraVio.NitroChimpWT
{
	public class GameHudView : BaseView
	{
		/// <summary>
		/// Backing field for Instance. It is set in Awake and cleared in OnDestroy, so Instance is
		/// null before Awake and after destruction, and a later view's Awake replaces it.
		/// </summary>
		private static GameHudView instance;

		public static GameHudView Instance
		{
			get { return GameHudView.instance; }
		}

		[SerializeField]
		private VisualEffectBase addBoostEffect;
		[SerializeField]
		private GameObject attackButton;
		[SerializeField]
		private VisualEffectBase attackButtonVisualEffect;
		[SerializeField]
		private GameObject background;
		[SerializeField]
		private VisualEffectBase consumablePowerupEffect;
		[SerializeField]
		private AudioManager countdownSFX;
		[SerializeField]
		private GameObject defendButton;
		[SerializeField]
		private VisualEffectBase defendButtonVisualEffect;
		[SerializeField]
		private float hideStartCountdownUIDelay;
		[SerializeField]
		private GameObject linkGameObjects;
		[SerializeField]
		private VisualEffectBase linkVisualEffect;
		[SerializeField]
		private float eventFactDismissDelay = 1.0f;
		[SerializeField]
		private AudioManager raceFinishAudioManager;
		[SerializeField]
		private AudioManager lapSound;

		/// <summary>
		/// Last lap count that played lapSound. It starts at -1 so the first qualifying lap always
		/// differs from it.
		/// </summary>
		private int currentLapSound = -1;

		private QuaraVio.NitroChimpWT.UI.SettingsView settingsView;
		[SerializeField]
		private float showExperienceAddDelay;
		[SerializeField]
		private string soundClipNameOnLose;
		[SerializeField]
		private string soundClipNameOnWin;
		[SerializeField]
		private string soundClipNameOnStartRace;
		[SerializeField]
		private string soundClipNameOnEndRace;
		[SerializeField]
		private float spawnStartBoostButtonTime;
		[SerializeField]
		private float startBoostDisableTime;
		[SerializeField]
		private float startBoostRightTimingEnable;
		[SerializeField]
		private VisualEffectBase startPowerupEffect;
		[SerializeField]
		private UIButton steerDownButton;
		[SerializeField]
		private UIButton steerUpButton;

		private TrackController trackController;
		[SerializeField]
		private UIPanel trackHudPanel;
		[SerializeField]
		private UIPanel boostBarPanel;
		[SerializeField]
		private VisualEffectBase runningOutTimeVisualEffect;
		[SerializeField]
		public GameHudViewModel viewModel;
		[SerializeField]
		private UIProgressBar boostBar;
		[SerializeField]
		private VisualEffectBase fullBoostBarEffect;
		[SerializeField]
		private VisualEffectBase boostBarTouchFeedBackEffect;
		[SerializeField]
		private bool showTouchIcon;
		/// <summary>
		/// Set once the full-bar effect has played in Update, so the effect plays once per fill
		/// instead of every frame. SetFullBoostFlag clears it 0.5 s after a manual boost, so the
		/// next full bar plays the effect again.
		/// </summary>
		private bool fullTurboFlag;

		public bool ShowTouchIcon
		{
			get { return this.showTouchIcon; }
			set { showTouchIcon = value; }
		}


		public QuaraVio.NitroChimpWT.UI.SettingsView SettingsView
		{
			get
			{
				// Resolved lazily from the Quavarel container and cached. It stays null while no
				// SettingsView can be resolved, and the lookup is retried on the next access.
				if (this.settingsView == null && Quavarel.CanResolve<QuaraVio.NitroChimpWT.UI.SettingsView>())
				{
					this.settingsView = Quavarel.Resolve<QuaraVio.NitroChimpWT.UI.SettingsView>();
				}

				return this.settingsView;
			}
		}

		public TrackController TrackController
		{
			get
			{
				// Re-resolves when nothing is cached or the cached controller is disposed, so a
				// replaced controller is picked up. A null or disposed result is stored as null,
				// so callers such as Update see null rather than a disposed instance.
				if (this.trackController == null || (this.trackController != null && this.trackController.IsDisposed))
				{
					if (Quavarel.CanResolve<TrackController>())
					{
						this.trackController = Quavarel.Resolve<TrackController>();

						if (this.trackController == null || this.trackController.IsDisposed)
						{
							this.trackController = null;
						}
					}
					else
					{
						this.trackController = null;
					}
				}

				return this.trackController;
			}
		}

		
	    public void ActivateConsumablePowerup()
	    {
            // The view model consumes the item first. The effect is optional and is skipped when
            // unassigned.
            this.viewModel.ActivateConsumableItem();

	        if (this.consumablePowerupEffect != null)
	        {
	            this.consumablePowerupEffect.PlayEffect();
	        }
	    }

	    public void ActivateStartPowerup()
        {
			Quavarel.Log("-->> **2 activate start power up");
            this.viewModel.ActivateItem();

            if (this.startPowerupEffect != null)
            {
                this.startPowerupEffect.PlayEffect();
            }
        }

	    public void ActivateTouchStartParticles()
	    {
            if (this.startPowerupEffect != null)
            {
                this.startPowerupEffect.PlayEffect();
            }
        }

		/// <summary>
		/// Only enables turbo on the view model. The touch feedback visuals come from
		/// ManualBoostUsedEvent through BoostButtonFeedBackEffect.
		/// </summary>
		public void BoostButtonFeedBack ()
		{
			if (viewModel != null)
				viewModel.EnableTurbo();
		}

		public void BoostButtonFeedBackEffect()
		{
			// Needs both a view model and the feedback effect. Without them the flag-reset
			// coroutine is not started either, so fullTurboFlag stays as it was.
			if(viewModel != null && boostBarTouchFeedBackEffect != null)
			{
				boostBarTouchFeedBackEffect.PlayIntro();
				StartCoroutine(SetFullBoostFlag());
			}
		}

		private IEnumerator SetFullBoostFlag()
		{
			// The 0.5 s wait lets the bar drain below full before Update may replay the full-bar
			// effect.
			yield return new WaitForSeconds(0.5f);
			fullTurboFlag = false;
		}

		/// <summary>
		/// Hides the countdown and boost bar, shows the background overlay, then pauses the view
		/// model. UnPause reverses the background and view-model steps.
		/// </summary>
		public void Pause()
		{
			if (viewModel != null)
				viewModel.ShowCountdownUI = false;
			
			if (boostBarPanel != null)
				boostBarPanel.Dismiss();	

			if (this.background != null)
			{
				this.background.SetActive(true);
			}

			if (this.viewModel != null)
			{
				this.viewModel.Pause();
			}
		}

	    public void PlayStartPowerupEffects()
        {
            if (this.startPowerupEffect != null)
            {
                this.startPowerupEffect.PlayIntro();
            }
        }

		public void Restart()
		{
			if (this.viewModel != null)
			{
				this.viewModel.Restart();
			}

			// Binds again after the view model has reset, as Start, UnPause and RaceStarted do
			// after their own state changes.
			this.Bind();
		}


	    public void ShowSettings()
	    {
	        this.SettingsView.ShowPanel();
	    }

		public void Start()
		{
			this.Bind();
		}

		public void ToggleHud()
		{
			this.ToggleHud(true);
		}

		public void ToggleHud(bool tooglePause)
		{
			// Only true toggles pause through the view model. A false argument makes the call do
			// nothing.
			if (tooglePause)
			{
				this.viewModel.TogglePause();
			}
		}

		public void UnPause()
		{
			if (this.background != null)
			{
				this.background.SetActive(false);
			}


			if (this.viewModel != null)
			{
				this.viewModel.UnPause();
			}

			// If the bar is already full on resume, the full-bar effect is replayed directly,
			// without changing fullTurboFlag.
			if (boostBar != null)
			{
				if(boostBar.Value >= 1)
				{
					fullBoostBarEffect.PlayEffect();
				}
			}

			this.Bind();
		}

		#region Unity lifecycle

		protected override void Awake()
		{
			base.Awake();

			// Set before the registration and subscriptions below, so Instance is available to
			// anything they trigger.
			instance = this;

			Quavarel.RegisterSingleton<GameHudView>(this);

			if (this.steerUpButton != null)
			{
				// repeat is set before the input delegate is attached. Both steer buttons are
				// configured the same way, differing only in their delegate.
				this.steerUpButton.repeat = true;
				this.steerUpButton.SetInputDelegate(this.SteerUpButtonInputDelegate);
			}

			if (this.steerDownButton != null)
			{
				this.steerDownButton.repeat = true;
				this.steerDownButton.SetInputDelegate(this.SteerDownButtonInputDelegate);
			}

		    // subscribe to events
            Quavarel.EventAggregator.GetEvent<VehicleBoostAddedEvent>().Subscribe(this.PlayBoostAddEffect);
			// Each subscription here has a matching Unsubscribe in OnDestroy, and any new handler
			// needs both.
			Quavarel.EventAggregator.GetEvent<ManualBoostUsedEvent>().Subscribe(this.BoostButtonFeedBackEffect);
            Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Subscribe(this.RaceStarted);
            Quavarel.EventAggregator.GetEvent<RaceStartCountdownEvent>().Subscribe(this.FollowCountdown);
            Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Subscribe(this.OnRaceFinished);
            Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(this.OnRaceRestart);
            Quavarel.EventAggregator.GetEvent<VehicleCrashedEvent>().Subscribe(this.VehicleCrashed);
            Quavarel.EventAggregator.GetEvent<VehicleRestoreCrashEvent>().Subscribe(this.RestoreVehicle);               
            Quavarel.EventAggregator.GetEvent<RaceFadePreCountdownEvent>().Subscribe(this.OnRaceIntroSkipped);
            Quavarel.EventAggregator.GetEvent<EventFactAriseEvent>().Subscribe(this.OnEventFactArise);
		    Quavarel.EventAggregator.GetEvent<OvertakeUIEvent>().Subscribe(this.OvertakeUIEvent);

            // initialize the UI
            this.StopOvertake();
		}

		void Update()
		{
			if(TrackController != null)
			{
				if(TrackController.PlayerTrackVehicle != null && TrackController.TrackInfo != null)
				{
					// The sound plays only for laps 2 to TotalLaps. With TotalLaps 3, moving to
					// lap 2 plays it and stores 2, later frames on lap 2 skip it, lap 3 plays it
					// once, and a count of 4 plays nothing.
					if(TrackController.PlayerTrackVehicle.LapCount > 1 && TrackController.PlayerTrackVehicle.LapCount <= TrackController.TrackInfo.TotalLaps)
					{	
						if(TrackController.PlayerTrackVehicle.LapCount != currentLapSound)
						{
							if(lapSound != null)
								lapSound.PlayAllClips();
							currentLapSound = TrackController.PlayerTrackVehicle.LapCount;
						}

					}
				}
			}

			
			if(boostBar != null && fullBoostBarEffect != null)
			{
				// Example: the bar reaches 1, the flag is false, so the effect plays and the flag
				// becomes true. Later frames at 1 skip it until SetFullBoostFlag clears the flag.
				if(boostBar.Value >= 1 && !fullTurboFlag)
				{
					fullTurboFlag = true;
					fullBoostBarEffect.PlayEffect();
				}
			}
		}

		private void OnTimeAttackCheckpointCrossed(CheckpointPassedArguments obj)
		{
			if(viewModel != null)
			{
				// The coroutine is started by name, with TimeToAdd as its single argument.
				this.StartCoroutine("ShowAddedTime", obj.TimeToAdd);
			}
        }

	    private IEnumerator ShowAddedTime(float timeAdded)
	    {
            // Shows the added time, then resets it to 0 after eventFactDismissDelay, which
            // defaults to 1 s.
            viewModel.AddedTimeAttackTime = timeAdded;
	        yield return new WaitForSeconds(eventFactDismissDelay);
	        viewModel.AddedTimeAttackTime = 0;
	    }
        
        /// <summary>
        /// Stops any race-finish audio when the pre-countdown fade event fires.
        /// </summary>
        protected void OnRaceIntroSkipped()
        {
            if(this.raceFinishAudioManager != null)
            {
                this.raceFinishAudioManager.StopAllClips();
            }
        }

		protected override void OnDestroy()
		{
			// Teardown runs only while not disposed. It cancels the repeating running-out effect,
			// drops every subscription including the time-attack one, and stops the finish audio.
			if (!this.IsDisposed)
			{
				this.CancelInvoke("PlayTimeRunningOutVisualEffect");
				
				Quavarel.EventAggregator.GetEvent<VehicleBoostAddedEvent>().Unsubscribe(this.PlayBoostAddEffect);
                Quavarel.EventAggregator.GetEvent<ManualBoostUsedEvent>().Unsubscribe(this.BoostButtonFeedBackEffect);
				Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(this.RaceStarted);
				Quavarel.EventAggregator.GetEvent<RaceStartCountdownEvent>().Unsubscribe(this.FollowCountdown);
				Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(this.OnRaceFinished);
                Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(this.OnRaceRestart);               
                Quavarel.EventAggregator.GetEvent<VehicleCrashedEvent>().Unsubscribe(this.VehicleCrashed);
                Quavarel.EventAggregator.GetEvent<VehicleRestoreCrashEvent>().Unsubscribe(this.RestoreVehicle);               
                Quavarel.EventAggregator.GetEvent<OvertakeUIEvent>().Unsubscribe(this.OvertakeUIEvent);
                Quavarel.EventAggregator.GetEvent<EventFactAriseEvent>().Unsubscribe(this.OnEventFactArise);
			    Quavarel.EventAggregator.GetEvent<CheckpointCrossedEvent>().Unsubscribe(this.OnTimeAttackCheckpointCrossed);
                Quavarel.EventAggregator.GetEvent<RaceFadePreCountdownEvent>().Unsubscribe(this.OnRaceIntroSkipped);

                this.startPowerupEffect = null;
                
                if(this.raceFinishAudioManager != null)
                {
                    this.raceFinishAudioManager.StopAllClips();
                    this.raceFinishAudioManager = null;
                }
            }

			// The singleton is cleared and unregistered even when already disposed, before base
			// teardown runs.
			GameHudView.instance = null;
			Quavarel.UnregisterSingleton<GameHudView>();
			
			base.OnDestroy();
		}

		#endregion

		#region Event handling

		protected virtual void SteerDownButtonInputDelegate(ref POINTER_INFO pointerInfo)
		{
			// While the pointer is active the car changes lanes down. When it is released, the
			// lane change resets to none so steering stops with the touch.
			if (pointerInfo.active)
			{   
				TouchInput.ChangeLanesDown();
			}
			else
            {
                TouchInput.ChangeLanesNone();
            }
		}

		protected virtual void SteerUpButtonInputDelegate(ref POINTER_INFO pointerInfo)
		{
			if (pointerInfo.active)
			{
				// Mirror of the steer-down delegate, changing lanes up while held.
				TouchInput.ChangeLanesUp();
			}
			else
            {
                TouchInput.ChangeLanesNone();
            }
        }


		protected void VehicleCrashed(CrashDetail crashDetail)
		{
			int vehicleInstanceID = crashDetail.VehicleID;
			// Matches the crash's VehicleID against the player vehicle's Unity instance ID, with 0
			// treated as no vehicle. Only the player's crash hides the track and boost panels,
			// which RestoreVehicle brings back.
			if(TrackController != null && TrackController.PlayerVehicle != null && vehicleInstanceID != 0 && vehicleInstanceID == TrackController.PlayerVehicle.GetInstanceID())
			{
				if(trackHudPanel != null)
					trackHudPanel.Dismiss();

				if (boostBarPanel != null)
					boostBarPanel.Dismiss();
			}
		}

		#endregion

		#region Private & protected methods

		protected virtual void OnEventFactArise(EventFactArgument argument)
		{
			if (viewModel != null)
			{
				this.viewModel.RaceTimeRunningOut = argument.TimeIsRunningOut;

				if (viewModel.RaceTimeRunningOut)
				{
					// Plays the running-out effect at once and then every second. It is cancelled
					// here, in OnRaceFinished, in OnRaceRestart and in OnDestroy.
					InvokeRepeating("PlayTimeRunningOutVisualEffect", 0, 1);
				}
				else
				{
					CancelInvoke("PlayTimeRunningOutVisualEffect");
				}
			}
		}

		protected virtual void PlayTimeRunningOutVisualEffect()
		{
			if(runningOutTimeVisualEffect != null)
			{
				runningOutTimeVisualEffect.PlayIntro();
			}
		}

		/// <summary>
		/// Only plays the start-powerup intro effect.
		/// </summary>
		private void EnableStartPowerupButton()
		{
            this.PlayStartPowerupEffects();
		}

	    private void FollowCountdown()
	    {
			// The track panel stays hidden during the countdown, and RaceStarted brings it back
			// in.
			if(trackHudPanel != null)
				trackHudPanel.Dismiss();		

	        if(this.countdownSFX != null)
            {
                this.countdownSFX.PlayAllClips();
            }
	    }

        private void OnRaceFinished(RaceFinishedEventArguments args)
        {
			CancelInvoke("PlayTimeRunningOutVisualEffect");
			if(trackHudPanel != null)
				trackHudPanel.Dismiss();

			if(viewModel != null)
			{
			    // Finish sounds need both the audio manager and a rewards controller. The win or
			    // lose clip is played first, then the end-race clip.
			    if(this.raceFinishAudioManager != null && viewModel.RaceRewardsController != null)
			    {
                    if(viewModel.RaceRewardsController.IsVictory)
                    {
                        this.raceFinishAudioManager.Play(this.soundClipNameOnWin);
                    }
                    else 
                    {
                        this.raceFinishAudioManager.Play(this.soundClipNameOnLose);
                    }
                    this.raceFinishAudioManager.Play(this.soundClipNameOnEndRace);
			    }
			}
        }      

		private void OnRaceRestart()
		{
			// Unpausing first restores the background and view model before the restart sound
			// plays.
			if(viewModel.GamePaused)
			{
				UnPause();
			}
			CancelInvoke("PlayTimeRunningOutVisualEffect");

			if(trackHudPanel != null)
				trackHudPanel.Dismiss();
            
            if(this.raceFinishAudioManager != null)
            {
                this.raceFinishAudioManager.StopAllClips();
                // Clips are stopped before the start-race clip plays, so finish audio does not
                // overlap it.
                this.raceFinishAudioManager.Play(this.soundClipNameOnStartRace);
            }          
        }

        private void OvertakeUIEvent(OvertakeUIArgument overtakeUIArgument)
	    {
	        // Link events toggle the link objects and their effect and broadcast matching
	        // PlayMaker events. The attack and defence cases pick a button through StartOvertake,
	        // and StopPlayerAction hides both.
	        switch (overtakeUIArgument)
	        {
	            case OvertakeUIArgument.StartLink:
                    PlayMakerFSM.BroadcastEvent("Link");
	                if (this.linkGameObjects != null)
	                {
	                    this.linkGameObjects.SetActive(true);
	                }

	                if (this.linkVisualEffect != null)
	                {            
	                    this.linkVisualEffect.PlayIntro();
	                }
	                break;
	            case OvertakeUIArgument.StartPlayerDefenseAction:
                    this.StartOvertake(false);
	                break;
	            case OvertakeUIArgument.StartPlayerOffenceAction:
                    this.StartOvertake(true);
	                break;
                case OvertakeUIArgument.StopLink:
                    PlayMakerFSM.BroadcastEvent("DisableLink");
                    if (this.linkGameObjects != null)
                    {
                        this.linkGameObjects.SetActive(false);
                    }

                    if (this.linkVisualEffect != null)
                    {
                        this.linkVisualEffect.StopEffect();
                    }
	                break;
	            case OvertakeUIArgument.StopPlayerAction:
                    this.StopOvertake();
	                break;
	        }
	    }

	    private void PlayBoostAddEffect(BoostAddedArgument argument)
        {
			// The effect is played through the view model, and only when both the effect and the
			// view model exist.
			if (addBoostEffect != null)
			{
			    if(viewModel != null)
			    {
                    viewModel.PlayViewVisualEffect(addBoostEffect);
			    }
			}
        }

	    private void RaceStarted()
	    {
			if(countdownSFX != null)
				countdownSFX.Play(1);

			if(this.viewModel != null)
			{
                // The countdown UI is hidden after hideStartCountdownUIDelay and the view is bound
                // again.
                this.viewModel.HideCountdownUI(this.hideStartCountdownUIDelay);
                this.Bind();

                // Checkpoint time display is wired only for TimeAttack events, and OnDestroy drops
                // that subscription.
                if(this.viewModel.TrackInfo != null && viewModel.TrackInfo.EventType == TrackEventType.TimeAttack)
                {
                    Quavarel.EventAggregator.GetEvent<CheckpointCrossedEvent>().Subscribe(this.OnTimeAttackCheckpointCrossed);
                }
			}

			if(trackHudPanel != null)
				trackHudPanel.BringIn();
	    }
        
        private void RestoreVehicle(bool isInvincible)
        {
            // Only a restore with invincibility brings the panels back and re-checks the full
            // boost bar. With false, the panels stay dismissed.
            if(isInvincible)
            {
                if (trackHudPanel != null)
                    trackHudPanel.BringIn();

                if (boostBarPanel != null)
                    boostBarPanel.BringIn();
            }
			
			if(isInvincible)
			{
				if(boostBar != null)
				{
					if(boostBar.Value >= 1)
					{
						fullBoostBarEffect.PlayEffect();
					}
				}
			}
        }

		/// <summary>
		/// Shows exactly one of the attack and defend buttons, according to isAttack, and plays
		/// that button's intro effect with a 0.1 argument.
		/// </summary>
		private void StartOvertake(bool isAttack)
		{
			Quavarel.Log(string.Format("Linked vehicle start overtake is attack {0}", isAttack));
			if(defendButton != null)
			{
				defendButton.SetActive(!isAttack);
				PlayMakerFSM.BroadcastEvent("DefendOvertake");
                
			}
			if(attackButton != null)
			{
				attackButton.SetActive(isAttack);
				PlayMakerFSM.BroadcastEvent("AttackOvertake");               

            }

		    if (isAttack)
		    {
                PlayMakerFSM.BroadcastEvent("AttackOvertake"); 
                if (this.attackButtonVisualEffect != null)
		        {
		            this.attackButtonVisualEffect.PlayIntro(0.1f);
		        }
            }
            else 
            {
                PlayMakerFSM.BroadcastEvent("DefendOvertake");
                if(this.defendButtonVisualEffect != null)
		        {
		            this.defendButtonVisualEffect.PlayIntro(0.1f);
		        }
            }		    
		}

		/// <summary>
		/// Hides both overtake buttons and stops both effects. It also runs from Awake to set the
		/// initial UI.
		/// </summary>
		private void StopOvertake()
		{
			Quavarel.Log("Linked vehicle stop overtake");
            PlayMakerFSM.BroadcastEvent("DisableDefendOvertake");
			if(defendButton != null)
			{
				defendButton.SetActive(false);
			}
			if(attackButton != null)
			{
				attackButton.SetActive(false);

			}

		    if (this.attackButtonVisualEffect != null)
		    {
		        this.attackButtonVisualEffect.StopEffect();
		    }

            if (this.defendButtonVisualEffect != null)
            {
                this.defendButtonVisualEffect.StopEffect();
            }
        }
		#endregion
	}
}
