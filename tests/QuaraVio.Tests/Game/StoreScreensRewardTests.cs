using System;
using System.IO;
using System.Linq;
using DeltaDNA;
using Heyzap;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.Adapters.Components.Android;
using QuaraVio.NitroChimpWT.UI;
using QuaraVio.NitroChimpWT.UI.Settings.ViewModels;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserialize.Containers;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore.Utils.SerializedData;
using UnityEngine;
using Xunit;

namespace QuaraVio.Tests.Game
{
    /// <summary>G29: the rewarded video and the surprise box it gives.</summary>
    public class StoreScreensRewardTests : IDisposable
    {
        readonly ProfileManager profiles;
        readonly AdsIntegration ads;
        readonly GatchaBoxIntegration box;
        readonly DialogView dialog;
        readonly GatchaTableContainer balanceTablesFound = GlobalBalanceDataManager.GatchaTableContainer;

        public StoreScreensRewardTests()
        {
            StoreScene.Start();
            StoreScene.LevelOne();
            profiles = Quavarel.Resolve<ProfileManager>();

            // The ads surprise box as the game downloaded and cached its balance data on an earlier run.
            string path = SerializedDataManager.GetGatchaDataUrl(true);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "<GATCHA_TABLE><VERSION>1.0.0</VERSION><GATCHA_DATA><ID>gatcha_ads_table</ID><GATCHA_ITEMS>" +
                "<GATCHA_ITEM><TABLE_ID>gatcha_ads_table</TABLE_ID><PRIZE_TYPE>1</PRIZE_TYPE><QUANTITY>50</QUANTITY><WEIGHT>1</WEIGHT></GATCHA_ITEM>" +
                "</GATCHA_ITEMS></GATCHA_DATA></GATCHA_TABLE>");
            GlobalBalanceDataManager.GatchaTableContainer = null;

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

        public void Dispose()
        {
            GlobalBalanceDataManager.GatchaTableContainer = balanceTablesFound;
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
            Assert.Equal(50f, profiles.CurrentPlayerProfile.Resources.SoftCurrency.Quantity);
            var report = DDNA.Instance.RecordedEvents.Last(recorded => recorded.Name == "videoRewardAwarded");
            Assert.Equal("Coins", report.Parameters["itemName"]);
            Assert.Equal(50, report.Parameters["itemAmount"]);
        }

        [Fact]
        public void ThePrizeIsDrawnByWeightInTableOrderAndUnweightedPrizesAreNeverDrawn()
        {
            var controller = Quavarel.Resolve<GatchaRewardController>();
            GatchaTableItem coins = Prize(GatchaItemType.SoftCurrency, 1), bike = Prize(GatchaItemType.Vehicle, 0), gems = Prize(GatchaItemType.HardCurrency, 3);
            var table = new GatchaTable { TableId = "gatcha_ads_table", GatchaItems = new[] { coins, bike, gems } };

            Assert.Same(coins, controller.RetrieveGatchaItem(table, 0.2f));
            Assert.Same(gems, controller.RetrieveGatchaItem(table, 0.25f));
            Assert.Same(gems, controller.RetrieveGatchaItem(table, 1f));
            Assert.Null(controller.RetrieveGatchaItem(new GatchaTable { GatchaItems = new[] { bike } }, 0.5f));
        }

        static GatchaTableItem Prize(GatchaItemType type, float weight)
        {
            return new GatchaTableItem { ItemType = type, Quantity = 1, Weight = weight };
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
