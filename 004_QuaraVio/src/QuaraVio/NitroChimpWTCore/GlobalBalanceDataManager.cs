/*
 * Keeps the game-balance tables (experience, event data, coin rewards, gatcha, daily rewards,
 * quality) and an ads probability in static fields, so any code can query them without an
 * instance. On Start the component runs LoadContainersCR, which starts one fetch coroutine per
 * container that is missing or empty. Each fetch hands a default, cache and download URL to the
 * container's GetWWWTextResourceCR and stores the result only if it has items. Event data is
 * awaited, then UpdateEventsData copies its unlock requirements and rewards into the map's race
 * and tournament definitions. The static lookups return fallback values until their table is
 * loaded.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using QuaraVio.Core;
using QuaraVio.Core.Map;
using QuaraVio.NitroChimpWTCore.Utils.SerializedData;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserialize.Containers;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserializables;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWT.Map;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore
{
	public class GlobalBalanceDataManager : MonoBehaviour
	{	
		#region PRIVATE Properties
		/// <summary>
		/// Fallback payout returned by GetCoinPayoutRewardForRace when no level row applies;
		/// ClearData restores it to 100.
		/// </summary>
		protected static float baseCoinPayoutValue = 100;
		protected static float coinPayoutStepModifier = 1;
		#endregion
		
		#region PRIVATE Containers
		/// <summary>
		/// Static, so every instance shares the same tables and they outlive this component.
		/// LoadContainersCR refetches only those still null or empty unless forced.
		/// </summary>
		protected static ExperienceRewardContainer experienceRewardContainer;
		protected static EventDataContainer eventDataContainer;
		protected static CoinRewardsContainer coinRewardsContainer;
		protected static GatchaTableContainer gatchaTableContainer;
		protected static DailyRewardTableContainer dailyRewardTableContainer;
		protected static QualityDefinitionContainer qualityContainer;
		#endregion
		
		#region PRIVATE Ads Config properties
		/// <summary>
		/// Zero or below means not yet loaded: LoadContainersCR starts RetrieveAdsGatchaProbability
		/// whenever it sees such a value.
		/// </summary>
		protected static float baseAdsProbability = 0f;
		#endregion
		
		#region PRIVATE Controllers
		protected NitroMapController mapController;
		protected BalanceVersionController versionController;
		#endregion
		
		#region Serialized properties
		/// <summary>
		/// When false, event data is still loaded but never pushed into the map points.
		/// </summary>
		[SerializeField]
		private bool balancePointsData = true;
		#endregion
		
		#region GETTERS / SETTERS
		#region PUBLIC Properties
		public static float BaseCoinPayoutValue 
		{
			get{return baseCoinPayoutValue;}
		}
		#endregion
		
		#region PUBLIC Containers
		
		/// <summary>
		/// Quality, daily reward and experience containers have protected setters, so only this
		/// class and subclasses replace them; event, coin and gatcha setters are public.
		/// </summary>
		public static QualityDefinitionContainer QualityContainer
		{
			get
			{
				return qualityContainer;
			}
			protected set
			{
				qualityContainer = value;
			}			
		}
		
		public static DailyRewardTableContainer DailyRewardTableContainer
		{
			get
			{
				return dailyRewardTableContainer;
			}
			protected set
			{
				dailyRewardTableContainer = value;
			}
		}
		
		public static ExperienceRewardContainer ExperienceRewardContainer 
		{
			get 
			{
				return experienceRewardContainer;
			}
			protected set 
			{
				experienceRewardContainer = value;
			}
		}
		
		public static EventDataContainer EventDataContainer 
		{
			get 
			{
				return eventDataContainer;
			}
			set 
			{
				eventDataContainer = value;
			}
		}
		
		public static CoinRewardsContainer CoinRewardsContainer 
		{
			get 
			{
				return coinRewardsContainer;
			}
			set 
			{
				coinRewardsContainer = value;
			}
		}
		
		public static GatchaTableContainer GatchaTableContainer 
		{
			get 
			{
				return gatchaTableContainer;
			}
			set 
			{
				gatchaTableContainer = value;
			}
		}
		
		#endregion
		
		#region PROTECTED Controllers
		/// <summary>
		/// Resolves lazily and caches the result. The `as` cast yields null if the registered
		/// MapController is not a NitroMapController, and a null cache means the resolve is retried
		/// on every access.
		/// </summary>
		protected NitroMapController MapController 
		{
			get 
			{
				if(mapController == null && C2gs.CanResolve<MapController>()) 
				{
					mapController = C2gs.Resolve<MapController>() as NitroMapController;
				}
				return mapController;
			}
		}
		#endregion
		
		#region PRIVATE Ads Config properties
		public static float BaseAdsProbability 
		{
			get{return baseAdsProbability;}
		}
		#endregion
		
		#region PUBLIC Controllers
		/// <summary>
		/// Same lazy resolve-and-cache pattern; stays null and retries while nothing is registered.
		/// </summary>
		public BalanceVersionController VersionController
		{
			get
			{
				if (versionController == null && C2gs.CanResolve<BalanceVersionController>())
				{
					versionController = C2gs.Resolve <BalanceVersionController>();
				}
				return versionController;
			}
		}
		
		public UserEngagementEventsManager UserEngagement
		{
			get
			{
				return UserEngagementEventsManager.Instance;
			}
		}
		#endregion
		#endregion
		
		#region PUBLIC Methods
		/// <summary>
		/// Nulls five containers and restores the numeric defaults; the daily reward table is left
		/// as it is. A later LoadContainersCR then refetches the nulled tables and the ads
		/// probability.
		/// </summary>
		public static void ClearData()
		{
			GatchaTableContainer = null;
			ExperienceRewardContainer = null;
			EventDataContainer = null;
			CoinRewardsContainer = null;
			QualityContainer = null;
			
			coinPayoutStepModifier = 1;
			baseCoinPayoutValue = 100;
			baseAdsProbability = 0;
		}
		
		/// <summary>
		/// Scans the coin table for the first row whose Level equals currentLevel and picks a value
		/// by finishing position. Position 1 takes the win reward, 2 the second reward, and any
		/// other value, including 0 or negatives, the third. repeatedEvent switches from the
		/// first-play column to the grind column. For example, level 3, position 2, repeated
		/// returns that row's SecondRewardOnGrindPlay. A level of 0 or below, an unloaded table or
		/// no matching row returns baseCoinPayoutValue.
		/// </summary>
		public static float GetCoinPayoutRewardForRace(int currentLevel, int position, bool repeatedEvent = false)
		{
			float coinPayoutValue = baseCoinPayoutValue;
			
			if (currentLevel > 0)
			{
				if (CoinRewardsContainer != null && CoinRewardsContainer.ItemList != null && CoinRewardsContainer.ItemList != null)
				{
					for (int i = 0; i < CoinRewardsContainer.ItemList.Length; ++i)
					{
						DeserializableCoinsReward coinReward = CoinRewardsContainer.ItemList[i];
						
						if(coinReward != null && coinReward.Level == currentLevel)
						{
							switch (position)
							{
							case 1:
								coinPayoutValue = !repeatedEvent ? coinReward.WinRewardOnFirstPlay : coinReward.WinRewardOnGrindPlay;
								break;
								
							case 2:
								coinPayoutValue = !repeatedEvent ? coinReward.SecondRewardOnFirstPlay : coinReward.SecondRewardOnGrindPlay;
								break;
								
							default:
								coinPayoutValue = !repeatedEvent ? coinReward.ThirdRewardOnFirstPlay : coinReward.ThirdRewardOnGrindPlay;
								break;
							}
							// This break leaves the for loop, not just the switch, so the first
							// matching row wins.
							break;
						}
					}
				}
			}
			return coinPayoutValue;
		}
		
		/// <summary>
		/// Looks up the experience for a level and placing, then applies two multipliers. The scan
		/// has no break, so if several rows share a level the last one wins. Positions 1 to 3 map
		/// to their own column and any other position gets DefaultLossReward. No match gives 0. For
		/// example, a base of 50 with ExperienceMultiplier 2 and an active engagement multiplier of
		/// 1.5 returns 150.
		/// </summary>
		public static float GetExperienceRewardFromPlayerLevel(int playerLevel, int playerPosition)
		{
			float experienceReward = 0;
			
			if(ExperienceRewardContainer != null && ExperienceRewardContainer.ItemList.Length > 0)
			{
				for(int i = 0; i < ExperienceRewardContainer.ItemList.Length; i++)
				{
					DeserializableExperienceReward experienceData = ExperienceRewardContainer.ItemList[i];
					
					if(experienceData.Level == playerLevel)
					{
						switch(playerPosition)
						{
						case 1:
							experienceReward = experienceData.RewardAtFirstPlace;
							break;
						case 2:
							experienceReward = experienceData.RewardAtSecondPlace;
							break;
						case 3:
							experienceReward = experienceData.RewardAtThirdPlace;
							break;
							
						default:
							experienceReward = experienceData.DefaultLossReward;
							break;
						}
					}
				}
			}
			
			if (SROptions.Current != null) 
			{
				float expMultiplier = (float)SROptions.Current.ExperienceMultiplier;
				// A non-positive multiplier is treated as 1, so it can never zero out or negate
				// the reward.
				if (expMultiplier <= 0)
				{
					expMultiplier = 1;
				}
				experienceReward *= expMultiplier;
			}
			
			if(UserEngagementEventsManager.Instance != null) // events-expmultiplicator
			{
				float userEngagementMultiplier = UserEngagementEventsManager.Instance.expMultiplicator;
				
				// The engagement multiplier applies only while CompareExpEventTime reports the
				// event as active; otherwise the reward is left unscaled.
				if(UserEngagementEventsManager.Instance.CompareExpEventTime())
				{
					if (userEngagementMultiplier <= 0)
					{
						userEngagementMultiplier = 1;
					}
					experienceReward *= userEngagementMultiplier;
				}
			}
			
			return experienceReward;
		}
		
		/// <summary>
		/// Returns the first event row whose Id equals eventCode by ordinal string comparison, or
		/// null when the table is not loaded or has no such row.
		/// </summary>
		public static DeserializableEventData GetEventData(string eventCode)
		{
			DeserializableEventData eventData = null;
			
			// On verifee si le container a été initialisé...
			if(EventDataContainer != null && EventDataContainer.ItemList != null && EventDataContainer.ItemList.Length > 0)
			{
				// On parcours le container pour rechercher le code events
				for(int i = 0; i < EventDataContainer.ItemList.Length; i++)
				{
					DeserializableEventData containerEventData = EventDataContainer.ItemList[i];
					
					if(containerEventData.Id == eventCode)
					{
						eventData = containerEventData;
						break;
					}
				}
			}
			return eventData;
		}
		
		/// <summary>
		/// Copies the table id and each item into a new GatchaTableItem array of the same length,
		/// casting PrizeType to GatchaItemType. It expects the table, its GatchaItems array and
		/// every entry in it to be non-null.
		/// </summary>
		public static GatchaTable BuildGatchaTableFromDeserializable(DeserializableGatchaTableData table)
		{	
			GatchaTable newTable = new GatchaTable();
			newTable.TableId = table.Id;
			
			newTable.GatchaItems = new GatchaTableItem[table.GatchaItems.Length];
			for (int i = 0; i < table.GatchaItems.Length; i++)
			{
				DeserializableGatchaItemData deserializableGatcha = table.GatchaItems[i];
				newTable.GatchaItems[i] = 
					new GatchaTableItem { ItemType = (GatchaItemType)table.GatchaItems[i].PrizeType, 
					ItemKey = deserializableGatcha.ItemKey, Quantity = deserializableGatcha.Quantity, Weight = deserializableGatcha.Weight};
			}
			
			return newTable;
		}
		
		public static GatchaTable RetrieveAdsGatchaTable()
		{
			return RetrieveGatchaTableWithId("gatcha_ads_table");
		}
		
		/// <summary>
		/// Matches a table by the TableId on its first item, not by the table's own Id. Tables with
		/// no items or a null first item are skipped. The first match is converted and returned; an
		/// empty id, an unloaded container or no match gives null.
		/// </summary>
		public static GatchaTable RetrieveGatchaTableWithId(string tableId)
		{	
			GatchaTable table = null;
			
			if(!string.IsNullOrEmpty(tableId))
			{
				if(GatchaTableContainer != null && GatchaTableContainer.ItemList != null && GatchaTableContainer.ItemList.Length > 0)
				{
					for(int i = 0; i < GatchaTableContainer.ItemList.Length; i++)
					{
						bool tableFound = false;
						DeserializableGatchaTableData deserializableTable = GatchaTableContainer.ItemList[i];
						
						if(deserializableTable != null && deserializableTable.GatchaItems != null && deserializableTable.GatchaItems.Length > 0)
						{
							if(deserializableTable.GatchaItems[0] != null)
							{
								if(deserializableTable.GatchaItems[0].TableId.Equals(tableId))
								{
									tableFound = true;
									table = BuildGatchaTableFromDeserializable(deserializableTable);
								}
							}
						}
						if(tableFound){
							break;
						}
					}
				}
			}
			return table;
		}
		
		/// <summary>
		/// Downloads a plain-text number and parses it into baseAdsProbability. float.TryParse
		/// writes 0 on failure, so an unparsable body leaves the value at 0 and the next
		/// LoadContainersCR fetches it again. A request error or an empty body leaves the value
		/// unchanged.
		/// </summary>
		private static IEnumerator RetrieveAdsGatchaProbability()
		{	
			string path = SerializedDataManager.GetGatchaProbabilityDownloadPath();
			WWW resource = new WWW(path);
			// Yielding the WWW object suspends the coroutine until the request finishes.
			yield return resource;
			
			if(resource.error == null && !string.IsNullOrEmpty(resource.text))
			{
				float.TryParse(resource.text, out baseAdsProbability);
				C2gs.Log(string.Format("Omega: Retrieved probability from WWW resource [{0}]", baseAdsProbability));
			}
		}
		#endregion
		
		#region PRIVATE Methods
		private IEnumerator RetrieveExperienceContainer()
		{	
			// TRY DEFAULT
			string defaultUrl = SerializedDataManager.GetDefaultXPRewardsDataUrl();
			
			// TRY CACHE WITH DOWN PATH AS PARAMETER
			string cacheUrl = SerializedDataManager.GetXPRewardDataUrl(true);
			
			// DOWNLOAD 
			string url = SerializedDataManager.GetXPRewardDataUrl();
			
			// The callback stores the container only when it has items, and also records its
			// Version as the Balance version. LoadContainersCR does not wait for this coroutine,
			// so the table may still be null when the loader finishes.
			yield return StartCoroutine(ExperienceRewardContainer.GetWWWTextResourceCR(defaultUrl, cacheUrl, url, delegate(ExperienceRewardContainer retrievedContainer)
			{
				if(retrievedContainer!= null && retrievedContainer.ItemList.Length > 0)
				{
					ExperienceRewardContainer = retrievedContainer;

					if (VersionController != null)
					{
						VersionController.SetVersionValue(retrievedContainer.Version, BalanceVersionController.BalanceVersionElement.Balance);
					}
				}
				else
				{
					C2gs.LogError("Omega: Experience reward container was null");
				}
			}));
		}
		
		private IEnumerator RetrieveEventDataContainer()
		{
			// TRY DEFAULT
			string defaultUrl = SerializedDataManager.GetDefaultEventsDataUrl();
			
			// TRY CACHE WITH DOWN PATH AS PARAMETER
			string cacheUrl = SerializedDataManager.GetEventDataUrl(true);
			
			// DOWNLOAD 
			string url = SerializedDataManager.GetEventDataUrl();
			
			// Stores only a non-empty result. LoadContainersCR waits for this coroutine because
			// UpdateEventsData reads the table right after.
			yield return StartCoroutine(EventDataContainer.GetWWWTextResourceCR(defaultUrl, cacheUrl, url, delegate(EventDataContainer retrievedContainer)
			{
				if(retrievedContainer!= null && retrievedContainer.ItemList.Length > 0)
				{
					EventDataContainer = retrievedContainer;
				}
				else
				{
					C2gs.LogError("Omega: Event data container was null");
				}
			}));
		}
		
		private IEnumerator RetrieveDailyDataContainer()
		{
			// TRY DEFAULT
			string defaultUrl = SerializedDataManager.GetDefaultDailyDataUrl();
			
			// TRY CACHE WITH DOWN PATH AS PARAMETER
			string cacheUrl = SerializedDataManager.GetDailyRewardDataUrl(true);
			
			// DOWNLOAD 
			string url = SerializedDataManager.GetDailyRewardDataUrl();
			
			// Same store-if-non-empty pattern; no version is recorded for daily rewards.
			yield return StartCoroutine(DailyRewardTableContainer.GetWWWTextResourceCR(defaultUrl, cacheUrl, url, delegate(DailyRewardTableContainer retrievedContainer)
			{
				if(retrievedContainer!= null && retrievedContainer.ItemList.Length > 0)
				{
					DailyRewardTableContainer = retrievedContainer;
				}
				else
				{
					C2gs.LogError("Omega: Daily Reward data container was null");
				}
			}));
		}
		
		private IEnumerator RetrieveCoinRewardsContainer()
		{	
			// TRY DEFAULT
			string defaultUrl = SerializedDataManager.GetDefaultCoinRewardsDataUrl();
			
			// TRY CACHE WITH DOWN PATH AS PARAMETER
			string cacheUrl = SerializedDataManager.GetCoinRewardsDataUrl(true);
			
			// DOWNLOAD 
			string url = SerializedDataManager.GetCoinRewardsDataUrl();
			
			// Same pattern; until this finishes, coin lookups fall back to baseCoinPayoutValue.
			yield return StartCoroutine(CoinRewardsContainer.GetWWWTextResourceCR(defaultUrl, cacheUrl, url, delegate(CoinRewardsContainer retrievedContainer)
			{
				if(retrievedContainer!= null && retrievedContainer.ItemList.Length > 0)
				{
					CoinRewardsContainer = retrievedContainer;
				}
				else
				{
					C2gs.LogError("Omega: Coin data container was null");
				}
			}));
		}
		
		private IEnumerator RetrieveGatchaContainer()
		{	
			// TRY DEFAULT
			string defaultUrl = SerializedDataManager.GetDefaultGatchaDataUrl();
			
			// TRY CACHE WITH DOWN PATH AS PARAMETER
			string cacheUrl = SerializedDataManager.GetGatchaDataUrl(true);
			
			// DOWNLOAD 
			string url = SerializedDataManager.GetGatchaDataUrl();
			
			// Besides storing the table, records its Version as the Gatcha version, so the version
			// controller tracks the table actually in use.
			yield return StartCoroutine(GatchaTableContainer.GetWWWTextResourceCR(defaultUrl, cacheUrl, url, delegate(GatchaTableContainer retrievedContainer)
			{
				if(retrievedContainer!= null && retrievedContainer.ItemList.Length > 0)
				{
					GatchaTableContainer = retrievedContainer;
					if (VersionController != null)
					{
						VersionController.SetVersionValue(retrievedContainer.Version, BalanceVersionController.BalanceVersionElement.Gatcha);
					}
				}
				else
				{
					C2gs.LogError("Omega: Gatcha data container was null");
				}
			}));
		}
		#endregion

		#region MonoBehaviour Methods 
		void Start()
		{
			StartCoroutine(LoadContainersCR());
		}
		#endregion

		#region PUBLIC coroutines
		
		/// <summary>
		/// Fetches from the gatcha data URLs and parses the result as a QualityDefinitionContainer.
		/// LoadContainersCR never starts this, so callers must run it themselves. It is the only
		/// callback here that also checks ItemList for null before storing.
		/// </summary>
		public IEnumerator LoadQualityContainer()
		{
			// TRY DEFAULT
			string defaultUrl = SerializedDataManager.GetDefaultGatchaDataUrl();
			
			// TRY CACHE WITH DOWN PATH AS PARAMETER
			string cacheUrl = SerializedDataManager.GetGatchaDataUrl(true);
			
			// DOWNLOAD 
			string url = SerializedDataManager.GetGatchaDataUrl();
			
			yield return StartCoroutine(QualityDefinitionContainer.GetWWWTextResourceCR(defaultUrl, cacheUrl, url, delegate(QualityDefinitionContainer retrievedContainer)
			{
				if(retrievedContainer!= null && retrievedContainer.ItemList != null && retrievedContainer.ItemList.Length > 0)
				{
					QualityContainer = retrievedContainer;
				}
				else
				{
					C2gs.LogError("Omega: Quality data container was null");
				}
			}));
		}
		
		/// <summary>
		/// Only the event fetch is awaited; the experience, coin, daily, gatcha and ads fetches run
		/// alongside without blocking. A caller waiting on this coroutine therefore sees event data
		/// ready but not necessarily the others. forceReload refetches every container, but the ads
		/// probability is refetched only while it is 0 or below.
		/// </summary>
		public IEnumerator LoadContainersCR(bool forceReload = false)
		{
			if (forceReload || ExperienceRewardContainer == null || ExperienceRewardContainer.ItemList == null || ExperienceRewardContainer.ItemList.Length < 1)
			{
				StartCoroutine(RetrieveExperienceContainer());
			} 
			else if(VersionController != null)
			{
				// When the table is already loaded it is not refetched, so its version is
				// re-recorded here to keep the controller in step.
				VersionController.SetVersionValue(ExperienceRewardContainer.Version, BalanceVersionController.BalanceVersionElement.Balance);
			}
			
			if (forceReload || EventDataContainer == null || EventDataContainer.ItemList == null || EventDataContainer.ItemList.Length < 1)
			{
				// Events data
				yield return StartCoroutine(RetrieveEventDataContainer());
				
				// The table is pushed into the map only if the fetch actually produced rows,
				// because RetrieveEventData assumes the container is loaded.
				if(EventDataContainer != null && EventDataContainer.ItemList != null && EventDataContainer.ItemList.Length > 0 && balancePointsData)
				{
					UpdateEventsData();
				}
			} 
			else if(balancePointsData)
			{
				// The table is already loaded, so it is reapplied directly to the current map
				// points.
				UpdateEventsData();
			}
			
			if (forceReload || CoinRewardsContainer == null || CoinRewardsContainer.ItemList == null || CoinRewardsContainer.ItemList.Length < 1)
			{
				StartCoroutine(RetrieveCoinRewardsContainer());
			}
			
			if (forceReload || DailyRewardTableContainer == null || DailyRewardTableContainer.ItemList == null || DailyRewardTableContainer.ItemList.Length < 1)
			{
				StartCoroutine(RetrieveDailyDataContainer());
			}
			
			if (forceReload || GatchaTableContainer == null || GatchaTableContainer.ItemList == null || GatchaTableContainer.ItemList.Length < 1)
			{
				StartCoroutine(RetrieveGatchaContainer());
			} 
			else if(VersionController != null) 
			{
				VersionController.SetVersionValue(GatchaTableContainer.Version, BalanceVersionController.BalanceVersionElement.Gatcha);
			}
			
			if(baseAdsProbability <= 0)
			{
				StartCoroutine(RetrieveAdsGatchaProbability());
			}
			
			yield return null;
		}
		#endregion
		
		#region PRIVATE Methods
		/// <summary>
		/// Walks every map point, finds its MapPointTouch in the children and overwrites its event
		/// definitions from the event table. Race events are handled when the point has any;
		/// otherwise its tournament event, if present, is used. Points without a NitroMapPoint, a
		/// touch component or a definition are skipped.
		/// </summary>
		void UpdateEventsData()
		{
			if(MapController != null && MapController.points != null && MapController.points.Length > 0)
			{
				// On itere chaque point de la map
				for(int i = 0; i < MapController.points.Length; i++)
				{
					NitroMapPoint mapPoint = MapController.points[i].GetComponent<NitroMapPoint>();
					if(mapPoint != null)
					{
						MapPointTouch mapPointTouch = mapPoint.GetComponentInChildren<MapPointTouch>();
						if(mapPointTouch != null && mapPointTouch.pointDefinition != null)
						{
							if(mapPointTouch.pointDefinition.raceEvent.Count > 0)
							{
								for(int j = 0; j < mapPointTouch.pointDefinition.raceEvent.Count; j++)
								{
									RaceEventAsset raceAsset = mapPointTouch.pointDefinition.raceEvent[j];
									if(raceAsset != null)
									{
										RaceEvent raceEvent = raceAsset.Definition;
										if(raceEvent != null)
										{
											// The index is 1-based. For the first race event, its
											// cups and level requirements move onto the map point
											// and the event itself gets 0, so unlocking the point
											// is its only gate.
											int eventIndex = j + 1;

											// On recupere les données d'event 
											DeserializableEventData eventData = RetrieveEventData(raceAsset.Definition.EventCode);
											
											if(eventData != null)
											{
												// First event takes the cup unlock value
												if (eventIndex == 1)
												{
													mapPoint.CupsToUnlockPoint = eventData.RequiredCups;
													mapPoint.LevelToUnlock = eventData.RequiredLevel;
												}

												raceEvent.OverrideRewards = eventData.OverrideRewards > 0;
												raceEvent.RequiredCups = eventIndex == 1 ? 0 : eventData.RequiredCups;
												raceEvent.RequiredCylinders = eventData.RequiredCategory;
												raceEvent.RequiredLevel = eventIndex == 1 ? 0 : eventData.RequiredLevel;
												// A negative normal hard-currency reward is clamped
												// to 0, and a ParamModifier of 0 or below becomes 1.
												raceEvent.HardCurrencyReward = eventData.NormalHardCurrencyReward <= 0 ? 0 : eventData.NormalHardCurrencyReward;
												raceEvent.BikeParamModifier = eventData.ParamModifier > 0 ? eventData.ParamModifier : 1;
												
												// When OverrideRewards is set, the cash reward and
												// the override hard-currency value replace what was
												// just assigned. For example,
												// NormalHardCurrencyReward 3 with HardCurrencyReward
												// 10 ends at 10.
												if (raceEvent.OverrideRewards)
												{
													raceEvent.CashReward = (int)eventData.SoftCurrencyReward;
													raceEvent.HardCurrencyReward = (int)eventData.HardCurrencyReward;
												}
											}
										}
									}
								}
							}
							else if(mapPointTouch.pointDefinition.tournamentEvent != null)
							{
								TournamentEvent tournamentEvent = mapPointTouch.pointDefinition.tournamentEvent.Definition;
								if(tournamentEvent != null)
								{
									// On recupere les données d'event 
									DeserializableEventData eventData = RetrieveEventData(tournamentEvent.EventCode);
									
									if(eventData != null)
									{
										// A tournament keeps its own requirements and also copies
										// them onto the map point, unlike the first race event,
										// which is zeroed.
										mapPoint.CupsToUnlockPoint = eventData.RequiredCups;
										mapPoint.LevelToUnlock = eventData.RequiredLevel;
										
										tournamentEvent.OverrideRewards = eventData.OverrideRewards > 0;
										tournamentEvent.RequiredCups = eventData.RequiredCups;
										tournamentEvent.RequiredCylinders = eventData.RequiredCategory;
										tournamentEvent.RequiredLevel = eventData.RequiredLevel;
										tournamentEvent.HardCurrencyReward = eventData.NormalHardCurrencyReward <= 0 ? 0 : eventData.NormalHardCurrencyReward;
										tournamentEvent.BikeParamModifier = eventData.ParamModifier > 0 ? eventData.ParamModifier : 1;
										
										if (tournamentEvent.OverrideRewards)
										{
											tournamentEvent.CashReward = (int)eventData.SoftCurrencyReward;
											tournamentEvent.HardCurrencyReward = (int)eventData.HardCurrencyReward;
										}
									}
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Like GetEventData, but it skips null entries and entries with empty ids, and treats an
		/// empty code as no match. It does not check the container, so it relies on
		/// UpdateEventsData being called only after the event table is known to be loaded.
		/// </summary>
		private DeserializableEventData RetrieveEventData(string eventCode)
		{
			DeserializableEventData returnVal = null;
			
			if(!string.IsNullOrEmpty(eventCode))
			{
				for(int j = 0; j < EventDataContainer.ItemList.Length; j++)
				{
					DeserializableEventData deserializableEventData = EventDataContainer.ItemList[j];
					
					if(deserializableEventData != null && !string.IsNullOrEmpty(deserializableEventData.Id) && deserializableEventData.Id.Equals(eventCode))
					{
						returnVal = deserializableEventData;
						break;
					}
				}
			}
			return returnVal;
		}
		#endregion
	}
}
