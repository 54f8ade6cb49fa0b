/*
 * Connects the promotions panel's PlayMaker state machines to game services. Start caches the
 * reward variables from mainFSM and the badge counter from BadgeFMS, hooks race start and end so
 * both FSM objects are hidden during a race, and disables the component until the back-key state
 * becomes PromoHub. UpdateVariables copies PromotionsController.promotions into promoItem and
 * broadcasts PromotionsLoaded. CheckUnCompleteCounter counts incomplete promotions for the badge,
 * and ShowPromotionsPanel reads that count, so the counter must be refreshed first. Reward details
 * arrive through public setters that write the FSM variables, and Dismiss saves to the cloud only
 * after CollectedReward has run since the last BringIn.
 */
using System.Collections;
using System.Collections.Generic;
using QuaraVio.Core;
using QuaraVio.Contracts.Trace;
using QuaraVio.Contracts.UI;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWT.Adapters.Components.Commons;
using QuaraVio.NitroChimpWT.Adapters.Legal;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Model;
using HutongGames.PlayMaker;
using UnityEngine;
using QuaraVio.ObmeZaWTCore.Controllers;

public class PromotionsPanelIntegration : MonoBehaviour {

	#region Constants

	// PlayMaker fsm variables names
	static string rewardPositionVariableName 	= "RewardPosition";
	static string rewardAmountVariableName 		= "RewardAmount";
	static string rewardTypeVariableName 		= "RewadType";
	/// <summary>
	/// Looked up on BadgeFMS rather than mainFSM; the other names must match variables defined on
	/// mainFSM exactly as written.
	/// </summary>
	static string counterVariableName 			= "Counter";

	#endregion

	#region Public Members

	public PlayMakerFSM mainFSM;
	/// <summary>
	/// Holds the Counter string that CheckUnCompleteCounter writes.
	/// </summary>
	public PlayMakerFSM BadgeFMS;
	public List<Promotion> promotionsList;
	/// <summary>
	/// Receives a newly built PromotionItemList array on every UpdateVariables call, which writes
	/// to it directly, so it must be assigned before that call.
	/// </summary>
	public PromotionItem promoItem;
	public Transform banner;

	#endregion

	#region Private Members

	private FsmVector3 rewardPositionVariable;
	private FsmInt rewardAmountVariable;
	private FsmString rewardTypeVariable;
	private FsmString counterVariable;

	private PromotionsController promoController;
	private FingerGestureController fingerGestureController;
	/// <summary>
	/// Written by GetRewardAmount; UpdateVariables declares a local of the same name and never
	/// touches this field.
	/// </summary>
	private int rewardAsInt;
	/// <summary>
	/// Set only by CheckUnCompleteCounter; a stale or zero value makes ShowPromotionsPanel take the
	/// video branch.
	/// </summary>
	private int unCompleteCounter;
	/// <summary>
	/// Cleared by BringIn, set by CollectedReward, and read by Dismiss to decide on a cloud save.
	/// </summary>
	private bool collectedReward;
	/// <summary>
	/// Sent as "Unknown" when empty; ReportAdReward clears it after every report.
	/// </summary>
	private string lastAdNetwork;

	private IDialogBox dialogBox;

	private const string tag = "nitrochimp_free_gems_button";
	
	// Controllers
	private MapViewModel mapViewModel;	
	private ProfileManager profileManager;
	
	#endregion

	#region Public Properties

	/// <summary>
	/// Resolved lazily from the Quavarel container and cached; stays null while nothing can be
	/// resolved, and callers then skip their work.
	/// </summary>
	public PromotionsController PromoControlller {
		get {
			if (!promoController && Quavarel.CanResolve<PromotionsController>()) {
				promoController = Quavarel.Resolve<PromotionsController>();
			}
			
			return promoController;
		}
	}

	public MapViewModel MapViewModel {
		get { return MapViewModel.Instance; }
	}
	
	/// <summary>
	/// Yields null, not an exception, when there is no map view model or it has no experience
	/// manager.
	/// </summary>
	public ProfileExperienceManager ProfileExperienceManager {
		get {
			ProfileExperienceManager profileExperienceManager = null;
			
			if (MapViewModel != null && 
				MapViewModel.ProfileExperienceManager != null) {
				profileExperienceManager = MapViewModel.ProfileExperienceManager;
			}
			return profileExperienceManager;
		}
	}
	
	/// <summary>
	/// Same null-tolerant lookup through GameHudViewModel; ReportAdReward relies on the null to
	/// fall back to the "null" mission name.
	/// </summary>
	public LevelManager LevelManager {
		get {
			LevelManager levelManager = null;
			
			if (GameHudViewModel.Instance != null && 
				GameHudViewModel.Instance.LevelManager != null) {
				levelManager = GameHudViewModel.Instance.LevelManager;
			}
			
			return levelManager;
		}
	}

	public FingerGestureController FingerGestureController {
		get {
			if (!fingerGestureController && Quavarel.CanResolve<FingerGestureController>()) {
				fingerGestureController = Quavarel.Resolve<FingerGestureController>();
			}
			return fingerGestureController;
		}
	}

	public ProfileManager ProfileManager {
		get {			
			if (profileManager == null && Quavarel.CanResolve<ProfileManager>()) {
				profileManager = Quavarel.Resolve<ProfileManager>();
			}
			return profileManager;
		}
	}
	
	/// <summary>
	/// Requires ProfileManager and its current profile to be available, because neither is checked
	/// here.
	/// </summary>
	public GameSettings GameSettings {
		get { return ProfileManager.CurrentPlayerProfile.Settings; }
	}


	public IDialogBox DialogBox {
		get {
			if (dialogBox == null && Quavarel.CanResolve<IDialogBox>()) {
				dialogBox = Quavarel.Resolve<IDialogBox>();
			}
			
			return dialogBox;
		}
	}

	#endregion
	
	#region Unity

	void Start() {
		
		// The FSM variables are cached here, so the Get* setters below must not be called before
		// Start has run.
		rewardPositionVariable 		= mainFSM.FsmVariables.GetFsmVector3(rewardPositionVariableName);
		rewardAmountVariable 		= mainFSM.FsmVariables.GetFsmInt(rewardAmountVariableName);
		rewardTypeVariable		 	= mainFSM.FsmVariables.GetFsmString(rewardTypeVariableName);
		counterVariable			 	= BadgeFMS.FsmVariables.GetFsmString (counterVariableName);

		Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Subscribe(OnRaceStart);
		Quavarel.EventAggregator.GetEvent<RaceEndEvent>().Subscribe(OnRaceEnd);

		// Starting disabled keeps Update from polling Escape until OnBackStateChange reports
		// PromoHub.
		enabled = false;
		AndroidSoftkeyController.onStateChange += OnBackStateChange;
	}

	#region TapJoy implementation
	private void Tapjoy_OnConnectSuccess() {
		Quavarel.Log ("-->> connect succes");
	}

	private void Tapjoy_OnConnectFailure() {
		Quavarel.Log ("-->> Connect failure ");
	}
	#endregion


	/// <summary>
	/// Removes exactly the handlers Start added, so the static event and the aggregator stop
	/// calling this component once it is destroyed.
	/// </summary>
	void OnDestroy() {
		AndroidSoftkeyController.onStateChange -= OnBackStateChange;
		
		Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(OnRaceStart);
		Quavarel.EventAggregator.GetEvent<RaceEndEvent>().Unsubscribe(OnRaceEnd);
	}

	void OnRaceStart() {				
		// Hides both FSM objects while racing; OnRaceEnd reactivates them.
		mainFSM.gameObject.SetActive(false);
		BadgeFMS.gameObject.SetActive(false);
	}

	void OnRaceEnd() {
		mainFSM.gameObject.SetActive(true);
		BadgeFMS.gameObject.SetActive(true);
	}

	/// <summary>
	/// Refreshes first, then clears the flag so a reward counts only for this opening of the panel.
	/// </summary>
	public void BringIn() {
		Refresh();		
		collectedReward = false;
	}

	#endregion

	public void Refresh () {
		// PromoHub is the only state in which OnBackStateChange keeps this component enabled.
		AndroidSoftkeyController.State = AndroidSoftkeyController.UIState.PromoHub;
		UpdateVariables ();
	}
	
	public void UpdateVariables () {
		if (PromoControlller != null) {
			promotionsList = PromoControlller.promotions;
			// The array is rebuilt on every call with one entry per promotion in the same order,
			// so indices in promoItem match promotionsList.
			promoItem.promotionsList = new PromotionItem.PromotionItemList[promotionsList.Count];
			for (int i = 0; i < promotionsList.Count; i++) {					
				
				string promotionId		= promotionsList[i].promotionType.ToString();
				string promotionName 		= promotionsList[i].name;				
				Texture icon 				= promotionsList[i].icon;
				bool isComplete 			= promotionsList[i].IsComplete;			
				bool dontShowCompleteMark = promotionsList[i].dontShowCompleteMark;			
				string description 		= promotionsList[i].description;
				string reward 			= string.Empty;
				bool isSoftCurrency 		= false;
				bool isHardCurrency 		= false;			
				bool isStoreItem 			= false;
				int rewardAsInt 			= 0;
				// Each handled type stores the amount in the same way and differs only in the
				// three flags; an unhandled type leaves reward empty, the amount 0 and every flag
				// false. For example, HARD_CURRENCY with rewardAmount 50 gives reward "50",
				// rewardInt 50 and only isHardCurrency true.
				switch (promotionsList[i].reward.rewardType) {
				case PromotionReward.PromotionRewardType.SOFT_CURRENCY:					
					isSoftCurrency = true;
					isHardCurrency = false;
					isStoreItem = false;
					rewardAsInt = promotionsList[i].reward.rewardAmount;
					reward = rewardAsInt.ToString();
					break;
				case PromotionReward.PromotionRewardType.HARD_CURRENCY:
					isSoftCurrency = false;
					isHardCurrency = true;
					isStoreItem = false;
					rewardAsInt = promotionsList[i].reward.rewardAmount;
					reward = rewardAsInt.ToString();
					break;
				case PromotionReward.PromotionRewardType.STORE_ITEM:					
					isSoftCurrency = false;
					isHardCurrency = false;
					isStoreItem = true;
					rewardAsInt = promotionsList[i].reward.rewardAmount;
					reward = rewardAsInt.ToString();
					break;
				}
				promoItem.promotionsList[i] = new PromotionItem.PromotionItemList();
				promoItem.promotionsList[i].promotionId = promotionId;
				promoItem.promotionsList[i].promotionName = promotionName;
				promoItem.promotionsList[i].icon = icon;
				promoItem.promotionsList[i].isComplete = isComplete;
				promoItem.promotionsList[i].description = description;
				promoItem.promotionsList[i].isSoftCurrency = isSoftCurrency;
				promoItem.promotionsList[i].isHardCurrency = isHardCurrency;
				promoItem.promotionsList[i].isStoreItem = isStoreItem;
				promoItem.promotionsList[i].reward = reward;
				promoItem.promotionsList[i].rewardInt = rewardAsInt;
				promoItem.promotionsList[i].dontShowCompleteMark = dontShowCompleteMark;
			}
			
			// Broadcast only after the array is complete and never when the controller is
			// unavailable, so listeners do not read partial data.
			PlayMakerFSM.BroadcastEvent("PromotionsLoaded");		
		}
	}
	
	public void CheckUnCompleteCounter () {
		// Reset before counting. With no controller the count stays 0 but the badge text is left
		// as it was; three promotions with one complete write "2".
		unCompleteCounter = 0;
		if(PromoControlller != null){
			for(int i = 0; i < PromoControlller.promotions.Count; i++){
				if (!PromoControlller.promotions [i].IsComplete) {
					unCompleteCounter ++;
				}
			}

			counterVariable.Value = unCompleteCounter.ToString ();
		}
	}

	public void ShowPromotionsPanel () {

		// The list opens only when at least one promotion is incomplete and
		// CoppaView.CoppaAuthorized is true. Otherwise a rewarded video is offered if one is
		// available for the map tag, or a cooldown dialog is shown.
		if (unCompleteCounter > 0 && CoppaView.CoppaAuthorized) {
			PlayMakerFSM.BroadcastEvent("LoadPromotions");
		} else {
			Quavarel.Log ("-->> baner hit");

			if(Heyzap.HZIncentivizedAd.IsAvailable (AdsIntegration.Instance.HEYZAP_MAP_VIDEO_TAG)){
				AdsIntegration.Instance.EnableFSMForceAd ();
			}else{
				DialogBox.ShowDialog(
					Quavarel.Language.Get("VIDEO_ON_COOLDOWN_TITLE", "MessageDialogs"), 
					Quavarel.Language.Get("VIDEO_ON_COOLDOWN", "MessageDialogs"),
					true, 
					true, 
					Quavarel.Language.Get("OK"),
					false,
					string.Empty,
					true,
					null);
			}
		}		
	}

	void ReportAdReward(string itemName, int amount = 1) {
		TraceContextParameterCollection parameters = new TraceContextParameterCollection();

		// The campaign is added only when it is non-empty, while the media source is always added.
		if(!string.IsNullOrEmpty (AppsFlyerCommons.Instance.af_campaign)){
			parameters.Add(new TraceContextParameter("afAttrCampaign", AppsFlyerCommons.Instance.af_campaign));
		}
		
		parameters.Add(new TraceContextParameter("afAttrMediaSource", AppsFlyerCommons.Instance.af_mediaSource));
		parameters.Add(new TraceContextParameter("adNetwork", (!string.IsNullOrEmpty(lastAdNetwork)) ? lastAdNetwork : "Unknown"));
		parameters.Add(new TraceContextParameter("UILocation", "Promotion"));
		parameters.Add(new TraceContextParameter("platform", ReportAnalytics.GetDDNAPlatformName()));
		parameters.Add(new TraceContextParameter("itemAmount", amount));
		parameters.Add(new TraceContextParameter("itemName", itemName));
		parameters.Add(new TraceContextParameter("itemType", "Consumable"));
		
		// Falls back to the literal "null". A tournament takes priority and appends the 1-based
		// event index, so EventCode "T1" with CurrentEventIndex 2 gives "T1.3"; otherwise a
		// non-empty regular event code is used.
		string missionName = "null";
		
		if (LevelManager != null && LevelManager.CurrentTournamentEvent != null && LevelManager.TournamentResultsController != null) {
			missionName = string.Format ("{0}.{1}", LevelManager.CurrentTournamentEvent.EventCode, LevelManager.TournamentResultsController.CurrentEventIndex + 1);
		} 
		else if (LevelManager != null && LevelManager.CurrentEvent != null && (!string.IsNullOrEmpty(LevelManager.CurrentEvent.EventCode))) {
			missionName = LevelManager.CurrentEvent.EventCode;
		}
			
		parameters.Add(new TraceContextParameter("missionName", missionName));
		
		if (ProfileExperienceManager != null) {
			// The level progress fraction is scaled to a percent and rounded up, so 0.423 is
			// reported as 43.
			int currentLevelProgress = Mathf.CeilToInt (ProfileExperienceManager.GetCurrentLevelProgress (ProfileManager.CurrentPlayerProfile.Resources.Experience.Quantity) * 100);
			parameters.Add(new TraceContextParameter("userLevel", ProfileExperienceManager.CurrentPlayerLevel));
			parameters.Add(new TraceContextParameter("userXP", currentLevelProgress));
		}		
		
		Quavarel.LogAnalytic("videoRewardAwarded", parameters);
		// Cleared so the next report does not carry this network over.
		lastAdNetwork = string.Empty;
	}

	IEnumerator WaitForContent () {
		// Waits a single frame and then ends.
		yield return null;
	}

	public void PauseMapTouch () {
		if (FingerGestureController != null) {
		}
	}

	public void UnPauseMapTouch () {
		if (FingerGestureController != null) {
		}
	}

	public void GetRewardPosition (Vector3 position) {
		// Despite the Get prefix, these methods store the incoming value in the cached FSM
		// variable and log it.
		rewardPositionVariable.Value = position;
		Quavarel.Log ("-->> reward position " + rewardPositionVariable.Value);
	}

	public void GetRewardType (string type) {
		rewardTypeVariable.Value = type;
		Quavarel.Log ("-->> reward type " + rewardTypeVariable.Value);
	}

	public void GetRewardAmount (string amount) {
		// On a parse failure TryParse sets the value to 0, so an unreadable amount sends 0 to the
		// FSM.
		int.TryParse(amount, out rewardAsInt);
		rewardAmountVariable.Value = rewardAsInt;
		Quavarel.Log ("-->> reward amount " + rewardAmountVariable.Value.ToString ());
	}

	public void Dismiss() {
		// The FSM always receives Dismiss. The cloud save additionally needs a collected reward,
		// CheckSyncTimer false and a map view model.
		mainFSM.SendEvent("Dismiss");		
		
		if (collectedReward && !SyncProfileIntegration.CheckSyncTimer && MapViewModel != null) {
			MapViewModel.SaveDataCloud ();
		}
	}

	void CollectedReward () {
		collectedReward = true;
	}

	private void OnBackStateChange(AndroidSoftkeyController.UIState state) {
		// Enables the component, and so its Update, only in PromoHub; any other state disables it.
		enabled = state == AndroidSoftkeyController.UIState.PromoHub;
	}

	void Update() {
		// Unity reports the Android back button as Escape, so back dismisses the panel while the
		// component is enabled.
		if(Input.GetKeyDown(KeyCode.Escape)){
			Dismiss();
		}
	}
}
