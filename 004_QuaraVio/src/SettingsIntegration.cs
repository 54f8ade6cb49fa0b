/*
 * Connects the settings view model and device details to a PlayMaker settings panel, and handles
 * the panel's link buttons. Start caches the FSM variables by name and disables the component.
 * OnBackStateChange then enables it only while the Android softkey state is Settings, so Update's
 * Escape handling works only on this screen. BringIn enables the FSM, pauses finger gestures and
 * refreshes. Refresh sets the Settings state, copies values into the FSM variables and sends
 * Refresh. Dismiss restores the previous state, unpauses gestures and sends Dismiss. A Facebook
 * login also triggers Refresh. Link buttons first check reachability, then either open a Prime31
 * web view or show a network error dialog. Rate-us first downloads the address it should open.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWT.UI.Settings.ViewModels;
using QuaraVio.NitroChimpWT.Adapters.Components.Commons;
using QuaraVio.Core;
using QuaraVio.Core.Facebook.Events;
using QuaraVio.Contracts.UI;
using QuaraVio.NitroChimpWTCore;

public class SettingsIntegration : MonoBehaviour
{
    public PlayMakerFSM mainFSM;
    public SettingsViewModel settingsViewModel;

    /// <summary>
    /// These strings must match variable names in mainFSM, because Start looks up each variable by
    /// name.
    /// </summary>
    private static string faceBook = "EnableFb";
    private static string lenguageLabelEnglish = "lenguageLabel_English";
    private static string lenguageLabelSpanish = "lenguageLabel_Spanish";
    private static string lenguageLabelPortuguese = "lenguageLabel_Portuguese";
    private static string music = "EnableMusic";
    private static string sound = "EnableSoundFx";
    private static string suportLabelVar = "suportLabel";
    private static string versionLabelVar = "versionLabel";
    private static string aboutTextVariableName = "aboutText";

    private static string balanceVersionVariableName = "balanceVersion";
    private static string deviceNameVariableName = "deviceName";
    private static string deltadnaIdVariableName = "deltadnaId";

    /// <summary>
    /// The body of this download is used as the rate-us address.
    /// </summary>
    private string serverUrl = "https://storage.example/files/RateUsUrl_android.txt";
    /// <summary>
    /// This is set by UpdateVariables from the selected language and stays null until a refresh
    /// finds a language flag set.
    /// </summary>
    private string moreUrl;
    private string rateUsUrl = string.Empty;

    private IDialogBox dialogBox;
    public IDialogBox DialogBox
    {
        get
        {
            if (dialogBox == null && QuaraVio.Core.Quavarel.CanResolve<IDialogBox>())
            {
                dialogBox = QuaraVio.Core.Quavarel.Resolve<IDialogBox>();
            }

            return dialogBox;
        }
    }

    [SerializeField]
    private string creditsUrl;
    [SerializeField]
    private string aboutUrl;
    private FsmString aboutTextVariable;
    private FsmBool enableFb;
    private FsmBool enableMusic;
    private FsmBool enableSoundFx;
    private FsmBool lenguageEnglish;
    private FsmBool lenguageSpanish;
    private FsmBool lenguaguePortuguese;
    private FsmString suportLabel;
    private FsmString versionLabel;
    private FsmString balanceVerLabel;
    private FsmString deviceNameLabel;
    private FsmString deltadnaIdLabel;

    private FingerGestureController fingerGestureController;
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

    void Awake()
    {
        // This subscribes in Awake, so a login can call Refresh before Start has cached the FSM
        // variables. The null checks in UpdateVariables cover that case.
        Quavarel.EventAggregator.GetEvent<FacebookLoginEvent>().Subscribe(OnFacebookLogin);
    }

    void Start()
    {
        enableFb = mainFSM.FsmVariables.GetFsmBool(faceBook);
        enableMusic = mainFSM.FsmVariables.GetFsmBool(music);
        enableSoundFx = mainFSM.FsmVariables.GetFsmBool(sound);
        lenguageEnglish = mainFSM.FsmVariables.GetFsmBool(lenguageLabelEnglish);
        lenguageSpanish = mainFSM.FsmVariables.GetFsmBool(lenguageLabelSpanish);
        lenguaguePortuguese = mainFSM.FsmVariables.GetFsmBool(lenguageLabelPortuguese);
        aboutTextVariable = mainFSM.FsmVariables.GetFsmString(aboutTextVariableName);

        balanceVerLabel = mainFSM.FsmVariables.GetFsmString(balanceVersionVariableName);
        deviceNameLabel = mainFSM.FsmVariables.GetFsmString(deviceNameVariableName);
        deltadnaIdLabel = mainFSM.FsmVariables.GetFsmString(deltadnaIdVariableName);

        // Update stays off until OnBackStateChange reports the Settings state.
        enabled = false;

        AndroidSoftkeyController.onStateChange += OnBackStateChange;
    }

    void OnDestroy()
    {
        Quavarel.EventAggregator.GetEvent<FacebookLoginEvent>().Unsubscribe(OnFacebookLogin);

        AndroidSoftkeyController.onStateChange -= OnBackStateChange;
    }

    private void OnFacebookLogin()
    {
        Refresh();
    }

    public void BringIn()
    {
        mainFSM.enabled = true;

        mainFSM.SendEvent("BringIn");

        if (FingerGestureController != null)
        {
            FingerGestureController.Pause(true);
        }

        Refresh();
    }

    public void Dismiss()
    {
		// The softkey state returns to PauseMenu when settings were opened from the pause panel,
		// and to Frontend otherwise.
		AndroidSoftkeyController.State = PausePanelIntegration.SelectedSettings ? AndroidSoftkeyController.UIState.PauseMenu : AndroidSoftkeyController.UIState.Frontend;

        if (FingerGestureController != null)
        {
            FingerGestureController.Unpause();
        }

        mainFSM.SendEvent("Dismiss");
    }

    [ContextMenu("Refresh")]
    public void Refresh()
    {
        // Every refresh, including one caused by a Facebook login, puts the softkey state back to
        // Settings.
        AndroidSoftkeyController.State = AndroidSoftkeyController.UIState.Settings;

        UpdateVariables();

        mainFSM.SendEvent("Refresh");
    }

    void UpdateVariables()
    {
        // Each FSM variable is null until Start has run, which is why each one is checked before
        // use.
        if (settingsViewModel != null)
        {
            if (enableFb != null)
            {
                enableFb.Value = settingsViewModel.FaceBookState;
            }

            if (enableMusic != null)
            {
                enableMusic.Value = settingsViewModel.MusicState;
            }

            if (enableSoundFx != null)
            {
                enableSoundFx.Value = settingsViewModel.SoundState;
            }

            if (lenguageEnglish != null)
            {
                lenguageEnglish.Value = settingsViewModel.GameSettings.LanguageEnglish;
            }

            if (lenguageSpanish != null)
            {
                lenguageSpanish.Value = settingsViewModel.GameSettings.LanguageSpanish;
            }

            if (lenguaguePortuguese != null)
            {
                lenguaguePortuguese.Value = settingsViewModel.GameSettings.LanguagePortuguese;
            }
        }

        if (balanceVerLabel != null && GlobalBalanceDataManager.EventDataContainer != null)
        {
            balanceVerLabel.Value = GlobalBalanceDataManager.EventDataContainer.Version;
        }

        // Device name and analytics id are filled only while empty, so later refreshes keep the
        // first value.
        if (deviceNameLabel != null && string.IsNullOrEmpty(deviceNameLabel.Value))
        {
            deviceNameLabel.Value = SystemInfo.deviceModel;
        }

        if (deltadnaIdLabel != null && string.IsNullOrEmpty(deltadnaIdLabel.Value) && DeltaDNAAdapter.Instance != null)
        {
            deltadnaIdLabel.Value = DeltaDNAAdapter.Instance.UserID;
        }

        // The language flags are checked in the order English, Spanish, Portuguese, and each match
        // overwrites moreUrl and the about text. If English and Spanish were both true, the
        // Spanish values would remain.
        if (lenguageEnglish != null && lenguageEnglish.Value)
        {
            TextAsset textAsset = Resources.Load("Text/AboutTxtEN") as TextAsset; //Gameasset
            moreUrl = "http://www.studio.example/index.php?option=com_content&view=article&id=11&Itemid=11&lang=en";
            
			if (aboutTextVariable != null)
            {
                aboutTextVariable.Value = textAsset.text; 
            }
        }

        if (lenguageSpanish != null && lenguageSpanish.Value)
        {
            TextAsset textAsset = Resources.Load("Text/AboutTxtES") as TextAsset; //Gameasset
            moreUrl = "http://www.studio.example/index.php?option=com_content&view=article&id=11&Itemid=11&lang=es";

			if (aboutTextVariable != null)
            {
                aboutTextVariable.Value = textAsset.text;
            }
        }

        if (lenguaguePortuguese != null && lenguaguePortuguese.Value)
        {
            TextAsset textAsset = Resources.Load("Text/AboutTxtPORT") as TextAsset; //Gameasset
            moreUrl = "http://www.studio.example/index.php?option=com_content&view=article&id=11&Itemid=11&lang=es";

			if (aboutTextVariable != null)
            {
                aboutTextVariable.Value = textAsset.text;
            }
        }
    }

    #region OtherOptions
    public void About()
    {
        // About, ShowCredits, MoreButton and ShowFeedback all share this pattern: open the page
        // when a network is reachable, otherwise show the error dialog.
        if (CheckForInternetConnection())
        {
            Prime31.EtceteraAndroid.showWebView(aboutUrl);
            return;
        }

        DialogNetworkError();
    }

    public void ShowCredits()
    {
        if (CheckForInternetConnection())
        {
            Prime31.EtceteraAndroid.showWebView(creditsUrl); 

            return;
        }

        DialogNetworkError();
    }

    public void MoreButton()
    {
        if (CheckForInternetConnection())
        {
            Prime31.EtceteraAndroid.showWebView(moreUrl); 

            return;
        }

        DialogNetworkError();
    }

    private void DialogNetworkError()
    {
        // The message comes from the NETWORK_ERROR key in the MessageDialogs language table.
        DialogBox.ShowDialog(Quavarel.Language.Get("NETWORK_ERROR", "MessageDialogs"), true, true, null);
    }

    public void ShowFeedback()
    {
        if (CheckForInternetConnection())
        {
            ShowWebView("https://es.surveymonkey.com/r/FGYYVTN");
            
            return;
        }

        DialogNetworkError();
    }

    public void ShowWebView(string url)
    {
        int width = (int)((Screen.width / Screen.dpi) * 7.0134f);
        int height = (int)((Screen.width / Screen.dpi) * 133.8f);
        int top = (int)((Screen.height / Screen.dpi) * 123.03f);
        Prime31.EtceteraAndroid.showWebView(url);
        
    }
    #endregion
    #region RateApp

    IEnumerator GetServerUrl()
    {
        // When no network is reachable, the download is skipped and rateUsUrl keeps its previous
        // value, which starts empty.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            WWW www = new WWW(serverUrl);

            yield return www;

            rateUsUrl = www.text;
        }
    }

    IEnumerator OpenDialog()
    {
        // Waits for the download to finish before checking the address.
        yield return StartCoroutine(GetServerUrl());

        Quavarel.Log("-->> open rate us");

        // A page is opened, and the analytic reported, only when a non-empty address was received.
        // The analytic also needs a MapHUDIntegration instance.
        if (rateUsUrl != string.Empty && rateUsUrl != null)
        {
            Application.OpenURL(rateUsUrl);


            if(MapHUDIntegration.Instance != null)
            {
                MapHUDIntegration.Instance.ReportRateUsAnalytic("Settings");
            }
        }
    }

    private void ShowConfirmationCompleted(bool confirmed)
    {
        if (confirmed)
        {
            if (rateUsUrl != string.Empty && rateUsUrl != null)
            {
                Application.OpenURL(rateUsUrl);
            }
        }
    }

    public void OpenRateUs()
    {
        if (CheckForInternetConnection())
        {
            StartCoroutine(OpenDialog());

            return;
        }

        DialogNetworkError();
    }

    void OnBackStateChange(AndroidSoftkeyController.UIState state)
    {
        // This keeps Update, and with it the Escape handling, active only on the settings screen.
        enabled = state == AndroidSoftkeyController.UIState.Settings;
    }

    void Update()
    {
        // On Android the back key arrives as Escape, so pressing back closes settings.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Dismiss();
        }
    }
    #endregion

    bool CheckForInternetConnection()
    {
        try
        {
            // Unity's reachability value shows only whether a network is available, not whether a
            // server answers. Any exception here counts as offline.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                return false;
            }

            return true;
        }
        catch
        {
            return false;
        }
    }
}
