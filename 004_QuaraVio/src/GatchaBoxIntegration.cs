/*
 * Runs a gacha reward box: two PlayMaker FSMs stay disabled until ShowGatcha enables them and, one
 * frame later, sends ShowGatchaBox. Before that, a SetGatcha overload writes the reward id and
 * amount into the main FSM's variables, either supplied by the caller or drawn at random from the
 * ads gatcha table. GiveReward later applies a reward to the current player profile or opens the
 * unlock-item panel. The component is reachable through the static Instance, set in Awake, and
 * through the container, registered in Start. SetGatcha needs Start to have fetched the FSM
 * variables first.
 */
using QuaraVio.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Model;
using HutongGames.PlayMaker;
using UnityEngine;

public class GatchaBoxIntegration : MonoBehaviour
{
    private static GatchaBoxIntegration instance;
	public PlayMakerFSM mainFSM;
    public PlayMakerFSM rewardFSM;

    FsmInt rewardID;
    FsmFloat rewardAmount;

    // Reward Item Info
    string rewardItemKey;
    QuaraVio.NitroChimpWT.Adapters.Store.StoreCategory storeCategory;

    // To know special reward item
    public bool isSpecialTournamentReward;

    public string RewardItemName { get; private set; }
    
    public int RewardAmount { get; private set; }

    //Gatcha System
    GatchaTable gatchaRewardTable;
    GatchaRewardController gatchaRewardController;
    UnlockStoreItemPanelIntegration unlockStoreItemPanel;
    ProfileManager profileManager;

    [SerializeField]
    private Animator gachaBoxAnimator;

    public static GatchaBoxIntegration Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Resolved lazily from the container and cached. It stays null, and is retried, while it
    /// cannot be resolved. The other container-backed properties below follow the same pattern.
    /// </summary>
    public ProfileManager ProfileManager
    {
        get
        {
            if(profileManager == null && C2gs.CanResolve<ProfileManager>())
            {
                profileManager = C2gs.Resolve<ProfileManager>();
            }

            return profileManager;
        }
    }

    public UnlockStoreItemPanelIntegration UnlockStoreItemPanel
    {
        get
        {
            if(unlockStoreItemPanel == null && C2gs.CanResolve<UnlockStoreItemPanelIntegration>())
            {
                unlockStoreItemPanel = C2gs.Resolve<UnlockStoreItemPanelIntegration>();
            }

            return unlockStoreItemPanel;
        }
    }

    public GatchaTable GatchaRewardTable
    {
        get
        {
            // Loaded from GlobalBalanceDataManager instead of the container. Once a non-null table
            // is cached it is reused until OnDestroy.
            if(gatchaRewardTable == null)
            {
                gatchaRewardTable = GlobalBalanceDataManager.RetrieveAdsGatchaTable();
            }

            return gatchaRewardTable;
        }
    }

    public GatchaRewardController GatchaRewardController
    {
        get
        {
            if(gatchaRewardController == null && C2gs.CanResolve<GatchaRewardController>())
            {
                gatchaRewardController = C2gs.Resolve<GatchaRewardController>();
            }

            return gatchaRewardController;
        }
    }
    
    void Awake()
    {
        instance = this;
    }

	void Start ()
	{
	    C2gs.RegisterSingleton<GatchaBoxIntegration>(this);
		rewardID = mainFSM.FsmVariables.GetFsmInt("rewardID");

		rewardAmount = mainFSM.FsmVariables.GetFsmFloat("rewardAmount");
	
		mainFSM.enabled = false;
        rewardFSM.enabled = false;
	}

    void OnDestroy()
    {
        // Clearing the static instance and the container registration leaves Instance null once
        // this object is destroyed.
        profileManager = null;
        unlockStoreItemPanel = null;
        gatchaRewardTable = null;
        gatchaRewardController = null;
        instance = null;
        C2gs.UnregisterSingleton<GatchaBoxIntegration>();
    }

	public void ShowGatcha()
	{
		mainFSM.enabled = true;
        rewardFSM.enabled = true;
        StartCoroutine(ShowGatchaCR());
	}

    IEnumerator ShowGatchaCR()
    {
        // The event is sent one frame after ShowGatcha enables both FSMs rather than in the same
        // call.
        yield return null;
        mainFSM.SendEvent("ShowGatchaBox");
    }

    public void StopAnimation()
    {
        if(gachaBoxAnimator != null)
        {
            gachaBoxAnimator.Stop();
        }
    }

    public void PlayAnimation(string stateName)
    {
        if(gachaBoxAnimator != null && !string.IsNullOrEmpty(stateName))
        {
            gachaBoxAnimator.Play(stateName);
        }
    }

    public void ResetAnimation()
    {
        if(gachaBoxAnimator != null)
        {
            // Rewinds to time zero before stopping, whereas StopAnimation stops without rewinding.
            gachaBoxAnimator.SetTime(0);
            gachaBoxAnimator.Stop();
        }
    }

    /// <summary>
    /// The parameters shadow the FSM variable fields, so the amounts applied come from the caller,
    /// not from the FSM. Ids 0 to 2 add the amount to soft currency, hard currency or experience,
    /// and id 3 opens the unlock panel. Any other id, including the multiplier ids 4 to 6, does
    /// nothing here. With isSpecialTournamentReward set, only id 3 has an effect.
    /// </summary>
    public void GiveReward(int rewardID, float rewardAmount)
    {
        // Check special type 
        if( !isSpecialTournamentReward)
        {
            switch (rewardID) 
            {
                case 0: //Soft currency
                    {
                        ProfileManager.CurrentPlayerProfile.Resources.SoftCurrency.Quantity += rewardAmount;
                    }
                    break;
                    
                case 1: //hard currency
                    {
                        ProfileManager.CurrentPlayerProfile.Resources.HardCurrency.Quantity += rewardAmount;
                    }
                    break;
                
                case 2: //experience
                    {
                        ProfileManager.CurrentPlayerProfile.Resources.Experience.Quantity += rewardAmount;
                    }
                    break;

                case 3: // reward item
                    {
                        // Relies on the item key and category stored by the four-argument
                        // SetGatcha; without a key no panel opens.
                        if(UnlockStoreItemPanel != null && !string.IsNullOrEmpty(rewardItemKey))
                        {
                            UnlockStoreItemPanel.ShowUnlockItemPanel(rewardItemKey, storeCategory);
                        }
                    }
                    break;
            }
        }
        else
        {
            switch (rewardID) 
            {
                case 0: //Soft currency
                case 1: //hard currency
                case 2: //experience
                    {
                        // IGNORE -Should not get here.
                    }
                    break;

                case 3: // reward item
                    {
                        if (UnlockStoreItemPanel != null && !string.IsNullOrEmpty(rewardItemKey))
                        {
                            C2gs.Log("-->> unlock item");
                            UnlockStoreItemPanel.ShowUnlockItemPanel(rewardItemKey, storeCategory);
                        }
                    }
                    break;
            }
        }
    }
	
	/// <summary>
	/// Sets only the FSM variables; a key and category stored by an earlier four-argument call are
	/// kept.
	/// </summary>
	public void SetGatcha(int id, float amount)
	{
        rewardID.Value = id;
        rewardAmount.Value = amount;
	}

    /// <summary>
    /// Example: if the controller returns a HardCurrency item of quantity 50, the FSM gets id 1 and
    /// amount 50, RewardAmount is 50 and RewardItemName is Gems. A HardCurrencyMultiplier item
    /// instead gives id 5 and the name GemsMultiplier.
    /// </summary>
    public void SetGatcha()
    {
        // Set to ignore
        int itemID = -1;
        int itemAmount = 0;

        //Get random number based on probability
        float probability = UnityEngine.Random.Range(0.0f, 1.0f);

        // Get item type from probability
        if (GatchaRewardController != null)
        {
            // The probability comes from Random.Range with float bounds, which includes both ends,
            // so it lies in 0 to 1 inclusive. It is passed together with the table to the
            // controller.
            GatchaTableItem resulItem = GatchaRewardController.RetrieveGatchaItem(GatchaRewardTable, probability);

            // RewardAmount and RewardItemName are set whenever an item is found, even if its type
            // has no id mapping below.
            if (resulItem != null)
            {
                // Get gatcha item quantity
                itemAmount = resulItem.ItemQuantity;

                // Convert gatcha type to id
                itemID = ConvertGatchaTypeIdFromEnum(resulItem.ItemType);

                //set reward amount
                RewardAmount = itemAmount;

                // item name
                string itemName = resulItem.ItemType.ToString();
                if (itemName.Contains("HardCurrency"))
                {
                    itemName = itemName.Replace("HardCurrency", "Gems");
                }else if (itemName.Contains("SoftCurrency"))
                {
                    itemName = itemName.Replace("SoftCurrency", "Coins");
                }
                RewardItemName = itemName;
            }
        }

        // Check if id is set properly
        if (itemID > -1)
        {
            C2gs.Log(string.Format("Omega: Set item with ID [{0}] and amount [{1}]", itemID, itemAmount));
            rewardID.Value = itemID;
            rewardAmount.Value = itemAmount;
        }
        else
        {
            // Reached when no item was found or its type maps to -1. In that case the FSM
            // variables keep their previous values.
            C2gs.LogError(string.Format("Omega: Couldn't retrieve gatcha reward from table"));
        }
    }

    /// <summary>
    /// Stores the key and category that GiveReward needs for id 3, in addition to the FSM values.
    /// </summary>
    public void SetGatcha(int id, float amount, string itemKey, QuaraVio.NitroChimpWT.Adapters.Store.StoreCategory category)
    {
        rewardID.Value = id;
        rewardAmount.Value = amount;

        // Store to use if necessary
        rewardItemKey = itemKey;
        storeCategory = category;

        C2gs.Log("-->> gatcha reward setting " + id  + " " + amount + " " + itemKey + category);
    }

    /// <summary>
    /// Ids 0 and 1 match GiveReward's currency cases, and the multiplier types get 4 to 6. Any
    /// other type returns -1, which SetGatcha treats as no reward.
    /// </summary>
    int ConvertGatchaTypeIdFromEnum(GatchaItemType baseCode)
    {
        int id = -1;

        switch (baseCode)
        {
            case GatchaItemType.SoftCurrency:
                id = 0;
                break;

            case GatchaItemType.SoftCurrencyMultiplier:
                id = 4;
                break;

            case GatchaItemType.HardCurrency:
                id = 1;
                break;

            case GatchaItemType.HardCurrencyMultiplier:
                id = 5;
                break;

            case GatchaItemType.ExperienceMultiplier:
                id = 6;
                break;
        }

        return id;
    }
}
