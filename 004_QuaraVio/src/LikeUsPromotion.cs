/*
 * Promotion that reports the LIKE action on the FACEBOOK channel in its analytics event and
 * otherwise keeps the base Promotion behaviour.
 */
using UnityEngine;
using QuaraVio.Core;
using static QuaraVio.NitroChimpWTCore.Controllers.ReportAnalytics;

public class LikeUsPromotion : Promotion
{
    protected override string SocialPlatform {
        get {
            return DDNASocialPlatform.FACEBOOK.ToString();
        }
    }

    protected override string SocialPlatformAction {
        get {
            return DDNASocialActionType.LIKE.ToString();
        }
    }
}
