/*
 * Builds a promotions prefab in a fresh store scene with two promotions, LIKE_US paying 50 soft
 * currency and RATE_US paying 5 hard currency, then drives the hub the way its PlayMaker actions
 * would. The constructor places the prefab before the scene launches, then finds the panel, the
 * item and the LIKE_US promotion in the live scene and steps the engine once. Each test brings the
 * panel in and copies a promotion's fields into the item's FSM with ShowInItem. It then claims
 * through the item and sends the app out of focus and back. Afterwards it checks the balance,
 * completion state, FSM events, analytics report and badge counter.
 */
using System.Collections.Generic;
using System.Linq;
using DeltaDNA;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.Tests.Core;
using UnityEngine;
using Xunit;

namespace QuaraVio.Tests.Game
{
    /// <summary>G31: the social promotions hub and its rewards.</summary>
    public class StoreScreensPromotionTests
    {
        readonly ProfileManager profiles;
        readonly PromotionsPanelIntegration panel;
        readonly PromotionItemIntegration likeUsItem;
        readonly LikeUsPromotion likeUs;

        public StoreScreensPromotionTests()
        {
            // The promotion system prefab: the controller and its panel, the promotions with their rewards, an item of the hub.
            StoreScene.Start(() => StartAndDataScene.PlacedPrefab("StaticPrefabs/PromotionSystemParent", system =>
            {
                var controller = system.AddComponent<PromotionsController>();
                var hub = system.AddComponent<PromotionsPanelIntegration>();
                hub.mainFSM = system.AddComponent<PlayMakerFSM>();
                // The badge lives on its own child object, so its FSM is a separate component from
                // the hub's main FSM, and the tests read the "Counter" string from it.
                var badge = new GameObject("Badge");
                badge.transform.parent = system.transform;
                hub.BadgeFMS = badge.AddComponent<PlayMakerFSM>();
                hub.promoItem = system.AddComponent<PromotionItem>();
                // Created first so that it becomes index 0 in the controller's list, which is the
                // index ShowInItem and GetPromotionRewardAt use below.
                var like = Promotion<LikeUsPromotion>(system, global::Promotion.PromotionType.LIKE_US, PromotionReward.PromotionRewardType.SOFT_CURRENCY, 50);
                var rateUs = Promotion<RateUsPromotion>(system, global::Promotion.PromotionType.RATE_US, PromotionReward.PromotionRewardType.HARD_CURRENCY, 5);
                Inspector.Set(rateUs, "androidUrl", "https://play.example/store/apps/details?id=quaravio");
                // List order fixes the indexes: 0 is LIKE_US and 1 is RATE_US, and with both
                // incomplete the badge counter starts at "2".
                controller.promotions = new List<Promotion> { like, rateUs };
                var item = new GameObject("LikeUsItem");
                item.transform.parent = system.transform;
                // This item's FSM is the one ShowInItem fills; the constructor finds it again with
                // GetComponentInChildren because it is a child of the panel's object.
                item.AddComponent<PromotionItemIntegration>().itemFSM = item.AddComponent<PlayMakerFSM>();
            }));
            profiles = Quavarel.Resolve<ProfileManager>();
            panel = UnityEngine.Object.FindObjectOfType<PromotionsPanelIntegration>();
            likeUsItem = panel.GetComponentInChildren<PromotionItemIntegration>();
            // Found under the panel because the promotion objects are children of the same system
            // object.
            likeUs = panel.GetComponentInChildren<LikeUsPromotion>();
            EngineLoop.Step();
        }

        /// <summary>
        /// Puts each promotion on its own child object named after its type, for example "LIKE_US",
        /// with its reward component on that same object.
        /// </summary>
        static T Promotion<T>(GameObject system, Promotion.PromotionType type, PromotionReward.PromotionRewardType rewardType, int amount) where T : Promotion
        {
            var promotionObject = new GameObject(type.ToString());
            promotionObject.transform.parent = system.transform;
            var promotion = promotionObject.AddComponent<T>();
            promotion.promotionType = type;
            promotion.name = type.ToString();
            promotion.reward = promotionObject.AddComponent<PromotionReward>();
            promotion.reward.rewardType = rewardType;
            promotion.reward.rewardAmount = amount;
            return promotion;
        }

        /// <summary>The item's FSM reads its promotion from the hub's list, as its PlayMaker actions do.</summary>
        void ShowInItem(int index)
        {
            // The item's FSM must declare "id", "isSoftCurrency" and "isComplete", or these
            // lookups have nothing to set.
            var variables = likeUsItem.itemFSM.FsmVariables;
            variables.GetFsmString("id").Value = panel.promoItem.GetPromotionId(index);
            variables.GetFsmBool("isSoftCurrency").Value = panel.promoItem.GetPromotionIsSoftCurrencyAt(index);
            variables.GetFsmBool("isComplete").Value = panel.promoItem.GetPromotionIsCompleteAt(index);
        }

        void LeaveAndReturnToTheGame()
        {
            // Focus false then true stands for the player leaving for the opened page and coming
            // back.
            EngineLoop.Broadcast("OnApplicationFocus", false);
            EngineLoop.Broadcast("OnApplicationFocus", true);
        }

        [Fact]
        public void G31_LikingTheGamePageFromTheHubGivesItsCoinsOnReturnAndLeavesOnePromotionOpen()
        {
            panel.CheckUnCompleteCounter();
            // Before any claim both promotions are incomplete, so the badge shows "2".
            Assert.Equal("2", panel.BadgeFMS.FsmVariables.GetFsmString("Counter").Value);

            panel.BringIn();
            Assert.Equal("PromotionsLoaded", PlayMakerFSM.BroadcastEvents.Last());
            // The reward comes back as text, so 50 is compared as "50".
            Assert.Equal("50", panel.promoItem.GetPromotionRewardAt(0));
            ShowInItem(0);
            likeUsItem.ClaimReward();
            LeaveAndReturnToTheGame();

            Assert.Equal(likeUs.url, Application.OpenedURLs.Last());
            Assert.Equal(50f, profiles.CurrentPlayerProfile.Resources.SoftCurrency.Quantity);
            Assert.True(likeUs.IsComplete);
            // Only the last two events are compared, so earlier ones from BringIn do not matter.
            Assert.Equal(new[] { "Refresh", "PromoCoinsEffect" }, likeUsItem.itemFSM.Fsm.ReceivedEvents.TakeLast(2));
            var report = DDNA.Instance.RecordedEvents.Last(recorded => recorded.Name == "socialReward");
            Assert.Equal("FACEBOOK", report.Parameters["socialChannel"]);
            Assert.Equal("LIKE", report.Parameters["action"]);
            panel.CheckUnCompleteCounter();
            // After LIKE_US completes, only RATE_US is left open, which drops the badge to "1".
            Assert.Equal("1", panel.BadgeFMS.FsmVariables.GetFsmString("Counter").Value);
        }

        [Fact]
        public void ACompletedPromotionIsNotRewardedAgain()
        {
            // The same claim runs twice; the second must find LIKE_US already complete.
            panel.BringIn();
            ShowInItem(0);
            likeUsItem.ClaimReward();
            LeaveAndReturnToTheGame();

            panel.BringIn();
            ShowInItem(0);
            likeUsItem.ClaimReward();
            LeaveAndReturnToTheGame();

            Assert.Equal(50f, profiles.CurrentPlayerProfile.Resources.SoftCurrency.Quantity);
            // Only the first entry of the profile's promotion record is set, and the balance stays
            // at a single 50.
            Assert.Equal(new[] { 1, 0, 0, 0 }, profiles.CurrentPlayerProfile.Promotions);
        }
    }
}
