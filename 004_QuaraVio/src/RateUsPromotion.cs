/*
 * Promotion that opens a store review link and reports the REVIEW action on the APPSTORE channel.
 * The link comes from amazonUrl when AndroidUtils.IsRunningOnAmazon is true and from androidUrl
 * otherwise.
 */
using UnityEngine;
using QuaraVio.Core;
using static QuaraVio.NitroChimpWTCore.Controllers.ReportAnalytics;

public class RateUsPromotion : Promotion 
{
    #region Fields

    [SerializeField]
    private string androidUrl = string.Empty;
    [SerializeField]
    private string amazonUrl  = string.Empty;

    #endregion

    #region Properties

    protected override string SocialPlatform {
        get {
            return DDNASocialPlatform.APPSTORE.ToString();
        }
    }

    protected override string SocialPlatformAction {
        get {
            return DDNASocialActionType.REVIEW.ToString();
        }
    }

    #endregion

    #region Methods

    public override void Execute() {
        string storeUrl = this.url;
        // The platform check alone picks the link. If that link is empty, neither the analytics
        // event nor the URL open happens.
        storeUrl = AndroidUtils.IsRunningOnAmazon ? this.amazonUrl : this.androidUrl;

        if(!string.IsNullOrEmpty(storeUrl)) {
            ReportAnalytic();
            Application.OpenURL(storeUrl);
        }
    }

    /// <summary>
    /// After the base event, the rate-us report also goes to MapHUDIntegration if one exists,
    /// otherwise to GameHudViewModel, and to neither when both are null.
    /// </summary>
    protected override void ReportAnalytic() {
        base.ReportAnalytic();

        if(MapHUDIntegration.Instance != null) {
            MapHUDIntegration.Instance.ReportRateUsAnalytic("Promotion");
        }
        else if (QuaraVio.NitroChimpWT.GameHudViewModel.Instance != null) {
            QuaraVio.NitroChimpWT.GameHudViewModel.Instance.ReportRateUsAnalytic ("Promotion");
        }
    }

    #endregion
}
