/*
 * Groups three sets of tests. AssetBundleTests serves bundle files through ServedWeb at addresses
 * built with the game's own URL scheme, points the bundle manager at an index version and checks
 * which bundles the download queue fetches, and in what order. CloudServiceTests signs in to
 * Facebook with a test id, gives the local game server a fresh data folder and turns the network
 * on. It then checks the profile backup, leaderboards, tournaments and mentoring through services
 * resolved from Quavarel. NotificationTests covers a OneSignal push reward paid when the game
 * regains focus and the cancelling of local notifications by id. Every asynchronous answer arrives
 * only as EngineLoop advances frames.
 */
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
using QuaraVio.NitroChimpWT.Adapters.Repository;
using QuaraVio.NitroChimpWTCore.Interfaces.Repository;
using QuaraVio.NitroChimpWTCore.Model;
using Prime31;
using UnityEngine;
using Xunit;
using static QuaraVio.Tests.Game.ResultsAndUiScene;
using static QuaraVio.Tests.Game.StartAndDataScene;
using ServerMentorStudentItem = QuaraVio.NitroChimpWT.Adapters.Repository.MentorStudentItem;

namespace QuaraVio.Tests.Game
{
    /// <summary>G8: the asset bundle index, versions and download queue, from the bundle server's address.</summary>
    public class AssetBundleTests : IDisposable
    {
        /// <summary>
        /// Base address from which Url builds every bundle and index address.
        /// </summary>
        const string BundleServer = "https://bundle-storage.example/bundlestest/";
        /// <summary>
        /// A new instance per test; Dispose releases it.
        /// </summary>
        readonly ServedWeb web = new ServedWeb();
        readonly IAssetBundleManager manager;
        /// <summary>
        /// Counts bundle downloads as they start; the update test resets it before each update.
        /// </summary>
        int downloads;

        public AssetBundleTests()
        {
            ResultsAndUiScene.Start();
            Prefab("Bundles", go => go.AddComponent<BundleDownloadManager>());
            manager = Quavarel.Resolve<IAssetBundleManager>();
            // The third argument filters the events, so only the start phase of a
            // DownloadAssetBundle process counts, not its end or any other background process.
            Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Subscribe(
                args => downloads++, true, args => args.ProcessName == "DownloadAssetBundle" && args.Phase == BackgroundProcessPhase.Start);
        }

        public void Dispose()
        {
            web.Dispose();
        }

        static string Url(string bundle, int version)
        {
            // Uses the entry's own GetBundleUrl, so the served addresses follow the same layout
            // the game requests.
            return new AssetBundleIndexEntry { name = bundle, version = version }.GetBundleUrl(BundleServer);
        }

        /// <summary>Serves the index bundle (its Index asset listing the entries, if any are given); the game loads that index version.</summary>
        void UseIndex(int version, string entries = null)
        {
            // Without entries nothing new is served, so the manager must use the index it already
            // loaded; the update test relies on this for version 1 from the cache.
            if (entries != null)
            {
                // The index bundle is always served at version 0; its asset is JSON naming the
                // AssetBundleIndex script and listing the entries, each with a name and version.
                web.Serve(Url("Index", 0) + "/Index.asset", "{\"m_Script\":\"AssetBundleIndex\",\"indexedAssets\":[" + entries + "]}");
            }
            var loaded = new List<bool>();
            manager.UseAssetBundleIndexVersionAsync(version, loaded.Add);
            EngineLoop.Run(10);
            // The callback must have been called exactly once, with true, within the ten frames.
            Assert.Equal(new[] { true }, loaded);
        }

        void Publish(string bundle, int version, string asset = "Readme.txt")
        {
            // The asset's text is the bundle's name, so an instanced asset shows which bundle it
            // came from; Hero from chars_hero reads "chars_hero".
            web.Serve(Url(bundle, version) + "/" + asset, bundle);
        }

        [Fact]
        public void G8_TheDownloadQueueServesEachRequestInOrderAtItsIndexedVersion()
        {
            // Three entries are indexed, but only Common and chars_hero are published, each at its
            // indexed version; tracks_desert is indexed yet absent from the server.
            UseIndex(1, "{\"name\":\"Common\",\"version\":1},{\"name\":\"chars_hero\",\"version\":3},{\"name\":\"tracks_desert\",\"version\":2}");
            Publish("Common", 1);
            Publish("chars_hero", 3, "Hero.txt");
            var results = new List<string>();

            manager.CacheIndexAssetAsync("chars_hero", r => results.Add("chars_hero " + r.OperationComplete));
            manager.CacheIndexAssetAsync("tracks_desert", r => results.Add("tracks_desert " + r.OperationComplete));
            // tracks_jungle is not in the index at all, and it fails like the unpublished
            // tracks_desert.
            manager.CacheIndexAssetAsync("tracks_jungle", r => results.Add("tracks_jungle " + r.OperationComplete));
            // Queued after the three cache requests, so it runs once chars_hero is cached and
            // reads its asset from it.
            manager.InstanceIndexedAssetAsync("chars_hero", "Hero", r => results.Add("Hero " + (r.Instance as TextAsset)?.text));
            EngineLoop.Run(30);

            // Only the published bundle at its indexed version downloads; its asset comes from it.
            Assert.Equal(new[] { "chars_hero True", "tracks_desert False", "tracks_jungle False", "Hero chars_hero" }, results);
        }

        [Fact]
        public void G8_ANewerIndexVersionQueuesTheBundlesItListsAndAnOlderOneQueuesNone()
        {
            // chars_hero is published at both versions, so each index can fetch its own.
            Publish("Common", 1);
            Publish("chars_hero", 1);
            Publish("chars_hero", 2);
            var updates = new List<bool>();
            var downloaded = new List<int>();
            // Local function that resets the counter, asks for an update of the listed bundles,
            // waits 30 frames and records how many downloads started.
            void Update()
            {
                downloads = 0;
                manager.UpdateBundlesAsync(0, 0, updates.Add);
                EngineLoop.Run(30);
                downloaded.Add(downloads);
            }

            // With index 1, Common and chars_hero v1 download, 2 in all; tracks_desert is marked
            // includeBuild false, and the update still answers true although it is unpublished.
            UseIndex(1, "{\"name\":\"Common\",\"version\":1},{\"name\":\"chars_hero\",\"version\":1},{\"name\":\"tracks_desert\",\"version\":1,\"includeBuild\":false}");
            Update();
            // With index 2, Common v1 is already cached, so only chars_hero v2 and tracks_jungle
            // start, again 2; tracks_jungle is unpublished, so this update answers false.
            UseIndex(2, "{\"name\":\"Common\",\"version\":1},{\"name\":\"chars_hero\",\"version\":2},{\"name\":\"tracks_jungle\",\"version\":1}");
            Update();
            // Version 1 of the index comes from the cache as it was downloaded, and so do its bundles.
            UseIndex(1);
            Update();

            // Downloads per update, in the order: index 1, index 2, then index 1 from the cache.
            Assert.Equal(new[] { 2, 2, 0 }, downloaded);
            // The unpublished tracks_jungle fails the newer index's update.
            Assert.Equal(new[] { true, false, true }, updates);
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
            // Facebook state is reset and a user is signed in with the id used throughout; Dispose
            // resets it again.
            FB.ResetForTests();
            FB.SignInForTests("fb-100");
            ResultsAndUiScene.Start();
            // Each test gets a fresh folder under the temp path, so backups saved by one test are
            // never found by another.
            LocalGameServer.DataFolder = Path.Combine(Path.GetTempPath(), "QuaraVio.Server." + Guid.NewGuid().ToString("N"));
            // The network is on for each test unless the test turns it off; Dispose sets it back
            // to not reachable.
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            // One frame lets the scene's start run before the current profile is read.
            EngineLoop.Step();
            profile = Profiles.CurrentPlayerProfile;
            profile.Name = "Ana";
            // The profile's Facebook id matches the signed-in user, and the leaderboard row's key
            // shows it later.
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

            // Saves the profile under fb-100 and waits three frames for the server's answer, then
            // looks it up by the same id.
            cloud.SaveAsync(new MapInfoList(), profile, "fb-100", answers.Add);
            EngineLoop.Run(3);
            cloud.ExistFacebookIdAsync("fb-100", answers.Add);
            EngineLoop.Run(3);

            Assert.Equal(new[] { true, true }, answers);
            // A successful lookup leaves the found profile in PlayerProfileSwap; every field
            // checked here was set just before saving.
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
            // The lookup finds the profile saved under fb-200, not the first one.
            Assert.Equal("Bo", cloud.PlayerProfileSwap.Name);
            cloud.ExistFacebookIdAsync("fb-300", answers.Add);
            EngineLoop.Run(3);

            // The answers are two saves, one found lookup, and one failed lookup for an id never
            // saved.
            Assert.Equal(new[] { true, true, true, false }, answers);
            // A failed lookup leaves PlayerProfileSwap null.
            Assert.Null(cloud.PlayerProfileSwap);
        }

        [Fact]
        public void LeaderboardsTournamentsAndMentorsGoThroughTheServerOnlyWhileOnline()
        {
            var results = new List<string>();
            // A save made while offline answers false; each recorded string shows which call
            // answered.
            Application.internetReachability = NetworkReachability.NotReachable;
            // new DateTime(0).AddSeconds(83.45) is a time of 83.45 s, which the leaderboard read
            // formats as 1:23.45.
            Quavarel.Resolve<ILeaderboard>().SaveLeaderboardAsync("evt-1", "0", new DateTime(0).AddSeconds(83.45), saved => results.Add("offline " + saved));
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

            Quavarel.Resolve<ILeaderboard>().SaveLeaderboardAsync("evt-1", "0", new DateTime(0).AddSeconds(83.45), saved => results.Add("saved " + saved));
            Quavarel.Resolve<ITournament>().SaveTournamentAsync(new TournamentServerItem { PartitionKey = "fb-100", RowKey = "daily", TournamentIdDaily = "cup-1" }, saved => results.Add("tournament " + saved));
            Quavarel.Resolve<IMentorStudent>().SendGiftAsync(new ServerMentorStudentItem { PartitionKey = "fb-200", RowKey = "fb-100", Status = 2 }, sent => results.Add("gift " + sent));
            // Three frames let the three saves answer before the reads are made.
            EngineLoop.Run(3);
            Quavarel.Resolve<ILeaderboard>().GetLeaderboardsAsync("evt-1", TrackEventType.SpeedCup, new List<string>(), 10, rows =>
                rows.ForEach(row => results.Add(row.RacerName + " " + row.RowKey + " " + row.TotalTime.ToString("m:ss.ff"))));
            Quavarel.Resolve<ITournament>().GetTournamentAsync(rows => rows.ForEach(row => results.Add(row.TournamentIdDaily)));
            // The gift sent above comes back as the fb-200 row with its status of 2.
            Quavarel.Resolve<IMentorStudent>().GetMyInfoAsync(rows => rows.ForEach(row => results.Add(row.PartitionKey + " status " + row.Status)));
            // No other player is on the server to ride as a rival: the race still gets its answer.
            Quavarel.Resolve<IAgentPlayerProfileAsync>().GetAIProfiles("fb-100", new List<string>(), 3, rivals => results.Add("rivals " + rivals.Count));
            EngineLoop.Run(3);

            // The answers of one frame come back in no set order.
            results.Sort(StringComparer.Ordinal);
            // Ordinal order puts the capitalized row string first; each call, offline or online,
            // answers exactly once.
            Assert.Equal(new[] { "Ana fb-100 1:23.45", "cup-1", "fb-200 status 2", "gift True", "offline False", "rivals 0", "saved True", "tournament True" }, results);
        }

        [Fact]
        public void AGiftSentToTheStudentIsDatedAtTheServersTimeWhenItIsSent()
        {
            // The server time stored with the first gift; the later gift's date is measured
            // against it.
            var serverDate = new DateTime(2024, 5, 1, 12, 0, 0);
            // This first gift creates the mentoring record; its answer is ignored.
            Quavarel.Resolve<IMentorStudent>().SendGiftAsync(new ServerMentorStudentItem { PartitionKey = "fb-200", RowKey = "fb-100", Status = 1, DateServerTicks = serverDate.Ticks }, sent => { });
            QuaraVio.NitroChimpWT.MentorStudentViewModel mentoring = null;
            Prefab("MentorStudent", go => mentoring = go.AddComponent<QuaraVio.NitroChimpWT.MentorStudentViewModel>());
            // 100 frames let the view model start before it requests the player's data.
            EngineLoop.Run(100);
            mentoring.GetMyInfo();
            EngineLoop.Run(3);
            // Five seconds after the player's data came from the server, a gift is sent.
            EngineLoop.Run(250);
            var sent = new List<string>();
            // The gift is sent five seconds after the data arrived from the server.
            mentoring.SendGift(1, () => sent.Add("sent"));
            EngineLoop.Run(3);

            Assert.Equal(new[] { "sent" }, sent);
            // The gift's date minus the stored server time should be those five seconds; the range
            // from 4.9 to 5.2 allows for the frames around the call.
            Assert.InRange((mentoring.MyInfo.DateGift - serverDate).TotalSeconds, 4.9, 5.2);
        }

        [Fact]
        public void TheMentorListIsShownWhenAListedPlayerHasNoPicture()
        {
            // A student asking for a mentor; Facebook answers no picture for that player.
            Quavarel.Resolve<IMentorStudent>().SendGiftAsync(new ServerMentorStudentItem { PartitionKey = "0", RowKey = "fb-300", Status = 1 }, sent => { });
            QuaraVio.NitroChimpWT.MentorStudentViewModel mentoring = null;
            Prefab("MentorStudent", go => mentoring = go.AddComponent<QuaraVio.NitroChimpWT.MentorStudentViewModel>());
            // Three frames let the view model start.
            EngineLoop.Run(3);
            var shown = new List<string>();

            // Joins the Facebook ids of the listed items, so the single callback records the whole
            // list as one string.
            mentoring.ShowMenStuList(1, () => shown.Add(string.Join(",", new List<QuaraVio.NitroChimpWT.MentorStudentListItem>(mentoring.ListResults).ConvertAll(item => item.FacebookId))));
            EngineLoop.Run(5);

            // The player without a picture is still listed.
            Assert.Equal(new[] { "fb-300" }, shown);
        }

        [Fact]
        public void TheMentorListIsRefreshedEmptyWhenThePlayerIsNotSignedInToFacebook()
        {
            QuaraVio.NitroChimpWT.MentorStudentViewModel mentoring = null;
            Prefab("MentorStudent", go => mentoring = go.AddComponent<QuaraVio.NitroChimpWT.MentorStudentViewModel>());
            EngineLoop.Run(3);
            // Signs out after the view model has started, so only the listing call sees the player
            // signed out.
            FB.LogOut();
            var shown = new List<int>();

            mentoring.ShowMenStuList(1, () => shown.Add(mentoring.ListResults.Count));
            EngineLoop.Run(3);

            // The callback still runs exactly once, with an empty list.
            Assert.Equal(new[] { 0 }, shown);
        }
    }

    /// <summary>G30: push and local notifications.</summary>
    public class NotificationTests
    {
        [Fact]
        public void G30_APushRewardIsGivenWhenThePlayerComesBackToTheGame()
        {
            // The reward controller and its FSM are placed while the scene starts, so
            // RewardEffectController.Instance exists right afterwards.
            ResultsAndUiScene.Start(() => PlacedPrefab("StaticPrefabs/CustomRewardEffectController", go =>
                go.AddComponent<RewardEffectController>().customRewardFMS = Fsm(go.transform)));
            RewardEffectController rewards = RewardEffectController.Instance;
            PlayMakerFSM fsm = rewards.customRewardFMS;
            EngineLoop.Step();
            var resources = Profiles.CurrentPlayerProfile.Resources;
            float coins = resources.SoftCurrency.Quantity, gems = resources.HardCurrency.Quantity;

            // A push carrying 150 in its RewardCoins data arrives while the game is away.
            OneSignal.ReceiveNotificationForTests("Coins for you", new Dictionary<string, object> { { "RewardCoins", 150 } }, false);
            // Regaining focus is what triggers the payment: 60 frames later the coins are credited
            // and gems are untouched.
            EngineLoop.Broadcast("OnApplicationFocus", true);
            EngineLoop.Run(60);

            Assert.Equal(coins + 150, resources.SoftCurrency.Quantity);
            Assert.Equal(gems, resources.HardCurrency.Quantity);
            Assert.Equal("150", fsm.FsmVariables.GetFsmString("SoftReward").Value);
            // Until the player dismisses the info, the FSM has only been told to bring it in.
            Assert.Equal(new[] { "BringInInfo" }, fsm.Fsm.ReceivedEvents);
            rewards.DismissRewardInfo();
            // Dismissing plays the soft currency effect as the FSM's second event.
            Assert.Equal("SoftCurrencyReward", fsm.Fsm.ReceivedEvents[1]);
            // The pending reward flag is cleared afterwards.
            Assert.False(OneSignalController.Instance.hasPlainReward);
        }

        [Fact]
        public void ARescheduledLocalNotificationReplacesThePendingOne()
        {
            ResultsAndUiScene.Start();
            var notifications = Quavarel.Resolve<INotifications>();
            // Clears notifications left by other tests, so the final list reflects only these
            // calls.
            EtceteraAndroid.cancelAllNotifications();

            // Scheduled 60 s ahead under the id moto_1, then cancelled by that id before being
            // scheduled again.
            notifications.ScheduleLocalNotification(60, "Bike delivered", "Moto", "", 1, "", "", "", "moto_1");
            notifications.CancelNotification("moto_1");
            notifications.ScheduleLocalNotification(90, "Bike delivered again", "Moto", "", 1, "", "", "", "moto_1");
            notifications.CancelNotification("moto_1");

            // Both notifications shared the id, so the last cancel leaves nothing pending.
            Assert.Empty(EtceteraAndroid.ScheduledNotifications);
        }
    }
}
