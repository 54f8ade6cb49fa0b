/*
 * Grants hard or soft currency rewards and presents them through the PlayMaker FSM in
 * customRewardFMS. Awake publishes the static instance. Start caches four FSM variables by name
 * and subscribes to Tapjoy currency events, so no reward path should run before Start. Tapjoy
 * earnings and push rewards end in the same sequence: write the amount and type into the FSM, add
 * the amount to the current profile, then send BringInInfo. A push that asks for a video waits for
 * a Heyzap incentivized ad and grants its reward only from the ad's completion callback.
 * DismissRewardInfo later reads the stored type to pick the follow-up FSM event.
 */
using System.Collections;
using UnityEngine;
using HutongGames.PlayMaker;
using QuaraVio.Core;
using QuaraVio.Contracts;
using QuaraVio.NitroChimpWT;
using QuaraVio.Contracts.UI;

public class RewardEffectController : MonoBehaviour
{
    public string zonePlacement = "rewardedVideo";
    /// <summary>
    /// The names of these four variables must match variables defined in customRewardFMS, because
    /// Start looks them up by these strings.
    /// </summary>
    private string customHardCurrencyRewardVariableName = "HardReward";
    private string customSoftCurrencyRewardVariableName = "SoftReward";
    private string customRewardTypeVariableName = "RewardType";
    private string customRewardAmountVariableName = "RewardAmount";
    private static string rewardPositionVariableName = "RewardPosition";
    private static string rewardAmountVariableName = "RewardAmount";
    private static string rewardTypeVariableName = "RewadType";
    private FsmVector3 rewardPositionVariable;
    private FsmInt rewardAmountVariable;
    private FsmString rewardTypeVariable;
    private int rewardAsInt;

    public string videoPlacementName = "PushNotificationVideo";

    private GameHudViewModel gameHudViewModel;

    private QuaraVio.NitroChimpWTCore.Controllers.ProfileManager profileManager;

    /// <summary>
    /// Returns the static GameHudViewModel.Instance, not the private field.
    /// </summary>
    public GameHudViewModel GameHudViewModel
    {
        get
        {
            return GameHudViewModel.Instance;
        }
    }

    public QuaraVio.NitroChimpWTCore.Controllers.ProfileManager ProfileManager
    {
        get
        {
            // The lookup is lazy. If Quavarel cannot resolve a ProfileManager, this returns null
            // and tries again on the next access.
            if (profileManager == null && QuaraVio.Core.Quavarel.CanResolve<QuaraVio.NitroChimpWTCore.Controllers.ProfileManager>())
            {
                profileManager = QuaraVio.Core.Quavarel.Resolve<QuaraVio.NitroChimpWTCore.Controllers.ProfileManager>();
            }

            return profileManager;
        }
    }

    private OneSignalController oneSignalController;

    private FsmString customHardCurrencyRewardVariable;
    private FsmString customSoftCurrencyRewardVariable;
    private FsmInt customRewardTypeVariable;
    private FsmInt customRewardAmountVariable;

    public PlayMakerFSM customRewardFMS;

    private IDialogBox dialogBox;
    public IDialogBox DialogBox
    {
        get
        {
            if (dialogBox == null && QuaraVio.Core.Quavarel.CanResolve<IDialogBox>())
            {
                dialogBox = QuaraVio.Core.Quavarel.Resolve<IDialogBox>();
            }

            return dialogBox;
        }
    }

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Instance is null before Awake runs and after this
    /// object is destroyed.
    /// </summary>
    private static RewardEffectController instance;

    public static RewardEffectController Instance
    {
        get
        {
            return RewardEffectController.instance;
        }
    }

    public UnityEngine.UI.Image loadingBackground;

    // Use this for initialization
    void Start ()
    {
        customSoftCurrencyRewardVariable = customRewardFMS.FsmVariables.GetFsmString(customSoftCurrencyRewardVariableName);
        customHardCurrencyRewardVariable = customRewardFMS.FsmVariables.GetFsmString(customHardCurrencyRewardVariableName);
        customRewardTypeVariable = customRewardFMS.FsmVariables.GetFsmInt(customRewardTypeVariableName);
        customRewardAmountVariable = customRewardFMS.FsmVariables.GetFsmInt(customRewardAmountVariableName);
        // This pairs with the unsubscribe in OnDestroy, which keeps Tapjoy from calling a
        // destroyed component.
        TapjoyUnity.Tapjoy.OnEarnedCurrency += OnEarnedCurrency;
    }

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
        TapjoyUnity.Tapjoy.OnEarnedCurrency -= OnEarnedCurrency;
    }

    public void CheckForPushContent()
    {
        if (OneSignalController.Instance != null)
        {
            // The video request takes precedence: when both flags are set, this call handles only
            // the video, and the plain reward waits for a later call.
            if (OneSignalController.Instance.openVideo)
            {
                Quavarel.Log("-->> open video on push");
                StartCoroutine(OpenVideoAfterPush());
            }
            else if(OneSignalController.Instance.hasPlainReward)
            {
                Quavarel.Log("-->> give reward on push");
                GivePushReward();
            }
        }
    }

    private void OnEarnedCurrency(string currencyName, int amount)
    {
        // Type 1 marks hard currency, so a later DismissRewardInfo sends HardCurrencyReward. This
        // path needs ProfileManager and its current profile to be available.
        customRewardTypeVariable.Value = 1;
        ProfileManager.CurrentPlayerProfile.Resources.HardCurrency.Quantity += amount;
        customRewardAmountVariable.Value = amount;
        customHardCurrencyRewardVariable.Value = amount.ToString();
        customRewardFMS.SendEvent("BringInInfo");
    }

    /// <summary>
    /// Right after a push opens the game no map video is loaded yet: one is fetched, and the video
    /// is shown once it is available. The push's flag is cleared only when the video is shown, so
    /// a check made while waiting shows nothing more.
    /// </summary>
    private IEnumerator OpenVideoAfterPush()
    {
        if (AdsIntegration.Instance == null)
        {
            yield break;
        }

        string videoTag = AdsIntegration.Instance.HEYZAP_MAP_VIDEO_TAG;
        // A fetch is requested only when no ad is ready yet.
        if (!Heyzap.HZIncentivizedAd.IsAvailable(videoTag))
        {
            Heyzap.HZIncentivizedAd.Fetch(videoTag);
        }

        // Availability is checked once per frame until an ad can be shown.
        while (!Heyzap.HZIncentivizedAd.IsAvailable(videoTag))
        {
            yield return null;
        }

        // Both conditions are checked again because several frames may have passed. If openVideo
        // was cleared meanwhile, for example by another run of this coroutine, nothing is shown.
        if (AdsIntegration.Instance != null && OneSignalController.Instance.openVideo)
        {
            // The push's reward is kept now, so a later push cannot change what this video gives.
            int rewardType = OneSignalController.Instance.RewardType;
            int rewardAmount = OneSignalController.Instance.videoReward;
            OneSignalController.Instance.openVideo = false;
            // The reward is granted only if ShowRewardedVideo invokes this callback, and it uses
            // the values captured above.
            AdsIntegration.Instance.ShowRewardedVideo(() => GiveCustomReward(rewardType, rewardAmount));
        }
    }

    private void GivePushReward()
    {
        if(OneSignalController.Instance != null)
        {
            if(OneSignalController.Instance.hasPlainReward)
            {
                Quavarel.Log("-->> has plain reward");

                Quavarel.Log("-->> reward type " + OneSignalController.Instance.RewardType);
                // RewardValue is cast to int before it is granted.
                GiveCustomReward(OneSignalController.Instance.RewardType, (int)OneSignalController.Instance.RewardValue);

                // The flag is cleared after granting, so a repeated CheckForPushContent does not
                // pay this reward twice.
                OneSignalController.Instance.hasPlainReward = false;
            }
        }
    }

    public void GiveCustomReward(int rewardType, int rewardAmount)
    {
        Quavarel.Log("-->> reward type " + rewardType + " amount " + rewardAmount);
        // Only types 1 and 2 are handled; any other type changes nothing and sends no event. For
        // example, GiveCustomReward(2, 500) sets the soft string to "500" and the amount to 500,
        // adds 500 soft currency, stores type 2 and sends BringInInfo.
        if (rewardType == 1)
        {
            Quavarel.Log("-->> reward type 1");
            customHardCurrencyRewardVariable.Value = rewardAmount.ToString();
            customRewardAmountVariable.Value = rewardAmount;
            ProfileManager.CurrentPlayerProfile.Resources.HardCurrency.Quantity += rewardAmount;
            customRewardTypeVariable.Value = rewardType;

            customRewardFMS.SendEvent("BringInInfo");
        }

        if (rewardType == 2)
        {
            Quavarel.Log("-->> reward type 2");
            customSoftCurrencyRewardVariable.Value = rewardAmount.ToString();
            customRewardAmountVariable.Value = rewardAmount;
            ProfileManager.CurrentPlayerProfile.Resources.SoftCurrency.Quantity += rewardAmount;
            customRewardTypeVariable.Value = rewardType;

            customRewardFMS.SendEvent("BringInInfo");
        }
    }

    public void DismissRewardInfo()
    {
        // This relies on the type stored by the last reward. After a type 2 reward, for example,
        // it sends SoftCurrencyReward. If neither type is stored, no event is sent.
        if (customRewardTypeVariable.Value == 1)
        {
            customRewardFMS.SendEvent("HardCurrencyReward");
            return;
        }

        if (customRewardTypeVariable.Value == 2)
        {
            customRewardFMS.SendEvent("SoftCurrencyReward");
            return;
        }
    }
}
