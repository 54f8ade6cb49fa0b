/*
 * Draws a countdown-time progress bar for Time Attack races. Its marker lines come from reward
 * time caps and its full height from the track's top time. Start listens only for race loading.
 * OnRaceLoaded subscribes to race, pause and crash events only when the track is Time Attack,
 * places the lines, and polls the countdown every 0.15 seconds. Show and hide switch this
 * GameObject on or off.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore.Events;

namespace QuaraVio.NitroChimpWTCore
{
    public class ProgressBarTime : MonoBehaviour
    {
        #region Public Fields

        /// <summary>
        /// Either bar may be left unassigned; each one that is set gets the same fill and colour
        /// updates.
        /// </summary>
        public UIProgressBar progressBar;
        public Image progressBarTP;

        public Transform lineBronze;
        public Transform lineSilver;
        public Transform lineGold;
        public Color colorBronze;
        public Color colorSilver;

        #endregion Public Fields

        #region Private Fields

        ITrackController trackController;
        /// <summary>
        /// The last countdown value drawn; polling redraws only when it changes.
        /// </summary>
        DateTime currentTime;
        /// <summary>
        /// Caps are in seconds. goldCap is the full-bar time, and silverCap and bronzeCap are the
        /// tint thresholds.
        /// </summary>
        float bronzeCap;
        float goldCap;
        float silverCap;
        GameHudViewModel gameHudViewModel;

        #endregion Private Fields

        #region Properties

        /// <summary>
        /// The controller is cached, and resolved again when it is null or disposed. The property
        /// returns null if none is registered or the resolved one is already disposed.
        /// </summary>
        public ITrackController TrackController
        {
            get
            {
                if (trackController == null || (trackController != null && trackController.IsDisposed))
                {
                    if (Quavarel.CanResolve<ITrackController>())
                    {
                        trackController = Quavarel.Resolve<ITrackController>();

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

        public GameHudViewModel GameHudViewModel
        {
            get
            {
                return GameHudViewModel.Instance;
            }
        }

        #endregion Properties

        #region Monobehaviour Events Handlers

        /// <summary>
        /// The other subscriptions are made in OnRaceLoaded once the event type is known.
        /// </summary>
        void Start()
        {
            Quavarel.EventAggregator.GetEvent<RaceLoadedEvent>().Subscribe(OnRaceLoaded);
        }

        /// <summary>
        /// Vehicle crash handlers are removed only when a track controller can still be resolved.
        /// </summary>
        void OnDestroy()
        {
            Quavarel.EventAggregator.GetEvent<RaceLoadedEvent>().Unsubscribe(OnRaceLoaded);
            Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(OnRaceStart);
            Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(OnRaceRestart);
            Quavarel.EventAggregator.GetEvent<PauseGameEvent>().Unsubscribe(OnPauseGame);
            Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(OnRaceFinish);

            if (TrackController != null)
            {
                TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleCrashedEvent>().Unsubscribe(OnVehicleCrashed);
                TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent>().Unsubscribe(OnVehicleCrashRestore);
            }
        }

        #endregion Monobehaviour Events Handlers

        #region Event Listeners

        void OnRaceLoaded()
        {
            if (TrackController != null)
            {
                // Only Time Attack tracks use this bar; other event types unsubscribe and hide it.
                if (TrackController.TrackInfo.EventType == TrackEventType.TimeAttack)
                {
                    Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Subscribe(OnRaceStart);
                    Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(OnRaceRestart);
                    Quavarel.EventAggregator.GetEvent<PauseGameEvent>().Subscribe(OnPauseGame);
                    Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Subscribe(OnRaceFinish);

                    if (TrackController.PlayerVehicle != null)
                    {
                        TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleCrashedEvent>().Subscribe(OnVehicleCrashed);
                        TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent>().Subscribe(OnVehicleCrashRestore);
                    }

                    // The full bar is TimeTopProgressBar. RewardCaps index 2 sets the silver
                    // threshold and index 1 sets bronze, each as minutes times 60 plus seconds.
                    goldCap = TrackController.TrackInfo.TimeTopProgressBar;
                    // Example: a TimeCap of 1:30 gives 30 + 1*60 = 90 seconds.
                    silverCap = TrackController.TrackInfo.RewardCaps[2].TimeCap.Second + ((TrackController.TrackInfo.RewardCaps[2].TimeCap.Minute) * 60);
                    bronzeCap = TrackController.TrackInfo.RewardCaps[1].TimeCap.Second + ((TrackController.TrackInfo.RewardCaps[1].TimeCap.Minute) * 60);

                    // Example: a 90 second silver cap, a 120 second top time and the gold line at
                    // y 200 put the silver line at y 150.
                    float silverY = lineGold.localPosition.y * (silverCap / goldCap);
                    lineSilver.localPosition = new Vector3(lineSilver.localPosition.x, silverY, lineSilver.localPosition.z);
                    float bronzeY = lineGold.localPosition.y * (bronzeCap / goldCap);
                    lineBronze.localPosition = new Vector3(lineBronze.localPosition.x, bronzeY, lineBronze.localPosition.z);

                    // ShowProgressBar is first called after 0.15 seconds, then every 0.15 seconds.
                    InvokeRepeating("ShowProgressBar", 0.15f, 0.15f);

                    ShowBar();
                }
                else
                {
                    Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(OnRaceStart);
                    Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(OnRaceRestart);
                    Quavarel.EventAggregator.GetEvent<PauseGameEvent>().Unsubscribe(OnPauseGame);
                    Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(OnRaceFinish);
                    HideBar();
                }
            }
        }

        void OnRaceStart()
        {
            ShowBar();
        }

        /// <summary>
        /// A restart only hides the bar; the fill and colour stay as they were.
        /// </summary>
        void OnRaceRestart()
        {
            HideBar();
        }

        void OnVehicleCrashed(CrashDetail obj)
        {
            HideBar();
        }

        void OnVehicleCrashRestore(bool obj)
        {
            ShowBar();
        }

        /// <summary>
        /// The bar is hidden while paused and shown again on resume.
        /// </summary>
        void OnPauseGame(bool ispaused)
        {
            if (ispaused)
                HideBar();
            else
                ShowBar();
        }

        void OnRaceFinish(RaceFinishedEventArguments args)
        {
            HideBar();
        }

        #endregion Event Listeners

        #region Functions

        void ShowBar()
        {
            this.gameObject.SetActive(true);
        }

        void HideBar()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Q lowers and W raises the overlay image's fill by 0.1 per key press; Unity's Image keeps
        /// fillAmount within 0 to 1.
        /// </summary>
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Q))
            {
                progressBarTP.fillAmount -= 0.1f;
            }
            else if (Input.GetKeyDown(KeyCode.W))
            {
                progressBarTP.fillAmount += 0.1f;
            }
        }

        /// <summary>
        /// The fill is the countdown's minutes, seconds and milliseconds in seconds, divided by
        /// goldCap. Silver is tested before bronze so the higher threshold wins.
        /// </summary>
        void ShowProgressBar()
        {
            if (GameHudViewModel.TrackController.CountdownTime != currentTime)
            {
                currentTime = GameHudViewModel.TrackController.CountdownTime;

                if (progressBarTP != null)
                {
                    // Example: a countdown of 0:45.500 with goldCap 120 gives 45.5 / 120, about
                    // 0.38.
                    progressBarTP.fillAmount = ((currentTime.Second + currentTime.Minute * 60 + currentTime.Millisecond / 1000.0f) / goldCap);

                    if (progressBarTP.fillAmount >= silverCap / goldCap)
                    {
                        progressBarTP.color = colorSilver;
                    }
                    else if (progressBarTP.fillAmount >= bronzeCap / goldCap)
                    {
                        progressBarTP.color = colorBronze;
                    }
                }
                if (progressBar != null)
                {
                    progressBar.Value = ((currentTime.Second + currentTime.Minute * 60 + currentTime.Millisecond / 1000.0f) / goldCap);

                    if (progressBar.Value >= silverCap / goldCap)
                    {
                        progressBar.Color = colorSilver;
                    }
                    else if (progressBar.Value >= bronzeCap / goldCap)
                    {
                        progressBar.Color = colorBronze;
                    }
                }
            }
        }

        #endregion Functions
    }
}
