/*
 * Draws a stunt-score progress bar for Style Cup races, with bronze and silver marker lines placed
 * between zero and a gold line at full height. Start listens only for race loading. OnRaceLoaded
 * then checks the track's event type. For Style Cup it subscribes to race, pause and vehicle crash
 * events, places the markers from the track's reward caps and starts polling the player's total
 * stunt score every 0.15 seconds. For any other event type it unsubscribes those race events and
 * hides itself. Show and hide work by switching this component's whole GameObject on or off.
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
    public class ProgressBarStyle : MonoBehaviour
    {
        #region Public Fields

        /// <summary>
        /// Either bar may be left unassigned; each one that is set gets the same fill and colour
        /// updates.
        /// </summary>
        public UIProgressBar progressBar;
        public Image progressBarTP;
        /// <summary>
        /// lineGold's local Y is the height of a full bar, and the silver and bronze lines are
        /// moved to fractions of it.
        /// </summary>
        public Transform lineBronze;
        public Transform lineSilver;
        public Transform lineGold;
        /// <summary>
        /// These tint the bar once the fill reaches the bronze or silver fraction of the gold cap.
        /// </summary>
        public Color colorBronze;
        public Color colorSilver;
        /// <summary>
        /// Must be assigned, because ResetProgress and ShowProgressBar use it without a null check;
        /// it turns on when the score reaches the gold cap.
        /// </summary>
        public GameObject goldenStar;

        #endregion Public Fields

        #region Private Fields

        ITrackController trackController;
        /// <summary>
        /// The last score drawn, so that polling skips the update while the score is unchanged.
        /// </summary>
        float currentScore = 0;
        /// <summary>
        /// The bronze, gold and silver caps are score thresholds read from RewardCaps when a Style
        /// Cup race loads.
        /// </summary>
        float bronzeCap;
        float goldCap;
        float silverCap;
        GameHudViewModel gameHudViewModel;
        /// <summary>
        /// The bars' colours are captured in Start so that ResetProgress can undo the bronze and
        /// silver tinting.
        /// </summary>
        Color defaultColorTP;
        Color defaultColor;

        #endregion Private Fields

        #region Properties

        /// <summary>
        /// The controller is cached, and resolved again from the container when it is null or
        /// disposed. The property returns null if none is registered or the newly resolved one is
        /// already disposed.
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
        /// The colours are captured before the first race load can call ResetProgress. The other
        /// subscriptions wait until OnRaceLoaded knows the event type.
        /// </summary>
        void Start()
        {
            if (progressBarTP != null)
            {
                defaultColorTP = progressBarTP.color;
            }
            if (progressBar != null)
            {
                defaultColor = progressBar.Color;
            }
            Quavarel.EventAggregator.GetEvent<RaceLoadedEvent>().Subscribe(OnRaceLoaded);
        }

        /// <summary>
        /// Vehicle crash handlers are removed only when a track controller can still be resolved at
        /// destroy time.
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
                // Only Style Cup tracks use this bar; every other event type takes the else
                // branch.
                if (TrackController.TrackInfo.EventType == TrackEventType.StyleCup)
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

                    // RewardCaps index 0 holds the bronze cap, index 1 silver and index 2 gold.
                    goldCap = TrackController.TrackInfo.RewardCaps[2].ScoreCap;
                    silverCap = TrackController.TrackInfo.RewardCaps[1].ScoreCap;
                    bronzeCap = TrackController.TrackInfo.RewardCaps[0].ScoreCap;

                    // Example: with gold 5000, silver 2500 and the gold line at y 200, the silver
                    // line goes to y 100.
                    float silverY = lineGold.localPosition.y * (silverCap / goldCap);
                    // With both caps 0, 0/0 gives NaN, and the line is put at 0 instead.
                    if (float.IsNaN(silverY))
                    {
                        silverY = 0;
                    }

                    lineSilver.localPosition = new Vector3(lineSilver.localPosition.x, silverY, lineSilver.localPosition.z);

                    float bronzeY = lineGold.localPosition.y * (bronzeCap / goldCap);
                    if (float.IsNaN(bronzeY))
                    {
                        bronzeY = 0;
                    }

                    lineBronze.localPosition = new Vector3(lineBronze.localPosition.x, bronzeY, lineBronze.localPosition.z);

                    // ShowProgressBar is first called after 0.15 seconds, then every 0.15 seconds.
                    InvokeRepeating("ShowProgressBar", 0.15f, 0.15f);

                    // Progress is cleared before showing, so the bar starts empty in its default
                    // colour.
                    ResetProgress();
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
        /// A restart clears the score and hides the bar until the next RaceStartEvent shows it
        /// again.
        /// </summary>
        void OnRaceRestart()
        {
            ResetProgress();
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
        /// The bar is hidden while the game is paused and shown again when it resumes.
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

        /// <summary>
        /// Only this GameObject is switched on; the marker lines and star follow only if they are
        /// its children.
        /// </summary>
        void ShowBar()
        {
            this.gameObject.SetActive(true);
        }

        void HideBar()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Sets the score, fill and colour back to their starting state and hides the golden star.
        /// </summary>
        void ResetProgress()
        {
            currentScore = 0;
            goldenStar.SetActive(false);
            if (progressBarTP != null)
            {
                progressBarTP.fillAmount = 0;
                progressBarTP.color = defaultColorTP;
            }
            if (progressBar != null)
            {
                progressBar.Value = 0;
                progressBar.Color = defaultColor;
            }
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
        /// The fill is the stunt score divided by the gold cap. Silver is tested before bronze so
        /// the higher tier wins, and a colour is never set back lower until ResetProgress runs.
        /// </summary>
        void ShowProgressBar()
        {
            if (GameHudViewModel.TricksController.PlayerTrickAction.TotalStuntScore != currentScore)
            {
                if (progressBarTP != null)
                {
                    currentScore = (GameHudViewModel.TricksController.PlayerTrickAction.TotalStuntScore);
                    // Example: a score of 3000 against a gold cap of 5000 gives a fill of 0.6.
                    // That is at least 2500/5000, so the bar turns silver.
                    progressBarTP.fillAmount = currentScore / goldCap;

                    // The star appears at a full bar, meaning the score has reached the gold cap.
                    if (progressBarTP.fillAmount >= 1)
                    {
                        goldenStar.SetActive(true);
                    }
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
                    // The same score is read again for the UIProgressBar, so both bars show the
                    // same value.
                    currentScore = (GameHudViewModel.TricksController.PlayerTrickAction.TotalStuntScore);
                    progressBar.Value = currentScore / goldCap;

                    if (progressBar.Value >= 1)
                    {
                        goldenStar.SetActive(true);
                    }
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
