/*
 * Keeps lifetime player statistics (trick counts, store purchases per category, pickup use and
 * pickup hits by type, respawns, consumables, start and manual boosts, coins and gems earned) and
 * rebuilds per-zone cup and event counts from the map points in the current scene. Persistent
 * counters are read from PlayerPrefs in Awake and written back by Save. Save also packs them into
 * an AchievementsTrim object, serializes it to JSON and passes it to the profile manager.
 * ExpandTrimAchievements does the reverse with a received trim. Game events feed the counters
 * between saves: a purchase saves at once, and a scene load also saves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using QuaraVio.Core;
using QuaraVio.Core.Map;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWT.Adapters.Store;
using System;
using QuaraVio.Store.StoreEntities;
using QuaraVio.Store.Controllers;
using QuaraVio.Core.SubActions;
using QuaraVio.ActionProcessing;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserialize.Containers;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserialize;
using QuaraVio.NitroChimpWT.UI.Store.ViewModels;
using fastJSON;
/// <summary>
/// Each count type is an array indexed by the integer value of its enum (TrickType, StoreCategory,
/// PickupEffectType, TrackEventType), so reordering an enum changes which slot, and which
/// PlayerPrefs key, a value lands in.
/// </summary>
public class GlobalPlayerStats : MonoBehaviour {
	private  const int TOTAL_ZONE_COUNT = 10;
	private const int TRICK_TYPE_COUNT = 14;
	private const int STORE_CATEGORY_COUNT = 14;
	private const string ANY_CHARACTER_ID = "ANY_CHARACTER";

	/// <summary>
	/// Serialized form of the persistent counters that Save hands to the profile manager.
	/// extraAchievements holds six scalars in a fixed order: respawns, consumables, start boosts,
	/// manual boosts, coins, gems. Save and ExpandTrimAchievements both rely on that order.
	/// </summary>
	public class AchievementsTrim{
		public int[] globalTrick;
		public int[] itemPurchase;
		public int []pickupUsage;
		public int []pickupSuccesfull;
		public float[] extraAchievements;
		public int [] rewardClaimed;
	}
	/// <summary>
	/// A single instance is reused, and Save replaces each of its arrays on every call.
	/// </summary>
	AchievementsTrim achievementsTrim = new AchievementsTrim ();
	private int[] trickCounts;
	private MapPointTouch[] mapPointTouchControllers;
	/// <summary>
	/// Slot 0 of both per-zone lists holds the total over all zones, and slots 1 and up hold single
	/// zones. These lists are rebuilt from the scene's map points and are never written to
	/// PlayerPrefs.
	/// </summary>
	List<int> cupsWonPerZoneList;
	List<int> unlockedEventsPerZoneList;
	/// <summary>
	/// Owned counts are rebuilt from the store lists in UpdateOwnedItemsStats and raised on each
	/// completed purchase. They are not persisted.
	/// </summary>
	private int[] ownedItemsCountersArray;
	private int[] itemPurchaseCountersArray;
	private int[] wonEventsByTypeArray;
	private int[] totalPickupUsageByTypeArray;

	//Pickup usage stats
	private int[] totalPickupSuccesfulUsageByTypeArray;

	private int playerRespawnCount;
	private int consumableUsageCount;
	private int startBoostSuccessCount;
	private int manualBoostUsageCount;
	private float totalCoinsEarned;
	private float totalGemsEarned;

	/// <summary>
	/// Member counts of the enums, set in Start. Save sizes the trim arrays with them, so a Save
	/// that runs before Start produces empty trim arrays.
	/// </summary>
	private int globalTrickLenght;
	private int itemPurchaseLenght;
	private int pickupEffectLenght;

	#region GLOBAL_STATS_GET
	/// <summary>
	/// The lazy resolvers below cache the resolved instance on the first call where Quavarel can
	/// resolve it and return null until then. OnDestroy clears the caches.
	/// </summary>
	public StoreViewModel StoreViewModelInstance
	{
		get{
			if(storeViewModel == null && Quavarel.CanResolve<StoreViewModel>())
			{
				storeViewModel = Quavarel.Resolve<StoreViewModel>();
			}
			return storeViewModel;
		}
	}

	public EventViewModel EventViewModelInstance
	{
		get{
			if(eventViewModel == null && Quavarel.CanResolve<EventViewModel>())
			{
				eventViewModel = Quavarel.Resolve<EventViewModel>();
			}
			return eventViewModel;
		}
	}
	/// <summary>
	/// StoreManagerBase is resolved and cast with as, so this stays null when the registered
	/// manager is not a StoreManager.
	/// </summary>
	protected StoreManager StoreManagerInstance
	{
		get{
			if (storeManager == null && Quavarel.CanResolve<StoreManagerBase> ()) 
			{
				StoreManagerBase storeManagerBase = Quavarel.Resolve<StoreManagerBase>();
				storeManager = storeManagerBase as StoreManager;
			}
			return storeManager;
		}
	}

	public ProfileManager ProfileManager
	{
		get{
			if(profileManager == null && Quavarel.CanResolve<ProfileManager>())
			{
				profileManager = Quavarel.Resolve<ProfileManager>();
			}
			return profileManager;
		}
	}
	
	public TrackController TrackControllerInstance
	{
		get{
			if(trackController == null && Quavarel.CanResolve<TrackController>())
			{
				trackController = Quavarel.Resolve<TrackController>();
			}
			return trackController;
		}
	}
	public MissionController MissionControllerInstance
	{
		get{
			if(missionController == null && Quavarel.CanResolve<MissionController>())
			{
				missionController = Quavarel.Resolve<MissionController>();
			}
			return missionController;
		}
	}
	StoreViewModel storeViewModel;
	EventViewModel eventViewModel;
	StoreManager storeManager;
	TrackController trackController;
	/// <summary>
	/// Set when a surprise box is picked and read by OnPowerupUsed, so a powerup use is credited to
	/// the most recently picked box type.
	/// </summary>
	PickupEffectType lastPowerupAquired;
	ProfileManager profileManager;
	MissionController missionController;
	public int PlayerRespawnCount{
		get{
			return playerRespawnCount;
		}
	}
	public float TotalCoinsEarned{
		get{
			return totalCoinsEarned;
		}
	}
	public float TotalGemsEarned{
		get{
			return totalGemsEarned;
		}
	}
	public int ConsumableUsageCount{
		get{
			return consumableUsageCount;
		}
	}
	public int StartBoostSuccessCount{
		get{
			return startBoostSuccessCount;
		}
	}
	public int ManualBoostUsageCount{
		get{
			return manualBoostUsageCount;
		}
	}
	#endregion

	#region MONOBehaviour_Methods
	/// <summary>
	/// Registers this component as the singleton and loads the stored counters in Awake, so the
	/// values exist before other objects' Start methods run.
	/// </summary>
	void Awake(){
		Quavarel.RegisterSingleton(this);
		trickCounts = new int[TRICK_TYPE_COUNT];
		totalPickupUsageByTypeArray = new int[TOTAL_ZONE_COUNT];
		totalPickupSuccesfulUsageByTypeArray = new int[TOTAL_ZONE_COUNT];
		Load();
	}

	/// <summary>
	/// Counts cups, unlocked events and won events once from the map points present at startup,
	/// then subscribes to the game events that change the counters. Each subscription is undone in
	/// OnDestroy.
	/// </summary>
	void Start ()
	{
		mapPointTouchControllers = FindObjectsOfType<MapPointTouch> ();
		UpdateEarnedThrophies();
		UpdateUnlockedEventsCount ();
		UpdateWonEventsByTypeCount ();
		StoreViewModel.OnVirtualStoreItemPurchased += OnVirtualStoreItemPurchased;
		Quavarel.EventAggregator.GetEvent<TrickCompletedEvent>().Subscribe(TrickComplete);
		Quavarel.EventAggregator.GetEvent<SceneLoadedEvent>().Subscribe(SceneWasLoaded);
		Quavarel.EventAggregator.GetEvent<SurpriseBoxPickedEvent>().Subscribe(OnSurpriseBoxPicked);
		Quavarel.EventAggregator.GetEvent<SubActionActivatedEvent>().Subscribe(OnPowerupUsed);
		Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Subscribe(OnRaceStart);
		Quavarel.EventAggregator.GetEvent<RaceEndEvent>().Subscribe(OnRaceEnd);
		Quavarel.EventAggregator.GetEvent<CurrencyAwardedEvent>().Subscribe(OnCurrencyAwarded);
		// Enum lengths used only by Save to size the trim arrays. The PlayerPrefs loops use the
		// fixed constants instead.
		globalTrickLenght = System.Enum.GetNames(typeof(TrickType)).Length;
		itemPurchaseLenght = System.Enum.GetNames(typeof(StoreCategory)).Length;
		pickupEffectLenght = System.Enum.GetNames(typeof(PickupEffectType)).Length;
	}

	/// <summary>
	/// Unsubscribes from every event that Start subscribed to and unregisters the singleton. Then
	/// it drops the cached services, so a new instance resolves them again.
	/// </summary>
	void OnDestroy()
	{
		StoreViewModel.OnVirtualStoreItemPurchased -= OnVirtualStoreItemPurchased;
		Quavarel.EventAggregator.GetEvent<TrickCompletedEvent>().Unsubscribe(TrickComplete);
		Quavarel.EventAggregator.GetEvent<SceneLoadedEvent>().Unsubscribe(SceneWasLoaded);
		Quavarel.EventAggregator.GetEvent<SurpriseBoxPickedEvent>().Unsubscribe(OnSurpriseBoxPicked);
		Quavarel.EventAggregator.GetEvent<SubActionActivatedEvent>().Unsubscribe(OnPowerupUsed);
		Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(OnRaceStart);
		Quavarel.EventAggregator.GetEvent<RaceEndEvent>().Unsubscribe(OnRaceEnd);
		Quavarel.EventAggregator.GetEvent<CurrencyAwardedEvent>().Unsubscribe(OnCurrencyAwarded);
		Quavarel.UnregisterSingleton<GlobalPlayerStats>();
		storeViewModel = null;
		eventViewModel = null;
		storeManager = null;
		profileManager = null;
		trackController = null;
		missionController = null;
	}
	#endregion

	#region MONOBehaviour_Methods
	/// <summary>
	/// Rebuilds every in-memory persistent counter from PlayerPrefs, and a missing key reads as 0.
	/// Keys are the prefix plus the enum member name, e.g. "GLOBAL_TRICK_COUNT_" followed by the
	/// name of TrickType 3.
	/// </summary>
	public void Load ()
	{
		trickCounts = new int[TRICK_TYPE_COUNT];
		for (int i = 0; i < trickCounts.Length; i++) {
			trickCounts [i] = PlayerPrefs.GetInt ("GLOBAL_TRICK_COUNT_" + ((TrickType)i).ToString (), 0);
		}
		// The arrays are freshly allocated, so the Set helpers, which add to the slot, end up
		// storing exactly the loaded value.
		itemPurchaseCountersArray = new int[STORE_CATEGORY_COUNT];
		for (int i = 0; i < STORE_CATEGORY_COUNT; i++) {
			SetItemPurchaseCount ((StoreCategory)i, PlayerPrefs.GetInt ("ITEM_PURCHASE_COUNT_" + ((StoreCategory)i).ToString (), 0));
		}
		totalPickupUsageByTypeArray = new int[TOTAL_ZONE_COUNT];
		for (int i = 0; i < TOTAL_ZONE_COUNT; i++) {
			SetPickupUsageCount ((PickupEffectType)i, PlayerPrefs.GetInt ("PICKUP_USAGE_COUNT_" + ((PickupEffectType)i).ToString (), 0));
		}
		totalPickupSuccesfulUsageByTypeArray = new int[TOTAL_ZONE_COUNT];
		for (int i = 0; i < TOTAL_ZONE_COUNT; i++) {
			SetPickupSuccesfulUsageByType ((PickupEffectType)i, PlayerPrefs.GetInt ("PICKUP_SUCCESFULL_USAGE_COUNT_" + ((PickupEffectType)i).ToString (), 0));
		}
		playerRespawnCount = PlayerPrefs.GetInt ("PLAYER_RESPAWN_COUNT", 0);
		consumableUsageCount = PlayerPrefs.GetInt ("CONSUMABLE_USAGE_COUNT", 0);
		startBoostSuccessCount = PlayerPrefs.GetInt ("START_BOOST_SUCCESS_COUNT", 0);
		manualBoostUsageCount = PlayerPrefs.GetInt ("MANUAL_BOOST_USAGE_COUNT", 0);
		totalCoinsEarned = PlayerPrefs.GetFloat ("TOTAL_COINS_EARNED", 0);
		totalGemsEarned = PlayerPrefs.GetFloat ("TOTAL_GEMS_EARNED", 0);
		Quavarel.Log ("Global player stats loaded");
	}
	
	/// <summary>
	/// Writes every persistent counter to PlayerPrefs and copies the same values into the trim. In
	/// each loop, slots at or beyond the enum's length go to PlayerPrefs only. For example, if
	/// StoreCategory has 12 members, slots 12 and 13 are saved but left out of the trim.
	/// </summary>
	public void Save ()
	{
		//setup trim data
		achievementsTrim.globalTrick = new int[globalTrickLenght];
		achievementsTrim.itemPurchase = new int[itemPurchaseLenght];
		achievementsTrim.pickupUsage = new int[pickupEffectLenght];
		achievementsTrim.pickupSuccesfull= new int[pickupEffectLenght];

		// trickCounts is recreated empty if missing, so the loop writes zeros rather than failing.
		if (trickCounts == null) {
			trickCounts = new int[TRICK_TYPE_COUNT];
		}
		for (int i = 0; i < trickCounts.Length; i++) 
		{
			PlayerPrefs.SetInt ("GLOBAL_TRICK_COUNT_" + ((TrickType)i).ToString (), trickCounts [i]);
			if(i < globalTrickLenght){
				achievementsTrim.globalTrick[i] = trickCounts [i];
			}

		}
		for (int i = 0; i < STORE_CATEGORY_COUNT; i++) 
		{
			PlayerPrefs.SetInt ("ITEM_PURCHASE_COUNT_" + ((StoreCategory)i).ToString (), itemPurchaseCountersArray[i]);
			if(i < itemPurchaseLenght){
				achievementsTrim.itemPurchase[i] = itemPurchaseCountersArray [i];
			}
		}
		for (int i = 0; i < TOTAL_ZONE_COUNT; i++) {
			PlayerPrefs.SetInt ("PICKUP_USAGE_COUNT_" + ((PickupEffectType)i).ToString (), totalPickupUsageByTypeArray[i]);
			if(i < pickupEffectLenght){
				achievementsTrim.pickupUsage[i] =  totalPickupUsageByTypeArray [i];
			}
		}
		
		for (int i = 0; i < TOTAL_ZONE_COUNT; i++) {
			PlayerPrefs.SetInt ("PICKUP_SUCCESFULL_USAGE_COUNT_" + ((PickupEffectType)i).ToString (), totalPickupSuccesfulUsageByTypeArray[i]);
			if(i < pickupEffectLenght){
				achievementsTrim.pickupSuccesfull[i] = totalPickupSuccesfulUsageByTypeArray [i];
			}
		}
		//save data

		achievementsTrim.extraAchievements = new float[6];
		// Each scalar goes to its PlayerPrefs key and to its fixed position in extraAchievements,
		// and ExpandTrimAchievements reads the positions back in the same order.
		PlayerPrefs.SetInt ("PLAYER_RESPAWN_COUNT", playerRespawnCount);
		achievementsTrim.extraAchievements[0] = playerRespawnCount;
		PlayerPrefs.SetInt ("CONSUMABLE_USAGE_COUNT", consumableUsageCount);
		achievementsTrim.extraAchievements[1] = consumableUsageCount;
		PlayerPrefs.SetInt ("START_BOOST_SUCCESS_COUNT", startBoostSuccessCount);
		achievementsTrim.extraAchievements[2] = startBoostSuccessCount;
		PlayerPrefs.SetInt ("MANUAL_BOOST_USAGE_COUNT", manualBoostUsageCount);
		achievementsTrim.extraAchievements[3] = manualBoostUsageCount;
		PlayerPrefs.SetFloat ("TOTAL_COINS_EARNED", totalCoinsEarned);
		achievementsTrim.extraAchievements[4] = totalCoinsEarned;
		PlayerPrefs.SetFloat ("TOTAL_GEMS_EARNED", totalGemsEarned);
		achievementsTrim.extraAchievements[5] = totalGemsEarned;

		// The mission reward flags travel with the stats, taken straight from the mission
		// controller.
		achievementsTrim.rewardClaimed = MissionControllerInstance.RewardClaimedArray;

		// The JSON is only handed to the profile manager when it is non-empty and a ProfileManager
		// can be resolved. PlayerPrefs have been written either way.
		string achievementJson = JSON.Instance.ToJSON(achievementsTrim, new JSONParameters());


		if (!string.IsNullOrEmpty (achievementJson) && ProfileManager != null) {
			ProfileManager.SaveAchievements (achievementJson);
		}
		Quavarel.Log ("Global player stats saved");
	}
	/// <summary>
	/// Applies a received trim by writing its values to PlayerPrefs, then calls Load to pull them
	/// back into memory. Arrays that are missing in the trim leave their keys untouched. Shorter
	/// arrays overwrite only their leading slots.
	/// </summary>
	public void ExpandTrimAchievements(AchievementsTrim achievementsTrim){
		if(achievementsTrim != null)
		{
			if(achievementsTrim.globalTrick != null){
				for (int i = 0; i <achievementsTrim.globalTrick.Length; i++) 
				{
					PlayerPrefs.SetInt ("GLOBAL_TRICK_COUNT_" + ((TrickType)i).ToString (), achievementsTrim.globalTrick[i]);
				}
			}
			if(achievementsTrim.itemPurchase != null){
				for (int i = 0; i < achievementsTrim.itemPurchase.Length; i++) 
				{
					PlayerPrefs.SetInt ("ITEM_PURCHASE_COUNT_" + ((StoreCategory)i).ToString (), achievementsTrim.itemPurchase[i]);
				}
			}

			if(achievementsTrim.pickupUsage != null){
				for (int i = 0; i < achievementsTrim.pickupUsage.Length; i++) {
					PlayerPrefs.SetInt ("PICKUP_USAGE_COUNT_" + ((PickupEffectType)i).ToString (), achievementsTrim.pickupUsage[i]);
				}
			}

			if(achievementsTrim.pickupSuccesfull != null){
				for (int i = 0; i < achievementsTrim.pickupSuccesfull.Length; i++) {
					PlayerPrefs.SetInt ("PICKUP_SUCCESFULL_USAGE_COUNT_" + ((PickupEffectType)i).ToString (), achievementsTrim.pickupSuccesfull[i]);
				}
			}


			// Each scalar is applied only if the array reaches its position, so a trim with four
			// entries leaves coins and gems as they were. Counts are stored as floats and
			// truncated by the int cast, so 3.9 becomes 3.
			if (achievementsTrim.extraAchievements != null && 0 < achievementsTrim.extraAchievements.Length) {
				PlayerPrefs.SetInt ("PLAYER_RESPAWN_COUNT", (int)achievementsTrim.extraAchievements[0]);
			}
			if (achievementsTrim.extraAchievements != null && 1 < achievementsTrim.extraAchievements.Length) {
				PlayerPrefs.SetInt ("CONSUMABLE_USAGE_COUNT", (int)achievementsTrim.extraAchievements[1]);
			}
			if (achievementsTrim.extraAchievements != null && 2 < achievementsTrim.extraAchievements.Length) {
				PlayerPrefs.SetInt ("START_BOOST_SUCCESS_COUNT", (int)achievementsTrim.extraAchievements[2]);
			}
			if (achievementsTrim.extraAchievements != null && 3 < achievementsTrim.extraAchievements.Length) {
				PlayerPrefs.SetInt ("MANUAL_BOOST_USAGE_COUNT", (int)achievementsTrim.extraAchievements[3]);
			}
			if (achievementsTrim.extraAchievements != null && 4 < achievementsTrim.extraAchievements.Length) {
				PlayerPrefs.SetFloat ("TOTAL_COINS_EARNED", achievementsTrim.extraAchievements[4]);
			}
			if (achievementsTrim.extraAchievements != null && 5 < achievementsTrim.extraAchievements.Length) {
				PlayerPrefs.SetFloat ("TOTAL_GEMS_EARNED", achievementsTrim.extraAchievements[5]);
			}
			// Fits the received reward flags to the controller's current length. Missing slots are
			// filled with zero and extra slots are dropped. With a length of 5 and received flags
			// [1,1,0], the result is [1,1,0,0,0]. Init then runs on the new array.
			int [] savedRewardClaimed = new int[MissionControllerInstance.RewardClaimedArray.Length];
			for (int i = 0; i < savedRewardClaimed.Length; i++) {
				if(i < achievementsTrim.rewardClaimed.Length){
					savedRewardClaimed[i] = achievementsTrim.rewardClaimed[i];
				}
			}
			MissionControllerInstance.RewardClaimedArray = savedRewardClaimed;
			MissionControllerInstance.Init();
			
			
			// Forwards the received trim to the profile manager as it was received, not a trim
			// rebuilt from local state.
			string achievementJson = JSON.Instance.ToJSON(achievementsTrim, new JSONParameters());
			if (!string.IsNullOrEmpty (achievementJson) && ProfileManager != null) {
				ProfileManager.SaveAchievements (achievementJson);
			}
			// Load runs last, so the in-memory counters reflect all the PlayerPrefs writes above.
			Load ();
		}else{
			Quavarel.Log ("achievementsTrim is null");
		}
		
	}
	/// <summary>
	/// Zeroes the PlayerPrefs keys only. Because the method is static it leaves any live instance's
	/// counters alone, so a later Save from that instance writes the old values back unless Load
	/// runs first.
	/// </summary>
	public static void Format()
	{
		for (int i = 0; i < TRICK_TYPE_COUNT; i++) 
		{
			PlayerPrefs.SetInt ("GLOBAL_TRICK_COUNT_" + ((TrickType)i).ToString (), 0);
		}
		for (int i = 0; i < STORE_CATEGORY_COUNT; i++) 
		{
			PlayerPrefs.SetInt ("ITEM_PURCHASE_COUNT_" + ((StoreCategory)i).ToString (), 0);
		}
		for (int i = 0; i < TOTAL_ZONE_COUNT; i++) {
			PlayerPrefs.SetInt ("PICKUP_USAGE_COUNT_" + ((PickupEffectType)i).ToString (), 0);
			PlayerPrefs.SetInt ("PICKUP_SUCCESFULL_USAGE_COUNT_" + ((PickupEffectType)i).ToString (), 0);
		}
		PlayerPrefs.SetInt ("PLAYER_RESPAWN_COUNT", 0);
		PlayerPrefs.SetInt ("CONSUMABLE_USAGE_COUNT", 0);
		PlayerPrefs.SetInt ("START_BOOST_SUCCESS_COUNT", 0);
		PlayerPrefs.SetInt ("MANUAL_BOOST_USAGE_COUNT", 0);
		PlayerPrefs.SetFloat ("TOTAL_COINS_EARNED", 0);
		PlayerPrefs.SetFloat ("TOTAL_GEMS_EARNED", 0);
		Quavarel.Log ("Global player stats formated");
	}
	#endregion
	
	#region PUBLIC_GET_METHODS
	public int GetGlobalTrickCount(TrickType type)
	{
		return trickCounts [(int)type];
	}
	
	/// <summary>
	/// Slot 0 is the all-zones total. A negative or larger-than-count zone falls back to slot 0. A
	/// zone equal to the count passes the first check but fails the second and returns 0. With 10
	/// slots, -1 gives the total and 10 gives 0.
	/// </summary>
	public int GetEarnedTrophyCount (int zoneNumber)
	{
		int earnedTrophyCount = 0;
		if (zoneNumber < 0 || zoneNumber > cupsWonPerZoneList.Count) 
		{
			zoneNumber = 0;
		}
		if (cupsWonPerZoneList != null && cupsWonPerZoneList.Count > zoneNumber) 
		{
			earnedTrophyCount = cupsWonPerZoneList [zoneNumber];
		}
		return earnedTrophyCount;
	}

	/// <summary>
	/// Follows the same indexing and fallback rules as GetEarnedTrophyCount, but over the
	/// unlocked-event counts.
	/// </summary>
	public int GetUnlockedEventsCount(int zoneNumber)
	{
		int earnedTrophyCount = 0;

		if (zoneNumber < 0 || zoneNumber > unlockedEventsPerZoneList.Count) 
		{
			zoneNumber = 0;
		}

		if (unlockedEventsPerZoneList != null && unlockedEventsPerZoneList.Count > zoneNumber) 
		{
			earnedTrophyCount = unlockedEventsPerZoneList [zoneNumber];
		}
		return earnedTrophyCount;
	}

	/// <summary>
	/// wonEventsByTypeArray has nine slots, filled by UpdateWonEventsByTypeCount, and returns 0
	/// before the first count.
	/// </summary>
	public int GetCompletedEventsByType(TrackEventType type)
	{
		int count = 0;
		if (wonEventsByTypeArray != null) 
		{
			count =	wonEventsByTypeArray [(int)type];
		}
		return count;
	}

	public int GetPurchasedItemsCount (StoreCategory category)
	{
		int itemPurchaseCount = 0;
		if (itemPurchaseCountersArray != null) 
		{
			itemPurchaseCount = itemPurchaseCountersArray[(int)category];
		}
		return itemPurchaseCount;
	}

	public int GetPickupUsageByType (PickupEffectType type)
	{
		int timesUsed = 0;
		if (totalPickupUsageByTypeArray != null) {
			timesUsed = totalPickupUsageByTypeArray [(int)type];
		}
		return timesUsed;
	}

	public int GetPickupSuccesfulUsageByType (PickupEffectType type)
	{
		int timesUsed = 0;
		if (totalPickupSuccesfulUsageByTypeArray != null) {
			timesUsed = totalPickupSuccesfulUsageByTypeArray [(int)type];
		}
		return timesUsed;
	}

	/// <summary>
	/// Counts medals in tiers: silver counts only after bronze, and gold only after silver. An
	/// event with bronze and gold but no silver returns 1, and a null event or missing view model
	/// returns 0.
	/// </summary>
	public int GetRaceEventEarnedCups(RaceEvent raceEvent)
	{
		int cupCount = 0;
		if (EventViewModelInstance != null && raceEvent != null && EventViewModelInstance.CheckBronceMedal (raceEvent)) 
		{
			++cupCount;
			if (EventViewModelInstance.CheckSilverMedal (raceEvent)) 
			{
				++cupCount;
				if (EventViewModelInstance.CheckGoldMedal (raceEvent)) 
				{
					++cupCount;
				}
			}
		}
		return cupCount;
	}
	#endregion
	
	#region PRIVATE_SETTERS_METHODS
	/// <summary>
	/// The three setters add to the slot rather than replace it, and allocate the array on first
	/// use.
	/// </summary>
	void SetItemPurchaseCount (StoreCategory category, int value)
	{
		if (itemPurchaseCountersArray == null) 
		{
			itemPurchaseCountersArray = new int[STORE_CATEGORY_COUNT];
		}
		itemPurchaseCountersArray[(int)category] += value;
	}

	void SetPickupUsageCount (PickupEffectType type, int value)
	{
		if (totalPickupUsageByTypeArray == null) 
		{
			totalPickupUsageByTypeArray = new int[TOTAL_ZONE_COUNT];
		}
		totalPickupUsageByTypeArray [(int)type] += value;
	}

	void SetPickupSuccesfulUsageByType (PickupEffectType type, int value)
	{
		if (totalPickupSuccesfulUsageByTypeArray == null) 
		{
			totalPickupSuccesfulUsageByTypeArray = new int[TOTAL_ZONE_COUNT];
		}
		totalPickupSuccesfulUsageByTypeArray [(int)type] += value;
	}
	#endregion
	


	#region FOR_TEST_PURPOSES
	public int GetOwnedItemsCount(StoreCategory category)
	{
		int timesUsed = 0;
		if (ownedItemsCountersArray != null) 
		{
			timesUsed = ownedItemsCountersArray[(int)category];
		}
		return timesUsed;
	}
	#endregion
	#region EVENT_SUBSCRIPTION_METHODS
	#region VIRTUAL_STORE
	/// <summary>
	/// Ignores purchases that did not complete. A null item is counted as InAppPurchase. The
	/// purchase counter is raised for every category, and the owned counter only for the five item
	/// categories in the switch. Each completed purchase is saved at once.
	/// </summary>
	void OnVirtualStoreItemPurchased(StoreItem item, bool operationCompleted)
	{
		if (!operationCompleted) 
		{
			return;
		}
		StoreCategory itemCategory = StoreCategory.InAppPurchase;
		if (item != null) {
			itemCategory = (StoreCategory)item.ItemCategory;
		}
		Debug.Log ("******************Purchased item in the category = " + itemCategory);
		if (itemPurchaseCountersArray == null) 
		{
			itemPurchaseCountersArray = new int[STORE_CATEGORY_COUNT];	
		}
		itemPurchaseCountersArray [(int)itemCategory]++;
		switch (itemCategory) {
		case StoreCategory.Vehicle:
			ownedItemsCountersArray[(int)StoreCategory.Vehicle]++;
			break;
		case StoreCategory.Character:
			ownedItemsCountersArray[(int)StoreCategory.Character]++;
			break;
		case StoreCategory.CharacterGearHead:
			ownedItemsCountersArray[(int)StoreCategory.CharacterGearHead]++;
			break;
		case StoreCategory.CharacterGearBody:
			ownedItemsCountersArray[(int)StoreCategory.CharacterGearBody]++;
			break;
		case StoreCategory.CharacterGearNeck:
			ownedItemsCountersArray[(int)StoreCategory.CharacterGearNeck]++;
			break;
		}
		RefreshAchievements ();
		Save ();
	}
	void RefreshAchievements(){
	}
	#endregion
	/// <summary>
	/// Only remembers the box's type. The usage is counted later, when the powerup fires.
	/// </summary>
	void OnSurpriseBoxPicked (PickupDetailArguments args)
	{
		lastPowerupAquired = (PickupEffectType)args.ItemIndex;
	}
	/// <summary>
	/// A use with lastPowerupAquired equal to None counts as a successful start boost. In every
	/// case the usage slot of the remembered type is incremented, the None slot included.
	/// </summary>
	void OnPowerupUsed ()
	{
		if (lastPowerupAquired == PickupEffectType.None) {
			++startBoostSuccessCount;
		}

			++totalPickupUsageByTypeArray [(int)lastPowerupAquired];

	}
	/// <summary>
	/// Hooks the current player vehicle's own aggregator for respawns, consumables and manual
	/// boosts, and hooks the global aggregator for crashes. OnRaceEnd removes the same handlers, so
	/// these counters only change between a race start and its end.
	/// </summary>
	void OnRaceStart ()
	{
		var playerActionObjectEventAggregator = TrackControllerInstance.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator;
		playerActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent> ().Subscribe (OnPlayerRespawned);

		playerActionObjectEventAggregator.GetEvent<StartPowerupActivatedEvent> ().Subscribe (OnConsumableUsed);
		playerActionObjectEventAggregator.GetEvent<ManualBoostUsedEvent> ().Subscribe (OnManualBoostUsed);

		Quavarel.EventAggregator.GetEvent<VehicleCrashedEvent>().Subscribe (OnVehicleCrashed);
	}

	/// <summary>
	/// Reads PlayerVehicle again, so the vehicle must still be the one subscribed in OnRaceStart
	/// for the handlers to be removed.
	/// </summary>
	void OnRaceEnd ()
	{
		var playerActionObjectEventAggregator = TrackControllerInstance.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator;
		playerActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent> ().Unsubscribe (OnPlayerRespawned);
		
		playerActionObjectEventAggregator.GetEvent<StartPowerupActivatedEvent> ().Unsubscribe (OnConsumableUsed);
		playerActionObjectEventAggregator.GetEvent<ManualBoostUsedEvent> ().Unsubscribe (OnManualBoostUsed);

		Quavarel.EventAggregator.GetEvent<VehicleCrashedEvent>().Unsubscribe (OnVehicleCrashed);
	}
	void OnPlayerRespawned (bool invinsible)
	{
		++playerRespawnCount;
	}

	/// <summary>
	/// Counts a successful pickup hit when the vehicle responsible for a crash is the player's. The
	/// crash cause is mapped to the matching pickup type. Causes outside the six listed map to None
	/// and are not counted.
	/// </summary>
	void OnVehicleCrashed (CrashDetail crashDetails)
	{
		bool isplayerVehicle = false;
		// The ID is checked before the lookup, so an unknown responsible vehicle simply counts as
		// not the player.
		if (TrackControllerInstance.CheckVehicleByID (crashDetails.VehicleResponsibleID)) {
			isplayerVehicle = TrackControllerInstance.GetVehicleByID (crashDetails.VehicleResponsibleID).Vehicle.IsPlayer;
		}
		if (isplayerVehicle) {
			PickupEffectType pickupEffect = PickupEffectType.None;
			switch (crashDetails.CrashResponsible) {
			case CrashResponsible.Bat: 
				pickupEffect = PickupEffectType.Bat; 
				break;
			case CrashResponsible.Bomb: 
				pickupEffect = PickupEffectType.Bomb; 
				break;
			case CrashResponsible.Missile: 
				pickupEffect = PickupEffectType.Missiles; 
				break;
			case CrashResponsible.Punch: 
				pickupEffect = PickupEffectType.Punch; 
				break;
			case CrashResponsible.Shield: 
				pickupEffect = PickupEffectType.Shield; 
				break;
			case CrashResponsible.SuperChilli: 
				pickupEffect = PickupEffectType.SuperChilli; 
				break;
			}
			if (pickupEffect != PickupEffectType.None) {
				if (totalPickupSuccesfulUsageByTypeArray == null) {
					totalPickupSuccesfulUsageByTypeArray = new int[TOTAL_ZONE_COUNT];
				}
				totalPickupSuccesfulUsageByTypeArray [(int)pickupEffect]++;
			}
		}
	}
	/// <summary>
	/// Soft currency adds to the coin total and hard currency to the gem total. Other currency
	/// types are ignored. The totals only reach storage on the next Save.
	/// </summary>
	void OnCurrencyAwarded (CurrencyAwardedArguments args)
	{
		switch (args.Type) {
		case CurrencyType.SoftCurrency: 
			totalCoinsEarned += args.Amount;
			break;
		case CurrencyType.HardCurrency: 
			totalGemsEarned += args.Amount;
			break;
		}
	}
	void OnConsumableUsed ()
	{
		++consumableUsageCount;
	}
	void OnManualBoostUsed ()
	{
		++manualBoostUsageCount;
	}
	#endregion

	#region INIT_STATS
	/// <summary>
	/// Finds the new scene's map points and starts four recounts, each deferred three frames after
	/// the scene-loaded event. Save runs right away, before those recounts finish. That is
	/// harmless, because the recounted values are not among the persisted counters.
	/// </summary>
	void SceneWasLoaded (int sceneIndex)
	{
		mapPointTouchControllers = FindObjectsOfType<MapPointTouch> ();
		StartCoroutine(UpdateEarnedThropiesCR());
		StartCoroutine(UpdateOwnedItemsStatsCR());
		StartCoroutine (UpdateUnlockedEventsCountCR ());
		StartCoroutine (UpdateWonEventsByTypeCountCR ());
		Save ();
	}
	/// <summary>
	/// The three yields put the recount three frames after the scene-loaded event rather than in
	/// the same frame.
	/// </summary>
	IEnumerator UpdateEarnedThropiesCR()
	{
		yield return null;
		yield return null;
		yield return null;
		UpdateEarnedThrophies ();
	}

	IEnumerator UpdateUnlockedEventsCountCR ()
	{
		yield return null;
		yield return null;
		yield return null;
		UpdateUnlockedEventsCount ();
	}

	IEnumerator UpdateWonEventsByTypeCountCR ()
	{
		yield return null;
		yield return null;
		yield return null;
		UpdateWonEventsByTypeCount ();
	}

	IEnumerator UpdateOwnedItemsStatsCR()
	{
		yield return null;
		yield return null;
		yield return null;

		UpdateOwnedItemsStats();
	}
	#endregion

	/// <summary>
	/// Resets the owned counts, then requests five store lists. Each callback adds its purchased
	/// items when its list arrives, so the counts fill in asynchronously and read low until every
	/// list has returned.
	/// </summary>
	private void UpdateOwnedItemsStats()
	{
		if (StoreManagerInstance != null) {
			ownedItemsCountersArray = new int[STORE_CATEGORY_COUNT];	
			GetStoreItemList (StoreCategory.Character, ANY_CHARACTER_ID, OnStoreCharacterListReturned);
			GetStoreItemList (StoreCategory.Vehicle, ANY_CHARACTER_ID, OnStoreBikeListReturned);
			GetStoreItemList (StoreCategory.CharacterGearHead, ANY_CHARACTER_ID, OnStoreHelmetListReturned);
			GetStoreItemList (StoreCategory.CharacterGearBody, ANY_CHARACTER_ID, OnStoreSuitListReturned);
			GetStoreItemList (StoreCategory.CharacterGearNeck, ANY_CHARACTER_ID, OnStoreAccesoryListReturned);
		}
	}

	/// <summary>
	/// A pass over the scene's map points. A tournament point reports its completed cups from its
	/// tournament definition, and any other point reports CupsWonOnEvent. Each amount is added both
	/// to its zone and to slot 0. For example, 3 cups in zone 2 and 1 cup in zone 3 give list[2]=3,
	/// list[3]=1 and list[0]=4.
	/// </summary>
	[ContextMenu("UpdateEarnedThrophies")]
	private void UpdateEarnedThrophies()
	{
		cupsWonPerZoneList = new List<int> (TOTAL_ZONE_COUNT);
		for (int i = 0; i < TOTAL_ZONE_COUNT; i++) 
		{
			cupsWonPerZoneList.Add(0);
		}
		for (int i = 0; i < mapPointTouchControllers.Length; i++) 
		{
			MapPointTouch mapPointTouchController = mapPointTouchControllers [i];
			if (mapPointTouchController != null) 
			{
				int collectedCups = 0;
				if (mapPointTouchController.TournamentEventDefinition != null) {
					collectedCups = mapPointTouchController.GetTournamentCompleteCups(mapPointTouchController.TournamentEventDefinition.Definition);
				} else {
					collectedCups = mapPointTouchController.CupsWonOnEvent;
				}
				// ZoneNumber must be below TOTAL_ZONE_COUNT, since the list has exactly that many
				// slots.
				cupsWonPerZoneList [mapPointTouchController.ZoneNumber] += collectedCups;
				cupsWonPerZoneList [0] += collectedCups;
			}
		}
	}

	/// <summary>
	/// Skips map points whose current state is Locked. For every other point it counts the race
	/// events that the event view model allows to be shown, and adds them to the point's zone and
	/// to the slot 0 total.
	/// </summary>
	private void UpdateUnlockedEventsCount ()
	{
		unlockedEventsPerZoneList = new List<int> (TOTAL_ZONE_COUNT);
		for (int i = 0; i < TOTAL_ZONE_COUNT; i++) 
		{
			unlockedEventsPerZoneList.Add(0);
		}
		for (int i = 0; i < mapPointTouchControllers.Length; i++) 
		{
			MapPointTouch mapPointTouchController = mapPointTouchControllers [i];
			if (mapPointTouchController != null && mapPointTouchController.CurrentPoint.state != MapPointState.Locked) 
			{
				int availableEvents = 0;
				for (int raceEventIndex = 0; raceEventIndex < mapPointTouchController.RaceEvents.Count; raceEventIndex++) 
				{
					RaceEventAsset raceEvent = mapPointTouchController.RaceEvents[raceEventIndex];
					if (EventViewModelInstance.CanShowEvent(raceEvent)) 
					{
						availableEvents++;
					}
				}
				unlockedEventsPerZoneList [mapPointTouchController.ZoneNumber] += availableEvents;
				unlockedEventsPerZoneList [0] += availableEvents;
			}
		}
	}

	/// <summary>
	/// Counts, per event type, the race events with at least a bronze medal across all map points.
	/// The array is rebuilt on every call, so repeat calls do not accumulate.
	/// </summary>
	private void UpdateWonEventsByTypeCount()
	{
		wonEventsByTypeArray = new int[9];
		for (int i = 0; i < mapPointTouchControllers.Length; i++) 
		{
			MapPointTouch mapPointTouchController = mapPointTouchControllers [i];
			if (mapPointTouchController != null) 
			{
				for (int raceEventIndex = 0; raceEventIndex < mapPointTouchController.RaceEvents.Count; raceEventIndex++) 
				{
					RaceEventAsset raceEvent = mapPointTouchController.RaceEvents[raceEventIndex];
					if (GetRaceEventEarnedCups(raceEvent.Definition) >= 1) 
					{
						wonEventsByTypeArray[(int)raceEvent.Definition.EventType]++;
					}
				}
			}
		}
	}
	/// <summary>
	/// Counts only tricks done by the player's vehicle. The trick value indexes trickCounts
	/// directly, which has TRICK_TYPE_COUNT slots.
	/// </summary>
	private void TrickComplete (TrickCompletedEventArguments args)
	{
		if (args.Vehicle.IsPlayer) {
			trickCounts [(int)args.CompletedTrick]++;
		}
	}

	/// <summary>
	/// The five list callbacks each add the purchased items of their list to their own category's
	/// owned count. They depend on UpdateOwnedItemsStats having allocated ownedItemsCountersArray
	/// first.
	/// </summary>
	void OnStoreCharacterListReturned (IList<StoreItem> loadedStoreItems)
	{
		for(int i = 0; i < loadedStoreItems.Count; i++)
		{	
			if(loadedStoreItems[i].IsItemPurchased){
				ownedItemsCountersArray[(int)StoreCategory.Character]++;
			}
		}
	}
	void OnStoreBikeListReturned(IList<StoreItem> loadedStoreItems)
	{
		for(int i = 0; i < loadedStoreItems.Count; i++)
		{	
			if(loadedStoreItems[i].IsItemPurchased){
				ownedItemsCountersArray[(int)StoreCategory.Vehicle]++;
			}
		}
	}

	void OnStoreHelmetListReturned(IList<StoreItem> loadedStoreItems)
	{
		for(int i = 0; i < loadedStoreItems.Count; i++)
		{	
			if(loadedStoreItems[i].IsItemPurchased){
				ownedItemsCountersArray[(int)StoreCategory.CharacterGearHead]++;
			}
		}
	}
	void OnStoreSuitListReturned(IList<StoreItem> loadedStoreItems)
	{
		for(int i = 0; i < loadedStoreItems.Count; i++)
		{	
			if(loadedStoreItems[i].IsItemPurchased){
				ownedItemsCountersArray[(int)StoreCategory.CharacterGearBody]++;
			}
		}
	}
	void OnStoreAccesoryListReturned(IList<StoreItem> loadedStoreItems)
	{
		for(int i = 0; i < loadedStoreItems.Count; i++)
		{	
			if(loadedStoreItems[i].IsItemPurchased){
				ownedItemsCountersArray[(int)StoreCategory.CharacterGearNeck]++;
			}
		}
	}
	/// <summary>
	/// Loads the category's container data in a coroutine from the three paths given by the store
	/// manager. The loaded collection is stored on the store manager when it is not null, and then
	/// the manager is asked to deliver the item list to actionResult.
	/// </summary>
	void GetStoreItemList(StoreCategory storeCategory,string characterID,  Action<IList<StoreItem>> actionResult)
	{
		string wwwDataUrl 	= StoreManagerInstance.GetDefaultDataUrl(storeCategory);
		string assetFilePath 	= StoreManagerInstance.GetCategoryDataUrl(storeCategory, true);
		string streamFilePath 	= StoreManagerInstance.GetCategoryDataUrl(storeCategory, false);
		
		switch (storeCategory) 
		{
		// For None and the vehicle-part categories, nothing is loaded, and actionResult is never
		// called.
		case StoreCategory.None:
			break;
		case StoreCategory.Vehicle:
			if (StoreManagerInstance != null) 
			{
				StartCoroutine(VehicleContainer.GetWWWTextResourceCR( wwwDataUrl ,assetFilePath, streamFilePath, (VehicleContainer retrievedCollection) =>
				                                                   {
					if(retrievedCollection != null)
					{
						StoreManagerInstance.DeserializedVehicleData = retrievedCollection;
					}
					StoreManagerInstance.GetVehiclesAsync(actionResult, true);
				}));
			}
			break;
		case StoreCategory.Character:
			if (StoreManagerInstance != null) {
				StartCoroutine(CharacterContainer.GetWWWTextResourceCR( wwwDataUrl ,assetFilePath, streamFilePath, (CharacterContainer retrievedCollection) =>
				                                                     {
					if(retrievedCollection != null)
					{
						StoreManagerInstance.DeserializedCharacterData = retrievedCollection;
					}
					StoreManagerInstance.GetCharactersAsync(actionResult, true);
				}));
			}
			break;
		case StoreCategory.VehicleTires:
		case StoreCategory.VehicleExhaust:
		case StoreCategory.VehicleChassis:
		case StoreCategory.VehicleEngine:
		case StoreCategory.VehicleSuspension:
			break;
		case StoreCategory.CharacterGearHead:
		case StoreCategory.CharacterGearNeck:
		case StoreCategory.CharacterGearBody:
			if (StoreManagerInstance != null) {
				StartCoroutine(AccessoryContainer.GetWWWTextResourceCR( wwwDataUrl ,assetFilePath, streamFilePath, (AccessoryContainer retrievedCollection) =>
				                                                      {
					if(retrievedCollection != null)
					{
						StoreManagerInstance.DeserializedAccessoryData = retrievedCollection;
					}
					// Accessory lists are only requested when a character ID is given. Here every
					// caller passes ANY_CHARACTER_ID, so the request is always made.
					if(characterID != null && characterID != string.Empty)
					{
						StoreManagerInstance.GetAccessoriesAsync(storeCategory, characterID, actionResult, true);
					}
				}));
			}
			break;
		}
	}
}
