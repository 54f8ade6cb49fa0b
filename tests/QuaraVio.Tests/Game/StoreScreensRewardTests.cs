/*
 * Launches a store scene with the rewarded-video, settings and surprise box prefabs and maps the
 * HUD. It then clears the balance tables and adds a new GlobalBalanceDataManager, running five
 * frames so the tables can load. The first test walks the ad FSM from the offer to opening the
 * box. It then checks the prize against the ads gatcha table, the player's balance and the
 * "videoRewardAwarded" report. The second test pins how RetrieveGatchaItem maps a roll onto the
 * table's weights. The third checks that an offer with no fetched video is declined without
 * pausing the game.
 */
using System.Linq;
using DeltaDNA;
using Heyzap;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.UI;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;
using Xunit;

namespace QuaraVio.Tests.Game
{
    /// <summary>G29: the rewarded video and the surprise box it gives.</summary>
    public class StoreScreensRewardTests
    {
        readonly ProfileManager profiles;
        readonly AdsIntegration ads;
        readonly GatchaBoxIntegration box;
        readonly DialogView dialog;

        public StoreScreensRewardTests()
        {
            // The static components GameSetup creates for the map, the rewarded video and the surprise box from their prefabs.
            StoreScene.Start(() =>
            {
                StoreScene.PlaceAdsPrefabs();
                StartAndDataScene.PlacedPrefab("StaticPrefabs/SurpriseBoxUI", go =>
                {
                    var surpriseBox = go.AddComponent<GatchaBoxIntegration>();
                    surpriseBox.mainFSM = go.AddComponent<PlayMakerFSM>();
                    // The box needs two FSMs, one main FSM and one reward FSM; the test reads the
                    // drawn prize from the main one.
                    surpriseBox.rewardFSM = go.AddComponent<PlayMakerFSM>();
                });
            });
            // The HUD is added after the scene starts, as the map would add it.
            StoreScene.Map();
            profiles = Quavarel.Resolve<ProfileManager>();
            ads = AdsIntegration.Instance;
            box = UnityEngine.Object.FindObjectOfType<GatchaBoxIntegration>();
            dialog = UnityEngine.Object.FindObjectOfType<DialogView>();

            // A new process: no balance table is loaded until the map's balance data manager reads the shipped ones.
            GlobalBalanceDataManager.ClearData();
            new GameObject("BalanceData").AddComponent<GlobalBalanceDataManager>();
            // Five frames leave room for the new manager to read the shipped tables before a test
            // asks for them.
            EngineLoop.Run(5);
        }

        [Fact]
        public void G29_AWatchedVideoOpensTheSurpriseBoxWithAPrizeFromTheAdsTable()
        {
            ads.StartAdOfferEvaluation();
            // One step lets the evaluation event reach the main FSM before the offer is answered.
            EngineLoop.Step();

            // The FSM's states: the player takes the offer, watches the video, collects the box and opens it.
            ads.ShowAdRequestResult(true);
            EngineLoop.Run(2);
            // The evaluation event followed by two "YES" answers: one when the offer is taken and
            // one for the watched video.
            Assert.Equal(new[] { "EvaluateIncentivicedAds", "YES", "YES" }, ads.mainFSM.Fsm.ReceivedEvents);
            ads.ShowCollectReward();
            dialog.OkDialog();
            ads.ShowGatcha();
            EngineLoop.Run(2);
            var prize = box.mainFSM.FsmVariables;
            // Grants the prize with the ID and amount the box FSM drew, as the box's own actions
            // would.
            box.GiveReward(prize.GetFsmInt("rewardID").Value, prize.GetFsmFloat("rewardAmount").Value);
            ads.Unpause();

            // Exactly one video was shown, under the map's video tag.
            Assert.Equal(new[] { ads.HEYZAP_MAP_VIDEO_TAG }, HZIncentivizedAd.ShownTags);
            Assert.Equal("ShowGatchaBox", box.mainFSM.Fsm.ReceivedEvents.Last());
            // The prize is one of the shipped ads table's coin or gem prizes, and the player has it.
            float amount = prize.GetFsmFloat("rewardAmount").Value;
            // Assert.Single requires exactly one table item with that quantity, so the prize can
            // be traced back to a single table row.
            GatchaTableItem won = Assert.Single(GlobalBalanceDataManager.RetrieveAdsGatchaTable().GatchaItems, item => item.Quantity == amount);
            bool coins = won.ItemType == GatchaItemType.SoftCurrency;
            // Reward ID 0 stands for coins and 1 for gems.
            Assert.Equal(coins ? 0 : 1, prize.GetFsmInt("rewardID").Value);
            var resources = profiles.CurrentPlayerProfile.Resources;
            Assert.Equal(amount, coins ? resources.SoftCurrency.Quantity : resources.HardCurrency.Quantity);
            var report = DDNA.Instance.RecordedEvents.Last(recorded => recorded.Name == "videoRewardAwarded");
            Assert.Equal(coins ? "Coins" : "Gems", report.Parameters["itemName"]);
            // The report carries the amount as an int, so the float amount is cast before
            // comparing.
            Assert.Equal((int)amount, report.Parameters["itemAmount"]);
        }

        [Fact]
        public void ThePrizeIsDrawnByWeightInTableOrderAndUnweightedPrizesAreNeverDrawn()
        {
            var controller = Quavarel.Resolve<GatchaRewardController>();
            GatchaTable table = GlobalBalanceDataManager.RetrieveAdsGatchaTable();

            // Weights 6, 3 and 1 total 10, giving cumulative bounds of 0.6, 0.9 and 1.0 in table
            // order.
            Assert.Equal(new[] { 6f, 3f, 1f }, table.GatchaItems.Select(item => item.Weight));
            // With those bounds, 0.55 is below 0.6 and picks the first item, 0.65 falls between
            // 0.6 and 0.9 and picks the second, and 1 at the upper edge picks the third.
            Assert.Same(table.GatchaItems[0], controller.RetrieveGatchaItem(table, 0.55f));
            Assert.Same(table.GatchaItems[1], controller.RetrieveGatchaItem(table, 0.65f));
            Assert.Same(table.GatchaItems[2], controller.RetrieveGatchaItem(table, 1f));
            // A lone item with no weight set is never drawn, so even a 0.5 roll returns null.
            Assert.Null(controller.RetrieveGatchaItem(new GatchaTable { GatchaItems = new[] { new GatchaTableItem { ItemType = GatchaItemType.Vehicle, Quantity = 1 } } }, 0.5f));
        }

        [Fact]
        public void AnAdOfferWithoutAFetchedVideoIsDeclinedAndTheGameKeepsRunning()
        {
            // No evaluation was started and no video fetched, so the offer is answered "NO" at
            // once.
            ads.ShowAdOffer();

            Assert.Equal("NO", ads.mainFSM.Fsm.ReceivedEvents.Last());
            Assert.False(PauseGame.IsGamePaused);
            Assert.Empty(HZIncentivizedAd.ShownTags);
        }
    }
}
