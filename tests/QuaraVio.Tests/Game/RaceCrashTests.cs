/*
 * Loads a race rig and checks three kinds of collision. A crash trigger touching a wall raises
 * VehicleCrashedEvent, stores a restore event, and puts the bike back on its lane about two
 * seconds later. A bike entering a rival's trigger bumps it only after the opening seconds of
 * racing. A prop hit by the player awards points and turbo, and goes back to its start only after
 * it leaves view.
 */
using QuaraVio.Core;
using QuaraVio.Core.EventAggregator.Events;
using QuaraVio.NitroChimpWTCore.ComponentAction.Movement;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;
using Xunit;

namespace QuaraVio.Tests.Game
{
    /// <summary>G15: crashes and respawns, bumps between bikes and props knocked off the track.</summary>
    public class RaceCrashTests
    {
        readonly RaceRig.Race race;
        readonly Motorcycle bike;

        /// <summary>
        /// Each test gets a freshly loaded race, and the player's bike is the subject of every
        /// test.
        /// </summary>
        public RaceCrashTests()
        {
            race = RaceRig.Race.Load();
            bike = race.Player;
        }

        [Fact]
        public void G15_HittingAWallCrashesTheBikeAndItRespawnsOnItsLaneTwoSecondsLater()
        {
            race.Go();
            // The bike prefab's crash trigger, and a wall beside the track.
            var triggerObject = new GameObject("CrashTrigger");
            triggerObject.transform.SetParent(bike.transform);
            triggerObject.AddComponent<BoxCollider>().isTrigger = true;
            var crashTrigger = triggerObject.AddComponent<CrashTrigger>();
            var wall = new GameObject("Wall").AddComponent<BoxCollider>();
            EngineLoop.Step();
            CrashDetail crash = null;
            Quavarel.EventAggregator.GetEvent<VehicleCrashedEvent>().Subscribe(detail => crash = detail, true);
            bool restored = false;
            bike.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent>().Subscribe(racing => restored = true, true);

            bike.transform.position = new Vector3(6f, 1f, 121f);
            // The trigger message is sent by hand, with the bike first placed at z 121; the
            // respawn below is checked against that z.
            crashTrigger.SendMessage("OnTriggerEnter", wall);

            Assert.Equal(bike.GetInstanceID(), crash.VehicleID);
            Assert.Equal(CrashResponsible.Track, crash.CrashResponsible);
            Assert.NotNull(race.Entry(race.Player).RestoreTimeEvent);

            // Ninety-five steps fall short of the restore and 105 reach it, bracketing the two
            // seconds named in the test.
            EngineLoop.Run(95);
            Assert.False(restored);
            EngineLoop.Run(10);
            Assert.True(restored);
            // Back on its lane beside the crash, lifted 1.75 above the road its ray finds, facing
            // along the track.
            Assert.Equal(0f, bike.transform.position.x, 2);
            Assert.Equal(1.75f, bike.transform.position.y, 2);
            Assert.Equal(121f, bike.transform.position.z, 0);
            // The respawned bike also starts with zero velocity and yaw 0.
            Assert.Equal(Vector3.zero, bike.MyRigidbody.velocity);
            Assert.Equal(0f, bike.transform.eulerAngles.y, 1);
        }

        [Fact]
        public void AfterThreeSecondsOfRacingABikeRunningIntoARivalBumpsItALaneOverAndWeakensIt()
        {
            var rival = race.Rival;
            BumpDetails bump = null;
            Quavarel.EventAggregator.GetEvent<VehicleBumpedDetailsEvent>().Subscribe(details => bump = details, true);
            // The bump is refused after 100 steps and accepted after 160. The three seconds of
            // racing named in the test fall between those counts.
            race.Track.StartRace();
            bike.transform.position = new Vector3(0f, 1f, 50f);
            rival.transform.position = new Vector3(1.5f, 1f, 50f);
            var rivalBody = rival.GetComponent<BoxCollider>();

            EngineLoop.Run(100);
            bike.SendMessage("OnTriggerEnter", rivalBody);
            Assert.Null(bump);

            EngineLoop.Run(60);
            bike.SendMessage("OnTriggerEnter", rivalBody);
            Assert.Same(rival, bump.affectedVehicle);
            Assert.Same(bike, bump.vehicleDoingBump);
            // Equal strength and defence still weaken by the least amount, 0.1.
            Assert.Equal(0.1f, rival.BumpWeakness, 4);
            Assert.Equal(LaneSwitch.LaneDown, RaceRig.Action<ChangeLaneSplineAction>(rival).LaneSwitch);
            Assert.True(rival.OnBumpCooldown);
        }

        [Fact]
        public void APropKnockedByThePlayerAwardsPointsAndTurboAndGoesBackOnlyWhenOffScreen()
        {
            race.Go();
            var go = new GameObject("Barrel");
            // The barrel is placed at (2, 0, 80) before activation, and that is the position it is
            // put back to at the end.
            go.SetActive(false);
            go.transform.position = new Vector3(2f, 0f, 80f);
            go.AddComponent<Rigidbody>();
            var prop = go.AddComponent<HittableProp>();
            prop.propVisible = go.AddComponent<HittablePropVisible>();
            go.SetActive(true);
            PointsAwardedEventArguments points = null;
            Quavarel.EventAggregator.GetEvent<PointsAwardedEvent>().Subscribe(args => points = args, true);
            float turbo = bike.TurboTimer;

            // A collision from the bike's BoxCollider at 20 along z is sent by hand. The points
            // and turbo gained match the hittable-prop constants in RaceActionRewards.
            prop.SendMessage("OnCollisionEnter", new Collision { collider = bike.GetComponent<BoxCollider>(), relativeVelocity = new Vector3(0f, 0f, 20f) });
            Assert.Equal(RaceActionRewards.HittablePropPoints, points.points);
            Assert.Equal(turbo + RaceActionRewards.HittablePropBoost, bike.TurboTimer, 3);

            // Knocked away while in sight, it stays; once out of sight it is put back.
            go.transform.position = new Vector3(9f, 0f, 95f);
            go.SendMessage("OnBecameVisible");
            // For 160 steps in view the prop stays at z 95. After OnBecameInvisible, another 160
            // steps return it to its start.
            EngineLoop.Run(160);
            Assert.Equal(95f, go.transform.position.z);
            go.SendMessage("OnBecameInvisible");
            EngineLoop.Run(160);
            Assert.Equal(new Vector3(2f, 0f, 80f), go.transform.position);
        }
    }
}
