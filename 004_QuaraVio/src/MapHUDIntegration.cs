/*
 * Drives the map HUD. It shows and hides the HUD FSM, offers a quit dialog on Escape while the
 * softkey state is Map, and keeps an unlocked-items badge and a static loadedStore flag that other
 * screens set when the store opens. Start also arms a rate-us prompt whose threshold rises each
 * time the player declines it. Before the dialog opens, the store link is fetched from a remote
 * text file, and the outcome is reported as a "rateUs" analytic. Services come lazily from
 * Quavarel, and the profile managers are taken from the resolved MapViewModel.
 */
using System.Collections;
using QuaraVio.Contracts.Trace;
using QuaraVio.Contracts.UI;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore.Controllers;
using DeltaDNA;
using HutongGames.PlayMaker;
using UnityEngine;
using QuaraVio.ObmeZaWTCore.Controllers;

public class MapHUDIntegration : MonoBehaviour
{
  #region Inspector variables
  
  public PlayMakerFSM mainFSM;
  public UnityEngine.GameObject feedbackButton;
  public bool enableFeedbackButton;

#endregion

#region Public static variables

	/// <summary>
	/// Viewport position of the badge, computed once in Start and shared statically.
	/// </summary>
	public static Vector3 finalPosition;

#endregion

#region Private variables

  private static MapHUDIntegration instance;

  /// <summary>
  /// Mirrors whether the softkey state is Map, and gates the Escape quit dialog.
  /// </summary>
  private bool activeBackKey;
  private string localizedQuitMessage;
  private string localizedOKCaption;
  private string localizedCancelCaption;
  private string localizedQuitTitle;
  private IDialogBox dialogBox;

  private string version;

  private MapViewModel mapViewModel;

#endregion

#region Public static variables

/// <summary>
/// BringIn clears this flag, while MapFlowIntegration.LoadBikeStore and ReportGarageLoad set it.
/// </summary>
public static bool loadedStore;

#endregion

#region Properties

public static MapHUDIntegration Instance
{
  get
  {
    return instance;
  }
}

public PromotionsController PromoControlller
{
    get
    {
        if (promoController == null)
        {
            if (Quavarel.CanResolve<PromotionsController>())
            {
                promoController = Quavarel.Resolve<PromotionsController>();
            }
        }
        return promoController;
    }
}

public MapViewModel MapViewModel
{
  get
  {
    if (mapViewModel == null)
    {
      if (Quavarel.CanResolve<MapViewModel>())
      {
        mapViewModel = Quavarel.Resolve<MapViewModel>();
      }
    }
    return mapViewModel;
  }
}

public IDialogBox DialogBox
{
  get
  {
    if (dialogBox == null)
    {
      if (Quavarel.CanResolve<IDialogBox>())
      {
        dialogBox = Quavarel.Resolve<IDialogBox>();
      }
    }
    return dialogBox;
  }
}

	private PromotionsController promoController;

	[SerializeField]
	private GameObject badgeGameObject = null;
	[SerializeField]
	private TMPro.TextMeshProUGUI unlockedCountLabel = null;
	[SerializeField]
	private Camera camera = null;
	
	private ProfileExperienceManager profileExperienceManager;
	private ProfileManager profileManager;
	
		private ProfileExperienceManager ProfileExperienceManager
		{
			get
			{
			    // Cached only once MapViewModel exposes a non-null manager; until then every
			    // access goes back through MapViewModel.
			    if (profileExperienceManager == null)
				{
					if (MapViewModel != null && MapViewModel.ProfileExperienceManager != null)
					{
						profileExperienceManager = MapViewModel.ProfileExperienceManager;
					}
				}
				return profileExperienceManager;
			}
		}

		public ProfileManager ProfileManager
		{
			get
			{
        if (profileManager == null)
				{
					if (MapViewModel != null && MapViewModel.ProfileManager != null)
					{
						profileManager = MapViewModel.ProfileManager;
					}
				}
				return profileManager;
			}
		}

#endregion

	void Awake()
	{
        if (SROptions.Current != null)
        {
            // The option is read here and again every frame in Update, so a change takes effect
            // without reloading the scene.
            enableFeedbackButton = SROptions.Current.EnableFeedbackButton;
        }

		if (badgeGameObject != null)
		{
			// The badge starts hidden until ShowUnlockedItemsBadge reports a positive count.
			badgeGameObject.SetActive(false);
		}
	}

	void OnDestroy()
	{
		AndroidSoftkeyController.onStateChange -= OnBackStateChange;
        profileExperienceManager = null;
        profileManager = null;
        // Clearing the static instance and the caches means a reloaded scene resolves fresh
        // services.
        instance = null;
        dialogBox = null;
        mapViewModel = null;
	}
	
    public static void SetLoadedStore(bool val)
    {
    	loadedStore = val;
    }
    
    public void SetLoadedStoreInstance(bool val)
    {
        SetLoadedStore(val);
    }

	#region Public methods

	public void BringIn()
	{
		mainFSM.SendEvent("ShowUI");
        // Showing the HUD means the store is no longer the active screen, so the flag is reset.
        SetLoadedStore(false);
	}

    public void ReportGarageLoad()
    {
        SetLoadedStore(true);
    }

	public void Dismiss()
	{
		mainFSM.SendEvent("Dismiss");
	}

	public void Refresh()
	{
	}

	public void ShowUnlockedItemsBadge(int unlockedCount)
    {
		if (badgeGameObject != null)
		{
			// The badge is shown only for counts above zero, but the label is updated even while
			// it is hidden.
			badgeGameObject.SetActive(unlockedCount > 0);
			
			if (unlockedCountLabel != null)
			{
				unlockedCountLabel.text = unlockedCount.ToString();
			}
		}
    }

	#endregion

	#region Mono methods

	void Update()
	{
        if (SROptions.Current != null)
        {
                enableFeedbackButton = SROptions.Current.EnableFeedbackButton;
        }

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape offers to quit only in the Map state; confirming calls Application.Quit, and
			// cancelling does nothing.
			if (activeBackKey)
			{
				DialogBox.ShowDialog(localizedQuitTitle, 
					localizedQuitMessage,
					localizedOKCaption,
					localizedCancelCaption,
					true,
                    delegate(bool result) {
						if (result)
						{
							Application.Quit();
						}
                }
				);
			}
			else
			{
				Quavarel.Log(string.Format("Omega: Current state: [{0}]", AndroidSoftkeyController.State.ToString()));	
			}
		}
	}

	/// <summary>
	/// The value the stored RateUsCount must equal to trigger the prompt: 3 by default, raised in
	/// Start after declines.
	/// </summary>
	int RateUsCount = 3;
	string serverUrl = "https://files.example/files/RateUsUrl_android.txt";
	string rateUsUrl = string.Empty;

    void Start()
    {
		// Instance is set only here, so MapHUDIntegration.Instance is null until this component's
		// Start has run.
		instance = this;
		loadedStore = false;

		// The number of declines picks the threshold: 0 or a missing key keeps 3, then 1, 2 and 3
		// declines give 5, 7 and 10. Above 3 declines the counter resets to 0, but this run keeps
		// the threshold of 3.
		if (PlayerPrefs.GetInt("CancelRateUsCount") == 1)
		{
			RateUsCount = 5;
		}
		else if (PlayerPrefs.GetInt("CancelRateUsCount") == 2)
		{
			RateUsCount = 7;
		}
		else if (PlayerPrefs.GetInt("CancelRateUsCount") == 3)
		{
			RateUsCount = 10;
		}
		else if (PlayerPrefs.GetInt("CancelRateUsCount") > 3)
		{
			PlayerPrefs.SetInt("CancelRateUsCount", 0);
		}

		TrackedBundleVersion bundle = new TrackedBundleVersion();
		version = bundle.current.version;

		// A new app version re-arms the prompt even if the player already rated.
		if (!string.Equals(version, PlayerPrefs.GetString("CurrentVersion")))
		{
			PlayerPrefs.SetString("CurrentVersion", version);
			PlayerPrefs.SetInt("AllReadyShowRateUs", 0);
		}

		// The test is exact equality: after one decline the prompt fires only when RateUsCount is
		// exactly 5, not at 6 or more.
		if (PlayerPrefs.GetInt("RateUsCount",0) == RateUsCount && PlayerPrefs.GetInt("AllReadyShowRateUs",0) == 0)
		{
			if (!PlayerPrefs.HasKey("CancelRateUsCount"))
			{
				PlayerPrefs.SetInt("CancelRateUsCount", 0);
			}

			StartCoroutine(OpenDialog());
		}

		if (badgeGameObject != null && camera != null) {
			finalPosition = camera.WorldToViewportPoint(badgeGameObject.transform.position);	
		}
		
		AndroidSoftkeyController.onStateChange += OnBackStateChange;
		AndroidSoftkeyController.State = AndroidSoftkeyController.UIState.Map;
		localizedQuitMessage = Quavarel.Language.Get("EXIT_DIALOG", "MessageDialogs");
		localizedOKCaption = Quavarel.Language.Get("YES", "General");
		localizedCancelCaption = Quavarel.Language.Get("NO", "General");
		localizedQuitTitle = Quavarel.Language.Get("EXIT_TITLE", "HUD");
    }

	IEnumerator GetServerUrl()
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			// Offline, rateUsUrl stays empty, so a later confirmation opens nothing and records
			// nothing.
			WWW serverFile = new WWW(serverUrl);
			yield return serverFile;
			rateUsUrl = serverFile.text;
		}
	}

	IEnumerator OpenDialog()
	{
		yield return StartCoroutine(GetServerUrl());
		
		Quavarel.Log("-->> open rate us");

		// The flag is checked again after the download because it may have changed while waiting.
		if (PlayerPrefs.GetInt("AllReadyShowRateUs",0) == 0)
		{
			OpenRateUsDialog();
		}
	}

	#endregion

	public void OpenRateUsDialog()
	{
		DialogBox.ShowDialog(
			Quavarel.Language.Get("RATE_US_TITLE", "MessageDialogs"),
			Quavarel.Language.Get("RATE_US_MESSAGE", "MessageDialogs"),
			Quavarel.Language.Get("OK", "General"),
			Quavarel.Language.Get("CANCEL", "General"),
			true,
			new System.Action<bool> (ShowConfirmationCompleted));
	}

	void ShowConfirmationCompleted(bool confirmed)
    {
		if (confirmed)
		{
			// A confirmation counts only when a link was fetched; with an empty link the prompt
			// stays armed.
			if (!string.IsNullOrEmpty(rateUsUrl))
			{
				PlayerPrefs.SetInt("AllReadyShowRateUs", 1);
				Application.OpenURL(rateUsUrl);
				ReportRateUsAnalytic("RatePopup");
			}
		}
		else
		{
			// Declining raises the decline count, which lifts the threshold at the next Start, and
			// restarts RateUsCount from 0.
			PlayerPrefs.SetInt("CancelRateUsCount", PlayerPrefs.GetInt("CancelRateUsCount")+1);//increment just when click NO
            PlayerPrefs.SetInt("RateUsCount", 0);
		}
	}

	public void ReportRateUsAnalytic()
	{
		ReportRateUsAnalytic(string.Empty);
	}

	public void ReportRateUsAnalytic(string uiLocation)
    {
        var eventParameters = new TraceContextParameterCollection();
        eventParameters.Add(new TraceContextParameter("clientVersion", Singleton<DDNA>.Instance.ClientVersion));
        eventParameters.Add(new TraceContextParameter("platform", ReportAnalytics.GetDDNAPlatformName()));
		// The location is added only when given; the parameterless overload sends the event
		// without it.
		if (!string.IsNullOrEmpty(uiLocation))
        {
            eventParameters.Add(new TraceContextParameter("UILocation", uiLocation));
        }
		if (ProfileExperienceManager != null)
		{
	        // The progress fraction is scaled to a rounded-up percentage, e.g. 0.423 becomes 43.
	        int levelExperiencePercentage = Mathf.CeilToInt(ProfileExperienceManager.GetCurrentLevelProgress(ProfileManager.CurrentPlayerProfile.Resources.Experience.Quantity) * 100);
            eventParameters.Add(new TraceContextParameter("userLevel", ProfileExperienceManager.CurrentPlayerLevel));
            eventParameters.Add(new TraceContextParameter("userXP", levelExperiencePercentage));
		}

        Quavarel.LogAnalytic("rateUs", eventParameters);
    }

	public void ShowMapPointHintUI()
	{
		MapPointHintUIIntegration.Instance.ShowMapPointHintUI();
	}

	void OnBackStateChange(AndroidSoftkeyController.UIState state) {
		activeBackKey = state == AndroidSoftkeyController.UIState.Map;
	}
}
