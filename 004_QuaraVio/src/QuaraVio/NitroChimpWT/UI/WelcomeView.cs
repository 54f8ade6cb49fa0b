/*
 * Shows a modal dialog through a panel manager, fills its title, body and button captions, and
 * reports the answer through a bool callback. ShowDialog brings the panel in, publishes a
 * touch-disable event and schedules a game pause 0.3 s later. OkDialog, CancelDialog and
 * HideDialog hide the background, lift the touch block and, depending on flags, undo the pause.
 * ShowUnlockedCharacter is ShowDialog plus an extra group and a raised label, which
 * HideUnlockedCharacter puts back. The view registers itself as a singleton in Awake.
 */
using QuaraVio.Contracts.UI;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;

using UnityEngine;

namespace QuaraVio.NitroChimpWT.UI
{
    public class WelcomeView : BaseView
    {
        [SerializeField]
        UIPanelManager panelManager;
        [SerializeField]
        GameObject background;
        [SerializeField]
        UIPanel panel;
        [SerializeField]
        TextAsset textAsset;

        [SerializeField]
        GameObject unlockCharacterGroup;
        [SerializeField]
        Transform dialogLabelTransform;
        [SerializeField]
        float unlockCharacterYOffset;

        /// <summary>
        /// Local position of the dialog label, taken in Awake and written back by
        /// HideUnlockedCharacter after ShowUnlockedCharacter has moved the label.
        /// </summary>
        Vector3 defaultDialogPosition;

        public string TitleLabel { get; private set; }
        public string DialogLabel { get; private set; }
        public string OkLabel { get; private set; }
        public string CancelLabel { get; private set; }
        public bool CancelButton { get; private set; }
        public bool OkButton { get; private set; }

        bool isShowing;

        System.Action<bool> confirmAction;

        bool disableOtherTouch;
        /// <summary>
        /// Copied from unpauseOnHide in ShowDialog. OkDialog and CancelDialog cancel the pending
        /// pause and unpause only when it is true, while HideDialog always does both.
        /// </summary>
        bool unpauseGameOnHide;

        protected override void Awake()
        {
            Quavarel.RegisterSingleton<WelcomeView>(this);

            if (dialogLabelTransform != null)
            {
                // This runs before HideUnlockedCharacter below because that method writes this
                // value back into the label.
                defaultDialogPosition = dialogLabelTransform.localPosition;
            }

            HideUnlockedCharacter();

            base.Awake();
        }

        public void CancelDialog()
        {
            if (background != null)
            {
                background.SetActive(false);
            }
            if (confirmAction != null)
            {
                confirmAction(false);
            }

            if (unpauseGameOnHide)
            {
                // The pause is scheduled 0.3 s after showing, so cancelling it first stops a quick
                // answer from pausing the game again after it has been unpaused.
                CancelInvoke("PauseGameAfterTime");
                PauseGame.Unpause();
            }

            disableOtherTouch = false;
            TouchEventManager(disableOtherTouch);
        }

        public void OkDialog()
        {
            if (background != null)
            {
                background.SetActive(false);
            }

            if (confirmAction != null)
            {
                confirmAction(true);
            }

            if (unpauseGameOnHide)
            {
                CancelInvoke("PauseGameAfterTime");
                PauseGame.Unpause();
            }

            disableOtherTouch = false;
            PlayerPrefs.SetInt("ShowWelcome", 1);
            TouchEventManager(disableOtherTouch);
        }

        public void ShowUnlockedCharacter(string title, string message, string okCaption, string cancelCaption, bool unpauseOnHide, System.Action<bool> confirmAction)
        {
            if (unlockCharacterGroup != null)
            {
                unlockCharacterGroup.SetActive(true);

                if (dialogLabelTransform != null)
                {
                    // The label moves in world space by the offset on each call, so two calls
                    // without HideUnlockedCharacter in between raise it by 2 × 40 = 80 units for
                    // an offset of 40.
                    dialogLabelTransform.position = new Vector3(dialogLabelTransform.position.x, dialogLabelTransform.position.y + unlockCharacterYOffset, dialogLabelTransform.position.z);
                }

                // When the unlock group is not assigned, this method shows nothing at all.
                ShowDialog(title, message, okCaption, cancelCaption, unpauseOnHide, confirmAction);
            }
        }

        public void HideUnlockedCharacter()
        {
            if (unlockCharacterGroup != null)
            {
                unlockCharacterGroup.SetActive(false);

                if (dialogLabelTransform != null)
                {
                    dialogLabelTransform.localPosition = defaultDialogPosition;
                }
            }
        }

        public void HideDialog()
        {
            if (panelManager != null)
            {
                disableOtherTouch = false;
                panelManager.Dismiss();
                isShowing = false;
                TouchEventManager(disableOtherTouch);
            }
            if (background != null)
            {
                background.SetActive(false);
            }

            // Hiding never calls confirmAction, so a caller waiting on the callback gets no answer
            // from this path.
            PlayerPrefs.SetInt("ShowWelcome", 1);
            CancelInvoke("PauseGameAfterTime");
            PauseGame.Unpause();
        }

        void TouchEventManager(bool disableEvent)
        {
            Quavarel.EventAggregator.GetEvent<DisableTouchEvent>().Publish(disableEvent);
        }
        public void ShowDialog(string title, string message, string okCaption, string cancelCaption, bool unpauseOnHide, System.Action<bool> confirmAction)
        {
            if (panelManager != null)
            {
                unpauseGameOnHide = unpauseOnHide;
                disableOtherTouch = true;

                panelManager.BringIn(panel);

                if (background != null)
                {
                    background.SetActive(true);
                }

                OkButton = false;
                CancelButton = false;

                // An assigned text asset overrides the message argument, so every call shows the
                // same body text while it is set.
                if (textAsset != null)
                {
                    DialogLabel = textAsset.text;
                }
                else
                {
                    DialogLabel = message;
                }
                TitleLabel = title;
                OkLabel = okCaption;
                CancelLabel = cancelCaption;

                Bind();
                isShowing = true;

                this.confirmAction = confirmAction;

                // Invoke finds the method by name, so renaming PauseGameAfterTime breaks this call
                // and every CancelInvoke that uses the same string.
                Invoke("PauseGameAfterTime", 0.3f);
                TouchEventManager(disableOtherTouch);
            }
        }

        public bool IsShowing
        {
            get { return isShowing; }
        }

        void PauseGameAfterTime()
        {
            QuaraVio.NitroChimpWTCore.Controllers.PauseGame.Pause();
        }

        protected override void OnDestroy()
        {
            // Cleanup runs only while the view is not yet disposed. It drops the callback so the
            // view no longer holds it, and removes the singleton registration.
            if (!IsDisposed)
            {
                confirmAction = null;
                Quavarel.UnregisterSingleton<WelcomeView>();
            }
            base.OnDestroy();
        }
    }
}
