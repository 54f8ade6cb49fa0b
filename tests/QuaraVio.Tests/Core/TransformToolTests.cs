/*
 * Checks C2FollowTransform and CameraSnapshot. The follower is placed at an offset from its target
 * that rotates with the target, turns to face the target, and does not move while timeScale is
 * zero. The snapshot renders a camera to a PNG file of the requested size.
 */
using System.IO;
using QuaraVio.CameraUtils;
using QuaraVio.Core.Util;
using UnityEngine;
using Xunit;

namespace QuaraVio.Tests.Core
{
    /// <summary>C14 and C15: following a target, and saving a camera's picture.</summary>
    public class TransformToolTests
    {
        public TransformToolTests()
        {
            CoreScene.Start();
        }

        [Fact]
        public void C14_TheFollowerKeepsItsOffsetBehindTheTargetAndLooksAtIt()
        {
            var bike = new GameObject("Bike");
            var cameraObject = new GameObject("Camera");
            var follow = cameraObject.AddComponent<C2FollowTransform>();
            follow.TransformFollow = bike.transform;
            follow.PositionOffset = new Vector3(0f, 2f, -5f);
            follow.RotateWithTarget = true;

            bike.transform.position = new Vector3(10f, 0f, 0f);
            bike.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            EngineLoop.Step();

            // The offset (0, 2, -5) rotated 90° about y becomes (-5, 2, 0). Added to the bike at
            // (10, 0, 0), that gives (5, 2, 0).
            Vector3 expected = new Vector3(5f, 2f, 0f);
            Assert.True((cameraObject.transform.position - expected).magnitude < 0.001f);
            Vector3 toBike = (bike.transform.position - cameraObject.transform.position).normalized;
            Assert.True(Vector3.Angle(cameraObject.transform.forward, toBike) < 0.1f);
        }

        [Fact]
        public void APausedGameLeavesTheFollowerWhereItIs()
        {
            var bike = new GameObject("Bike");
            var follow = new GameObject("Camera").AddComponent<C2FollowTransform>();
            follow.TransformFollow = bike.transform;
            Time.timeScale = 0f;

            bike.transform.position = new Vector3(3f, 0f, 0f);
            EngineLoop.Step();

            // With timeScale at zero, the step leaves the follower at the origin where it was
            // created, even though the target moved.
            Assert.Equal(Vector3.zero, follow.transform.position);
        }

        [Fact]
        public void C15_ASnapshotOfTheCameraIsSavedAsAPng()
        {
            var cameraObject = new GameObject("Camera");
            cameraObject.AddComponent<Camera>();
            var snapshot = cameraObject.AddComponent<CameraSnapshot>();
            string path = Path.Combine(Application.persistentDataPath, "photo.png");

            snapshot.TakeSnapshot(new Vector2(64, 32), TextureFormat.ARGB32, path);

            byte[] png = File.ReadAllBytes(path);
            // The first four bytes begin the PNG signature. Bytes 16–19 and 20–23 are the IHDR
            // width and height, stored big-endian, which read back as 64 and 32.
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, png[..4]);
            Assert.Equal(64, png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19]);
            Assert.Equal(32, png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23]);
        }
    }
}
