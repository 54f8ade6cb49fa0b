/*
 * Inspector-filled array of promotion entries, with index-based getters for each field and setters
 * that attach a PlayMakerFSM to an entry at runtime. Every getter indexes promotionsList directly.
 */
using System;
using UnityEngine;

public class PromotionItem : MonoBehaviour
{

    #region public properties
    /// <summary>
    /// Reads the array length directly, with no null check.
    /// </summary>
    public int PromotionsCount
    {
        get
        {
            return promotionsList.Length;
        }
    }
    #endregion

    #region public methods
    /// <summary>
    /// SetFSM and SetStateMachine do the same thing. The direct cast throws InvalidCastException
    /// for an object that is not a PlayMakerFSM, and an out-of-range index throws, as in every
    /// getter here.
    /// </summary>
    public void SetFSM(int index, UnityEngine.Object fsm)
    {
        promotionsList[index].ItemFSM = (PlayMakerFSM)fsm;
    }

    public void SetStateMachine(int index, UnityEngine.Object fsm)
    {
        promotionsList[index].ItemFSM = (PlayMakerFSM)fsm;
    }

    public string GetPromotionId(int index)
    {
        return promotionsList[index].promotionId;
    }

    public int GetRewardIntAt(int index)
    {
        return promotionsList[index].rewardInt;
    }

    public string GetPromotionNameAt(int index)
    {
        return promotionsList[index].promotionName;
    }

    public Texture GetPromotionIconAt(int index)
    {
        return promotionsList[index].icon;
    }

    public string GetPromotionDescriptionAt(int index)
    {
        return promotionsList[index].description;
    }

    public bool GetPromotionIsCompleteAt(int index)
    {
        return promotionsList[index].isComplete;
    }

    public string GetPromotionRewardAt(int index)
    {
        return promotionsList[index].reward;
    }

    public bool GetPromotionIsSoftCurrencyAt(int index)
    {
        return promotionsList[index].isSoftCurrency;
    }

    public bool GetPromotionIsHardCurrencyAt(int index)
    {
        return promotionsList[index].isHardCurrency;
    }

    public bool GetPromotionIsStoreItemAt(int index)
    {
        return promotionsList[index].isStoreItem;
    }

    public bool GetDontShowCompleteMark(int index)
    {
        return promotionsList[index].dontShowCompleteMark;
    }
    #endregion

    #region public Fields
    public PromotionItemList[] promotionsList;
    #endregion

    /// <summary>
    /// One promotion's display and reward data, edited in the Inspector.
    /// </summary>
    [Serializable]
    public class PromotionItemList
    {
        public string promotionName;
        public Texture icon;
        public string description;
        /// <summary>
        /// isComplete, like the other fields, is Inspector data only; nothing here changes it at
        /// runtime.
        /// </summary>
        public bool isComplete;
        public string reward;
        public bool isSoftCurrency;
        public bool isHardCurrency;
        public bool isStoreItem;
        public string promotionId;
        public int rewardInt;
        public bool dontShowCompleteMark;

        #region fsmField
        /// <summary>
        /// Private and without SerializeField, so Unity does not serialize it; it is set only
        /// through SetFSM or SetStateMachine at runtime.
        /// </summary>
        private PlayMakerFSM itemFSM;

        public PlayMakerFSM ItemFSM
        {
            get
            {
                return itemFSM;
            }
            set
            {
                itemFSM = value;
            }
        }
        #endregion
    }

}
