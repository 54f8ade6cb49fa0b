/*
 * Drives game services through the engine loop. Each test class calls EngineLoop.Reset, adds
 * GameSetup to a new object and runs a few frames before asserting, sometimes after placing
 * prefabs at Resources paths for the services to load. The energy tests save a profile, then start
 * the game a second time with an edited configuration that reads the server time from a local file
 * URL. The analytics test checks what the DDNA instance recorded, the debug options test listens
 * to SROptions change notices, and the load screen tests read the events each PlayMaker FSM
 * received. Dispose puts back state that outlives a test, such as COPPA preferences, balance data,
 * the experience multiplier and the screen resolution.
 */
using System;
using System.IO;
using System.Linq;
using DeltaDNA;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.Adapters.Components.Commons;
using QuaraVio.NitroChimpWT.Adapters.Legal;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Controllers.Analytics;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;
using Xunit;

namespace QuaraVio.Tests.Game
{
    /// <summary>G19: energy refilled from the time passed since the last refill, by the server's clock on startup.</summary>
    public class EnergyTests : IDisposable
    {
        readonly string timeServer = Path.Combine(Application.persistentDataPath, "timezone.xml");
        /// <summary>
        /// A fixed local time, so the minutes passed since the last refill can be worked out
        /// exactly.
        /// </summary>
        readonly DateTime lastRefill = new DateTime(2024, 1, 15, 12, 0, 0, DateTimeKind.Local);

        /// <summary>Saves a profile that last refilled at lastRefill, then starts the game again with the server's time file.</summary>
        PlayerProfile Restart(float energyMinutes)
        {
            // First run: start the game and save a profile that holds 2 energy and last refilled
            // at lastRefill.
            StartAndDataScene.StartGame();
            ProfileManager profiles = StartAndDataScene.FreshProfile();
            profiles.CurrentPlayerProfile.SetLastEnergyRefillTime(lastRefill);
            profiles.CurrentPlayerProfile.Resources.Energy.Quantity = 2;
            profiles.SaveCurrentPlayerProfile();
            // Clearing the current profile makes the second start read the saved profile back from
            // the preferences.
            profiles.CurrentPlayerProfile = null;

            // Second run: the loop is reset and GameSetup is added again. Its services can already
            // be resolved here, so the configuration is edited before any frame runs, and the
            // three frames then do the startup refill with this time URL and period.
            EngineLoop.Reset();
            new GameObject("GameSetup").AddComponent<GameSetup>();
            NitroGameConfiguration configuration = Quavarel.Resolve<GameConfigurationManager>().CurrentConfigurationFile;
            configuration.ServerTimeUrl = "file://" + timeServer;
            configuration.EnergyConfiguration.TimeToAddResource = energyMinutes;
            EngineLoop.Run(3);
            return Quavarel.Resolve<ProfileManager>().CurrentPlayerProfile;
        }

        public void Dispose()
        {
            File.Delete(timeServer);
        }

        [Fact]
        public void G19_OnStartupEnergyIsAddedForEachPeriodTheServerClockSaysHasPassed()
        {
            // The server time is written in UTC with a format the time file's utctime element
            // carries, while lastRefill is local, so the conversion keeps the two clocks
            // comparable.
            string serverNow = lastRefill.AddMinutes(30).ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss");
            File.WriteAllText(timeServer, "<timezone><utctime>" + serverNow + "</utctime></timezone>");

            PlayerProfile profile = Restart(3f);

            // 30 minutes passed in 3-minute periods makes 10 units, so the 2 saved units become
            // 12. The refill time then moves up to about now.
            Assert.Equal(12f, profile.Resources.Energy.Quantity);
            Assert.True(profile.LastEnergyRefillTime > DateTime.Now.AddMinutes(-1));
        }

        [Fact]
        public void G19_ThePeriodicCheckAddsOneUnitOnceAPeriodHasPassedSinceTheLastRefill()
        {
            // A period of 0.02 minutes (1.2 seconds), and this test writes no server time file.
            PlayerProfile profile = Restart(0.02f);
            float energy = profile.Resources.Energy.Quantity;

            // Seventy frames alone add no energy.
            EngineLoop.Run(70);
            Assert.Equal(energy, profile.Resources.Energy.Quantity);

            // Moving the last refill an hour back makes the periodic check due. It adds a single
            // unit even though an hour holds 3000 periods of 1.2 seconds, and it sets the refill
            // time back to about now.
            profile.SetLastEnergyRefillTime(DateTime.Now.AddHours(-1));
            EngineLoop.Run(70);
            Assert.Equal(energy + 1, profile.Resources.Energy.Quantity);
            Assert.True(profile.LastEnergyRefillTime > DateTime.Now.AddMinutes(-1));
        }
    }

    /// <summary>G33: the game's analytics events go to deltaDNA through the trace provider GameSetup opens.</summary>
    public class AnalyticsTests : IDisposable
    {
        public void Dispose()
        {
            // Clears the COPPA preference the test sets, so later tests do not see it.
            CoppaView.ResetCoppaPrefs();
        }

        [Fact]
        public void G33_AnEventWithRangedCountsAndTimesIsRecordedByDeltaDNA()
        {
            StartAndDataScene.StartGame();
            PlayerPrefs.SetInt(CoppaView.COPPA_VALIDATE_KEY, 30);
            // Ranged entries are reported as buckets, not raw values. 7 races fall in "6-10". A
            // lap of 1 minute 15 seconds, carried as a DateTime offset from MinValue, falls in
            // "1m:11s - 1m:20s". Level is added with AddAnalytic and keeps its plain value 3.
            var context = new GameContextParameterCollection();
            context.AddRanged("Races", 7);
            context.AddRanged("Lap", DateTime.MinValue.AddMinutes(1).AddSeconds(15));
            context.AddAnalytic("Level", 3, false);

            Quavarel.LogAnalytic(ReportAnalytics.EVENT_NEW_SCREEN_MAP, context);

            // After GameSetup, Quavarel.Trace is the DeltaDNA adapter. The SDK has the collector
            // key and has made Android notification requests, and the screen event is the last one
            // DDNA recorded.
            Assert.Same(DeltaDNAAdapter.Instance, Quavarel.Trace);
            Assert.Equal("COLLECTOR_KEY_PLACEHOLDER", DDNA.Instance.EnvironmentKey);
            Assert.True(DDNA.Instance.AndroidNotifications.RegisterRequests > 0);
            DDNA.RecordedEvent screen = DDNA.Instance.RecordedEvents.Last();
            Assert.Equal("screen_map", screen.Name);
            Assert.Equal("6-10", screen.Parameters["Races"]);
            Assert.Equal("1m:11s - 1m:20s", screen.Parameters["Lap"]);
            Assert.Equal(3, screen.Parameters["Level"]);
        }
    }

    /// <summary>G34: the debug options show the debug HUD, scale the resolution and multiply the experience a race pays.</summary>
    public class DebugOptionsTests : IDisposable
    {
        string refreshed;

        /// <summary>
        /// The DebugHUD prefab is built inactive, so its root field is set before the controller
        /// wakes, and it is placed at its StaticPrefabs path. The balance manager starts from
        /// cleared data and loads its tables during the three frames.
        /// </summary>
        public DebugOptionsTests()
        {
            EngineLoop.Reset();
            var hud = new GameObject("DebugHUD");
            hud.SetActive(false);
            var root = new GameObject("Root");
            root.transform.SetParent(hud.transform, false);
            hud.AddComponent<DebugHUDController>().root = root;
            Resources.PlaceForTests("StaticPrefabs/DebugHUD", hud);
            hud.SetActive(true);
            new GameObject("GameSetup").AddComponent<GameSetup>();
            GlobalBalanceDataManager.ClearData();
            new GameObject("Balance").AddComponent<GlobalBalanceDataManager>();
            EngineLoop.Run(3);
            // Records the name of the last SROptions property that sent a change notice, so the
            // test can see when a notice arrives.
            SROptions.Current.PropertyChanged += OnOptionChanged;
        }

        void OnOptionChanged(SROptions options, string property)
        {
            refreshed = property;
        }

        /// <summary>
        /// Puts back the options, balance data and resolution the test changes, because they
        /// outlive the test.
        /// </summary>
        public void Dispose()
        {
            SROptions.Current.PropertyChanged -= OnOptionChanged;
            SROptions.Current.ExperienceMultiplier = 1;
            GlobalBalanceDataManager.ClearData();
            Screen.SetResolution(1280, 720, true);
        }

        [Fact]
        public void G34_DebugOptionsShowTheHudScaleTheResolutionAndMultiplyExperience()
        {
            Assert.False(SROptions.Current.ShowDebugHUD);
            SROptions.Current.ShowDebugHUD = true;
            Assert.True(DebugHUDController.Instance.root.activeSelf);

            // A 0.5 multiplier halves 1280×720 (the resolution Dispose sets back) to 640×360 at
            // once. The CurrentResolution notice only arrives on the next frame.
            SROptions.Current.ResolutionMultiplier = 0.5f;
            Assert.Equal(640, Screen.width);
            Assert.Equal(360, Screen.height);
            Assert.Null(refreshed);
            EngineLoop.Step();
            Assert.Equal("CurrentResolution", refreshed);

            // For the arguments (2, 1), a multiplier of 2 pays 160 and -2 pays 80. A negative
            // value does not scale the reward the way 2 does.
            SROptions.Current.ExperienceMultiplier = 2;
            Assert.Equal(160f, GlobalBalanceDataManager.GetExperienceRewardFromPlayerLevel(2, 1));
            SROptions.Current.ExperienceMultiplier = -2;
            Assert.Equal(80f, GlobalBalanceDataManager.GetExperienceRewardFromPlayerLevel(2, 1));
        }
    }

    /// <summary>G35: the loading screen opens with the sequence asked for, which its FSM runs, and closes.</summary>
    public class LoadScreenTests
    {
        readonly LoadScreenController loadScreen;

        /// <summary>
        /// The loading screen prefab is assembled while inactive. Its controller gets a root to
        /// show and hide, a PlayMaker FSM that receives its events, a pivot that holds the loaded
        /// sequence, a default sequence path and one keyed sequence. Both sequence prefabs are
        /// placed at the paths those settings name. GameSetup then creates the screen, and the
        /// tests use its instance.
        /// </summary>
        public LoadScreenTests()
        {
            EngineLoop.Reset();
            var screen = Prefab("LoadingScreen", "StaticPrefabs/LoadingScreen_v3_PREF");
            var root = new GameObject("Root");
            root.transform.SetParent(screen.transform, false);
            var controller = screen.AddComponent<LoadScreenController>();
            controller.root = root;
            controller.mainFSM = screen.AddComponent<PlayMakerFSM>();
            controller.loadScreenSequencePivot = root.transform;
            controller.defaultSequencePath = "LoadScreens/Tips";
            controller.loadscreenSequences = new[] { new LoadScreenSequenceInfo { key = "HowToPlay", path = "LoadScreens/HowToPlay" } };
            screen.SetActive(true);
            Prefab("Tips", "LoadScreens/Tips").AddComponent<LoadScreenSequence>();
            var howToPlay = Prefab("HowToPlay", "LoadScreens/HowToPlay");
            howToPlay.AddComponent<HowToPlayLoadScreenSequence>().mainFSM = howToPlay.AddComponent<PlayMakerFSM>();
            new GameObject("GameSetup").AddComponent<GameSetup>();
            EngineLoop.Run(2);
            loadScreen = LoadScreenController.Instance;
        }

        /// <summary>
        /// Places an inactive object at a Resources path. The caller finishes building it before
        /// anything loads it.
        /// </summary>
        static GameObject Prefab(string name, string path)
        {
            var prefab = new GameObject(name);
            prefab.SetActive(false);
            Resources.PlaceForTests(path, prefab);
            return prefab;
        }

        /// <summary>
        /// The events the screen's FSM has received, in order.
        /// </summary>
        System.Collections.Generic.List<string> ScreenEvents
        {
            get { return loadScreen.mainFSM.Fsm.ReceivedEvents; }
        }

        [Fact]
        public void G35_TheLoadingScreenRunsTheSequenceOfItsKeyAndClosesWhenTheLoadIsDone()
        {
            Assert.False(loadScreen.root.activeSelf);

            // A second OpenLoadscreen while loading sends no second event and loads no second
            // sequence. The result is one OpenLoadscreen event and a single HowToPlay clone under
            // the pivot.
            loadScreen.OpenLoadscreen("HowToPlay");
            loadScreen.OpenLoadscreen();
            Assert.True(loadScreen.IsLoading);
            Assert.True(loadScreen.mainFSM.enabled);
            Assert.Equal(new[] { "OpenLoadscreen" }, ScreenEvents);
            var sequence = loadScreen.loadScreenSequencePivot.GetComponentInChildren<HowToPlayLoadScreenSequence>(true);
            Assert.Equal("HowToPlay(Clone)", Assert.Single(loadScreen.loadScreenSequencePivot.GetComponentsInChildren<LoadScreenSequence>(true)).name);

            // Starting sends StartLoadScreenSequence to the sequence's own FSM. The sequence's
            // completion reaches the screen's FSM as LoadScreenSequenceComplete, and closing ends
            // IsLoading.
            loadScreen.StartLoadscreenSequence();
            Assert.Equal(new[] { "StartLoadScreenSequence" }, sequence.mainFSM.Fsm.ReceivedEvents);
            sequence.SendSequenceCompleteEvent();
            loadScreen.CloseLoadscreen();
            Assert.False(loadScreen.IsLoading);
            loadScreen.DismissLoadscreenSequence();
            loadScreen.DestroyLoadedSequence();
            // The step lets the destroyed sequence leave the pivot, since Unity's Destroy takes
            // effect at the end of the frame.
            EngineLoop.Step();

            Assert.Equal(new[] { "OpenLoadscreen", "LoadScreenSequenceComplete", "LoadComplete" }, ScreenEvents);
            Assert.Equal(new[] { "StartLoadScreenSequence", "DismissLoadScreenSequence" }, sequence.mainFSM.Fsm.ReceivedEvents);
            Assert.Null(loadScreen.loadScreenSequencePivot.GetComponentInChildren<LoadScreenSequence>(true));
        }

        [Fact]
        public void G35_AnUnknownKeyRunsTheDefaultSequenceAndAMissingOneCompletesAtOnce()
        {
            // An unknown key falls back to defaultSequencePath, so the Tips clone is loaded. A
            // plain LoadScreenSequence answers start and dismiss by itself with the two complete
            // events.
            loadScreen.OpenLoadscreen("NoSuchKey");
            loadScreen.StartLoadscreenSequence();
            loadScreen.DismissLoadscreenSequence();
            Assert.Equal("Tips(Clone)", loadScreen.loadScreenSequencePivot.GetComponentInChildren<LoadScreenSequence>(true).name);

            // When the default path names no prefab, the sequence completes and dismisses at once.
            // InitLoadscreenSequence loads without reopening the screen, so no second
            // OpenLoadscreen event appears.
            loadScreen.defaultSequencePath = "LoadScreens/Missing";
            loadScreen.InitLoadscreenSequence("NoSuchKey");
            loadScreen.StartLoadscreenSequence();
            loadScreen.DismissLoadscreenSequence();

            Assert.Equal(new[] { "OpenLoadscreen", "LoadScreenSequenceComplete", "LoadScreenSequenceDismissComplete", "LoadScreenSequenceComplete", "LoadScreenSequenceDismissComplete" }, ScreenEvents);
        }
    }
}
