/*
 * Builds a race track section entirely in code: a 1000-long spline, a road loft along it, a scale
 * modifier with keys, and a boundary carrying a wall loft. It then rebuilds the geometry and
 * checks how the lofts are split into segments, the scale curves the keys give, and how the wall
 * segments are set up. A second test checks that touching a wall's collision component publishes a
 * crash blamed on the wall. Key and Loft are small builders that parent each new object under the
 * section.
 */
using System.Collections.Generic;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;
using Xunit;

namespace QuaraVio.Tests.Game
{
    /// <summary>G37: the editor tools that build a race track section from its spline.</summary>
    public class RaceTrackToolTests
    {
        /// <summary>
        /// The alpha is the key's position as a fraction along the track, as the 0.2, 0.5 and 0.8
        /// keys and the curve checks at 0.5 show.
        /// </summary>
        static SnapToTrack Key(Transform parent, float alpha)
        {
            var go = new GameObject("Key");
            go.transform.SetParent(parent);
            var snap = go.AddComponent<SnapToTrack>();
            snap.alpha = alpha;
            return snap;
        }

        /// <summary>A loft body (its controller and a loft layer along the path) below the section.</summary>
        static MultiLoftController Loft<TLayer>(string name, Transform parent, MegaShape path) where TLayer : MultiLoftLayerBase
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            var loft = go.AddComponent<MultiLoftController>();
            var layer = go.AddComponent<TLayer>();
            layer.LayerName = name;
            layer.layerPath = path;
            // A 300 segment distance on a 1000 path gives the four pieces checked later.
            layer.segmentDistance = 300f;
            return loft;
        }

        [Fact]
        public void G37_RebuildingASectionCutsItsLoftsIntoSegmentsShapedByTheScaleKeysAndMakesTheBoundaryAWall()
        {
            // The section is built by hand without loading a race, so the engine loop is cleared
            // first.
            EngineLoop.Reset();
            var sectionObject = new GameObject("Section");
            var section = sectionObject.AddComponent<RaceTrackSubSection>();
            section.trackShape = RaceRig.Spline("TrackShape", sectionObject.transform, 0f, 0f, 1000f);
            section.trackLoft = Loft<MultiLoftLayerSimple>("Road", sectionObject.transform, section.trackShape);

            // The track is twice as wide and half as high again halfway along.
            var scale = new GameObject("Widening").AddComponent<TrackScaleModifier>();
            scale.transform.SetParent(sectionObject.transform);
            // The start key at 0.2 and end key at 0.8 carry default scale, so the widening peaks
            // only at the middle key at 0.5.
            scale.StartKey = new TrackScaleModifier.ScaleKey { TrackSnap = Key(scale.transform, 0.2f) };
            scale.Keys = new List<TrackScaleModifier.ScaleKey> { new TrackScaleModifier.ScaleKey { TrackSnap = Key(scale.transform, 0.5f), scale = 2f, height = 1.5f } };
            scale.EndKey = new TrackScaleModifier.ScaleKey { TrackSnap = Key(scale.transform, 0.8f) };

            // Layer 8 here is what the wall's lofts are expected to inherit.
            var boundaryObject = new GameObject("Boundary") { layer = 8 };
            boundaryObject.transform.SetParent(sectionObject.transform);
            boundaryObject.AddComponent<TrackBoundary>();
            var wall = Loft<MultiLoftLayerCloneSpline>("Wall", boundaryObject.transform, section.trackShape);
            wall.GetComponent<MultiLoftLayerCloneSpline>().Length = 1f;

            // The rebuild reads the keys and boundary set up above, so everything is in place
            // before this call.
            section.RebuildGeometry();

            // 1000 along the path in 300 pieces: four lofts, the last taking what is left.
            var road = section.trackLoft.GetComponent<MultiLoftLayerSimple>();
            Assert.Equal(4, section.trackLoft.Lofts.Count);
            var segments = section.trackLoft.GetComponentsInChildren<MegaLoftLayerSimple>();
            // Starts at 0, 300, 600 and 900 of 1000, rounded to three places to absorb float
            // error.
            Assert.Equal(new[] { 0f, 0.3f, 0.6f, 0.9f }, System.Array.ConvertAll(segments, s => (float)System.Math.Round(s.pathStart, 3)));
            // The last piece runs from 0.9 to the end, leaving a length of 0.1.
            Assert.Equal(0.1f, segments[3].pathLength, 3);
            Assert.Equal(2f, road.crossScaleCrv.Evaluate(0.5f), 3);
            Assert.Equal(1.5f, road.crossScaleCrvY.Evaluate(0.5f), 3);
            // Each segment has the curve over its own stretch: halfway is 2/3 into the second.
            Assert.Equal(2f, segments[1].crossScaleCrv.Evaluate(2f / 3f), 3);

            // The wall's lofts collide as a crash wall, on the boundary's layer.
            Assert.Equal(4, wall.Lofts.Count);
            Assert.All(wall.Lofts, loft =>
            {
                Assert.NotNull(loft.GetComponent<TrackBoundaryCollision>());
                Assert.Equal(8, loft.gameObject.layer);
            });
            // Only the second wall segment is checked for its start being turned off.
            Assert.False(wall.GetComponentsInChildren<MegaLoftLayerCloneSpline>()[1].StartEnabled);
        }

        [Fact]
        public void ABikeTouchingABoundaryWallCrashesAgainstTheWall()
        {
            var race = RaceRig.Race.Load();
            race.Go();
            var wall = new GameObject("WallLoft").AddComponent<TrackBoundaryCollision>();
            CrashDetail crash = null;
            Quavarel.EventAggregator.GetEvent<VehicleCrashedEvent>().Subscribe(detail => crash = detail, true);

            // Calls the trigger handler directly with the rival's collider, so no physics contact
            // is needed.
            wall.SendMessage("OnTriggerEnter", race.Rival.GetComponent<BoxCollider>());

            // The crash detail names the rival by its instance ID, the same ID the crash event
            // carries.
            Assert.Equal(race.Rival.GetInstanceID(), crash.VehicleID);
            Assert.Equal(CrashResponsible.Wall, crash.CrashResponsible);
        }
    }
}
