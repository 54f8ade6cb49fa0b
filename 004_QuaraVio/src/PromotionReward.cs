/*
 * Inspector data for what a promotion grants. Promotion.ClaimReward adds rewardAmount to hard or
 * soft currency, or passes rewardStoreId and storeCategory to the store unlock panel.
 */
using UnityEngine;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWTCore.Controllers;

public class PromotionReward : MonoBehaviour
{
    public enum PromotionRewardType {
        SOFT_CURRENCY,
        HARD_CURRENCY,
        STORE_ITEM
    }

    public PromotionRewardType rewardType;
    public int rewardAmount;
    public string rewardStoreId;
    public StoreCategory storeCategory;

    public bool rewardClaimed;

    public void ClaimReward() {
        if(!this.rewardClaimed) {
        }
    }
}
