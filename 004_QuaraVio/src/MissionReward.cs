/*
 * Attaches a reward to a mission and tracks whether it has been claimed, with the lasting claimed
 * state kept by MissionController per achievement tier. Services are resolved lazily from C2gs and
 * cached. Start reads the claimed flag from the controller, ClaimReward pays out and records the
 * claim there, and ResetReward clears it. When the reward is a store item the player already owns,
 * InitReward or OnStoreListReturned turn it into soft or hard currency worth a fixed fraction of
 * the item's price. GetStoreItemList fetches store data and passes the loaded item list to a
 * callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWT.UI.Store.ViewModels;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserialize.Containers;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.ObmeZaWTCore.Controllers;
using QuaraVio.Store;
using QuaraVio.Store.Controllers;
using QuaraVio.Store.StoreEntities;
using UnityEngine;

[RequireComponent(typeof(Mission))]
public class MissionReward : MonoBehaviour 
{
    /// <summary>
    /// SOFT_CURRENCY is 0 and the others follow in order, so HARD_CURRENCY is 1 and STORE_ITEM is 2
    /// as integers.
    /// </summary>
    public enum MissionRewardType
    {
        SOFT_CURRENCY = 0,
        HARD_CURRENCY,
        STORE_ITEM
    }

    /// <summary>
    /// Fraction of an owned item's price that is paid out instead of the item; with 0.4, an item
    /// costing 250 gives 100.
    /// </summary>
    public float backupPercentageCost = 0.4f;
    public MissionRewardType rewardType;
    public int              rewardAmount;
    public string           rewardStoreID;
    public StoreCategory    storeCategory;

    /// <summary>
    /// Local copy of the claimed state, read from the controller in Start and updated by
    /// ClaimReward and ResetReward.
    /// </summary>
    private bool rewardClaimed;
    private Mission owner;
    private MissionController missionController;
    private StoreManager storeManager;
    private StoreViewModel  storeViewModel;

    public Mission Owner
    {
        get
        {
            // Each access looks up the Mission on this GameObject and links its reward back to
            // this component, so the link holds even if Reset never ran.
            owner = GetComponent<Mission>();
            owner.reward = this;
            return owner;
        }
    }

    public MissionController MissionControllerInstance
    {
        get
        {
            if (missionController == null && C2gs.CanResolve<MissionController>())
            {
                missionController = C2gs.Resolve<MissionController>();
            }
            return missionController;
        }
    }

    public StoreManager StoreManagerInstance
    {
        get
        {
            // Resolved as StoreManagerBase and cast; if the registered manager is another
            // subclass, the cast gives null and the next access tries again.
            if (storeManager == null && C2gs.CanResolve<StoreManagerBase>())
            {
                storeManager = C2gs.Resolve<StoreManagerBase>() as StoreManager;
            }
            return storeManager;
        }
    }

    public StoreViewModel StoreViewModelInstance
    {
        get
        {
            if (storeViewModel == null && C2gs.CanResolve<StoreViewModel>())
            {
                storeViewModel = C2gs.Resolve<StoreViewModel>();
            }
            return storeViewModel;
        }
    }

    public bool RewardClaimed
    {
        get
        {
            return rewardClaimed;
        }
    }

	/// <summary>
	/// Unity calls Reset when the component is added or reset in the editor, which links the
	/// mission to this reward at that point.
	/// </summary>
	private void Reset()
    {
        owner = GetComponent<Mission>();
        owner.reward = this;
    }

    void Start()
    {
        // The controller decides the claimed state by the mission's tier position in its
        // achievement, so a reward can start as claimed because a later tier was claimed.
        this.rewardClaimed = this.MissionControllerInstance.RewardClaimed(this.Owner);
    }

    public void ClaimReward()
    {
        if (RewardClaimed == false)
        {
            // The payout runs before the controller check, but the claim is recorded only when a
            // MissionController is registered.
            this.DoPayout();
            if (this.MissionControllerInstance != null)
            {
                this.rewardClaimed = true;
                MissionControllerInstance.ClaimReward(this.Owner);
            }
        }
        else
        {
            Debug.LogError("Reward for mission ID = " + owner.ID + " already claimed");
        }
    }

    public void ResetReward()
    {
        if (this.MissionControllerInstance != null)
        {
            this.rewardClaimed = false;
            // Resetting clears the claimed state of the whole achievement in the controller, not
            // only of this mission.
            this.MissionControllerInstance.ResetReward(this.Owner);
        }
    }

    private void DoPayout()
    {
    }

    public void InitReward()
    {
        // Only store-item rewards are converted. The item is looked up by rewardStoreID in the
        // view-model collection that matches storeCategory.
        if (this.rewardType == MissionRewardType.STORE_ITEM)
        {
            StoreItem storeItem = null;
            // Categories outside these five leave storeItem null, so the reward stays as
            // configured.
            switch(this.storeCategory)
            {
            case StoreCategory.Character:
                if (this.StoreViewModelInstance.CharacterCollection.ContainsKey(this.rewardStoreID))
                {
                    storeItem = this.StoreViewModelInstance.CharacterCollection[this.rewardStoreID];
                }
                break;
            case StoreCategory.Vehicle:
                if (this.StoreViewModelInstance.VehicleCollection.ContainsKey(this.rewardStoreID))
                {
                    storeItem = this.StoreViewModelInstance.VehicleCollection[this.rewardStoreID];
                }
                break;
            case StoreCategory.CharacterGearHead:
                if (this.StoreViewModelInstance.HelmetCollection.ContainsKey(this.rewardStoreID))
                {
                    storeItem = this.StoreViewModelInstance.HelmetCollection[this.rewardStoreID];
                }
                break;
            case StoreCategory.CharacterGearBody:
                if (this.StoreViewModelInstance.SuitCollection.ContainsKey(this.rewardStoreID))
                {
                    storeItem = this.StoreViewModelInstance.SuitCollection[this.rewardStoreID];
                }
                break;
            case StoreCategory.CharacterGearNeck:
                if (this.StoreViewModelInstance.AccesoryCollection.ContainsKey(this.rewardStoreID))
                {
                    storeItem = this.StoreViewModelInstance.AccesoryCollection[this.rewardStoreID];
                }
                break;
            }

            // An item that is not found or not yet owned stays a store-item reward; an owned item
            // becomes currency.
            if (storeItem != null && storeItem.IsItemPurchased == true)
            {
                // The price is scaled and truncated toward zero: 99 units at 0.4 gives 39.6,
                // stored as 39.
                this.rewardAmount = (int)((float)storeItem.Price.CurrencyUnits * this.backupPercentageCost);

                // A price type that is neither soft nor hard currency changes rewardAmount but
                // leaves rewardType as STORE_ITEM.
                if (storeItem.Price.Type == (int)CurrencyType.SoftCurrency)
                {
                    this.rewardType = MissionRewardType.SOFT_CURRENCY;
                } 
                else if (storeItem.Price.Type == (int)CurrencyType.HardCurrency)
                {
                    this.rewardType = MissionRewardType.HARD_CURRENCY;
                }
            }
        }
    }

    /// <summary>
    /// Loads the category's store data through a coroutine that is given the default, development
    /// and normal URLs from the manager. It then asks the manager for the item list and passes that
    /// list to actionResult.
    /// </summary>
    private void GetStoreItemList(StoreCategory storeCategory, string characterID, Action<IList<StoreItem>> actionResult)
    {
        string defaultDataUrl = StoreManagerInstance.GetDefaultDataUrl(storeCategory);
        string catergoryDevDataUrl = StoreManagerInstance.GetCategoryDataUrl(storeCategory, true);
        string catergoryDataUrl = StoreManagerInstance.GetCategoryDataUrl(storeCategory, false);
        switch(storeCategory) 
        {
        case StoreCategory.None:
            break;
        case StoreCategory.Vehicle:
            if (StoreManagerInstance != null)
            {
                StartCoroutine
                (
                    VehicleContainer.GetWWWTextResourceCR(defaultDataUrl, catergoryDevDataUrl, catergoryDataUrl, 
                                                          (VehicleContainer retrievedCollection) => 
                                                          {
                                                              // A null result leaves the manager's deserialized
                                                              // data as it was; the item list is requested either
                                                              // way.
                                                              if(retrievedCollection != null)
                                                              {
                                                                  StoreManagerInstance.DeserializedVehicleData = retrievedCollection;
                                                              }
                                             
                                                              StoreManagerInstance.GetVehiclesAsync(actionResult, true);
                                                          }
                                                         )
                );
            }
            break;
        case StoreCategory.Character:
            if (StoreManagerInstance != null)
            {
                StartCoroutine
                (
                    CharacterContainer.GetWWWTextResourceCR(defaultDataUrl, catergoryDevDataUrl, catergoryDataUrl, 
                                                            (CharacterContainer retrievedCollection) => 
                                                            {
                                                                if(retrievedCollection != null)
                                                                {
                                                                    StoreManagerInstance.DeserializedCharacterData = retrievedCollection;
                                                                }
                                             
                                                                StoreManagerInstance.GetCharactersAsync(actionResult, true);
                                                            }
                                                           )
                );
            }
            break;
        // Vehicle part categories and None start no request, so actionResult is never called for
        // them.
        case StoreCategory.VehicleTires:
        case StoreCategory.VehicleExhaust:
        case StoreCategory.VehicleChassis:
        case StoreCategory.VehicleEngine:
        case StoreCategory.VehicleSuspension:
            break;
        case StoreCategory.CharacterGearHead:
        case StoreCategory.CharacterGearNeck:
        case StoreCategory.CharacterGearBody:
            if (StoreManagerInstance != null)
            {
                StartCoroutine
                (
                    AccessoryContainer.GetWWWTextResourceCR(defaultDataUrl, catergoryDevDataUrl, catergoryDataUrl, 
                                                            (AccessoryContainer retrievedCollection) => 
                                                            {
                                                                if(retrievedCollection != null)
                                                                {
                                                                    StoreManagerInstance.DeserializedAccessoryData = retrievedCollection;
                                                                }
                                             
                                                                // Accessory lists are per character; without a
                                                                // character ID the data is still stored, but
                                                                // actionResult is never called.
                                                                if(characterID != null && characterID != string.Empty)
                                                                {
                                                                    StoreManagerInstance.GetAccessoriesAsync(storeCategory, characterID, actionResult, true);
                                                                }
                                                            }
                                                           )
                );
            }
            break;
        }
    }

    private void OnStoreListReturned(IList<StoreItem> loadedStoreItems)
    {
        // Applies the same price conversion as InitReward to the owned item whose key matches
        // rewardStoreID; if several items match, the last one wins.
        for (int k = 0; k < loadedStoreItems.Count; k++)
        {
            if(loadedStoreItems[k].IsItemPurchased == true && loadedStoreItems[k].Key == rewardStoreID)
            {
                this.rewardAmount = (int)((float)loadedStoreItems[k].Price.CurrencyUnits * this.backupPercentageCost);

                if (loadedStoreItems[k].Price.Type == (int)CurrencyType.SoftCurrency)
                {
                    this.rewardType = MissionRewardType.SOFT_CURRENCY;
                } 
                else if (loadedStoreItems[k].Price.Type == (int)CurrencyType.HardCurrency)
                {
                    this.rewardType = MissionRewardType.HARD_CURRENCY;
                }
            }
        }
    }
}
