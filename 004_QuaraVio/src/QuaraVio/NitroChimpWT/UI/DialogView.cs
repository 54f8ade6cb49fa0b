/*
 * Modal dialog that registers itself as the IDialogBox singleton in Awake. The ShowDialog
 * overloads store captions and button flags in properties, call Bind so child bindings show them,
 * bring in the panel and background, pause the game and keep the caller's callback. OkDialog and
 * CancelDialog hide the background, invoke the callback with true or false and unpause when
 * requested; OkDialog also sends Dismiss unless that was turned off. HideDialog closes the panel
 * manager and integration without invoking the callback. The shorter overloads take their captions
 * from Quavarel.Language.
 */
using QuaraVio.Contracts.UI;
using QuaraVio.Core;
using System;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.UI
{
    public class DialogView : BaseView, IDialogBox
    {
        #region Fields

        public MessageDialogIntegration messageDialogIntegration;

        [SerializeField]
        private GameObject background;

        [SerializeField]
        private UIPanel panel;

        [SerializeField]
        private UIPanelManager panelManager;

        private System.Action<bool> confirmAction;
        private bool disableOtherTouch;
        /// <summary>
        /// Only the ten-argument overload changes this, and the value carries over to later dialogs
        /// opened through the other overloads. After ShowDialog(..., dismissPanel: false, ...),
        /// every later OkDialog skips Dismiss until the flag is set true again.
        /// </summary>
        private bool dismissPanelAutomatically = true;
        private bool isShowing = false;
        /// <summary>
        /// Overwritten by each ShowDialog call and read when the dialog is answered.
        /// </summary>
        private bool unpauseGameOnHide;

        #endregion Fields

        #region Properties

        public string TitleLabel { get; private set; }

        public string DialogLabel { get; private set; }

        public string OkLabel { get; private set; }

        public string CancelLabel { get; private set; }

        public bool CancelButton { get; private set; }

        public bool OkButton { get; private set; }

        public bool JustOneButton { get; private set; }

        #endregion Properties

        #region Methods

        protected override void Awake()
        {
            Quavarel.RegisterSingleton<IDialogBox>(this);
            // Starts hidden. HideDialog touches only serialized references, so it can run before
            // base.Awake caches the bindings.
            this.HideDialog();

            base.Awake();
        }

        /// <summary>
        /// Cancel turns off the background only; the panel manager and integration are not
        /// dismissed here. confirmAction is kept until the next ShowDialog replaces it.
        /// </summary>
        public void CancelDialog()
        {
            if (this.background != null)
            {
                this.background.SetActive(false);
            }

            isShowing = false;

            if (confirmAction != null)
            {
                confirmAction(false);
            }

            // ShowDialog always pauses, but unpausing happens only when unpauseOnHide was true.
            // With false, the game stays paused after the dialog is answered.
            if (unpauseGameOnHide)
            {
                QuaraVio.NitroChimpWTCore.Controllers.PauseGame.Unpause();
            }
            this.disableOtherTouch = false;
            TouchEventManager(disableOtherTouch);
        }

        public void OkDialog()
        {
            if (this.background != null)
            {
                this.background.SetActive(false);
            }

            isShowing = false;

            if (confirmAction != null)
            {
                confirmAction(true);
            }

            if (unpauseGameOnHide)
            {
                QuaraVio.NitroChimpWTCore.Controllers.PauseGame.Unpause();
            }

            if (dismissPanelAutomatically)
            {
                // SendMessage calls any Dismiss method on this object's components;
                // DontRequireReceiver avoids an error when none exists.
                this.SendMessage("Dismiss", SendMessageOptions.DontRequireReceiver);
            }

            this.disableOtherTouch = false;
            TouchEventManager(disableOtherTouch);
        }

        public void HideDialog()
        {
            // isShowing is reset only in this branch; without a panel manager it keeps its
            // previous value.
            if (panelManager != null)
            {
                disableOtherTouch = false;
                panelManager.Dismiss();
                isShowing = false;
                TouchEventManager(disableOtherTouch);
            }

            if (messageDialogIntegration)
            {
                messageDialogIntegration.Dismiss();
            }

            if (this.background != null)
            {
                this.background.SetActive(false);
            }
        }

        private void TouchEventManager(bool disableEvent)
        {
        }

        public void ShowDialog(string title, string message, string okCaption, string cancelCaption, bool unpauseOnHide, System.Action<bool> confirmAction)
        {
            unpauseGameOnHide = unpauseOnHide;
            this.disableOtherTouch = true;
            if (this.panelManager != null)
            {
                this.panelManager.BringIn(panel);
            }

            if (this.background != null)
            {
                this.background.SetActive(true);
            }

            // This overload always clears the three button flags; the nine-argument overload sets
            // them from its arguments.
            this.JustOneButton = false;
            this.OkButton = false;
            this.CancelButton = false;

            this.TitleLabel = title;
            this.DialogLabel = message;
            this.OkLabel = okCaption;
            this.CancelLabel = cancelCaption;
            // Properties are set before Bind so the bindings read the new text. Binding first
            // would display the previous dialog's captions.
            this.Bind();

            isShowing = true;

            // Replaces any earlier callback without invoking it.
            this.confirmAction = confirmAction;

            QuaraVio.NitroChimpWTCore.Controllers.PauseGame.Pause();
            TouchEventManager(disableOtherTouch);

            if (messageDialogIntegration)
            {
                messageDialogIntegration.BringIn();
            }
        }

        public void ShowDialog(string title, string message, bool onlyOneButton, bool okButton, string okCaption, bool cancelButton, string cancelCaption, bool unpauseOnHide, System.Action<bool> confirmAction)
        {
            unpauseGameOnHide = unpauseOnHide;
            this.disableOtherTouch = true;
            if (this.panelManager != null)
            {
                this.panelManager.BringIn(panel);
            }

            if (this.background != null)
            {
                this.background.SetActive(true);
            }

            this.JustOneButton = onlyOneButton;
            this.OkButton = okButton;
            this.CancelButton = cancelButton;

            this.TitleLabel = title;
            this.DialogLabel = message;
            this.OkLabel = okCaption;
            this.CancelLabel = cancelCaption;
            this.Bind();

            isShowing = true;

            this.confirmAction = confirmAction;

            QuaraVio.NitroChimpWTCore.Controllers.PauseGame.Pause();
            TouchEventManager(disableOtherTouch);

            if (messageDialogIntegration)
            {
                messageDialogIntegration.BringIn();
            }
        }

        public void ShowDialog(string title, string message, bool onlyOneButton, bool okButton, string okCaption, bool cancelButton, string cancelCaption, bool unpauseOnHide, bool dismissPanel, System.Action<bool> confirmAction)
        {
            // Stored before delegating, so the value is in place when OkDialog runs.
            this.dismissPanelAutomatically = dismissPanel;
            ShowDialog(title, message, onlyOneButton, okButton, okCaption, cancelButton, cancelCaption, unpauseOnHide, confirmAction);
        }

        public void ShowDialog(string message, bool unpauseOnHide, System.Action<bool> confirmAction)
        {
            // Empty title. Captions come from Quavarel.Language with keys "OK" and "CANCEL2".
            ShowDialog(string.Empty, message, Quavarel.Language.Get("OK"), Quavarel.Language.Get("CANCEL2", "General"), unpauseOnHide, confirmAction);
        }

        public void ShowDialog(string message, bool unpauseOnHide, bool onlyOneButton, System.Action<bool> confirmAction)
        {
            // One-button mode shows OK only, with an empty cancel caption. Two-button mode uses
            // "CANCEL3", whereas the three-argument overload uses "CANCEL2".
            if (onlyOneButton)
            {
                ShowDialog(string.Empty, message, onlyOneButton, true, Quavarel.Language.Get("OK"), false, string.Empty, unpauseOnHide, confirmAction);
            }
            else
            {
                ShowDialog(string.Empty, message, Quavarel.Language.Get("OK"), Quavarel.Language.Get("CANCEL3", "General"), unpauseOnHide, confirmAction);
            }
        }

        public bool IsShowing { get { return isShowing; } }

        /// <summary>
        /// Drops the stored callback so it cannot be invoked after destruction.
        /// </summary>
        protected override void OnDestroy()
        {
            if (!IsDisposed)
            {
                this.confirmAction = null;
            }
        }

        #endregion Methods
    }
}
