using System.Collections.Generic;
using QuaraVio.Core;
using QuaraVio.Core.EventAggregator.Events;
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
        public void WithoutAGameRootTheStoreSceneReplacesTheCurrentOneByItsSceneName()
        {
            Quavarel.Resolve<IStoreLoader>().LoadStore();
            EngineLoop.Run(10);

            Assert.Equal("Store_v2_SCN", SceneManager.GetActiveScene().name);
        }
    }
}
