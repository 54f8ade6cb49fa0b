/*
 * Drives the race background music from race events. The music is muted and stopped until
 * RaceStartEvent, plays clip 0 on start, fades out after RaceFinishedEvent and stops again on
 * restart. On start it also subscribes to the player vehicle's crash and crash-restore events. A
 * crash lowers the master pitch a step per frame in Update, and a restore sets it back to 1. Audio
 * calls are skipped when no AudioManager is assigned.
 */
using QuaraVio.Core;
using QuaraVio.Core.Audio;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
    [AddComponentMenu("NitroChimpWT/Logic/Race BGM Controller")]
    public class RaceBGMController : BaseBehaviour
    {
        [SerializeField]
        private AudioManager audioManager;

        /// <summary>
        /// Rate per second at which the fade counter runs from 1 to 0 after the finish; at 0.5 the
        /// fade takes about two seconds before all clips stop.
        /// </summary>
        [Range(0, 1f)]
        [SerializeField]
        private float fadeSpeed = 1f;

        /// <summary>
        /// Rate per second at which crashPitchValue falls from 1 to 0 after a crash; the same step
        /// is passed to PitchBGM as a negative value.
        /// </summary>
        [Range(0,3f)]
        [SerializeField]
        private float pitchSpeed = 1f;

        /// <summary>
        /// Counters for the current fade and pitch drop; each starts at 1 and is set back to 1 when
        /// its effect ends.
        /// </summary>
        private float fadeValue = 1f;
        private float crashPitchValue = 1f;

        private bool enableFadeOut;
        private bool enablePitch;

        private TrackController trackController;

        public TrackController TrackController
        {
            get
            {
                if (trackController == null || (trackController != null && trackController.IsDisposed))
                {
                    if (Quavarel.CanResolve<TrackController>())
                    {
                        trackController = Quavarel.Resolve<TrackController>();

                        if (trackController != null && trackController.IsDisposed)
                        {
                            trackController = null;
                        }
                    }
                    else
                    {
                        trackController = null;
                    }
                }

                return trackController;
            }
        }

        protected override void Start()
        {
            Quavarel.EventAggregator.GetEvent<PauseGameEvent>().Subscribe(OnGamePause);
            Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Subscribe(OnRaceStart);
            Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(OnRaceRestart);
            Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Subscribe(OnRaceFinish);
            ToggleBGM(false);

            base.Start();
        }

        protected override void OnDestroy()
        {
            if (!IsDisposed)
            {
                Quavarel.EventAggregator.GetEvent<PauseGameEvent>().Unsubscribe(OnGamePause);
                Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(OnRaceStart);
                Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(OnRaceRestart);
                Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(OnRaceFinish);

                // The crash subscriptions were made on the player vehicle in OnRaceStart, so they
                // are removed here only if that vehicle can still be found.
                if(TrackController != null && TrackController.PlayerVehicle != null)
                {
                    TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleCrashedEvent>().Unsubscribe(OnVehicleCrash);
                    TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent>().Unsubscribe(OnVehicleCrashRestore);
                }
            }

            base.OnDestroy();
        }

        private void Update()
        {
            if (enablePitch)
            {
                // Example: at pitchSpeed 1 and 50 frames per second, PitchBGM receives -0.02 each
                // frame for 50 frames, until the counter reaches 0.
                if (crashPitchValue > 0f)
                {
                    float fadeVal = Time.deltaTime * pitchSpeed;
                    PitchBGM(-fadeVal, false);
                    crashPitchValue -= fadeVal;
                }
            }

            // Once the fade counter reaches 0, the next frame takes the else branch, which clears
            // the fade flag and rearms the counter at 1; that branch also runs every frame when no
            // fade is active.
            if (enableFadeOut && fadeValue > 0f)
            {
                FadeOutBGM();
            }
            else
            {
                enableFadeOut = false;
                fadeValue = 1f;
            }
        }

        private void OnGamePause(bool pauseGame)
        {
            if (audioManager != null)
            {

            }
        }

        private void OnRaceStart()
        {
            // The player vehicle is looked up at race start. If none is found, only a warning is
            // logged and crash pitch changes stay off for this race, while the music still starts.
            if (TrackController != null && TrackController.PlayerVehicle != null)
            {
                TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleCrashedEvent>().Subscribe(OnVehicleCrash);
                TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent>().Subscribe(OnVehicleCrashRestore);
            }
            else
            {
                Quavarel.LogWarning("RaceBGMController: Couldn't register to player vehicle event aggregator");
            }

            ToggleBGM(true);
        }

        private void OnRaceFinish(RaceFinishedEventArguments args)
        {
            enableFadeOut = true;
        }

        private void OnRaceRestart()
        {
            // Stops and mutes the music; fadeValue is rearmed in case a finish fade was still
            // running.
            ToggleBGM(false);
            fadeValue = 1f;
        }

        private void OnVehicleCrash(CrashDetail obj)
        {
            enablePitch = true;
        }

        /// <summary>
        /// Sets the pitch back with fixedValue true, unlike the per-frame steps in Update, which
        /// pass false.
        /// </summary>
        private void OnVehicleCrashRestore(bool obj)
        {
            enablePitch = false;
            crashPitchValue = 1f;
            PitchBGM(crashPitchValue, true);
        }

        private void ToggleMuteBGM(bool mute)
        {
            if (audioManager != null)
            {
                audioManager.MasterMuteBGM(mute);
            }
        }

        /// <summary>
        /// Mute is set to the inverse of playBGM first. Starting then calls
        /// ResetDefaultVolumes(true) before playing clip 0, and stopping stops all clips.
        /// </summary>
        private void ToggleBGM(bool playBGM)
        {
            ToggleMuteBGM(!playBGM);

            if (audioManager != null)
            {
                if (playBGM)
                {
                    if (audioManager != null)
                    {
                        audioManager.ResetDefaultVolumes(true);
                    }
                    audioManager.Play(0);
                    
                }
                else
                {
                    audioManager.StopAllClips();
                }
            }
        }

        private void FadeOutBGM()
        {
            if (audioManager != null)
            {
                var value = Time.deltaTime * fadeSpeed;
                audioManager.MasterFadeSounds(-value);
                
                fadeValue -= value;

                // When the counter crosses 0, all clips are stopped; Update clears the fade on the
                // next frame.
                if(fadeValue <= 0)
                {
                    audioManager.StopAllClips();
                }
            }
        }

        private void PitchBGM(float val, bool fixedValue)
        {
            if(audioManager != null)
            {
                audioManager.MasterPitch(val, fixedValue);
            }
        }
    }
}
