/*
 * Runs the pre-race consumable panel. It reads the player's chilli and super chilli stock, writes
 * the selection, counts and price into PlayMaker FSM variables, and stores the chosen race powerup
 * in the level loader cache. Shield and speed enhancements, and the chilli on offer, can be earned
 * with a Heyzap or Tapjoy rewarded video or bought with hard currency. Each reward runs a short
 * coroutine that hides its button, applies the effect and logs an analytics event. Awake must run
 * before Refresh, because Refresh fills the FSM variable handles that Awake caches. A random roll
 * made on each race restart decides whether chilli or super chilli is the video offer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using QuaraVio.Store.StoreEntities;
using HutongGames.PlayMaker;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWT.UI.Store.ViewModels;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.Contracts.Store;
using QuaraVio.Contracts.Repository;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.Contracts;
using QuaraVio.Contracts.UI;
using QuaraVio.NitroChimpWT.Adapters.Components.Commons;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.Contracts.Trace;
using UnityEngine.UI;
using QuaraVio.ObmeZaWTCore.Controllers;

public class PreRaceConsumableSelectIntegration : MonoBehaviour {

	/// <summary>
	/// These strings must match variable names defined on mainFSM. Awake looks them up by name once
	/// and caches the handles.
	/// </summary>
	private const string SELECTED_CONSUMABLE_INDEX_VAR_NAME = "selectedConsumableTypeIndex";
	private const string CHILLI_INVENTORY_QUANT_VAR_NAME = "chilliQuantity";
	private const string SUPER_CHILLI_INVENTORY_QUANT_VAR_NAME = "superChilliQuantity";
	private const string CHILLI_SELECTED_VAR_NAME = "chilliSelected";
	private const string SUPER_CHILLI_SELECTED_VAR_NAME = "superChilliSelected";

	private const string powerupPriceVariableName = "powerupPrice";
	/// <summary>
	/// Catalog keys for the two pack items. They are looked up in the PowerUps category, and
	/// OnVirtualStoreItemPurchased also matches them as switch cases.
	/// </summary>
	private const string CHILLI_PACK_NAME = "chili01";
	private const string SUPER_CHILLI_PACK_NAME = "superchili01";

	/// <summary>
	/// Each Heyzap tag is used consistently by Fetch, IsAvailable, ShowWithOptions and the display
	/// listener's reward dispatch, so the four uses must agree.
	/// </summary>
	private const string SHIELD_HEYZAP_TAG = "nitrochimp_buy_shield";
	private const string BOOST_HEYZAP_TAG = "nitrochimp_buy_boost";
	private const string CHILLI_HEYZAP_TAG = "nitrochimp_buy_chilli";
	private const string SUPERCHILLI_HEYZAP_TAG = "nitrochimp_buy_superChilli";

	[SerializeField]
	private PlayMakerFSM mainFSM;
	public PlayMakerFSM mainConsumablePanelFSM;

	private FsmInt selectedConsumableTypeIndexVar;
	private FsmString chilliConsumableInventoryVar;
	private FsmString superChilliConsumableInventoryVar;
	private FsmBool chilliSelectedVar;
	private FsmBool superChilliSelectedVar;
	private FsmString powerupPriceVariable;
	/// <summary>
	/// Local mirrors of the FSM selection flags, recomputed in UpdateVariables. SelectChilli and
	/// SelectSuperChilli read them to decide whether a press selects or deselects.
	/// </summary>
	private bool chilliSelected;
	private bool superChilliSelected;
	/// <summary>
	/// Set when a shield or speed enhancement is applied and cleared on every race restart.
	/// </summary>
	private bool usedPassiveConsumable;
	
	private ILevelLoaderCache levelLoaderCache;
	private StoreViewModel storeViewModel;
	private IInventoryBag inventoryBag;
	private LevelManager levelManager;
	private StoreItem chilliPackItem;
	private StoreItem superChilliPackItem;
	
	public Transform chilliButtonParent;
	public Transform superChilliButtonParent;
	public Transform shieldEnhancementButtonParent;
	public Transform speedEnhancementButtonParent;
	public ConsumableButtonController chilliButton;
	public ConsumableButtonController superChilliButton;
	public ConsumableButtonController shieldEnhancementButton;
	public ConsumableButtonController speedEnhancementButton;

	private IDialogBox dialogBox;
	/// <summary>
	/// Result of Random.Range(0,100), so it runs from 0 to 99. Values above 50 offer chilli by
	/// video; values from 0 to 50 offer super chilli. It stays 0 until the first race restart,
	/// which means super chilli is offered first.
	/// </summary>
	private int randomConsumableResult;
	/// <summary>
	/// Scale applied to the selected consumable button; unselected buttons go back to 1.
	/// </summary>
	private float buttonTargetScaleMagitude = 1.2f;

	/// <summary>
	/// Filled by the Heyzap network callback when an ad is shown. ReportAdReward reads it and then
	/// clears it, so a network is reported at most once.
	/// </summary>
	private string lastAdNetwork;
	public string zonePlacement = "rewardedVideo";
	/// <summary>
	/// Gem price for every video-or-gems purchase. It is 5 only until UpdateVariables replaces it
	/// with the store's video price.
	/// </summary>
	private float powerUpPrice = 5f;

	private ProfileExperienceManager profileExperienceManager;

	private TapjoyUnity.TJPlacement chilliPlacement;
	private TapjoyUnity.TJPlacement superChilliPlacement;
	private TapjoyUnity.TJPlacement shieldPlacement;
	private TapjoyUnity.TJPlacement speedPlacement;

	/// <summary>
	/// Each of these four flags is set on entry to its buy method, whichever path that method then
	/// takes. TJPlacement_OnContentDismiss clears only the first true flag, checking shield, speed,
	/// chilli and super chilli in that order.
	/// </summary>
	private bool chilliVideoWatched = false;
	private bool superChilliVideoWatched = false;
	private bool shieldVideoWatched = false;
	private bool speedVideoWatched = false;
	public Image loadingBackground;

	public IInventoryBag InventoryBag {
		// Resolves the bag from the container once. It stays null and is retried on later calls
		// while no IInventoryBag is registered.
		get{
			if(inventoryBag == null && Quavarel.CanResolve<IInventoryBag>()){
				inventoryBag = Quavarel.Resolve<IInventoryBag>();
			}
			return inventoryBag;
		}
	}
	
	/// <summary>
	/// Sentinel assigned as the selected powerup when there is nothing valid to select.
	/// UpdateVariables then takes its type as the selected index.
	/// </summary>
	private BasePowerUp powerupCleaner = new BasePowerUp{Id = "None", PowerupType = InGamePowerUpType.None};
	private List<BasePowerUp> playerPowerUps = new List<BasePowerUp>();
	private StoreCatalogController catalogController;
	public List<BasePowerUp> PlayerPowerUps { get {return playerPowerUps;}}
	protected ILevelLoaderCache LevelLoaderCache { 
		// Resolved once as a singleton, with no registration check, unlike the other lazy
		// properties here.
		get {
			if(levelLoaderCache == null)
			{
				levelLoaderCache = Quavarel.GetSingleton<ILevelLoaderCache>();
			}
			return levelLoaderCache;
		} 
	}

	protected StoreViewModel StoreViewModel { 
		get { 
			// Re-resolves when nothing is cached or the cached view model has been disposed. A
			// freshly resolved instance that is already disposed is dropped, so callers get null
			// instead of a disposed object.
			if ((storeViewModel == null && Quavarel.CanResolve<StoreViewModel>()) || 
			    (storeViewModel != null && storeViewModel.IsDisposed)) 
			{
				storeViewModel = Quavarel.Resolve<StoreViewModel>();
				if(storeViewModel.IsDisposed) 
				{
					storeViewModel = null;
				}
			}
			return storeViewModel; 
		} 
	}

	public LevelManager LevelManager{ 
		get { 
			// Only a freshly resolved, non-disposed manager is cached. Once cached it is not
			// checked for disposal again.
			if (levelManager == null && Quavarel.CanResolve<LevelManager>()) {
				levelManager = Quavarel.Resolve<LevelManager> ();
				if (levelManager != null && levelManager.IsDisposed) {
					levelManager = null;
				}
			}
			return levelManager;
		} 
	}

	public StoreCatalogController CatalogController { 
		get { 
			if (catalogController == null && Quavarel.CanResolve<StoreCatalogController>()) {
				catalogController = Quavarel.Resolve<StoreCatalogController> ();
			}
			return catalogController;
		}
	}

	public IDialogBox DialogBox { get {
			if(dialogBox == null && Quavarel.CanResolve<IDialogBox>()){
				dialogBox = Quavarel.Resolve<IDialogBox>();
			}
			return dialogBox;
		}
	}

	private UnlockStoreItemPanelIntegration unlockStoreItem;

	public UnlockStoreItemPanelIntegration UnlockStoreItem {
		get {
			if(unlockStoreItem == null && Quavarel.CanResolve<UnlockStoreItemPanelIntegration>()){
				unlockStoreItem = Quavarel.Resolve<UnlockStoreItemPanelIntegration>();
			}
			return unlockStoreItem;
		}
	}

	private PlayerResources playerResourcesCache;
	
	public PlayerResources CurrentPlayerResources { 
		// Re-read from the current profile on every access while a ProfileManager is available;
		// otherwise the last cached value is returned, which may be null.
		get {
			if(ProfileManager != null){
				playerResourcesCache = ProfileManager.CurrentPlayerProfile.Resources;
			}
			return playerResourcesCache;
		} 
	}

	private ProfileManager profileManager;
	public ProfileManager ProfileManager {
		get {
			if(profileManager == null && Quavarel.CanResolve<ProfileManager>()){
				profileManager = Quavarel.Resolve<ProfileManager>();
			}
			return profileManager;
		}
	}

	public ProfileExperienceManager ProfileExperienceManager {
		get {
			// Borrowed from the store view model instead of being resolved from the container, and
			// cached after the first non-null read.
			if(profileExperienceManager == null && StoreViewModel != null && StoreViewModel.ProfileExperienceManager != null){
				profileExperienceManager = StoreViewModel.ProfileExperienceManager;
			}
			return profileExperienceManager;
		}
	}

	void Awake() {
		// These subscriptions are undone in OnDestroy. The view model is loaded with PowerUps
		// items before any catalog lookup in Refresh needs them.
		StoreViewModel.OnVirtualStoreItemPurchased += OnVirtualStoreItemPurchased;
		UnlockStoreItemPanelIntegration.onShowUnlockPanel += OnItemUnlockFrameShown;
		
		//Update store item cache
		if(StoreViewModel != null){
			StoreViewModel.LoadStoreItemsFilteredByCategory (StoreCategory.PowerUps);
		}
		
		// The handles are fetched by name once. If mainFSM or its variables are missing they stay
		// null, and UpdateVariables guards most of them individually.
		if (mainFSM != null) {
			var fsmVariables = mainFSM.FsmVariables;
			if(fsmVariables !=null){
				selectedConsumableTypeIndexVar = fsmVariables.GetFsmInt(SELECTED_CONSUMABLE_INDEX_VAR_NAME);
				chilliConsumableInventoryVar = fsmVariables.GetFsmString(CHILLI_INVENTORY_QUANT_VAR_NAME);
				superChilliConsumableInventoryVar = fsmVariables.GetFsmString(SUPER_CHILLI_INVENTORY_QUANT_VAR_NAME);
				superChilliSelectedVar = fsmVariables.GetFsmBool(SUPER_CHILLI_SELECTED_VAR_NAME);
				chilliSelectedVar = fsmVariables.GetFsmBool(CHILLI_SELECTED_VAR_NAME);
				powerupPriceVariable = fsmVariables.GetFsmString(powerupPriceVariableName);
			}
		}
	}

	private void Start()
	{
		// Tapjoy is connected here because OpenVideo does nothing while it is disconnected.
		if(!TapjoyUnity.Tapjoy.IsConnected)
		{
			Quavarel.Log("-->> tapjoy no esta conectado");
			TapjoyUnity.Tapjoy.Connect();
		}

		// All four tags are prefetched, so IsAvailable can report ready ads by the time
		// CheckUnityAds and the buy methods query them.
		Heyzap.HZIncentivizedAd.Fetch(SHIELD_HEYZAP_TAG);
		Heyzap.HZIncentivizedAd.Fetch(BOOST_HEYZAP_TAG);
		Heyzap.HZIncentivizedAd.Fetch(CHILLI_HEYZAP_TAG);
		Heyzap.HZIncentivizedAd.Fetch(SUPERCHILLI_HEYZAP_TAG);
		Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(this.OnRaceRestart);
		Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Subscribe(this.OnRaceStart);
		// Runs the first full sync of FSM variables and UI once the ad setup and race
		// subscriptions are in place.
		Refresh ();
	}

	private void OnEnable() {
		// Subscribed and unsubscribed with enable and disable so the static event holds no handler
		// for a disabled panel and never gets a second copy when the panel is re-enabled.
		TapjoyUnity.TJPlacement.OnContentDismiss += TJPlacement_OnContentDismiss;
		CheckUnityAds ();
	}

	private void OnDisable()
	{
		TapjoyUnity.TJPlacement.OnContentDismiss -= TJPlacement_OnContentDismiss;
	}

	/// <summary>
	/// Tells the FSM, for each offer, whether to show a video button or a gem button, based on
	/// current Heyzap availability. Only one chilli offer is live at a time. For example, a roll of
	/// 73 offers chilli and hides the super chilli side button, while a roll of 50 offers super
	/// chilli and hides the chilli side button.
	/// </summary>
	private void CheckUnityAds()
	{
		if(Heyzap.HZIncentivizedAd.IsAvailable(SHIELD_HEYZAP_TAG)){
			Quavarel.Log("-->> shield video");
			mainFSM.SendEvent("ShieldVideo");
		}else{
			Quavarel.Log("-->> shield gems");
			mainFSM.SendEvent("ShieldGems");
		}

		if(Heyzap.HZIncentivizedAd.IsAvailable(BOOST_HEYZAP_TAG)){
			Quavarel.Log("-->> boost video");
			mainFSM.SendEvent("BoostVideo");
		}else{
			Quavarel.Log("-->> boost gems");
			mainFSM.SendEvent("BoostGems");
		}
		
		if (randomConsumableResult > 50) {
			if(Heyzap.HZIncentivizedAd.IsAvailable(CHILLI_HEYZAP_TAG)){
				Quavarel.Log("-->> chilli video");
				mainFSM.SendEvent("ChilliVideo");
			}else{
				Quavarel.Log("-->> chilli gems");
				mainFSM.SendEvent("ChilliGems");
			}
	
			superChilliButton.sideButton.SetActive (false);
			
		} else {
			if(Heyzap.HZIncentivizedAd.IsAvailable(SUPERCHILLI_HEYZAP_TAG)){
				Quavarel.Log("-->> super chilli video");
				mainFSM.SendEvent("SuperChilliVideo");
			}else{
				Quavarel.Log("-->> super chilli gems");
				mainFSM.SendEvent("SuperChilliGems");
			}
			
			chilliButton.sideButton.SetActive (false);
			
		}
	}

	
	/// <summary>
	/// Waits one frame before broadcasting, so listeners receive the event on the next frame
	/// instead of during the current one.
	/// </summary>
	private IEnumerator ShowPlayerProfileDelay() {
		yield return null;
		PlayMakerFSM.BroadcastEvent("ShowPlayerProfile");
	}

	/// <summary>
	/// Handles Tapjoy content dismissal for any placement, without looking at which placement
	/// closed. It grants the reward for the first pending flag only, and clears that flag before
	/// starting the reward coroutine.
	/// </summary>
	private void TJPlacement_OnContentDismiss(TapjoyUnity.TJPlacement placement)
	{
		Quavarel.Log("-->> on content dismiss " + placement.GetName());

		if(shieldVideoWatched){
			Quavarel.Log("-->> on video complete shield");
			shieldVideoWatched = false;
			StartCoroutine (ActivateShieldEnhancement());
		}else if(speedVideoWatched){
			Quavarel.Log("-->> on video complete speed ");
			speedVideoWatched = false;
			StartCoroutine(ActivateSpeedEnhancement());
		}else if(chilliVideoWatched){
			Quavarel.Log("-->> on video complete chilli");
			ReportAdReward(PickupEffectType.Chilli.ToString());
			chilliVideoWatched = false;
			StartCoroutine(RewardChilli());
		}else if(superChilliVideoWatched) {
			Quavarel.Log("-->> on video complete superchilli");
			ReportAdReward(PickupEffectType.SuperChilli.ToString());
			superChilliVideoWatched = false;
			StartCoroutine(RewardSuperChilli());
		}
	}

	/// <summary>
	/// Builds the videoRewardAwarded analytics payload. The campaign is added only when present,
	/// the network falls back to "Unknown", and the amount is always 1.
	/// </summary>
	private void ReportAdReward(string itemName)
	{
		TraceContextParameterCollection additionalParameters = new TraceContextParameterCollection();
		if(!string.IsNullOrEmpty(AppsFlyerCommons.Instance.af_campaign))
		{
			additionalParameters.Add(new TraceContextParameter("afAttrCampaign",AppsFlyerCommons.Instance.af_campaign));
		}
		additionalParameters.Add(new TraceContextParameter("afAttrMediaSource",AppsFlyerCommons.Instance.af_mediaSource));
		additionalParameters.Add(new TraceContextParameter("adNetwork",string.IsNullOrEmpty(lastAdNetwork) ? "Unknown" : lastAdNetwork));
		additionalParameters.Add(new TraceContextParameter("UILocation","PreRace"));
		additionalParameters.Add(new TraceContextParameter("platform",ReportAnalytics.GetDDNAPlatformName()));
		additionalParameters.Add(new TraceContextParameter("itemAmount",1));
		additionalParameters.Add(new TraceContextParameter("itemName",itemName));
		additionalParameters.Add(new TraceContextParameter("itemType","Consumable"));
		
		// In a tournament the mission is the event code plus a one-based race number. For example,
		// code "T4" with CurrentEventIndex 2 gives "T4.3". Outside a tournament it is the current
		// event's code alone.
		string missionName = string.Empty;
		if(LevelManager != null && LevelManager.CurrentTournamentEvent != null && LevelManager.TournamentResultsController != null)
		{
			missionName = string.Format("{0}.{1}",LevelManager.CurrentTournamentEvent.EventCode,(LevelManager.TournamentResultsController.CurrentEventIndex + 1));
		}
		else
		{
			missionName = LevelManager.CurrentEvent.EventCode;
		}
		
		additionalParameters.Add(new TraceContextParameter("missionName",missionName));
		if(ProfileExperienceManager != null)
		{
			// The level progress is scaled by 100 and rounded up, so a progress of 0.423 is
			// reported as 43.
			var actualXP = Mathf.CeilToInt(ProfileExperienceManager.GetCurrentLevelProgress(ProfileManager.CurrentPlayerProfile.Resources.Experience.Quantity) * 100);
			additionalParameters.Add(new TraceContextParameter("userLevel", ProfileExperienceManager.CurrentPlayerLevel));
			additionalParameters.Add(new TraceContextParameter("userXP", actualXP));
		}
		
		Quavarel.LogAnalytic("videoRewardAwarded",additionalParameters);

		lastAdNetwork = string.Empty;
	}

	/// <summary>
	/// Mirrors the subscriptions made in Awake and Start, then drops cached service references so
	/// no lazy property keeps returning them.
	/// </summary>
	void OnDestroy()
	{
		StoreViewModel.OnVirtualStoreItemPurchased -= OnVirtualStoreItemPurchased;
		UnlockStoreItemPanelIntegration.onShowUnlockPanel -= OnItemUnlockFrameShown;
		Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(this.OnRaceRestart);
		Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(this.OnRaceStart);
		unlockStoreItem = null;
		inventoryBag = null;
		levelLoaderCache = null;
		storeViewModel = null;
		dialogBox = null;
		profileExperienceManager = null;
		levelManager = null;
	}
	
	//FSM Events
	[ContextMenu("BringIn")]
	public void BringIn() {
		SendEventToFsm ("BringIn");
	}
	
	[ContextMenu("Dismiss")]
	public void Dismiss() {
		PlayMakerFSM.BroadcastEvent("HidePlayerProfile");
		SendEventToFsm ("Dismiss");
	}
	
	[ContextMenu("Refresh")]
	public void Refresh() {
		UpdateVariables ();
		SendEventToFsm ("Refresh");
		SendEventToFsm ("RefreshUI");
	}
	
	[ContextMenu("Test Consumable")]
	public void TestConsumableAssignation() {
		if (LevelLoaderCache != null) {
			UpdateStoreItems();
			if(chilliPackItem != null){
				SelectChilli();
			}
		}
	}

	[ContextMenu("Select Chilli")]
	public void SelectChilli() {
		// Works as a toggle. A second press clears the selection and stores -1, so UpdateVariables
		// stops auto-selecting. A first press stores 0, which UpdateVariables maps to chilli on
		// later refreshes.
		if (chilliSelected){
			PlayerPrefs.SetInt("SelectedPowerUp",-1);
			chilliSelected = false;
			LevelLoaderCache.SelectedPowerup = null;
			Refresh ();
			
		}else{
			PlayerPrefs.SetInt("SelectedPowerUp",0);
			SelectItem (chilliPackItem);
		}
	}

	/// <summary>
	/// Selects chilli without the deselect toggle. Purchase handling uses it so that buying never
	/// turns a selection off.
	/// </summary>
	public void SelectChilliNoToggle() {
		PlayerPrefs.SetInt("SelectedPowerUp",0);
		SelectItem (chilliPackItem);
	}
	
	[ContextMenu("Select S.Chilli")]
	public void SelectSuperChilli() {
		// Same toggle as SelectChilli. Here the stored preference 1 maps to super chilli.
		if (superChilliSelected){
			PlayerPrefs.SetInt("SelectedPowerUp",-1);
			superChilliSelected = false;
			LevelLoaderCache.SelectedPowerup = null;
			Refresh ();
		}else{
			PlayerPrefs.SetInt("SelectedPowerUp",1);
			SelectItem (superChilliPackItem);
		}
	}

	public void SelectSuperChilliNoToggle() {
		PlayerPrefs.SetInt("SelectedPowerUp",1);
		SelectItem (superChilliPackItem);
	}
	
	[ContextMenu("Buy Chilli")]
	public void BuyChilli() {
		UpdateStoreItems ();
		if (StoreViewModel != null && chilliPackItem != null) {
			StoreViewModel.BuyStoreItem(chilliPackItem);
		}
	}
	
	[ContextMenu("Buy S.Chilli")]
	public void BuySuperChilli() {
		UpdateStoreItems ();
		if (StoreViewModel != null && superChilliPackItem != null) {
			StoreViewModel.BuyStoreItem(superChilliPackItem);
		}
	}

	/// <summary>
	/// When chilli is the video offer it goes through the ad-or-gems path. Otherwise it buys a pack
	/// only if none is held. SelectChilli runs in every case, so if chilli is already selected the
	/// call ends by deselecting it.
	/// </summary>
	public void BuyAndSelectChilli(){
		UpdateStoreItems ();
		if(chilliPackItem == null){
			Quavarel.LogWarning("Error selecting chilli");
		}else if(randomConsumableResult > 50){
			WatchAdForChilli();
		}else{
			int nItems = RetrieveItemQuantity(chilliPackItem.ContainedItems[0]);
			if(nItems < 1) {
				BuyChilli();
			}
			
		}
		SelectChilli();
	}

	/// <summary>
	/// Uses the complementary range of the roll: 50 or below is the super chilli video offer.
	/// Otherwise a pack is bought when none is held, and SelectSuperChilli toggles the selection as
	/// in the chilli case.
	/// </summary>
	public void BuyAndSelectSuperChilli(){
		UpdateStoreItems ();
		if(superChilliPackItem == null){
			Quavarel.LogWarning("Error selecting chilli");
		}else if(randomConsumableResult <= 50){
			WatchAdForSuperChilli();
		}else{
			int nItems = RetrieveItemQuantity(superChilliPackItem.ContainedItems[0]);
			if(nItems < 1) {
				BuySuperChilli();
			}
			
		}
		
		SelectSuperChilli();
	}
	

	/// <summary>
	/// Requests Tapjoy content for the named placement and hands it to WaitForContent. A progress
	/// dialog is shown first and is hidden there.
	/// </summary>
	public void OpenVideo(TapjoyUnity.TJPlacement placementVideo, string placementName)
	{
		if (TapjoyUnity.Tapjoy.IsConnected) {
			Prime31.EtceteraAndroid.showProgressDialog("Video Loading",string.Empty);
			Quavarel.Log("-->> watch video " + placementName);
			placementVideo = TapjoyUnity.TJPlacement.CreatePlacement (placementName);
			placementVideo.RequestContent ();
			StartCoroutine(WaitForContent(placementVideo));
		}else{
			Quavarel.Log("-->> tapjoy no esta conectado");
		}
	}

	/// <summary>
	/// Waits one frame, then polls readiness up to five times at one-second intervals, so it gives
	/// up after about five seconds. The progress dialog is hidden either way, and content is shown
	/// only if it became ready.
	/// </summary>
	private IEnumerator WaitForContent(TapjoyUnity.TJPlacement placement)
	{
		if(placement != null)
		{
			yield return null;
			int count = 0;
			while(placement.IsContentReady() == false && count < 5){
				count++;
				yield return new WaitForSeconds(1F);
			}
			Prime31.EtceteraAndroid.hideProgressDialog();
			if(placement.IsContentReady() == true){
				Quavarel.Log("-->> content ready");
				placement.ShowContent();
			}
		}
	}

	/// <summary>
	/// Shows the ad only when one is available and immediately fetches the next ad for the same
	/// tag. The listeners are registered after the show call on every invocation, so the latest
	/// closures handle the callbacks.
	/// </summary>
	private void ShowHeyZapIncentivizedAd(string tag)
	{
		if (Heyzap.HZIncentivizedAd.IsAvailable(tag))
		{
			Quavarel.Log("-->> show hey zap incentivized ad " + tag);
			var options = new Heyzap.HZIncentivizedShowOptions();
			options.Tag = tag;
			Heyzap.HZIncentivizedAd.ShowWithOptions(options);
			Heyzap.HZIncentivizedAd.Fetch(tag);
		}

		// Grants the reward that matches the tag of the completed ad. An incomplete ad is only
		// logged.
		Heyzap.HZIncentivizedAd.AdDisplayListener listener = delegate(string adState, string adTag) {
			if ( adState.Equals("incentivized_result_complete") ) {
				Quavarel.Log("-->> HZ video complete");
				if(string.Equals(adTag,SHIELD_HEYZAP_TAG)){
					Quavarel.Log("-->> reward shield HZ");
					StartCoroutine (ActivateShieldEnhancement());
				}

				if(string.Equals(adTag,BOOST_HEYZAP_TAG)){
					Quavarel.Log("-->> reward boost HZ");
					StartCoroutine (ActivateSpeedEnhancement());
				}

				if(string.Equals(adTag,CHILLI_HEYZAP_TAG)){
					Quavarel.Log("-->> reward chilli HZ");
					StartCoroutine(RewardChilli());
				}

				if(string.Equals(adTag,SUPERCHILLI_HEYZAP_TAG)){
					Quavarel.Log("-->> reward super chilli HZ");
					StartCoroutine(RewardSuperChilli());
				}
			}
			if ( adState.Equals("incentivized_result_incomplete") ) {
				Quavarel.Log("-->> HZ video incomplete");
			}
		};

		// Records which ad network showed the ad, so the next ReportAdReward can include it.
		Heyzap.HeyzapAds.NetworkCallbackListener networkCallbackListener = delegate(string network, string callback) {
			if( callback.Equals("show") ) {
				Debug.Log("-->> The network: " + network + " showed an ad");
				lastAdNetwork = network;
			}
		};
		
		Heyzap.HeyzapAds.SetNetworkCallbackListener( networkCallbackListener );

		Heyzap.HZIncentivizedAd.SetDisplayListener(listener);
	}

	public void BuyShieldEnhancement()
	{
		shieldVideoWatched = true;
		Quavarel.Log("-->> buy shield ");
		if(Heyzap.HZIncentivizedAd.IsAvailable(SHIELD_HEYZAP_TAG)){
			ShowHeyZapIncentivizedAd(SHIELD_HEYZAP_TAG);
		}else if(CurrentPlayerResources.HardCurrency.Quantity >= powerUpPrice){
			CurrentPlayerResources.HardCurrency.Quantity -= powerUpPrice;
			ProfileManager.SaveCurrentPlayerProfile();
			PlayMakerFSM.BroadcastEvent("RefreshProfile");
			StartCoroutine (ActivateShieldEnhancement());
		}else{
			DialogBox.ShowDialog(string.Empty,
			                     Quavarel.Language.Get("NOT_ENOUGH_GEMS","MessageDialogs"),
			                     Quavarel.Language.Get("OK"),
			                     Quavarel.Language.Get("CANCEL","General"),
			                     true,
			                     ShowConfirmationCompleted);
		}
	}

	public void BuySpeedEnhancement()
	{
		speedVideoWatched = true;
		Quavarel.Log("-->> buy speed ");
		if(Heyzap.HZIncentivizedAd.IsAvailable(BOOST_HEYZAP_TAG)){
			ShowHeyZapIncentivizedAd(BOOST_HEYZAP_TAG);
		}else if(CurrentPlayerResources.HardCurrency.Quantity >= powerUpPrice){
			CurrentPlayerResources.HardCurrency.Quantity -= powerUpPrice;
			ProfileManager.SaveCurrentPlayerProfile();
			PlayMakerFSM.BroadcastEvent("RefreshProfile");
			StartCoroutine(ActivateSpeedEnhancement());
		}else{
			DialogBox.ShowDialog(string.Empty,
			                     Quavarel.Language.Get("NOT_ENOUGH_GEMS","MessageDialogs"),
			                     Quavarel.Language.Get("OK"),
			                     Quavarel.Language.Get("CANCEL","General"),
			                     true,
			                     ShowConfirmationCompleted);
		}
	}

	public void WatchAdForChilli()
	{
		chilliVideoWatched = true;
		Quavarel.Log("-->> buy chilli ");
		if(Heyzap.HZIncentivizedAd.IsAvailable(CHILLI_HEYZAP_TAG)){
			ShowHeyZapIncentivizedAd(CHILLI_HEYZAP_TAG);
		}else if(CurrentPlayerResources.HardCurrency.Quantity >= powerUpPrice){
			CurrentPlayerResources.HardCurrency.Quantity -= powerUpPrice;
			ProfileManager.SaveCurrentPlayerProfile();
			PlayMakerFSM.BroadcastEvent("RefreshProfile");
			StartCoroutine(RewardChilli());
		}else{
			DialogBox.ShowDialog(string.Empty,
			                     Quavarel.Language.Get("NOT_ENOUGH_GEMS","MessageDialogs"),
			                     Quavarel.Language.Get("OK"),
			                     Quavarel.Language.Get("CANCEL","General"),
			                     true,
			                     ShowConfirmationCompleted);
		}
	}
	
	public void WatchAdForSuperChilli()
	{
		superChilliVideoWatched = true;
		Quavarel.Log("-->> buy super chilli ");
		if(Heyzap.HZIncentivizedAd.IsAvailable(SUPERCHILLI_HEYZAP_TAG)){
			ShowHeyZapIncentivizedAd(SUPERCHILLI_HEYZAP_TAG);
		}else if(CurrentPlayerResources.HardCurrency.Quantity >= powerUpPrice){
			CurrentPlayerResources.HardCurrency.Quantity -= powerUpPrice;
			ProfileManager.SaveCurrentPlayerProfile();
			PlayMakerFSM.BroadcastEvent("RefreshProfile");
			StartCoroutine(RewardSuperChilli());
		}else{
			DialogBox.ShowDialog(string.Empty,
			                     Quavarel.Language.Get("NOT_ENOUGH_GEMS","MessageDialogs"),
			                     Quavarel.Language.Get("OK"),
			                     Quavarel.Language.Get("CANCEL","General"),
			                     true,
			                     ShowConfirmationCompleted);
		}
	}

	/// <summary>
	/// Answers the "not enough gems" dialog: a confirmation opens the IAP store, and cancel does
	/// nothing.
	/// </summary>
	private void ShowConfirmationCompleted(bool confirm)
	{
		if(confirm)
		{
			PlayMakerFSM.BroadcastEvent("LoadIAPStore");
		}
	}

	/// <summary>
	/// Refreshes the video-or-gems offers, hides the chilli side button, waits half a second, then
	/// opens the unlock panel for the "ChiliSingle" item. That key is one of the chilli cases in
	/// OnVirtualStoreItemPurchased.
	/// </summary>
	private IEnumerator RewardChilli()
	{
		CheckUnityAds ();
		chilliButton.sideButton.SetActive (false);
		yield return new WaitForSeconds(0.5f);

		UnlockStoreItem.ShowUnlockItemPanel("ChiliSingle",StoreCategory.PowerUps);
		ReportAdReward("Chili");
	}

	/// <summary>
	/// Counterpart of RewardChilli for the "SuperChiliSingle" item, except that the side button is
	/// hidden before the offers are refreshed.
	/// </summary>
	private IEnumerator RewardSuperChilli()
	{
		superChilliButton.sideButton.SetActive (false);
		CheckUnityAds ();
		
		yield return new WaitForSeconds(0.5f);
		UnlockStoreItem.ShowUnlockItemPanel("SuperChiliSingle",StoreCategory.PowerUps);
		ReportAdReward("SuperChili");
	}
	
	/// <summary>
	/// The button is hidden at once, before the delay, and the shield is switched on for the
	/// current player vehicle half a second later.
	/// </summary>
	private IEnumerator ActivateShieldEnhancement()
	{
		CheckUnityAds ();
		shieldEnhancementButton.buttonParent.gameObject.SetActive (false);
		
		yield return new WaitForSeconds(0.5f);
		TrackLoopController.Instance.PlayerVehicle.ToggleShieldEnhancement(true);
		ReportAdReward("ActiveShield");
		usedPassiveConsumable = true;
	}
	
	/// <summary>
	/// The same sequence as the shield reward, applied to the speed enhancement.
	/// </summary>
	private IEnumerator ActivateSpeedEnhancement()
	{
		CheckUnityAds ();
		speedEnhancementButton.buttonParent.gameObject.SetActive (false);
		
		yield return new WaitForSeconds(0.5f);
		TrackLoopController.Instance.PlayerVehicle.ToggleSpeedEnhancement(true);
		ReportAdReward("ActiveBoost");
		usedPassiveConsumable = true;
	}
	
	/// <summary>
	/// Only the first contained item of the pack is treated as its powerup. With no stock it
	/// selects the sentinel and opens the consumable store. With stock, the selection is left alone
	/// if this powerup is already selected. It always ends with Refresh.
	/// </summary>
	private void SelectItem(StoreItem powerupItem){
		Quavarel.Log("-->> select item ");
		if (powerupItem != null) {
			BasePowerUp powerup  = powerupItem.ContainedItems[0] as BasePowerUp;
			//Open store to refill selected consumable
			if(RetrieveItemQuantity(powerup) <= 0) {
				LevelLoaderCache.SelectedPowerup = powerupCleaner;
				mainConsumablePanelFSM.SendEvent("OpenConsumableStoreButtonPressed");
			}else {	
				// Reassigns only when the powerup differs from the current selection and has a
				// positive type. Otherwise, unless it is already selected, the selection falls back to the sentinel.
				if(LevelLoaderCache != null && powerup != null && powerup.PowerupType > 0 && LevelLoaderCache.SelectedPowerup != powerup) {
					LevelLoaderCache.SelectedPowerup = powerup;
				}else if(powerup == null || LevelLoaderCache.SelectedPowerup != powerup){
					Quavarel.Log("-->> levelloadercache es null");
					Quavarel.LogWarning("Omega: Selected item does not contain a powerup.");
					LevelLoaderCache.SelectedPowerup = powerupCleaner;
				}
			}
		}else {
			Quavarel.LogWarning("Omega: Received  null item to assign powerup with.");
			LevelLoaderCache.SelectedPowerup = powerupCleaner;
		}
		
		if(LevelLoaderCache.SelectedPowerup == powerupCleaner)
		{
			Quavarel.Log("-->> selectedPowerup es null");
		}
		Refresh ();
	}

	/// <summary>
	/// Silent variant used during UpdateVariables. It neither opens the store nor calls Refresh,
	/// which would loop back into UpdateVariables. With no stock it resets the stored preference to
	/// -1, but it leaves the current cache selection in place.
	/// </summary>
	private void AutoSelectItem(StoreItem powerupItem){
		if (powerupItem != null) {
			BasePowerUp powerup  = powerupItem.ContainedItems[0] as BasePowerUp;
			//Open store to refill selected consumable
			if(RetrieveItemQuantity(powerup) <= 0) {
				PlayerPrefs.SetInt("SelectedPowerUp",-1);
			}else {	
				if(LevelLoaderCache != null && powerup != null && powerup.PowerupType > 0 && LevelLoaderCache.SelectedPowerup != powerup) {
					LevelLoaderCache.SelectedPowerup = powerup;
				}
			}
		}else {
			Quavarel.LogWarning("Omega: Received  null item to assign powerup with.");
			LevelLoaderCache.SelectedPowerup = powerupCleaner;
		}
	}

	/// <summary>
	/// Answers a buy dialog: a confirmation opens the consumable store through the panel FSM.
	/// </summary>
	private void BuyConsumbleDialogResponse(bool result)
	{
		if(result)
		{
			mainConsumablePanelFSM.SendEvent("OpenConsumableStoreButtonPressed");
		}
	}

	/// <summary>
	/// Guards against a missing mainFSM so the public FSM triggers can be called in any setup.
	/// </summary>
	private void SendEventToFsm(string eventName)
	{
		if (mainFSM != null) {
			mainFSM.SendEvent (eventName);
		}
	}
	
	/// <summary>
	/// Rolls a new offer for the next race and restores all four consumable buttons, including any
	/// hidden by rewards in the previous race.
	/// </summary>
	private void OnRaceRestart()
	{
		usedPassiveConsumable = false;
		randomConsumableResult = Random.Range(0,100);
		Quavarel.Log("-->> on race restart " + randomConsumableResult);

		shieldEnhancementButtonParent.gameObject.SetActive(true);
		speedEnhancementButtonParent.gameObject.SetActive(true);
		superChilliButton.sideButton.SetActive(true);
		chilliButton.sideButton.SetActive(true);
	}

	private void OnRaceStart()
	{
		if(!usedPassiveConsumable) {
		}
	}
	
	/// <summary>
	/// Returns null when the key is empty, when the catalog controller is not available, or when
	/// the catalog has no such item. Each case logs a warning.
	/// </summary>
	private StoreItem RetrieveItemFromCatalog(string itemKey) {
		StoreItem requestedItem = null;
		
		if (string.IsNullOrEmpty (itemKey)) {
			Quavarel.LogWarning("Omega: Error with the received item name");
		} else if (CatalogController == null) {
			Quavarel.LogWarning("Omega: Store catalog is not initialized correctly");
		} else {
			requestedItem = CatalogController.RetrieveItem(itemKey,StoreCategory.PowerUps);
		}
		
		if (requestedItem == null) {
			Quavarel.LogWarning (string.Format("Omega: Couldn't retrieve item with key {0}", itemKey));
		}
		
		return requestedItem;
	}

	//Read database and updates fsm variables based on the powerups we have available
	private void UpdateVariables(){
		UpdateStoreItems ();
		if(PlayerPrefs.GetInt("SelectedPowerUp",-1) == 0){
			AutoSelectItem(chilliPackItem);
		}else if(PlayerPrefs.GetInt("SelectedPowerUp",-1) == 1){
			AutoSelectItem(superChilliPackItem);
		}
		 
		powerUpPrice = StoreViewModel.GetPowerUpVideoPrice();
		powerupPriceVariable.Value = powerUpPrice.ToString();

		if (selectedConsumableTypeIndexVar != null && LevelLoaderCache != null) {
			// The index is the selected powerup's type. The code treats 1 as chilli and 7 as super
			// chilli, and any other value selects neither.
			selectedConsumableTypeIndexVar.Value = (LevelLoaderCache.SelectedPowerup !=null) ? LevelLoaderCache.SelectedPowerup.PowerupType : 0 ;	
			chilliSelected = selectedConsumableTypeIndexVar.Value == 1;
			superChilliSelected = selectedConsumableTypeIndexVar.Value == 7;
		}
		
		if (chilliSelectedVar != null) {
			chilliSelectedVar.Value = chilliSelected;
			if(chilliSelected){
				chilliButton.buttonParent.localScale = new Vector3(buttonTargetScaleMagitude,buttonTargetScaleMagitude,1f);
			}else{
				chilliButton.buttonParent.localScale = new Vector3(1f,1f,1f);
			}
		}

		if (superChilliSelectedVar != null) {
			superChilliSelectedVar.Value = superChilliSelected;
			if(superChilliSelected){
				superChilliButton.buttonParent.localScale = new Vector3(buttonTargetScaleMagitude,buttonTargetScaleMagitude,1f);
			}else{
				superChilliButton.buttonParent.localScale = new Vector3(1f,1f,1f);
			}
		}
		
		// Zero stock overrides the selection flags and scales set above, so an empty consumable is
		// never shown as selected.
		if (InventoryBag != null) {
			if (chilliConsumableInventoryVar != null && chilliPackItem!=null){
				int nItems = RetrieveItemQuantity(chilliPackItem.ContainedItems[0]);
				chilliConsumableInventoryVar.Value = nItems.ToString();
				if(nItems <= 0){
					chilliSelectedVar.Value = false;
					chilliButton.buttonParent.localScale = new Vector3(1f,1f,1f);
				}
			}

			if (superChilliConsumableInventoryVar != null && superChilliPackItem!=null){
				int nItems = RetrieveItemQuantity(superChilliPackItem.ContainedItems[0]);
				superChilliConsumableInventoryVar.Value = nItems.ToString();	
				if(nItems <= 0){
					superChilliSelectedVar.Value = false;
					superChilliButton.buttonParent.localScale = new Vector3(1f,1f,1f);
				}
			}
		}
	}

	/// <summary>
	/// Returns 0 for a null item or a missing inventory bag, so callers treat both as "none held".
	/// </summary>
	private int RetrieveItemQuantity(IItem item) {
		int itemQuantity = 0;
		
		if (item == null) {
			Quavarel.LogWarning("Omega: Received null item to retrieve quantity");
		} else if (InventoryBag == null) {
			Quavarel.LogWarning("Omega: Inventory bag is not properly initialized");
		} else {
			itemQuantity = InventoryBag.ItemQuantity (item);
		}
		
		return itemQuantity;
	}
	
	/// <summary>
	/// Looks up only the items still missing, so the catalog is queried again on later calls until
	/// both are found.
	/// </summary>
	private void UpdateStoreItems()
	{
		if(chilliPackItem == null)
		{
			chilliPackItem = RetrieveItemFromCatalog (CHILLI_PACK_NAME);
		}
		if(superChilliPackItem == null)
		{
			superChilliPackItem = RetrieveItemFromCatalog (SUPER_CHILLI_PACK_NAME);
		}
	}

	#region Events

	/// <summary>
	/// Ignores null items and incomplete operations. Only PowerUps items whose keys appear below
	/// cause a selection; any other key is ignored.
	/// </summary>
	private void OnVirtualStoreItemPurchased(StoreItem item, bool operationCompleted) {
		if (item == null || operationCompleted == false) {
			return;
		}

		if(item.ItemCategory == (int)StoreCategory.PowerUps)
		{
			switch(item.Key)
			{
			case CHILLI_PACK_NAME:
			case "chili02":
			case "ChiliSingle":
				SelectChilliNoToggle();
				break;
			case SUPER_CHILLI_PACK_NAME:
			case "superchili02":
			case "SuperChiliSingle":
				SelectSuperChilliNoToggle();
				break;
			}
		}
	}

	/// <summary>
	/// A rewarded item is applied as a selection only while nothing is selected, so it does not
	/// replace an existing choice. The panel is refreshed either way.
	/// </summary>
	private void OnItemUnlockFrameShown(StoreItem itemRewarded)
	{
		if(LevelLoaderCache.SelectedPowerup == null)
		{
			OnVirtualStoreItemPurchased(itemRewarded,true);
		}
		Refresh ();
	}

	#endregion
}
