/*
 * Starts the race rig and records scene-loading and background-process events. It then drives
 * LevelManager and the store loader through EngineLoop steps. An event from the map is cached in
 * ILevelLoaderCache, and its track scene replaces the map. The store is added over a kept
 * GameRoot, which it hides, or replaces the scene when there is no GameRoot. The map → store →
 * event select → bike upgrade path ends in the race. UI pieces the scenes hold are built in code
 * through ResultsAndUiScene.
 */
using System.Collections.Generic;
using System.Linq;
using QuaraVio.Core;
using QuaraVio.Core.EventAggregator.Events;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWT.UI.Store.ViewModels;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWT.Map;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace QuaraVio.Tests.Game
{
    /// <summary>G10: the level and store scenes loaded by the static loaders of the first scene, from the map.</summary>
    public class RaceLevelTests
    {
        /// <summary>
        /// Every value carried by SceneLoadingEvent, in the order it arrived.
        /// </summary>
        readonly List<int> sceneLoading = new List<int>();
        /// <summary>
        /// The phase of every BackgroundProcessEvent, in arrival order; G10 checks that the first
        /// is Init.
        /// </summary>
        readonly List<BackgroundProcessPhase> phases = new List<BackgroundProcessPhase>();

        /// <summary>
        /// The subscriptions are made after RaceRig.Start, so events raised during start-up are not
        /// recorded.
        /// </summary>
        public RaceLevelTests()
        {
            RaceRig.Start();
            Quavarel.EventAggregator.GetEvent<SceneLoadingEvent>().Subscribe(sceneLoading.Add, true);
            Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Subscribe(args => phases.Add(args.Phase), true);
        }

        [Fact]
        public void G10_AnEventIsPreparedInTheLoaderCacheAndItsTrackSceneReplacesTheMap()
        {
            RaceEvent raceEvent = RaceRig.MapEvent();

            // LoadEvent fills the loader cache at once, since the cache is asserted before any
            // step; the scene switch comes only with the steps below.
            LevelManager.Instance.LoadEvent(raceEvent, false, true);

            var cache = Quavarel.Resolve<ILevelLoaderCache>();
            Assert.Same(raceEvent, cache.CurrentEvent);
            Assert.Equal(raceEvent.EventTrack.Definition.TrackSceneName, cache.CurrentTrack.TrackSceneName);
            // The event's laps override the track's own.
            Assert.NotEqual(raceEvent.EventTrack.Definition.TotalLaps, raceEvent.TotalLaps);
            Assert.Equal(raceEvent.TotalLaps, cache.CurrentTrack.TotalLaps);
            // The computer opponents come from the event: the single character's id, and exactly
            // one vehicle.
            Assert.Equal(new[] { raceEvent.EventCharacters[0].Definition.Id }, System.Array.ConvertAll(cache.ComputerCharacters, c => c.Id));
            Assert.Single(cache.ComputerVehicles);

            // The loader clears the added scene roots, tag by tag, a frame or two each, first.
            EngineLoop.Run(40);

            // After 40 steps, the active scene is the track, the map controller is gone, and
            // LevelManager has survived the switch.
            Assert.Equal(cache.CurrentTrack.TrackSceneName, SceneManager.GetActiveScene().name);
            Assert.Null(Object.FindObjectOfType<NitroMapController>());
            Assert.NotNull(LevelManager.Instance);
            Assert.Contains(-1, sceneLoading);
            Assert.Equal(BackgroundProcessPhase.Init, phases[0]);
            Assert.Contains(BackgroundProcessPhase.Update, phases);
        }

        [Fact]
        public void TheStoreIsAddedOverAKeptGameRootAndUnloadingItShowsTheGameRootAgain()
        {
            // A root tagged GameRoot and kept across loads makes LoadStore add the store over it
            // instead of replacing the scene, as the last test does.
            var gameRoot = new GameObject("Map") { tag = "GameRoot" };
            Object.DontDestroyOnLoad(gameRoot);
            var storeLoader = Quavarel.Resolve<IStoreLoader>();

            storeLoader.LoadStore();
            EngineLoop.Run(10);

            // Hidden and kept, under the store added to the scene.
            Assert.True(gameRoot != null);
            Assert.False(gameRoot.activeSelf);

            // UnloadStore is expected to destroy this StoreRoot-tagged object and reactivate the
            // game root within 10 steps.
            var storeRoot = new GameObject("Store") { tag = "StoreRoot" };
            storeLoader.UnloadStore();
            EngineLoop.Run(10);

            Assert.True(gameRoot.activeSelf);
            Assert.True(storeRoot == null);
        }

        [Fact]
        public void BackFromTheStoreOverTheKeptMapTheEventsGoLoadsTheRace()
        {
            // The map scene's root is the game root the store is added over.
            Object.FindObjectOfType<NitroMapController>().gameObject.tag = "GameRoot";
            EventSelectIntegration eventSelect = EventSelect();
            // The player taps the map's point, which selects its event.
            Object.FindObjectOfType<MapGesturesTouch>().OnFingerTap();
            EngineLoop.Run(10);
            // The selected event's track scene is read now, so the end of the test can check that
            // the race loads it.
            string trackScene = eventSelect.eventSelectViewModel.RaceEvent.EventTrack.Definition.TrackSceneName;

            // Map → store, then the store's back button, the load screen fading in.
            MapViewModel.Instance.LoadStore();
            EngineLoop.Run(10);
            // LoadMap is followed by a hand-sent fade-in-complete event; 10 steps later the load
            // screen no longer reports loading.
            Quavarel.Resolve<IStoreLoader>().LoadMap();
            LoadScreenController.Instance.SendLoadScreenFadeInCompleteEvent();
            EngineLoop.Run(10);
            Assert.False(LoadScreenController.Instance.IsLoading);

            // Event select's Go opens the event's bike upgrade in the store, whose Go starts the race.
            eventSelect.GoForward();
            EngineLoop.Run(10);
            // The store's screen objects are built only after Go, once the store has been entered.
            BikeUpgradeIntegration bikeUpgrade = BikeUpgradeScreen();
            EngineLoop.Step();
            bikeUpgrade.GoForward();
            // Again the fade-in completion is sent by hand, before the 40 steps the scene switch
            // takes.
            LoadScreenController.Instance.SendLoadScreenFadeInCompleteEvent();
            EngineLoop.Run(40);

            Assert.Equal(trackScene, SceneManager.GetActiveScene().name);
            Assert.NotNull(Object.FindObjectOfType<TrackLoopController>().PlayerVehicle);
        }

        [Fact]
        public void WithoutAGameRootTheStoreSceneReplacesTheCurrentOneByItsSceneName()
        {
            // With no GameRoot, the store replaces the active scene, which is then named
            // Store_v2_SCN.
            Quavarel.Resolve<IStoreLoader>().LoadStore();
            EngineLoop.Run(10);

            Assert.Equal("Store_v2_SCN", SceneManager.GetActiveScene().name);
        }

        /// <summary>The map HUD's event select panel, on the map HUD's event view model.</summary>
        static EventSelectIntegration EventSelect()
        {
            return ResultsAndUiScene.Prefab("EventSelect", go =>
            {
                var panel = go.AddComponent<EventSelectIntegration>();
                panel.eventSelectMainFSM = ResultsAndUiScene.Fsm(go.transform);
                panel.selectedEventControllerFSM = ResultsAndUiScene.Fsm(go.transform, "SelectedEvent");
                panel.cupsRequirementsFSM = ResultsAndUiScene.Fsm(go.transform, "CupsRequirements");
                panel.leaderboardViewModel = go.AddComponent<LeaderboardViewModel>();
                // Resolved from Quavarel so the panel holds the same EventViewModel the map tap
                // updates; the tests read the selected event through it.
                panel.eventSelectViewModel = Quavarel.Resolve<EventViewModel>();
            }).GetComponent<EventSelectIntegration>();
        }

        /// <summary>A stat row of the bike upgrade screen, its bars built from their prefab.</summary>
        static BikeUpgradeParameterUI StatRow(Transform screen, string name)
        {
            // The template bar has no parent, so GetComponentsInChildren on the row counts only
            // the bars the row made from barPrefab.
            var bar = new GameObject("Bar").AddComponent<StatBarIndicator>();
            bar.toggledOnObject = ResultsAndUiScene.Prefab("On", go => { }, bar.transform);
            bar.emptySlot = ResultsAndUiScene.Prefab("Slot", go => { }, bar.transform);
            bar.specialIndicator = ResultsAndUiScene.Prefab("Special", go => { }, bar.transform);
            return ResultsAndUiScene.Prefab(name, go =>
            {
                var row = go.AddComponent<BikeUpgradeParameterUI>();
                row.statBarsParent = go.transform;
                row.barPrefab = bar.gameObject;
                // A capacity of 5 matches the checks below: one toggled bar plus four empty slots.
                row.maxCapacity = 5;
                row.upgradeCostLabel = go.AddComponent<TextMeshProUGUI>();
                row.upgradeButtonGroup = new GameObject("Upgrade");
                row.maxLevelGroup = new GameObject("MaxLevel");
            }, screen).GetComponent<BikeUpgradeParameterUI>();
        }

        /// <summary>The store scene's view model, new-item counter and bike upgrade screen, as the scene holds them.</summary>
        static BikeUpgradeIntegration BikeUpgradeScreen()
        {
            new GameObject("StoreViewModel").AddComponent<StoreViewModel>();
            new GameObject("StoreNotifications").AddComponent<StoreNotificationManager>();
            return ResultsAndUiScene.Prefab("BikeUpgrade", go =>
            {
                var screen = go.AddComponent<BikeUpgradeIntegration>();
                screen.mainFSM = ResultsAndUiScene.Fsm(go.transform);
                screen.speedParamFSM = ResultsAndUiScene.Fsm(go.transform, "Speed");
                screen.accelParamFSM = ResultsAndUiScene.Fsm(go.transform, "Acceleration");
                screen.steerParamFSM = ResultsAndUiScene.Fsm(go.transform, "Steering");
                screen.turboParamFSM = ResultsAndUiScene.Fsm(go.transform, "Turbo");
                screen.upgradeStatsPanelObject = new GameObject("Stats");
                screen.speedParamController = StatRow(go.transform, "SpeedRow");
                screen.accelerationParamController = StatRow(go.transform, "AccelerationRow");
                screen.turboParamController = StatRow(go.transform, "TurboRow");
                screen.chimpWareBadge = new GameObject("GearBadge");
                screen.chimpWareBadgeLabel = screen.chimpWareBadge.AddComponent<TextMeshProUGUI>();
                screen.bikeWareBadge = new GameObject("BikeBadge");
                screen.bikeWareBadgeLabel = screen.bikeWareBadge.AddComponent<TextMeshProUGUI>();
            }).GetComponent<BikeUpgradeIntegration>();
        }

        [Fact]
        public void FromEventSelectTheBikeUpgradeScreenShowsTheEventsBikeCapAndTheBikesStats()
        {
            // The map's root, kept hidden under the store.
            new GameObject("Map") { tag = "GameRoot" };
            EventSelectIntegration eventSelect = EventSelect();
            EngineLoop.Step();

            // The player taps the map point, then Go on its event.
            Object.FindObjectOfType<MapGesturesTouch>().SendMessage("OnFingerTap");
            EngineLoop.Run(5);
            eventSelect.GoForward();
            EngineLoop.Run(20);
            // The last event received by the main FSM shows that event select allowed moving on to
            // bike upgrade.
            Assert.Equal("OkToGoToBikeUpgrade", eventSelect.eventSelectMainFSM.Fsm.ReceivedEvents.Last());

            BikeUpgradeIntegration upgrade = BikeUpgradeScreen();
            EngineLoop.Step();
            // ShowUI fills the main FSM's variables and the stat rows read below.
            upgrade.ShowUI();
            EngineLoop.Run(5);

            var shown = upgrade.mainFSM.FsmVariables;
            // Both the event cap and the current bike's class read 50cc, and isMotoNerf is false.
            Assert.Equal("50cc", shown.GetFsmString("eventCCcap").Value);
            Assert.Equal("50cc", shown.GetFsmString("currentCC").Value);
            Assert.False(shown.GetFsmBool("isMotoNerf").Value);
            // Speed, acceleration and boost at level 1 of 4, the first upgrade free while its tutorial runs.
            foreach (BikeUpgradeParameterUI row in new[] { upgrade.speedParamController, upgrade.accelerationParamController, upgrade.turboParamController })
            {
                StatBarIndicator[] bars = row.GetComponentsInChildren<StatBarIndicator>();
                Assert.Equal(1, bars.Count(bar => bar.Toggled));
                // The four active empty slots and the one toggled bar fill the row's five places.
                Assert.Equal(4, bars.Count(bar => bar.emptySlot.activeSelf));
                Assert.Equal("Free", row.upgradeCostLabel.text);
            }
        }
    }
}
