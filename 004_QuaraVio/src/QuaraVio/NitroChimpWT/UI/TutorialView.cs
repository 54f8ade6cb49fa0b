/*
 * Shows and hides a tutorial overlay and pauses the game while it is visible. When a PlayMaker
 * state machine is assigned, its BringIn and Dismiss events drive the display, and the
 * finger-gesture controller is paused and unpaused along with it. Without one, the two serialized
 * panels are moved directly. The view registers itself as a singleton in Awake, so other code can
 * resolve it and call ShowPanel and HidePanel.
 */
using QuaraVio.NitroChimpWT.UI;
using QuaraVio.Core;
using UnityEngine;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.Core.Map;
using QuaraVio.Core.Map.Events;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWT.UI
{
    public class TutorialView : BaseView
    {
        public PlayMakerFSM mainFSM;
        [SerializeField]
        private UIPanel panelBackground;
        [SerializeField]
        private UIPanel panelCancelBtn;

        FingerGestureController fingerGestureController;
        /// <summary>
        /// Resolved on the first read that finds a registration, then cached. It stays null, and is
        /// looked up again on each read, until one exists.
        /// </summary>
        public FingerGestureController FingerGestureController
        {
            get
            {
                if (fingerGestureController == null && Quavarel.CanResolve<FingerGestureController>())
                {
                    fingerGestureController = Quavarel.Resolve<FingerGestureController>();
                }

                return fingerGestureController;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            Quavarel.RegisterSingleton<TutorialView>(this);
        }

        public void ShowPanel()
        {
            // This is a Unity object test, so an unassigned or destroyed state machine counts as
            // false and the plain panels are used instead.
            if (mainFSM)
            {
                mainFSM.SendEvent("BringIn");
                if (this.FingerGestureController != null)
                {
                    this.FingerGestureController.Pause(true);
                }
            }
            else
            {
                panelBackground.BringIn();
                panelCancelBtn.BringIn();
            }

            PauseGame.Pause();
        }

        public void HidePanel()
        {
            if (mainFSM)
            {
                mainFSM.SendEvent("Dismiss");
                if (this.FingerGestureController != null)
                {
                    this.FingerGestureController.Unpause();
                }
            }
            else
            {
                panelBackground.Dismiss();
                panelCancelBtn.Dismiss();
            }

            // Besides unpausing the game, hiding closes any Android inline web view and publishes
            // StopMapFlowEvent with false.
            PauseGame.Unpause();
            Prime31.EtceteraAndroid.inlineWebViewClose();
            this.EventAggregator.GetEvent<StopMapFlowEvent>().Publish(false);
        }
    }
}
