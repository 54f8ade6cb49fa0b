/*
 * Runs an optional rewarded-video offer through two PlayMaker FSMs and Heyzap incentivized ads.
 * StartAdOfferEvaluation enables the FSMs, sends EvaluateIncentivicedAds and pre-fetches the map
 * video. EvaluateShowAdOffer waits three frames and rolls against a probability, and ShowAdOffer
 * checks video availability and map or in-game state before pausing and answering the FSM. Once
 * the player accepts, ShowAd disables the scene's AudioListener and plays the video, and its
 * display listener reports completion back as YES or NO. The gatcha reward is then set, confirmed
 * by a dialog and shown, and ShowGatcha sends an analytics event.
 */
using System;
using UnityEngine;
using System.Collections;

using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWT;
using QuaraVio.ObmeZaWTCore.Controllers;

public class AdsIntegration : MonoBehaviour
{

	#region Fields

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so Instance is null before Awake and after
	/// destruction.
	/// </summary>
	private static AdsIntegration instance;

	/// <summary>
	/// mainFSM receives the YES/NO answers; both FSMs are disabled one frame into Start and
	/// re-enabled by StartAdOfferEvaluation or EnableFSMForceAd.
	/// </summary>
	public PlayMakerFSM mainFSM;
	public PlayMakerFSM addOfferFSM;

	public float amoutToReward;
	public int rewardID;

	private const string AD_OFFER_TITLE_KEY = "AD_OFFER_TITTLE";
	private const string AD_OFFER_BODY_KEY = "AD_OFFER_BODY";
	private const string CLAIM_AD_REWARD_TITTLE_KEY = "CLAIM_AD_REWARD_TITTLE";
	private const string CLAIM_AD_REWARD_BODY_KEY = "CLAIM_AD_REWARD_BODY";
	private const string LOCALIZATION_CATEGORY = "Ads";

	/// <summary>
	/// Percent chance, on the 0 to 100 scale of the roll, used when the probability from balance
	/// data (or the editor debug option) is zero or below.
	/// </summary>
	public float showAdOfferProbability = 30f;
	private float finalShowAdProbabilty = 0f;

	#endregion

	public bool testMode;

	#region Heyzap
	public string projectID = "YOUR_HEYZAP_PUBLISHER_ID";
	public string HEYZAP_MAP_VIDEO_TAG = "nitrochimp_map_video_gatcha";
	public string zonePlacement;
	#endregion
	#region Adcolony
	//ADCOLONY TOKENS
	public string apID = "YOUR_ADCOLONY_APP_ID";
	#endregion

	/// <summary>
	/// Network name from the last "show" callback; added to the reward analytics event and reset
	/// after it.
	/// </summary>
	private string lastAdNetwork = null;

	public static AdsIntegration Instance
	{
		get{
			return instance;
		}
	}

	private QuaraVio.Contracts.UI.IDialogBox dialogBox;
	public QuaraVio.Contracts.UI.IDialogBox DialogBox
	{
		get
		{
			if(dialogBox == null && Quavarel.CanResolve<QuaraVio.Contracts.UI.IDialogBox>())
			{
				dialogBox = Quavarel.Resolve<QuaraVio.Contracts.UI.IDialogBox>();
			}
			return dialogBox;
		}
	}
	private GatchaBoxIntegration gatchaBoxIntegration;
	public GatchaBoxIntegration GatchaIntegration
	{
		get
		{
			if(gatchaBoxIntegration == null && Quavarel.CanResolve<GatchaBoxIntegration>())
			{
				gatchaBoxIntegration = Quavarel.Resolve<GatchaBoxIntegration>();
			}
			return gatchaBoxIntegration;
		}
	}

	private PersistentVariables persistentVariables;
	public PersistentVariables PersistentVariablesInstance 
    {
        get
        {
			if (persistentVariables == null && Quavarel.CanResolve<PersistentVariables>())
			{
				persistentVariables = Quavarel.Resolve<PersistentVariables>();
			}
			return persistentVariables;
		}
	}
		
	private LevelManager levelManager;
    /// <summary>
    /// Drops a resolved manager that is already disposed, so the next access tries to resolve
    /// again.
    /// </summary>
    private LevelManager LevelManager
    {
        get
        {
			if(levelManager == null && Quavarel.CanResolve<LevelManager>())
			{
				levelManager = Quavarel.Resolve<LevelManager>();
				
				if(levelManager != null && levelManager.IsDisposed){
					levelManager = null;
				}
			}
			return levelManager;
        }
    }

	/// <summary>
	/// Null unless a live LevelManager with a ProfileManager resolves.
	/// </summary>
	public ProfileManager ProfileManager{
		get{
			ProfileManager instance = null;
			if( LevelManager != null && LevelManager.ProfileManager != null ){
				instance = LevelManager.ProfileManager;
			}
			return instance;
		}
	}

    private ProfileExperienceManager profileExperienceManager;
    public ProfileExperienceManager ProfileExperienceManager
    {
        get
        {
            if (profileExperienceManager == null && Quavarel.CanResolve<ProfileExperienceManager>())
            {
                profileExperienceManager = QuaraVio.Core.Quavarel.Resolve<ProfileExperienceManager>();
            }
            return profileExperienceManager;
        }
    }
    
	/// <summary>
	/// Test mode is forced on in the editor; on devices it follows the debug options only when
	/// SROptions.Current exists, and otherwise keeps the inspector value.
	/// </summary>
	void Awake(){
		instance = this;
		if(Application.isEditor){
			testMode = true;
		}else{
		    if(SROptions.Current != null) {
				testMode = SROptions.Current.AdsTestMode;     
            }
		}
	}

	/// <summary>
	/// Disables both FSMs one frame after Start begins; they stay off until an offer or a forced ad
	/// enables them.
	/// </summary>
	IEnumerator Start(){
        yield return null;
		mainFSM.enabled = false;
		addOfferFSM.enabled = false;
	}

	/// <summary>
	/// Clears the static instance and every cached service, so later lookups resolve again.
	/// </summary>
	void OnDestroy(){
		instance = null;
		dialogBox = null;
		gatchaBoxIntegration = null;
		persistentVariables = null;
		levelManager = null;
		profileExperienceManager = null;
	}

	/// <summary>
	/// The fetch loads the video ahead of the IsAvailable check in ShowAdOffer.
	/// </summary>
	public void StartAdOfferEvaluation()
	{
        mainFSM.enabled = true;
		addOfferFSM.enabled = true;
		mainFSM.SendEvent("EvaluateIncentivicedAds");
		Heyzap.HZIncentivizedAd.Fetch (HEYZAP_MAP_VIDEO_TAG);
	}

	public void EvaluateShowAdOffer()
	{
		StartCoroutine (EvaluateAdOfferCR());
	}

	/// <summary>
	/// After three frames, a last completed event of tutorial or reboot answers NO at once.
	/// Otherwise the roll is uniform over 0 to 100 and the offer shows when roll &lt;= probability.
	/// Example: a probability of 0 from balance data falls back to 30, so a roll of 25 shows the
	/// offer and a roll of 42 sends NO.
	/// </summary>
	private IEnumerator EvaluateAdOfferCR()
	{
		yield return null;
		yield return null;
		yield return null;
		Quavarel.Log ("-->> evaluate add offer");
		if(this.PersistentVariablesInstance.LastCompletedEvent == PersistentVariables.LAST_COMPLETED_EVENT.TUTORIAL ||
			this.PersistentVariablesInstance.LastCompletedEvent == PersistentVariables.LAST_COMPLETED_EVENT.REBOOT ){
			mainFSM.SendEvent("NO");
		}
		else{
			Quavarel.Log ("-->> no es tutorial");

            // The debug option overrides balance data only inside the editor.
            if(SROptions.Current != null && Application.isEditor) {
                finalShowAdProbabilty = SROptions.Current.AdOfferProbability;
            }else{
                QuaraVio.Core.Quavarel.Log ("-->> ads probability from balance data " + GlobalBalanceDataManager.BaseAdsProbability);
				finalShowAdProbabilty = QuaraVio.NitroChimpWTCore.GlobalBalanceDataManager.BaseAdsProbability;
            }

			if(finalShowAdProbabilty <= 0){
				finalShowAdProbabilty = showAdOfferProbability;
			}

			float roll = UnityEngine.Random.Range(0f, 100f);
			if(roll <= finalShowAdProbabilty){
				Quavarel.Log("-->> roll es <= que probablity");
				ShowAdOffer();
			}else{
				mainFSM.SendEvent("NO");
			}
		}
	}
	
	/// <summary>
	/// With the video available, the map branch sends YES only when the super-races button is not
	/// animating and no load is in progress. In-game, YES is sent without those checks. When
	/// neither the map objects nor the game HUD exist, no event is sent.
	/// </summary>
	public void ShowAdOffer()
	{
		if(Heyzap.HZIncentivizedAd.IsAvailable(HEYZAP_MAP_VIDEO_TAG))
		{
			Debug.Log("-->> hey zap map video available");
			// if we are on the map, check if we can show the add offer, that is if the gatcha and create car buttons are not animating
			if(MapPointSuperRaces.Instance != null && LoadScreenController.Instance != null){
				if(!MapPointSuperRaces.Instance.CanAnimButton && ! LoadScreenController.Instance.IsLoading){
                    Quavarel.Log ("-->> yes to show ad");
                    // The game is paused before YES; ShowAdRequestResult unpauses it if the player
                    // refuses.
                    PauseGame.Pause();
					mainFSM.SendEvent("YES");
				}else{
					Quavarel.Log("-->> no to show ad");
					mainFSM.SendEvent("NO");
				}
			}
			// if we are in-game, show the ad without any checking
			else if( GameHudViewModel.Instance != null ){
				Quavarel.Log ("-->> yes to show ad");
				PauseGame.Pause();
				mainFSM.SendEvent("YES");
			}
			
		}
		else {
			Debug.Log("-->> hey zap map video NOT available, send NO");
			PauseGame.Unpause();
			mainFSM.SendEvent("NO");
		}
	}

	public void EnableFSMForceAd(){
		mainFSM.enabled = true;
		addOfferFSM.enabled = true;
		mainFSM.SendEvent("ForceShowAd");
	}

	/// <summary>
	/// On accept, the FSM gets YES and the video starts; on refusal, the FSM gets NO and the game
	/// unpauses.
	/// </summary>
	public void ShowAdRequestResult(bool result)
	{
		var eventProps = new QuaraVio.Contracts.Trace.TraceContextParameterCollection();
		
		if(result)
		{
			eventProps.Add(new QuaraVio.Contracts.Trace.TraceContextParameter("Accept", "YES"));
			mainFSM.SendEvent("YES");
			ShowAd();
		}
		else
		{
			eventProps.Add(new QuaraVio.Contracts.Trace.TraceContextParameter("Accept", "NO"));
			mainFSM.SendEvent("NO");
			PauseGame.Unpause();
		}
	}

	public void Unpause()
	{
		PauseGame.Unpause();
	}

	/// <summary>
	/// Disables the first AudioListener found, so the scene is silent while the video plays.
	/// </summary>
	public void ShowAd()
	{
		AudioListener audioListener = GameObject.FindObjectOfType<AudioListener>();
        if(audioListener != null)
        {
			audioListener.enabled = false;
        }
        ShowHeyZapIncentivizedAd(HEYZAP_MAP_VIDEO_TAG);
	}

	/// <summary>
	/// Shows the map video for a reward of the caller's own, outside the ad offer (a push that
	/// opens a video): onWatched runs once it has been watched to the end.
	/// </summary>
	public void ShowRewardedVideo(Action onWatched)
	{
		ShowHeyZapIncentivizedAd(HEYZAP_MAP_VIDEO_TAG, onWatched);
	}

    /// <summary>
    /// Shows the video, re-fetches one for next time and turns sound and music off. If no video is
    /// available, the offer flow (onWatched null) gets NO and an unpause, while a caller-owned
    /// reward gets no callback. The listeners are set on every call, and the display listener
    /// captures this call's onWatched.
    /// </summary>
    private void ShowHeyZapIncentivizedAd(string tag, Action onWatched = null)
    {
        if (Heyzap.HZIncentivizedAd.IsAvailable(tag))
        {
            Heyzap.HZIncentivizedShowOptions options = new Heyzap.HZIncentivizedShowOptions();
            options.Tag = tag;
            Heyzap.HZIncentivizedAd.ShowWithOptions(options);
            Heyzap.HZIncentivizedAd.Fetch(tag);
            QuaraVio.NitroChimpWT.UI.Settings.ViewModels.SettingsViewModel.Instance.TurnOffSoundAndMusic();
        }
        else if (onWatched == null)
        {
            Quavarel.Log ("-->> HZ video not available at show time");
            PauseGame.Unpause();
            this.mainFSM.SendEvent("NO");
        }

        Heyzap.HZIncentivizedAd.AdDisplayListener listener = delegate(string adState, string adTag)
        {
            if (adState.Equals("incentivized_result_complete"))
            {
                Quavarel.Log ("-->> HZ video complete");
                // A video for a reward of the caller's own leaves the ad offer's FSM alone.
                if (onWatched != null)
                {
                    onWatched();
                    QuaraVio.NitroChimpWT.UI.Settings.ViewModels.SettingsViewModel.Instance.TurnOnSoundAndMusic();
                }
                else if (String.Equals(adTag, HEYZAP_MAP_VIDEO_TAG))
                {
                    Quavarel.Log ("-->> MAP VIDEO");
                    this.mainFSM.SendEvent("YES");
					QuaraVio.NitroChimpWT.UI.Settings.ViewModels.SettingsViewModel.Instance.TurnOnSoundAndMusic();
                }
            }
            // An incomplete video sends NO to mainFSM even for a caller-owned reward, and turns
            // sound and music back on.
            if (adState.Equals("incentivized_result_incomplete"))
            {
                Quavarel.Log ("-->> MAP VIDEO incomplete");
                this.mainFSM.SendEvent("NO");
				QuaraVio.NitroChimpWT.UI.Settings.ViewModels.SettingsViewModel.Instance.TurnOnSoundAndMusic();
            }
        };

        // Records which network showed the ad, for ReportAdReward.
        Heyzap.HeyzapAds.NetworkCallbackListener networkListener = delegate(string network, string callback)
        {
            if (callback.Equals("show"))
            {
                Debug.Log("The network: " + network + " showed an ad");
                this.lastAdNetwork = network;
            }
        };

        Heyzap.HeyzapAds.SetNetworkCallbackListener(networkListener);
        Heyzap.HZIncentivizedAd.SetDisplayListener(listener);
    }

	/// <summary>
	/// Builds the videoRewardAwarded analytics event: the campaign only when non-empty, the network
	/// falling back to Unknown, and missionName as the literal text null. Level and XP are added
	/// only when ProfileExperienceManager resolves; XP is the level progress times 100, rounded up,
	/// so 0.423 gives 43.
	/// </summary>
	private void ReportAdReward(string itemName, int amount = 1)
	{
		string missionName = string.Empty;
		var eventContext = new QuaraVio.Contracts.Trace.TraceContextParameterCollection();
		if( !string.IsNullOrEmpty(QuaraVio.NitroChimpWT.Adapters.Components.Commons.AppsFlyerCommons.Instance.af_campaign) ){
			eventContext.Add(new QuaraVio.Contracts.Trace.TraceContextParameter("afAttrCampaign", QuaraVio.NitroChimpWT.Adapters.Components.Commons.AppsFlyerCommons.Instance.af_campaign));
		}
		eventContext.Add(new QuaraVio.Contracts.Trace.TraceContextParameter("afAttrMediaSource", QuaraVio.NitroChimpWT.Adapters.Components.Commons.AppsFlyerCommons.Instance.af_mediaSource));
		eventContext.Add(new QuaraVio.Contracts.Trace.TraceContextParameter("adNetwork", (!string.IsNullOrEmpty(lastAdNetwork))? lastAdNetwork : "Unknown"));
		eventContext.Add(new QuaraVio.Contracts.Trace.TraceContextParameter("UILocation", "MapPopup"));
		eventContext.Add(new QuaraVio.Contracts.Trace.TraceContextParameter("platform", QuaraVio.NitroChimpWTCore.Controllers.ReportAnalytics.GetDDNAPlatformName()));
		eventContext.Add(new QuaraVio.Contracts.Trace.TraceContextParameter("itemAmount", amount));
		eventContext.Add(new QuaraVio.Contracts.Trace.TraceContextParameter("itemName", itemName));
		eventContext.Add(new QuaraVio.Contracts.Trace.TraceContextParameter("itemType", "Consumable"));
		var nullString = "null";
		eventContext.Add(new QuaraVio.Contracts.Trace.TraceContextParameter("missionName", nullString));
		if(ProfileExperienceManager != null){
			int xpPercentageToLevelUp = Mathf.CeilToInt(ProfileExperienceManager.GetCurrentLevelProgress(ProfileManager.CurrentPlayerProfile.Resources.Experience.Quantity) * 100);
			
			eventContext.Add(new QuaraVio.Contracts.Trace.TraceContextParameter("userLevel", ProfileExperienceManager.CurrentPlayerLevel));
			eventContext.Add(new QuaraVio.Contracts.Trace.TraceContextParameter("userXP", xpPercentageToLevelUp));
		}
		QuaraVio.Core.Quavarel.LogAnalytic("videoRewardAwarded", eventContext);  		
		lastAdNetwork = string.Empty;
	}

	/// <summary>
	/// Sets the gatcha reward first, then shows a localized dialog whose callback is
	/// CollectRewardResponse.
	/// </summary>
	public void ShowCollectReward()
	{
		SetRewardGatcha();

		var title = Language.Get(CLAIM_AD_REWARD_TITTLE_KEY, LOCALIZATION_CATEGORY);
		var body = Language.Get(CLAIM_AD_REWARD_BODY_KEY, LOCALIZATION_CATEGORY);
		var okButtonText = Language.Get("OK", "General");
		DialogBox.ShowDialog(title, body, true, true, okButtonText, false, null, false, CollectRewardResponse );
	}
	
	/// <summary>
	/// Only a positive answer advances the FSM; a negative one sends nothing.
	/// </summary>
	public void CollectRewardResponse(bool result)
	{
		if(result)
		{
			mainFSM.SendEvent("YES");
		}
	}

	public void SetRewardGatcha()
	{
		GatchaIntegration.SetGatcha();
	}

	/// <summary>
	/// Shows the gatcha and reports its item name and amount, going through
	/// GatchaBoxIntegration.Instance rather than the resolved GatchaIntegration.
	/// </summary>
	public void ShowGatcha()
	{
			GatchaBoxIntegration.Instance.ShowGatcha();
			ReportAdReward(GatchaBoxIntegration.Instance.RewardItemName, GatchaBoxIntegration.Instance.RewardAmount);
	}
}
