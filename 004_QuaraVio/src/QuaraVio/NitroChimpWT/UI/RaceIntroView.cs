using UnityEngine;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.Core;

namespace QuaraVio.NitroChimpWT.UI
{
    /// <summary>
    /// Handles display of the pre-race information
    /// </summary>
    public class RaceIntroView : QuaraVio.Core.BaseBehaviour
    {
        #region Data Members

        /// <summary>
        /// Flag set when the race intro has been shown and cleared when the race starts
        /// </summary>
        private bool registeredShowIntro = false;

        #endregion

        #region Fields

        /// <summary>
        /// The pre-race integration.
        /// </summary>
        public PreRacePanelIntegration preRaceIntegration;

        /// <summary>
        /// The race intro view model.
        /// </summary>
        public RaceIntroViewModel raceIntroViewModel;

        #endregion

        #region Base Behavior Methods

        /// <summary>
        /// Awake this instance.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            // A restart shows the intro again. Start covers the first race, because no restart
            // event fires then.
            EventAgregatorExtensions.GetEvent<RaceRestartEvent>(Quavarel.EventAggregator).Subscribe(ShowRaceIntro);
            EventAgregatorExtensions.GetEvent<RaceFadePreCountdownEvent>(Quavarel.EventAggregator).Subscribe(HideRaceIntro);
            EventAgregatorExtensions.GetEvent<RaceStartEvent>(Quavarel.EventAggregator).Subscribe(ResetAnalyticsFlag);
        }

        /// <summary>
        /// Raises the destroy event.
        /// </summary>
        protected override void OnDestroy()
        {
            // The base teardown runs before the three handlers are unsubscribed.
            base.OnDestroy();
            EventAgregatorExtensions.GetEvent<RaceRestartEvent>(Quavarel.EventAggregator).Unsubscribe(ShowRaceIntro);
            EventAgregatorExtensions.GetEvent<RaceFadePreCountdownEvent>(Quavarel.EventAggregator).Unsubscribe(HideRaceIntro);
            // All three subscriptions made in Awake are removed here, so no handler runs on a
            // destroyed object.
            EventAgregatorExtensions.GetEvent<RaceStartEvent>(Quavarel.EventAggregator).Unsubscribe(ResetAnalyticsFlag);
        }

        /// <summary>
        /// Hides the race intro.
        /// </summary>
        private void HideRaceIntro()
        {
        }

        /// <summary>
        /// Start this instance.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            // The intro is shown once at startup; later races show it only through
            // RaceRestartEvent.
            ShowRaceIntro();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Shows the race intro.
        /// </summary>
        private void ShowRaceIntro()
        {
            // Determines if level is being played for the first time or not
            if (registeredShowIntro == false)
            {
                // Prevents this bool from triggering twice
                registeredShowIntro = true;
            }

            // Do a delayed show of the panel to give the game world a chance to initialize
            // This prevents z-depth issues on mobile devices.
            Invoke("ShowPanel", 0.5f);
        }

        /// <summary>
        /// Shows the panel.
        /// </summary>
        private void ShowPanel()
        {
            if(preRaceIntegration != null)
            {
                preRaceIntegration.BringIn();
            }
            
            if(raceIntroViewModel != null)
            {
                raceIntroViewModel.ShowPanel();
            }
        }

        /// <summary>
        /// Resets the race analytics flag.
        /// </summary>
        private void ResetAnalyticsFlag()
        {
            // The flag is cleared on race start, so the next intro is treated as a new showing.
            if (registeredShowIntro == true)
            {
                registeredShowIntro = false;
            }
        }

        #endregion
    }
}
