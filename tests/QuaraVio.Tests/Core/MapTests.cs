using System.Collections.Generic;
using QuaraVio.Core;
using QuaraVio.Core.Map;
using QuaraVio.Core.Map.Events;
using UnityEngine;
using Xunit;

namespace QuaraVio.Tests.Core
{
    /// <summary>C9: the map's points and paths, saved and loaded through the map repository.</summary>
    public class MapTests
    {
        class Road : MonoBehaviour
        {
        }

        MapController map;
        MapPoint[] points;

        public MapTests()
        {
            CoreScene.Start();
            // A fresh device: no map saved yet.
            new RepositoryMapInfoList().DeleteById(string.Empty);
        }

        /// <summary>Three points in a row joined by two roads (further points unjoined), with the player at the middle one.</summary>
        void OpenMap(bool levelComplete, int pointCount = 3)
        {
            var roads = new GameObject("Roads");
            Road firstRoad = roads.AddComponent<Road>(), secondRoad = new GameObject("Road2").AddComponent<Road>();
            points = new MapPoint[pointCount];
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = new GameObject("Point" + i).AddComponent<MapPoint>();
                points[i].pointId = "P" + i;
                // The first point starts won, the middle one open and the rest locked.
                points[i].state = i == 0 ? MapPointState.Success : i == 1 ? MapPointState.Unlocked : MapPointState.Locked;
            }
            Link(points[0], points[1], firstRoad);
            Link(points[1], points[2], secondRoad);

            var go = new GameObject("Map");
            // Inactive until every field is set, so the controller starts up with the full layout.
            go.SetActive(false);
            map = go.AddComponent<MapController>();
            map.points = points;
            map.startingPoint = points[0];
            // Index 1 is the middle point, where the player stands.
            map.MapLevel.CurrentPointIndex = 1;
            map.MapLevel.UnlockRightPointOnComplete = true;
            map.MapLevel.LevelComplete = levelComplete;
            go.SetActive(true);
        }

        static void Link(MapPoint from, MapPoint to, MonoBehaviour road)
        {
            from.right = new MapPoint.MapPath { point = to, Spline = road };
            to.left = new MapPoint.MapPath { point = from, Spline = road };
        }

        [Fact]
        public void C9_ACompletedLevelAdvancesTheMapAndTheProgressIsSaved()
        {
            var succeeded = new List<MapPoint>();
            Quavarel.EventAggregator.GetEvent<MapPointSuccessEvent>().Subscribe(succeeded.Add, true);
            OpenMap(true);

            // Thirty steps give the controller time to finish advancing.
            EngineLoop.Run(30);

            Assert.Equal(new[] { points[1] }, succeeded);
            Assert.Equal(MapPointState.Success, points[1].state);
            Assert.Equal(MapPointState.Unlocked, points[2].state);
            Assert.Equal(MapPathState.Enabled, points[1].right.state);
            Assert.Equal(MapPathState.Enabled, points[2].left.state);

            Object.DestroyImmediate(map.gameObject);
            // OpenMap sets the third point to Locked, so finding it unlocked proves that the
            // progress was saved and reloaded without any explicit SaveMap call.
            OpenMap(false);
            Assert.Equal(MapPointState.Unlocked, points[2].state);
            Assert.Equal(MapPathState.Enabled, points[2].left.state);
        }

        [Fact]
        public void AMapThatGainedAPointSinceItWasSavedStillLoadsAndAdvances()
        {
            var succeeded = new List<MapPoint>();
            Quavarel.EventAggregator.GetEvent<MapPointSuccessEvent>().Subscribe(succeeded.Add, true);
            OpenMap(false);
            // The save holds three points; the map reopened below has four.
            map.SaveMap();
            Object.DestroyImmediate(map.gameObject);

            // An update adds a fourth point; the player comes back from winning the middle point's race.
            OpenMap(true, 4);
            EngineLoop.Run(30);

            Assert.Equal(new[] { points[1] }, succeeded);
            Assert.Equal(MapPointState.Unlocked, points[2].state);
            // The point missing from the save keeps the state OpenMap gave it.
            Assert.Equal(MapPointState.Locked, points[3].state);
        }

        [Fact]
        public void DeletingTheProgressSavesTheDefaultLayout()
        {
            OpenMap(false);
            // This change is discarded by the delete and reload below.
            points[2].state = MapPointState.Success;

            map.DeleteLevelSavedData();
            map.LoadMap();

            Assert.Equal(0, map.MapLevel.CurrentPointIndex);
            Assert.Equal(MapPointState.Success, points[0].state);
            Assert.Equal(MapPathState.Enabled, points[0].left.state);
            Assert.Equal(MapPointState.Unlocked, points[1].state);
            Assert.Equal(MapPathState.Enabled, points[1].right.state);
            Assert.Equal(MapPointState.Locked, points[2].state);
        }

        [Fact]
        public void APathStaysShutWhileOneOfItsRequiredPointsIsLocked()
        {
            OpenMap(false);
            // The path now also requires the third point, which is still locked.
            points[1].right.successPoints = new[] { points[2] };

            // Success is called directly, with no engine step.
            map.Success();

            Assert.Equal(MapPointState.Success, points[1].state);
            // With the path shut, the right point is not unlocked even though
            // UnlockRightPointOnComplete is set.
            Assert.Equal(MapPointState.Locked, points[2].state);
            Assert.Equal(MapPathState.Disabled, points[1].right.state);
        }
    }
}
