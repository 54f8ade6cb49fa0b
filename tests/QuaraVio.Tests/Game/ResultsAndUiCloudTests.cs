using System;
using System.Collections.Generic;
using System.IO;
using Bitrave.Azure;
using Facebook.Unity;
using QuaraVio.Contracts.AssetBundle;
using QuaraVio.Core;
using QuaraVio.Core.EventAggregator.Events;
using QuaraVio.Core.Interfaces;
using QuaraVio.Core.Map;
using QuaraVio.NitroChimpWT.Adapters;
using QuaraVio.NitroChimpWT.Adapters.Repository;
using QuaraVio.NitroChimpWTCore.Interfaces.Repository;
using QuaraVio.NitroChimpWTCore.Model;
using Prime31;
using UnityEngine;
using Xunit;
using static QuaraVio.Tests.Game.ResultsAndUiScene;
using ServerMentorStudentItem = QuaraVio.NitroChimpWT.Adapters.Repository.MentorStudentItem;

namespace QuaraVio.Tests.Game
{
    /// <summary>G8: the asset bundle index, versions and download queue.</summary>
    public class AssetBundleTests
    {
        /// <summary>
        /// The index comes from a downloaded index bundle, which the engine stand-in cannot load,
        /// so the test gives the manager the index that bundle would hold.
        /// </summary>
        class Bundles : BundleDownloadManager
        {
            public static void UseIndex(AssetBundleIndex index)
            {
                BundleIndex = index;
            }
        }

        readonly string folder = Path.Combine(Path.GetTempPath(), "QuaraVio.Bundles." + Guid.NewGuid().ToString("N"));
        readonly AssetBundleIndex index = ScriptableObject.CreateInstance<AssetBundleIndex>();
        IAssetBundleManager manager;

        public AssetBundleTests()
        {
            ResultsAndUiScene.Start();
            Directory.CreateDirectory(folder);
            index.indexedAssets = new List<AssetBundleIndexEntry>();
            Index("Common", 1);
            Index("chars_hero", 3);
            Index("tracks_desert", 2);
            Bundles.UseIndex(index);
            Prefab("Bundles", go =>
            {
                var bundles = go.AddComponent<Bundles>();
                // The bundle server's address, pointed at a folder on this machine.
                Set(bundles, "baseBundleUrl", "file://" + folder + "/");
            });
            manager = Quavarel.Resolve<IAssetBundleManager>();
        }

        void Index(string name, int version)
        {
            var listing = ScriptableObject.CreateInstance<AssetBundleListing>();
            listing.name = name;
            Set(listing, "version", version);
            index.AddIndexedAsset(listing);
        }

        void Publish(string file)
        {
            File.WriteAllText(Path.Combine(folder, file), "bundle");
        }

        [Fact]
        public void G8_TheDownloadQueueServesEachRequestInOrderAtItsIndexedVersion()
        {
            Publish("Common_1_Android.unity3d");
            Publish("chars_hero_3_Android.unity3d");
            var results = new List<string>();

            manager.CacheIndexAssetAsync("chars_hero", r => results.Add("chars_hero " + r.OperationComplete));
            manager.CacheIndexAssetAsync("tracks_desert", r => results.Add("tracks_desert " + r.OperationComplete));
            manager.CacheIndexAssetAsync("tracks_jungle", r => results.Add("tracks_jungle " + r.OperationComplete));
            manager.InstanceIndexedAssetAsync("chars_hero", "Hero", r => results.Add("Hero " + (r.Instance != null)));
            EngineLoop.Run(30);

            // Only the published bundle at its indexed version downloads; none of them can be
            // opened by the engine stand-in, so no instance is made.
            Assert.Equal(new[] { "chars_hero True", "tracks_desert False", "tracks_jungle False", "Hero False" }, results);
        }

        [Fact]
        public void AnUpdateFetchesEveryIncludedBundleAndFailsWhenANewVersionIsMissing()
        {
            Publish("Common_1_Android.unity3d");
            Publish("chars_hero_3_Android.unity3d");
            index.FindAssetBundleByName("tracks_desert").includeBuild = false;
            var updates = new List<bool>();

            manager.UpdateBundlesAsync(0, 1, updates.Add);
            EngineLoop.Run(30);
            Index("chars_hero", 4);
            manager.UpdateBundlesAsync(1, 2, updates.Add);
            EngineLoop.Run(30);

            Assert.Equal(new[] { true, false }, updates);
            Assert.Equal(3, index.indexedAssets.Count);
            Assert.False(index.IncludeAsset(index.FindAssetBundleByName("tracks_desert") as IAssetBundleListing));
            Assert.True(VersionUtilities.IsLowerVersion("1.2.0.0", "1.1.9.9"));
            Assert.False(VersionUtilities.IsLowerVersion("1.1.9.9", "1.2.0.0"));
        }
    }

    /// <summary>G9: the cloud services through the game's server.</summary>
    public class CloudServiceTests : IDisposable
    {
        readonly PlayerProfile profile;

        public CloudServiceTests()
        {
            FB.ResetForTests();
            FB.SignInForTests("fb-100");
            ResultsAndUiScene.Start(typeof(FacebookAdapter));
            LocalGameServer.DataFolder = Path.Combine(Path.GetTempPath(), "QuaraVio.Server." + Guid.NewGuid().ToString("N"));
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            EngineLoop.Step();
            profile = Profiles.CurrentPlayerProfile;
            profile.Name = "Ana";
            profile.FacebookId = "fb-100";
        }

        public void Dispose()
        {
            FB.ResetForTests();
            Application.internetReachability = NetworkReachability.NotReachable;
        }

        [Fact]
        public void G9_TheProfileBackedUpToTheServerIsRestoredByFacebookId()
        {
            var cloud = Quavarel.Resolve<IDataCloud>();
            profile.Resources.SoftCurrency.Quantity = 1234;
            profile.CurrentLevel = 7;
            profile.SelectedVehicleId = "moto_1";
            var answers = new List<bool>();

            cloud.SaveAsync(new MapInfoList(), profile, "fb-100", answers.Add);
            EngineLoop.Run(3);
            cloud.ExistFacebookIdAsync("fb-100", answers.Add);
            EngineLoop.Run(3);

            Assert.Equal(new[] { true, true }, answers);
            PlayerProfile restored = cloud.PlayerProfileSwap;
            Assert.Equal("Ana", restored.Name);
            Assert.Equal("fb-100", restored.FacebookId);
            Assert.Equal(1234f, restored.Resources.SoftCurrency.Quantity);
            Assert.Equal(7, restored.CurrentLevel);
            Assert.Equal("moto_1", restored.SelectedVehicleId);
        }

        [Fact]
        public void AFacebookIdFindsItsOwnPlayersProfileAndAnUnknownOneFindsNone()
        {
            var cloud = Quavarel.Resolve<IDataCloud>();
            var answers = new List<bool>();
            cloud.SaveAsync(new MapInfoList(), profile, "fb-100", answers.Add);
            EngineLoop.Run(3);
            // Another player's backup, from another device.
            profile.Id = "other-device";
            profile.Name = "Bo";
            cloud.SaveAsync(new MapInfoList(), profile, "fb-200", answers.Add);
            EngineLoop.Run(3);

            cloud.ExistFacebookIdAsync("fb-200", answers.Add);
            EngineLoop.Run(3);
            Assert.Equal("Bo", cloud.PlayerProfileSwap.Name);
            cloud.ExistFacebookIdAsync("fb-300", answers.Add);
            EngineLoop.Run(3);

            Assert.Equal(new[] { true, true, true, false }, answers);
            Assert.Null(cloud.PlayerProfileSwap);
        }

        [Fact]
        public void LeaderboardsTournamentsAndMentorsGoThroughTheServerOnlyWhileOnline()
        {
            var results = new List<string>();
            Application.internetReachability = NetworkReachability.NotReachable;
            Quavarel.Resolve<ILeaderboard>().SaveLeaderboardAsync("evt-1", "0", new DateTime(0).AddSeconds(83.45), saved => results.Add("offline " + saved));
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

            Quavarel.Resolve<ILeaderboard>().SaveLeaderboardAsync("evt-1", "0", new DateTime(0).AddSeconds(83.45), saved => results.Add("saved " + saved));
            Quavarel.Resolve<ITournament>().SaveTournamentAsync(new TournamentServerItem { PartitionKey = "fb-100", RowKey = "daily", TournamentIdDaily = "cup-1" }, saved => results.Add("tournament " + saved));
            Quavarel.Resolve<IMentorStudent>().SendGiftAsync(new ServerMentorStudentItem { PartitionKey = "fb-200", RowKey = "fb-100", Status = 2 }, sent => results.Add("gift " + sent));
            EngineLoop.Run(3);
            Quavarel.Resolve<ILeaderboard>().GetLeaderboardsAsync("evt-1", TrackEventType.SpeedCup, new List<string>(), 10, rows =>
                rows.ForEach(row => results.Add(row.RacerName + " " + row.RowKey + " " + row.TotalTime.ToString("m:ss.ff"))));
            Quavarel.Resolve<ITournament>().GetTournamentAsync(rows => rows.ForEach(row => results.Add(row.TournamentIdDaily)));
            Quavarel.Resolve<IMentorStudent>().GetMyInfoAsync(rows => rows.ForEach(row => results.Add(row.PartitionKey + " status " + row.Status)));
            EngineLoop.Run(3);

            // The answers of one frame come back in no set order.
            results.Sort(StringComparer.Ordinal);
            Assert.Equal(new[] { "Ana fb-100 1:23.45", "cup-1", "fb-200 status 2", "gift True", "offline False", "saved True", "tournament True" }, results);
        }
    }

    /// <summary>G30: push and local notifications.</summary>
    public class NotificationTests
    {
        [Fact]
        public void G30_APushRewardIsGivenWhenThePlayerComesBackToTheGame()
        {
            ResultsAndUiScene.Start(typeof(OneSignalController));
            PlayMakerFSM fsm = null;
            RewardEffectController rewards = null;
            Prefab("CustomRewardEffectController", go =>
            {
                rewards = go.AddComponent<RewardEffectController>();
                fsm = Fsm(go.transform);
                rewards.customRewardFMS = fsm;
            });
            EngineLoop.Step();
            var resources = Profiles.CurrentPlayerProfile.Resources;
            float coins = resources.SoftCurrency.Quantity, gems = resources.HardCurrency.Quantity;

            OneSignal.ReceiveNotificationForTests("Coins for you", new Dictionary<string, object> { { "RewardCoins", 150 } }, false);
            EngineLoop.Broadcast("OnApplicationFocus", true);
            EngineLoop.Run(60);

            Assert.Equal(coins + 150, resources.SoftCurrency.Quantity);
            Assert.Equal(gems, resources.HardCurrency.Quantity);
            Assert.Equal("150", fsm.FsmVariables.GetFsmString("SoftReward").Value);
            Assert.Equal(new[] { "BringInInfo" }, fsm.Fsm.ReceivedEvents);
            rewards.DismissRewardInfo();
            Assert.Equal("SoftCurrencyReward", fsm.Fsm.ReceivedEvents[1]);
            Assert.False(OneSignalController.Instance.hasPlainReward);
        }

        [Fact]
        public void ARescheduledLocalNotificationReplacesThePendingOne()
        {
            ResultsAndUiScene.Start();
            var notifications = Quavarel.Resolve<INotifications>();
            EtceteraAndroid.cancelAllNotifications();

            notifications.ScheduleLocalNotification(60, "Bike delivered", "Moto", "", 1, "", "", "", "moto_1");
            notifications.CancelNotification("moto_1");
            notifications.ScheduleLocalNotification(90, "Bike delivered again", "Moto", "", 1, "", "", "", "moto_1");
            notifications.CancelNotification("moto_1");

            Assert.Empty(EtceteraAndroid.ScheduledNotifications);
        }
    }
}
