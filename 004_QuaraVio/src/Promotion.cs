/*
 * Base component for one promotion entry, whose completion state lives in the player profile's
 * Promotions int array, one slot per PromotionType. Start grows that array to the enum size and
 * saves it, and Evaluate treats a slot value of exactly 1 as done. Execute opens the url. Later,
 * when the app regains focus with openThisBoolean set and the slot not yet done, ClaimReward
 * grants the reward, sets the slot to 1, saves and reports an analytics event. Subclasses choose
 * the analytics channel and action by overriding SocialPlatform and SocialPlatformAction.
 */
using UnityEngine;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.Core;
using QuaraVio.Contracts.Trace;
using DeltaDNA;
using QuaraVio.NitroChimpWT.Adapters.Components.Commons;


public class Promotion : MonoBehaviour
{
    #region External Links
 
    public string url = "https://www.facebook.com/ExampleGamePage/";
    #endregion

    #region Fields

    /// <summary>
    /// Each value's integer is its index into the profile's Promotions array. New values only line
    /// up with saved data if they are appended, because reordering would move saved flags onto
    /// other types.
    /// </summary>
    public enum PromotionType {
        LIKE_US,
        RATE_US,
        FOLLOW_US,
        OFFER_WALL
    }

    public string name;
    public PromotionType promotionType;
    public Texture icon;
    public string description;
    public PromotionReward reward;
    /// <summary>
    /// OnApplicationFocus only acts while this is true, and clears it once it claims the reward.
    /// </summary>
    public bool openThisBoolean = false;

    public bool localized;
    public string localizationSheet;
    public bool dontShowCompleteMark;

    private UnlockStoreItemPanelIntegration unlockStoreItemPanel;
    private ProfileManager profileManager;

    #endregion
   
    #region Properties

    protected virtual string SocialPlatform {
        get {
            return string.Empty;
        }
    }

    protected virtual string SocialPlatformAction {
        get {
            return string.Empty;
        }
    }

    /// <summary>
    /// Lazily resolved and retried on each access while still null, so this can return null.
    /// </summary>
    public UnlockStoreItemPanelIntegration UnlockStoreItemPanel {
        get {
            if(this.unlockStoreItemPanel == null && Quavarel.CanResolve<UnlockStoreItemPanelIntegration>()) {
                this.unlockStoreItemPanel = Quavarel.Resolve<UnlockStoreItemPanelIntegration>();
            }
            return this.unlockStoreItemPanel;
        }
    }

    public ProfileManager ProfileManager {
        get {
            if(this.profileManager == null && Quavarel.CanResolve<ProfileManager>()) {
                this.profileManager = Quavarel.Resolve<ProfileManager>();
            }
            return this.profileManager;
        }
    }

    /// <summary>
    /// Evaluates on every read, so subclass overrides of Evaluate decide completion.
    /// </summary>
    public bool IsComplete {
        get {
            return Evaluate();
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Losing focus only logs. On regaining focus a still-incomplete promotion is claimed once, and
    /// clearing the flag first stops a second claim.
    /// </summary>
    private void OnApplicationFocus(bool focusStatus) {
        if(this.openThisBoolean) {
            if(!focusStatus) {
                Quavarel.Log("-->> lost focus");
            }
            else {
                if(!Evaluate()) {
                    this.openThisBoolean = false;
                    this.ClaimReward();
                    Quavarel.Log("-->> focus");
                }
            }
        }
    }

	// Use this for initialization
	void Start () {
        if(this.ProfileManager != null && this.ProfileManager.CurrentPlayerProfile != null) {
            if(this.ProfileManager.CurrentPlayerProfile.Promotions.Length == 0) {
                // An empty saved array becomes one zeroed slot per enum value, for example int[4]
                // for the current four types.
                this.ProfileManager.CurrentPlayerProfile.Promotions = new int[System.Enum.GetNames(typeof(Promotion.PromotionType)).Length];
                this.ProfileManager.SaveCurrentPlayerProfile();
            }
            else {
                int currentLength = System.Enum.GetNames(typeof(Promotion.PromotionType)).Length;
                int loadedLength = this.ProfileManager.CurrentPlayerProfile.Promotions.Length;

                // Example: 3 saved slots and 4 enum values copy slots 0 to 2, set slot 3 to 0 and
                // save. A saved array longer than the enum is left as is.
                if(currentLength > loadedLength) {
                    int[] newPromotionArray = new int[currentLength];
                    for(int i = 0; i < currentLength; i++) {
                        if(i < loadedLength) {
                            newPromotionArray[i] = this.ProfileManager.CurrentPlayerProfile.Promotions[i];
                        }
                        else {
                            newPromotionArray[i] = 0;
                        }
                    }
                    this.ProfileManager.CurrentPlayerProfile.Promotions = newPromotionArray;
                    this.ProfileManager.SaveCurrentPlayerProfile();
                }
            }
        }

        // Keys are built from the enum name, for example LIKE_US_NAME and LIKE_US_DESC.
        if(localized) {
            this.name = Language.Get(this.promotionType.ToString() + "_NAME", this.localizationSheet);
            this.description = Language.Get(this.promotionType.ToString() + "_DESC", this.localizationSheet);
        }
	}


    public virtual bool Evaluate() {
        bool ret = false;

        if(ProfileManager != null && ProfileManager.CurrentPlayerProfile != null && ProfileManager.CurrentPlayerProfile.Promotions != null) {
            int[] promotions = ProfileManager.CurrentPlayerProfile.Promotions;
            // A missing array, an out-of-range index or any value other than 1 all count as not
            // complete.
            if(promotions != null && promotions.Length > 0 && (int)this.promotionType < promotions.Length && promotions[(int)this.promotionType] == 1) {
                ret = true;
            }
        }
        return ret;
    }

    /// <summary>
    /// Does nothing when reward is null, and then the slot stays unset. Currency rewards add
    /// rewardAmount straight to the profile, while STORE_ITEM opens the unlock panel.
    /// </summary>
    protected virtual void ClaimReward() {
        if(this.reward != null) {
            switch(this.reward.rewardType) {
                case PromotionReward.PromotionRewardType.HARD_CURRENCY:
                    ProfileManager.CurrentPlayerProfile.Resources.HardCurrency.Quantity += this.reward.rewardAmount;
                    PlayMakerFSM.BroadcastEvent("RefreshProfileHardCurrency");
                break;

                case PromotionReward.PromotionRewardType.SOFT_CURRENCY:
                    ProfileManager.CurrentPlayerProfile.Resources.SoftCurrency.Quantity += this.reward.rewardAmount;
                    PlayMakerFSM.BroadcastEvent("RefresProfileSoftCurrency");
                break;

                case PromotionReward.PromotionRewardType.STORE_ITEM:
                    this.UnlockStoreItemPanel.ShowUnlockItemPanel(this.reward.rewardStoreId, this.reward.storeCategory);
                break;
            }

            //update the promotion
            //save the promotion
            if(ProfileManager != null && ProfileManager.CurrentPlayerProfile != null && ProfileManager.CurrentPlayerProfile.Promotions != null) {
                int[] promotions = ProfileManager.CurrentPlayerProfile.Promotions;
                // Setting the slot to 1 and saving makes Evaluate return true from now on, which
                // blocks another claim.
                if(promotions != null && promotions.Length > 0 && (int)this.promotionType < promotions.Length) {
                    promotions[(int)this.promotionType] = 1;
                    ProfileManager.SaveCurrentPlayerProfile();
                }
            }
            this.ReportAnalytic();

        }

    }

    /// <summary>
    /// Does nothing when url is null or empty.
    /// </summary>
    public virtual void Execute() {
        if(!string.IsNullOrEmpty(this.url)) {
            Application.OpenURL(this.url);
        }
    }

    protected virtual void ReportAnalytic() {
        // Only sends when both overrides are non-empty, so a plain Promotion reports nothing. The
        // gem amount is added only for HARD_CURRENCY rewards.
        if(!string.IsNullOrEmpty(this.SocialPlatform) && !string.IsNullOrEmpty(this.SocialPlatformAction)) {
            TraceContextParameterCollection externalResourceParams = new TraceContextParameterCollection();
            externalResourceParams.Add(new TraceContextParameter("action", this.SocialPlatformAction));
            externalResourceParams.Add(new TraceContextParameter("clientVersion", DDNA.Instance.ClientVersion));
            externalResourceParams.Add(new TraceContextParameter("afAttrStatus", AppsFlyerCommons.Instance.af_status));
            externalResourceParams.Add(new TraceContextParameter("socialChannel", this.SocialPlatform));
            externalResourceParams.Add(new TraceContextParameter("thumbAdvID", AppsFlyerCommons.Instance.AdvertisementID));

            if(this.reward != null && this.reward.rewardType == PromotionReward.PromotionRewardType.HARD_CURRENCY) {
                externalResourceParams.Add(new TraceContextParameter("gemsAwardedAmount", this.reward.rewardAmount));
            }

            AppsFlyerCommons.Instance.AddAFParametersToAnalyticContext(externalResourceParams);
            Quavarel.LogAnalytic("socialReward", externalResourceParams);
        }
    }
    #endregion
}
