/*
 * Drives one promotion item's FSM and claims its reward through a PromotionsController resolved
 * from the Quavarel container. Start caches the item FSM's variables by name. ClaimReward matches
 * the FSM's id against each controller promotion, marks the item complete, runs the promotion and
 * records whether coins or gems were won. The matching effect event is sent only when the
 * application next regains focus, together with a Refresh event, and the flags are cleared after
 * sending.
 */
using System;
using QuaraVio.Core;
using HutongGames.PlayMaker;
using UnityEngine;

public class PromotionItemIntegration : MonoBehaviour
{

    #region public properties

    /// <summary>
    /// Resolved lazily and cached. It stays null while no PromotionsController is registered, and
    /// the lookup is retried on each access until one is.
    /// </summary>
    public PromotionsController PromoControlller
    {
        get
        {
            if (promoController == null && Quavarel.CanResolve<PromotionsController>())
            {
                promoController = Quavarel.Resolve<PromotionsController>();
            }
            return promoController;
        }
    }

    #endregion

    #region unity methods
    private void Start()
    {
        isSoftCurrencyVariable = itemFSM.FsmVariables.GetFsmBool(isSoftCurrencyVariableName);
        isHardCurrencyVariable = itemFSM.FsmVariables.GetFsmBool(isHardCurrencyVariableName);
        isStoreItemVariable = itemFSM.FsmVariables.GetFsmBool(isStoreItemVariableName);
        rewardAmountVariable = itemFSM.FsmVariables.GetFsmString(rewardAmountVariableName);
        descriptionVariable = itemFSM.FsmVariables.GetFsmString(descriptionVariableName);
        iconVariable = itemFSM.FsmVariables.GetFsmTexture(iconVariableName);
        promotionNameVariable = itemFSM.FsmVariables.GetFsmString(promotionNameVariableName);
        isCompleteVariable = itemFSM.FsmVariables.GetFsmBool(isCompleteVariableName);
        rewardIntVariable = itemFSM.FsmVariables.GetFsmInt(rewardIntVariableName);
        promotionIdVariable = itemFSM.FsmVariables.GetFsmString(promotionIdVariableName);

    }
    #endregion

    private void UpdateVariables()
    {

    }

    /// <summary>
    /// On focus gain, this refetches isComplete by name, refreshes the FSM, then fires at most one
    /// currency effect, because ClaimReward sets one flag and clears the other. Each flag is
    /// cleared once sent, so the effect plays once per claim.
    /// </summary>
    private void OnApplicationFocus(bool focusStatus)
    {
        if (focusStatus)
        {
            isCompleteVariable = itemFSM.FsmVariables.GetFsmBool(isCompleteVariableName);

            itemFSM.SendEvent("Refresh");
            if (isSoftCurrency)
            {
                itemFSM.SendEvent("PromoCoinsEffect");
                isSoftCurrency = false;
            }
            if (isHardCurrency)
            {
                itemFSM.SendEvent("PromoGemsEffect");
                isHardCurrency = false;
            }
        }
    }

    /// <summary>
    /// Every controller promotion whose promotionType string equals the FSM id is handled; an empty
    /// or null id matches none.
    /// </summary>
    public void ClaimReward()
    {
        if (PromoControlller != null)
        {
            for (int i = 0; i < PromoControlller.promotions.Count; i++)
            {
                if (!string.IsNullOrEmpty(promotionIdVariable.Value) && string.Equals(promotionIdVariable.Value, PromoControlller.promotions[i].promotionType.ToString()))
                {
                    // Soft currency is checked first. If an item has both flags set, this branch
                    // marks it complete, so the hard-currency branch below is skipped and only the
                    // coin effect is queued.
                    if (isSoftCurrencyVariable.Value && !isCompleteVariable.Value)
                    {
                        isCompleteVariable.Value = true;
                        isSoftCurrency = true;
                        isHardCurrency = false;
                    }
                    if (isHardCurrencyVariable.Value && !isCompleteVariable.Value)
                    {
                        isCompleteVariable.Value = true;
                        isHardCurrency = true;
                        isSoftCurrency = false;
                    }

                    // These three steps run for each match even when the item was already
                    // complete, since only the flag updates above depend on isComplete.
                    PromoControlller.promotions[i].openThisBoolean = true;
                    PromoControlller.promotions[i].Execute();
                    PromoControlller.SendMessage("CollectedReward");
                }
            }
        }
    }



    #region public Fields
    public PlayMakerFSM itemFSM;
    public ParticleSystem claimRewardEffect;

    #endregion

    #region cachedVariables
    private FsmString rewardAmountVariable;
    private FsmBool isSoftCurrencyVariable;
    private FsmBool isHardCurrencyVariable;
    private FsmBool isStoreItemVariable;

    private FsmString promotionNameVariable;
    private FsmString descriptionVariable;
    private FsmTexture iconVariable;
    private FsmBool isCompleteVariable;
    private FsmString promotionIdVariable;

    private FsmInt rewardIntVariable;
    #endregion

    #region private static

    int rewardAmount;

    /// <summary>
    /// Each name must match a variable declared in itemFSM, because Start looks them up by these
    /// strings.
    /// </summary>
    private static string rewardAmountVariableName = "Reward";
    private static string isSoftCurrencyVariableName = "isSoftCurrency";
    private static string isHardCurrencyVariableName = "isHardCurrency";
    private static string isStoreItemVariableName = "isStoreItem";

    private static string descriptionVariableName = "Description";
    private static string iconVariableName = "Icon";
    private static string isCompleteVariableName = "isComplete";
    private static string promotionNameVariableName = "PromotionName";
    private static string promotionIdVariableName = "id";
    private static string rewardIntVariableName = "RewardInt";

    /// <summary>
    /// Pending effect flags, set by ClaimReward and consumed by OnApplicationFocus.
    /// </summary>
    bool isSoftCurrency;
    bool isHardCurrency;
    #endregion

    private PromotionsController promoController;
}
