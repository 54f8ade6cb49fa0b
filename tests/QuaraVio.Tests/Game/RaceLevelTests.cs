using System.Collections.Generic;
using QuaraVio.Core;
using QuaraVio.Core.EventAggregator.Events;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWT.UI.Store.ViewModels;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWT.Map;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace QuaraVio.Tests.Game
{
    /// <summary>G10: the level and store scenes loaded by the static loaders of the first scene, from the map.</summary>
    public class RaceLevelTests
    {
        readonly List<int> sceneLoading = new List<int>();
        readonly List<BackgroundProcessPhase> phases = new List<BackgroundProcessPhase>();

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

            LevelManager.Instance.LoadEvent(raceEvent, false, true);

            var cache = Quavarel.Resolve<ILevelLoaderCache>();
            Assert.Same(raceEvent, cache.CurrentEvent);
            Assert.Equal(raceEvent.EventTrack.Definition.TrackSceneName, cache.CurrentTrack.TrackSceneName);
            // The event's laps override the track's own.
            Assert.NotEqual(raceEvent.EventTrack.Definition.TotalLaps, raceEvent.TotalLaps);
            Assert.Equal(raceEvent.TotalLaps, cache.CurrentTrack.TotalLaps);
            Assert.Equal(new[] { raceEvent.EventCharacters[0].Definition.Id }, System.Array.ConvertAll(cache.ComputerCharacters, c => c.Id));
            Assert.Single(cache.ComputerVehicles);

            // The loader clears the added scene roots, tag by tag, a frame or two each, first.
            EngineLoop.Run(40);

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
            var gameRoot = new GameObject("Map") { tag = "GameRoot" };
            Object.DontDestroyOnLoad(gameRoot);
            var storeLoader = Quavarel.Resolve<IStoreLoader>();

            storeLoader.LoadStore();
            EngineLoop.Run(10);

            // Hidden and kept, under the store added to the scene.
            Assert.True(gameRoot != null);
            Assert.False(gameRoot.activeSelf);

            var storeRoot = new GameObject("Store") { tag = "StoreRoot" };
            storeLoader.UnloadStore();
            EngineLoop.Run(10);

            Assert.True(gameRoot.activeSelf);
            Assert.True(storeRoot == null);
        }

        [Fact]
        public void BackFromTheStoreOverTheKeptMapTheEventsGoLoadsTheRace()
        {
            // The map scene's root is the game root the store is added over; its event select
            // panel works on the map HUD's event view model.
            Object.FindObjectOfType<NitroMapController>().gameObject.tag = "GameRoot";
            EventSelectIntegration eventSelect = null;
            ResultsAndUiScene.Prefab("EventSelect", go =>
            {
                eventSelect = go.AddComponent<EventSelectIntegration>();
                eventSelect.eventSelectMainFSM = ResultsAndUiScene.Fsm(go.transform);
                eventSelect.selectedEventControllerFSM = ResultsAndUiScene.Fsm(go.transform, "SelectedEvent");
                eventSelect.cupsRequirementsFSM = ResultsAndUiScene.Fsm(go.transform, "Cups");
                eventSelect.leaderboardViewModel = go.AddComponent<LeaderboardViewModel>();
                eventSelect.eventSelectViewModel = Object.FindObjectOfType<EventViewModel>();
            });
            // The player taps the map's point, which selects its event.
            Object.FindObjectOfType<MapGesturesTouch>().OnFingerTap();
            EngineLoop.Run(10);
            string trackScene = eventSelect.eventSelectViewModel.RaceEvent.EventTrack.Definition.TrackSceneName;

            // Map → store, then the store's back button, the load screen fading in.
            MapViewModel.Instance.LoadStore();
            EngineLoop.Run(10);
            Quavarel.Resolve<IStoreLoader>().LoadMap();
            LoadScreenController.Instance.SendLoadScreenFadeInCompleteEvent();
            EngineLoop.Run(10);
            Assert.False(LoadScreenController.Instance.IsLoading);

            // Event select's Go opens the event's bike upgrade in the store, whose Go starts the race.
            eventSelect.GoForward();
            EngineLoop.Run(10);
            BikeUpgradeIntegration bikeUpgrade = null;
            ResultsAndUiScene.Prefab("Store", go =>
            {
                go.tag = "StoreRoot";
                go.AddComponent<StoreViewModel>();
                bikeUpgrade = go.AddComponent<BikeUpgradeIntegration>();
                bikeUpgrade.mainFSM = ResultsAndUiScene.Fsm(go.transform);
                bikeUpgrade.speedParamFSM = ResultsAndUiScene.Fsm(go.transform, "Speed");
                bikeUpgrade.accelParamFSM = ResultsAndUiScene.Fsm(go.transform, "Acceleration");
                bikeUpgrade.steerParamFSM = ResultsAndUiScene.Fsm(go.transform, "Handling");
                bikeUpgrade.turboParamFSM = ResultsAndUiScene.Fsm(go.transform, "Turbo");
                bikeUpgrade.upgradeStatsPanelObject = new GameObject("Stats");
            });
            EngineLoop.Step();
            bikeUpgrade.GoForward();
            LoadScreenController.Instance.SendLoadScreenFadeInCompleteEvent();
            EngineLoop.Run(40);

            Assert.Equal(trackScene, SceneManager.GetActiveScene().name);
            Assert.NotNull(Object.FindObjectOfType<TrackLoopController>().PlayerVehicle);
        }

        [Fact]
        public void WithoutAGameRootTheStoreSceneReplacesTheCurrentOneByItsSceneName()
        {
            Quavarel.Resolve<IStoreLoader>().LoadStore();
            EngineLoop.Run(10);

            Assert.Equal("Store_v2_SCN", SceneManager.GetActiveScene().name);
        }
    }
}
