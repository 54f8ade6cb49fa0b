/*
 * Lets the player view and edit the profile name while the game is paused. Pause stops finger
 * gestures and the game and fills usernamePro; CallKeyboard opens the on-screen keyboard with the
 * current name, and Update copies the finished text into the current profile. Unpause saves the
 * profile before resuming the game. Awake registers the component as a Quavarel singleton so other
 * code can resolve it.
 */
using QuaraVio.Contracts;
using QuaraVio.Core;
using QuaraVio.ObmeZaWT;
using QuaraVio.ObmeZaWTCore;
using QuaraVio.ObmeZaWTCore.Controllers;
using UnityEngine;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;




namespace QuaraVio.ObmeZaWT
{
    public class UsernameViewModel : BaseBehaviour
    {
        public SpriteText username;
        public TMPro.TextMeshProUGUI usernamePro;

        private FingerGestureController fingerGestureController;
        ProfileManager profileManager;

        public UsernameViewModel() :base()
        {
        }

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

        public ProfileManager ProfileManager
        {
            get
            {
                if (profileManager == null && Quavarel.CanResolve<ProfileManager>())
                {
                    profileManager = Quavarel.Resolve<ProfileManager>();
                }
                return profileManager;
            }
        }
        protected override void Awake()
        {
            base.Awake();

            Quavarel.RegisterSingleton(this);

        }

        public void Pause()
        {
            if (FingerGestureController != null)
            {
                Quavarel.Log("-->> pause");
                FingerGestureController.Pause(true);
            }

            PauseGame.Pause();
            

            // GetInt returns 0 for a missing key, so the label is filled only after "ShowUsername"
            // has been set to 1.
            if (PlayerPrefs.GetInt("ShowUsername") == 1)
            {
                usernamePro.text = ProfileManager.CurrentPlayerProfile.Name;

            }

        }
        public void Unpause()
        {
            // Saving before resuming stores whatever name Update assigned while the keyboard was
            // open.
            ProfileManager.SaveCurrentPlayerProfile();

            PauseGame.Unpause();

        }

        /// <summary>
        /// Stays null until CallKeyboard runs, so Update does nothing before the keyboard has been
        /// opened.
        /// </summary>
        TouchScreenKeyboard keyboard;
        public void CallKeyboard()
        {
            keyboard = TouchScreenKeyboard.Open(ProfileManager.CurrentPlayerProfile.Name, TouchScreenKeyboardType.Default);
        }

        void Update()
        {
            if (keyboard != null)
            {
                if (keyboard.done)
                {
                    // Names are capped at 10 characters; a 13-character entry keeps its first 10,
                    // and anything of 10 or fewer is used as typed.
                    if (keyboard.text.Length > 10)
                    {
                        ProfileManager.CurrentPlayerProfile.Name = keyboard.text.Substring(0, 10);
                        Quavarel.Log("-->> keyboard text " + keyboard.text.Substring(0, 10));
                    }
                    else
                    {
                        ProfileManager.CurrentPlayerProfile.Name = keyboard.text;
                        Quavarel.Log("-->> keyboard text " + keyboard.text);
                    }
                }
            }
        }
    }
}
