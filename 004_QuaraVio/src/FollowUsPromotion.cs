/*
 * Promotion that reports the FOLLOW action on the TWITTER channel in its analytics event and
 * otherwise keeps the base Promotion behaviour.
 */
using UnityEngine;
using static QuaraVio.NitroChimpWTCore.Controllers.ReportAnalytics;

public class FollowUsPromotion : Promotion
{
    protected override string SocialPlatform {
        get {
            return DDNASocialPlatform.TWITTER.ToString();
        }
    }

    protected override string SocialPlatformAction {
        get {
            return DDNASocialActionType.FOLLOW.ToString();
        }
    }
}
