/*
 * Asks the player's age once and stores it in PlayerPrefs, where the static CoppaAuthorized check
 * used by the analytics adapters reads it. Start shows the panel and, if an age is already stored,
 * moves straight on to the first scene. The age comes from a number-pad keyboard read in Update
 * and is saved by SubmitAge. LoadGame then dismisses the panel, waits dismissDelay and loads
 * firstSceneName.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Prime31;
using QuaraVio.NitroChimpWT.Utils;
using UnityEngine.UI;
using QuaraVio.Contracts.UI;
using QuaraVio.Core;

namespace QuaraVio.NitroChimpWT.Adapters.Legal
{
    public class CoppaView : MonoBehaviour
    {
        public const int MIN_COPPA_AGE = 12;
        public const string COPPA_VALIDATE_KEY = "ValidateCoppa";

        public static bool CoppaAuthorized
        {
            get
            {
                // Only ages strictly above MIN_COPPA_AGE pass: 13 is authorized, while 12 and the
                // default 0 are not.
                bool authorized = CoppaValue > MIN_COPPA_AGE;
                // Until some CoppaView has run Start in this process, every caller is authorized,
                // whatever is stored.
                if (!ranScene)
                {
                    authorized = true;
                }
                return authorized;
            }
        }

        public static int CoppaValue
        {
            get
            {
                return PlayerPrefs.GetInt(COPPA_VALIDATE_KEY, 0);
            }
        }

        /// <summary>
        /// Static, so once any CoppaView starts it stays true across scene loads for the rest of
        /// the process.
        /// </summary>
        private static bool ranScene = false;

        public string termsOfServiceUrl;

        [SerializeField]
        private string firstSceneName = "Start_v1_SCN";
        [SerializeField]
        private UIPanel panel;
        [SerializeField]
        private TextMeshProUGUI label;
        [SerializeField]
        private float dismissDelay = 0.6f;

        private string enteredAge;
        private TouchScreenKeyboard keyboard;
        private IDialogBox dialogBox;

        public IDialogBox DialogBox
        {
            get
            {
                // Resolved lazily and then kept. A disposed dialog box is dropped so that the next
                // access resolves again.
                if (dialogBox == null && Quavarel.CanResolve<IDialogBox>())
                {
                    dialogBox = Quavarel.Resolve<IDialogBox>();

                    if (dialogBox != null && dialogBox.IsDisposed)
                    {
                        dialogBox = null;
                    }
                }

                return dialogBox;
            }
        }

        public static void ResetCoppaPrefs()
        {
            PlayerPrefs.DeleteKey(COPPA_VALIDATE_KEY);
        }

        #region Button Click Callbacks

        public void SubmitAge()
        {
            int age = MIN_COPPA_AGE;
            // TryParse writes 0 to age when the text is null or not a number. The MIN_COPPA_AGE
            // start value then does not survive, and a stored 0 counts as unanswered in Start.
            int.TryParse(enteredAge, out age);

            PlayerPrefs.SetInt(COPPA_VALIDATE_KEY, age);

            StartCoroutine(LoadGame());
        }

        public void CallKeyboard()
        {
            keyboard = TouchScreenKeyboard.Open(enteredAge, TouchScreenKeyboardType.NumberPad);
        }

        public void ShowTerms()
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                EtceteraAndroid.showWebView(termsOfServiceUrl);
            }
            else
            {
                // With no connection, a dialog offers a retry; a true result calls ShowTerms again
                // and checks the connection anew. Nothing is shown when no IDialogBox can be
                // resolved.
                DialogBox?.ShowDialog("Check your Internet connection and try again", true, result =>
                    {
                        if (result)
                        {
                            ShowTerms();
                        }
                    });
            }
        }

        #endregion

        #region Unity callbacks

        private void Start()
        {
            ranScene = true;
            if (panel != null)
            {
                panel.BringIn();
            }

            // Any stored age above 0 skips the question, even one at or below MIN_COPPA_AGE. That
            // age is then used only by CoppaAuthorized.
            if (CoppaValue > 0)
            {
                StartCoroutine(LoadGame());
            }
            else if (panel != null)
            {
                panel.BringIn();
            }
        }

        void OnDestroy()
        {
            panel = null;
            dialogBox = null;
            label = null;
        }

        #endregion

        #region Private methods

        private IEnumerator LoadGame()
        {
            if (panel != null)
            {
                panel.Dismiss();
            }

            // Gives the panel dismissDelay seconds (0.6 by default) to dismiss before the scene
            // changes.
            yield return new WaitForSeconds(dismissDelay);

            if (!string.IsNullOrEmpty(firstSceneName))
            {
                 SceneManager.LoadScene(firstSceneName);
            }
        }

        #endregion

        private void Update()
        {
            if (keyboard != null && keyboard.done)
            {
                string ageString = keyboard.text;

                int length = ageString.Length;

                // Keeps at most three characters, so "1234" becomes "123".
                enteredAge = length <= 3 ? ageString : ageString.Substring(0, 3);

                Quavarel.Log($"Entered age: {enteredAge}");

                if (label != null)
                {
                    label.text = enteredAge;
                }
            }
        }
    }

}
