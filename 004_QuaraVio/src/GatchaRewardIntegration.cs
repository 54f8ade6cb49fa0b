/*
 * Turns a tournament's gacha reward into PlayMaker FSM variables and a gacha box display. Start
 * looks up the FSM variables on gatchaFSM by name and caches them, so UpdateVariables, which
 * writes through those cached variables, has to run after Start. UpdateVariables reads the reward
 * item from the tournament manager's reward controller and, depending on the item type, writes the
 * multiplier values, labels and flags. It also stores a reward code, amount, item key and store
 * category in fields, and setGatchaReward passes those fields to the gacha box and shows it.
 * Services are resolved lazily through Quavarel, and the cached references are cleared on destroy.
 */
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Model;
using HutongGames.PlayMaker;
using UnityEngine;

public class GatchaRewardIntegration : MonoBehaviour
{
    public PlayMakerFSM rewardMainFSM;
    /// <summary>
    /// Holds every FSM variable looked up in Start, so it must be assigned in the inspector before
    /// Start dereferences it.
    /// </summary>
    public PlayMakerFSM gatchaFSM;
    private FsmFloat expMultiplierVariable;
    private FsmFloat softMultiplierVariable;
    private FsmFloat hardMultiplierVariable;
    /// <summary>
    /// These names must match variables defined on gatchaFSM, because Start finds the variables by
    /// these exact strings.
    /// </summary>
    private static string expMultiplierVariableName = "expMultiplier";
    private static string softMultiplierVariableName = "softMultiplier";
    private static string hardMultiplierVariableName = "hardMultiplier";
    private FsmString expMultiplierLabelVariable;
    private FsmString softMultiplierLabelVariable;
    private FsmString hardMultiplierLabelVariable;
    private static string expMultiplierLabelVariableName = "expMultiplierLabel";
    private static string softMultiplierLabelVariableName = "softMultiplierLabel";
    private static string hardMultiplierLabelVariableName = "hardMultiplierLabel";
    private FsmBool isConsumableVariable;
    private FsmBool isSuperChilliVariable;
    /// <summary>
    /// Holds display text such as " x 3", not a number, just like the other quantity and label
    /// strings.
    /// </summary>
    private FsmString isSuperChilliQuantityVariable;
    private FsmBool isChilliVariable;
    private FsmString isChilliQuantityVariable;
    private FsmBool isSpecialTournamentVariable;
    private static string isConsumableVariableName = "isConsumable";
    private static string isSuperChilliVariableName = "isSuperChilli";
    private static string isSuperChilliQuantityVariableName = "isSuperChilliQuantity";
    private static string isChilliVariableName = "isChilli";
    private static string isChilliQuantityVariableName = "isChilliQuantity";
    private static string isSpecialTournamentVariableName = "isSpecialTournament";
    private FsmBool isSoftCurrencyVariable;
    private FsmString softCurrencyLabelVariable;
    private static string isSoftCurrencyVariableName = "isSoftCurrency";
    private static string softCurrencyLabelVariableName = "softCurrencyLabel";
    private EndgameTournamentManager tournamentManager;
    /// <summary>
    /// Resolves again on every access and overwrites the field, so it becomes null whenever the
    /// container can no longer resolve the manager.
    /// </summary>
    public EndgameTournamentManager TournamentManager
    {
        get
        {
            if (Quavarel.CanResolve<EndgameTournamentManager>())
            {
                tournamentManager = Quavarel.Resolve<EndgameTournamentManager>();
            }
            else
            {
                tournamentManager = null;
            }
            return tournamentManager;
        }
    }
    private LevelManager levelManager;
    /// <summary>
    /// Resolves again when nothing is cached or when the cached manager reports it was disposed.
    /// Unlike the other getters, this one calls Resolve without first calling CanResolve.
    /// </summary>
    public LevelManager LevelManager
    {
        get
        {
            if (levelManager == null || (levelManager != null && levelManager.IsDisposed))
            {
                levelManager = Quavarel.Resolve<LevelManager>();
            }
            return levelManager;
        }
    }
    private GatchaBoxIntegration gatchaBox;
    /// <summary>
    /// Keeps the first instance it resolves and never checks it again. Until one resolves, every
    /// access asks the container again.
    /// </summary>
    public GatchaBoxIntegration GatchaBox
    {
        get
        {
            if (gatchaBox == null && Quavarel.CanResolve<GatchaBoxIntegration>())
            {
                gatchaBox = Quavarel.Resolve<GatchaBoxIntegration>();
            }
            return gatchaBox;
        }
    }
    private void Start()
    {
        expMultiplierVariable = gatchaFSM.FsmVariables.GetFsmFloat(expMultiplierVariableName);
        softMultiplierVariable = gatchaFSM.FsmVariables.GetFsmFloat(softMultiplierVariableName);
        hardMultiplierVariable = gatchaFSM.FsmVariables.GetFsmFloat(hardMultiplierVariableName);
        expMultiplierLabelVariable = gatchaFSM.FsmVariables.GetFsmString(expMultiplierLabelVariableName);
        softMultiplierLabelVariable = gatchaFSM.FsmVariables.GetFsmString(softMultiplierLabelVariableName);
        hardMultiplierLabelVariable = gatchaFSM.FsmVariables.GetFsmString(hardMultiplierLabelVariableName);
        isConsumableVariable = gatchaFSM.FsmVariables.GetFsmBool(isConsumableVariableName);
        isSuperChilliVariable = gatchaFSM.FsmVariables.GetFsmBool(isSuperChilliVariableName);
        isChilliVariable = gatchaFSM.FsmVariables.GetFsmBool(isChilliVariableName);
        isSpecialTournamentVariable = gatchaFSM.FsmVariables.GetFsmBool(isSpecialTournamentVariableName);
        isSuperChilliQuantityVariable = gatchaFSM.FsmVariables.GetFsmString(isSuperChilliQuantityVariableName);
        isChilliQuantityVariable = gatchaFSM.FsmVariables.GetFsmString(isChilliQuantityVariableName);
        isSoftCurrencyVariable = gatchaFSM.FsmVariables.GetFsmBool(isSoftCurrencyVariableName);
        softCurrencyLabelVariable = gatchaFSM.FsmVariables.GetFsmString(softCurrencyLabelVariableName);
        // The as-cast gives a non-null value only when the current event is an
        // EndgameTournamentEvent. If no gacha box resolves, neither branch runs and the flag is
        // left as it was.
        if ((LevelManager.CurrentTournamentEvent as QuaraVio.NitroChimpWTCore.Model.EndgameTournamentEvent) != null && GatchaBox != null)
        {
            GatchaBox.isSpecialTournamentReward = true;
        }
        else if (GatchaBox != null)
        {
            GatchaBox.isSpecialTournamentReward = false;
        }
    }
    /// <summary>
    /// Releases the cached service references held by this destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        tournamentManager = null;
        levelManager = null;
        gatchaBox = null;
    }
    /// <summary>
    /// These fields keep their values between UpdateVariables calls. A case that leaves a field
    /// unset passes on the earlier value: after a Vehicle reward, a later SoftCurrency reward still
    /// carries the vehicle's item key and category. gatchaInt stays -1 until some case sets it.
    /// </summary>
    private int gatchaInt = -1;
    private string gatchaItemKey = string.Empty;
    private StoreCategory gatchaStoreCategory;
    private float gatchaRewardAmount;
    /// <summary>
    /// Copies the current tournament's gacha reward into the FSM variables and reward fields, then
    /// shows the gacha box.
    /// </summary>
    public void UpdateVariables()
    {
        // This flag follows the type of the current event on every call, whether or not the reward
        // branch below runs.
        if ((LevelManager.CurrentTournamentEvent as QuaraVio.NitroChimpWTCore.Model.EndgameTournamentEvent) != null)
        {
            isSpecialTournamentVariable.Value = true;
        }
        else
        {
            isSpecialTournamentVariable.Value = false;
        }
        // Only special or daily tournament events produce a reward. For other events nothing
        // further is written and the gacha box is not shown.
        if (LevelManager != null && LevelManager.CurrentTournamentEvent != null && LevelManager.CurrentTournamentEvent.IsSpecialOrDailyTournament)
        {
            // If the manager or its controller is missing, the switch is skipped, but
            // setGatchaReward still runs with the field values left from before: -1, zero amount
            // and an empty key on the first call.
            if (TournamentManager != null && TournamentManager.GatchaRewardController != null)
            {
                Quavarel.Log("-->> catcha reward " + TournamentManager.GatchaRewardController.RewardGatchaItem.ItemType.ToString());
                switch (TournamentManager.GatchaRewardController.RewardGatchaItem.ItemType)
                {
                    case GatchaItemType.ExperienceMultiplier:
                        Quavarel.Log("-->> exp multplier ");
                        // The reward quantity becomes both the multiplier and its label: a
                        // quantity of 2 gives the label " x 2".
                        expMultiplierVariable.Value = TournamentManager.GatchaRewardController.RewardGatchaItem.Quantity;
                        expMultiplierLabelVariable.Value = " x " + expMultiplierVariable.Value.ToString();
                        gatchaInt = 6;
                        gatchaRewardAmount = TournamentManager.GatchaRewardController.RewardGatchaItem.Quantity;
                        break;
                    case GatchaItemType.HardCurrencyMultiplier:
                        Quavarel.Log("-->> hard multplier ");
                        hardMultiplierVariable.Value = TournamentManager.GatchaRewardController.RewardGatchaItem.Quantity;
                        hardMultiplierLabelVariable.Value = " x " + hardMultiplierVariable.Value.ToString();
                        gatchaInt = 5;
                        gatchaRewardAmount = TournamentManager.GatchaRewardController.RewardGatchaItem.Quantity;
                        break;
                    case GatchaItemType.SoftCurrencyMultiplier:
                        Quavarel.Log("-->> soft multplier ");
                        softMultiplierVariable.Value = TournamentManager.GatchaRewardController.RewardGatchaItem.Quantity;
                        // The float is turned into text implicitly by the string concatenation, so
                        // the label has the same form as the other multiplier labels.
                        softMultiplierLabelVariable.Value = " x " + softMultiplierVariable.Value;
                        gatchaInt = 4;
                        gatchaRewardAmount = TournamentManager.GatchaRewardController.RewardGatchaItem.Quantity;
                        break;
                    case GatchaItemType.Consumable:
                        Quavarel.Log("-->> consumable ");
                        // Consumables are looked up in the PowerUps category. The item key comes
                        // from the reward item.
                        var consumabelItem = TournamentManager.GatchaRewardController.RetrieveItemFromCatalog(TournamentManager.GatchaRewardController.RewardGatchaItem.ItemKey, StoreCategory.PowerUps);
                        gatchaInt = 3;
                        gatchaItemKey = consumabelItem.Key;
                        gatchaStoreCategory = StoreCategory.PowerUps;
                        gatchaRewardAmount = TournamentManager.GatchaRewardController.RewardGatchaItem.Quantity;
                        // Only the first contained item is checked, and the chilli flags change
                        // only when that item is a BasePowerUp. Otherwise they keep the values
                        // from earlier rewards.
                        if (consumabelItem != null && consumabelItem.ContainedItems != null && consumabelItem.ContainedItems.Length > 0)
                        {
                            var basePowerUp = consumabelItem.ContainedItems[0] as BasePowerUp;
                            if (basePowerUp != null)
                            {
                                // Chilli
                                if (basePowerUp.PowerupType == 1)
                                {
                                    Quavarel.Log("-->> chilli");
                                    // Both chilli flags are written on every pass through this
                                    // branch, so a flag left over from an earlier reward is
                                    // cleared when the type differs.
                                    isChilliVariable.Value = true;
                                    isChilliQuantityVariable.Value = " x " + TournamentManager.GatchaRewardController.RewardGatchaItem.Quantity.ToString();
                                }
                                else
                                {
                                    isChilliVariable.Value = false;
                                }
                                // Super chilli
                                if (basePowerUp.PowerupType == 7)
                                {
                                    Quavarel.Log("-->> Super chilli");
                                    isSuperChilliVariable.Value = true;
                                    isSuperChilliQuantityVariable.Value = " x " + TournamentManager.GatchaRewardController.RewardGatchaItem.Quantity.ToString();
                                }
                                else
                                {
                                    isSuperChilliVariable.Value = false;
                                }
                            }
                        }
                        break;
                    // Soft currency uses a " + " prefix instead of " x ": a quantity of 500 shows
                    // as " + 500".
                    case GatchaItemType.SoftCurrency:
                        Quavarel.Log("-->> soft currency ");
                        gatchaInt = 0;
                        gatchaRewardAmount = TournamentManager.GatchaRewardController.RewardGatchaItem.Quantity;
                        isSoftCurrencyVariable.Value = true;
                        softCurrencyLabelVariable.Value = " + " + TournamentManager.GatchaRewardController.RewardGatchaItem.Quantity.ToString();
                        break;
                    // Accessory, Character, Helmet, Suit and Vehicle share code 3 with
                    // consumables. They differ only in the store category used for the lookup and
                    // passed to the gacha box.
                    case GatchaItemType.Accessory:
                        Quavarel.Log("-->> accesory ");
                        var accesoryItem = TournamentManager.GatchaRewardController.RetrieveItemFromCatalog(TournamentManager.GatchaRewardController.RewardGatchaItem.ItemKey, StoreCategory.CharacterGearNeck);
                        gatchaItemKey = accesoryItem.Key;
                        gatchaInt = 3;
                        gatchaStoreCategory = StoreCategory.CharacterGearNeck;
                        gatchaRewardAmount = TournamentManager.GatchaRewardController.RewardGatchaItem.Quantity;
                        break;
                    case GatchaItemType.Character:
                        Quavarel.Log("-->> character ");
                        var characterItem = TournamentManager.GatchaRewardController.RetrieveItemFromCatalog(TournamentManager.GatchaRewardController.RewardGatchaItem.ItemKey, StoreCategory.Character);
                        gatchaItemKey = characterItem.Key;
                        gatchaInt = 3;
                        gatchaStoreCategory = StoreCategory.Character;
                        gatchaRewardAmount = TournamentManager.GatchaRewardController.RewardGatchaItem.Quantity;
                        break;
                    // Hard currency writes the hard multiplier variables for its display, so its
                    // label uses the " x " form.
                    case GatchaItemType.HardCurrency:
                        Quavarel.Log("-->> hard currency");
                        gatchaInt = 1;
                        gatchaRewardAmount = TournamentManager.GatchaRewardController.RewardGatchaItem.Quantity;
                        hardMultiplierVariable.Value = TournamentManager.GatchaRewardController.RewardGatchaItem.Quantity;
                        hardMultiplierLabelVariable.Value = " x " + hardMultiplierVariable.Value.ToString();
                        break;
                    case GatchaItemType.Helmet:
                        Quavarel.Log("-->> helmeth ");
                        var helmetItem = TournamentManager.GatchaRewardController.RetrieveItemFromCatalog(TournamentManager.GatchaRewardController.RewardGatchaItem.ItemKey, StoreCategory.CharacterGearHead);
                        gatchaItemKey = helmetItem.Key;
                        gatchaInt = 3;
                        gatchaStoreCategory = StoreCategory.CharacterGearHead;
                        gatchaRewardAmount = TournamentManager.GatchaRewardController.RewardGatchaItem.Quantity;
                        break;
                    case GatchaItemType.Suit:
                        Quavarel.Log("-->> suit ");
                        var suitItem = TournamentManager.GatchaRewardController.RetrieveItemFromCatalog(TournamentManager.GatchaRewardController.RewardGatchaItem.ItemKey, StoreCategory.CharacterGearBody);
                        gatchaItemKey = suitItem.Key;
                        gatchaInt = 3;
                        gatchaStoreCategory = StoreCategory.CharacterGearBody;
                        gatchaRewardAmount = TournamentManager.GatchaRewardController.RewardGatchaItem.Quantity;
                        break;
                    case GatchaItemType.Vehicle:
                        Quavarel.Log("-->> vehicle ");
                        var vehicleItem = TournamentManager.GatchaRewardController.RetrieveItemFromCatalog(TournamentManager.GatchaRewardController.RewardGatchaItem.ItemKey, StoreCategory.Vehicle);
                        gatchaItemKey = vehicleItem.Key;
                        gatchaInt = 3;
                        gatchaStoreCategory = StoreCategory.Vehicle;
                        gatchaRewardAmount = TournamentManager.GatchaRewardController.RewardGatchaItem.Quantity;
                        break;
                }
            }
            setGatchaReward();
        }
    }
    public void OpenGatcha()
    {
        // Goes through the static Instance rather than the resolved GatchaBox property.
        GatchaBoxIntegration.Instance.ShowGatcha();
    }
    /// <summary>
    /// Runs only when a gacha box resolves. It then sends the four reward fields through the static
    /// Instance before showing the box, so the box shows the values just set.
    /// </summary>
    public void setGatchaReward()
    {
        if (GatchaBox != null)
        {
            GatchaBoxIntegration.Instance.SetGatcha(gatchaInt, gatchaRewardAmount, gatchaItemKey, gatchaStoreCategory);
            GatchaBoxIntegration.Instance.ShowGatcha();
        }
    }
}
