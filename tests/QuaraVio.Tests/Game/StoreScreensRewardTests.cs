using System.Linq;
using DeltaDNA;
using Heyzap;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.Adapters.Components.Android;
using QuaraVio.NitroChimpWT.UI;
using QuaraVio.NitroChimpWT.UI.Settings.ViewModels;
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
            StoreScene.Start();
            StoreScene.LevelOne();
            profiles = Quavarel.Resolve<ProfileManager>();

            // A new process: no balance table is loaded until the map's balance data manager reads the shipped ones.
            GlobalBalanceDataManager.ClearData();

            // The static components GameSetup creates for the map, from their prefabs.
            new GameObject("BalanceData").AddComponent<GlobalBalanceDataManager>();
            new GameObject("AppsFlyer").AddComponent<AppsFlyerAndroid>();
            new GameObject("LevelManager").AddComponent<LevelManager>();
            new GameObject("Settings").AddComponent<SettingsViewModel>();
            dialog = new GameObject("ConfirmDialog").AddComponent<DialogView>();
            new GameObject("GatchaRewardController").AddComponent<GatchaRewardController>();
            var adsObject = new GameObject("IncentivicedAds");
            adsObject.SetActive(false);
            ads = adsObject.AddComponent<AdsIntegration>();
            ads.mainFSM = adsObject.AddComponent<PlayMakerFSM>();
            ads.addOfferFSM = adsObject.AddComponent<PlayMakerFSM>();
            adsObject.SetActive(true);
            var boxObject = new GameObject("SurpriseBoxUI");
            boxObject.SetActive(false);
            box = boxObject.AddComponent<GatchaBoxIntegration>();
            box.mainFSM = boxObject.AddComponent<PlayMakerFSM>();
            box.rewardFSM = boxObject.AddComponent<PlayMakerFSM>();
            boxObject.SetActive(true);
            EngineLoop.Run(5);
        }

        [Fact]
        public void G29_AWatchedVideoOpensTheSurpriseBoxWithAPrizeFromTheAdsTable()
        {
            ads.StartAdOfferEvaluation();
            EngineLoop.Step();

            // The FSM's states: the player takes the offer, watches the video, collects the box and opens it.
            ads.ShowAdRequestResult(true);
            EngineLoop.Run(2);
            Assert.Equal(new[] { "EvaluateIncentivicedAds", "YES", "YES" }, ads.mainFSM.Fsm.ReceivedEvents);
            ads.ShowCollectReward();
            dialog.OkDialog();
            ads.ShowGatcha();
            EngineLoop.Run(2);
            var prize = box.mainFSM.FsmVariables;
            box.GiveReward(prize.GetFsmInt("rewardID").Value, prize.GetFsmFloat("rewardAmount").Value);
            ads.Unpause();

            Assert.Equal(new[] { ads.HEYZAP_MAP_VIDEO_TAG }, HZIncentivizedAd.ShownTags);
            Assert.Equal("ShowGatchaBox", box.mainFSM.Fsm.ReceivedEvents.Last());
            // The prize is one of the shipped ads table's coin or gem prizes, and the player has it.
            float amount = prize.GetFsmFloat("rewardAmount").Value;
            GatchaTableItem won = Assert.Single(GlobalBalanceDataManager.RetrieveAdsGatchaTable().GatchaItems, item => item.Quantity == amount);
            bool coins = won.ItemType == GatchaItemType.SoftCurrency;
            Assert.Equal(coins ? 0 : 1, prize.GetFsmInt("rewardID").Value);
            var resources = profiles.CurrentPlayerProfile.Resources;
            Assert.Equal(amount, coins ? resources.SoftCurrency.Quantity : resources.HardCurrency.Quantity);
            var report = DDNA.Instance.RecordedEvents.Last(recorded => recorded.Name == "videoRewardAwarded");
            Assert.Equal(coins ? "Coins" : "Gems", report.Parameters["itemName"]);
            Assert.Equal((int)amount, report.Parameters["itemAmount"]);
        }

        [Fact]
        public void ThePrizeIsDrawnByWeightInTableOrderAndUnweightedPrizesAreNeverDrawn()
        {
            var controller = Quavarel.Resolve<GatchaRewardController>();
            GatchaTable table = GlobalBalanceDataManager.RetrieveAdsGatchaTable();

            Assert.Equal(new[] { 6f, 3f, 1f }, table.GatchaItems.Select(item => item.Weight));
            Assert.Same(table.GatchaItems[0], controller.RetrieveGatchaItem(table, 0.55f));
            Assert.Same(table.GatchaItems[1], controller.RetrieveGatchaItem(table, 0.65f));
            Assert.Same(table.GatchaItems[2], controller.RetrieveGatchaItem(table, 1f));
            Assert.Null(controller.RetrieveGatchaItem(new GatchaTable { GatchaItems = new[] { new GatchaTableItem { ItemType = GatchaItemType.Vehicle, Quantity = 1 } } }, 0.5f));
        }

        [Fact]
        public void AnAdOfferWithoutAFetchedVideoIsDeclinedAndTheGameKeepsRunning()
        {
            ads.ShowAdOffer();

            Assert.Equal("NO", ads.mainFSM.Fsm.ReceivedEvents.Last());
            Assert.False(PauseGame.IsGamePaused);
            Assert.Empty(HZIncentivizedAd.ShownTags);
        }
    }
}
