/*
 * Tests the event's rival bike. It must accelerate once the race starts, rubber-band with extra
 * torque while far behind the player and stop once close, and spot and draft behind the player in
 * its sub lane. A separate test checks that an overtake effect starts hidden. Each test gets a
 * fresh race from the constructor and sets the bikes' positions directly before running engine
 * frames.
 */
using QuaraVio.NitroChimpWTCore.ComponentAction.Vehicle;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.GameInput;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.Tests.Core;
using UnityEngine;
using Xunit;

namespace QuaraVio.Tests.Game
{
    /// <summary>G13: the event's rival, driven by the computer driver the race setup gave it.</summary>
    public class RaceRivalTests
    {
        /// <summary>
        /// Loaded again for each fact, because xUnit builds a new instance of the class per test.
        /// </summary>
        readonly RaceRig.Race race;
        readonly Motorcycle rival;

        public RaceRivalTests()
        {
            race = RaceRig.Race.Load();
            rival = race.Rival;
        }

        static void Place(Motorcycle bike, float x, float z)
        {
            // Height is fixed at 1 so only the lateral and along-track coordinates vary between
            // placements.
            bike.transform.position = new Vector3(x, 1f, z);
        }

        [Fact]
        public void G13_ARivalAcceleratesAndFarBehindThePlayerRubberBandsWithFourTimesTheTorque()
        {
            race.Track.StartRace();
            EngineLoop.Step();
            // One frame after the start is enough for the rival's driver to apply positive torque
            // to a rear wheel.
            Assert.True(rival.VehicleConfig.BackWheels[0].motorTorque > 0f);

            Place(rival, 0f, 20f);
            Place(race.Player, 1.5f, 120f);
            EngineLoop.Run(30);

            // Rival at z 20 and player at z 120 gives -100, compared to one decimal place.
            Assert.Equal(-100f, rival.DistanceToPlayer, 1);
            Assert.True(rival.RubberBandingBack);
            Assert.Equal(rival.MyRigidbody.mass * 4f * SROptions.Current.TorqueMultiplier, rival.finalTorqueMult);

            // Once it is within five of the player the rubber banding stops.
            Place(rival, 0f, 117f);
            EngineLoop.Run(30);
            // At z 117 the rival is 3 behind the player's 120, inside the five that ends rubber
            // banding, so torque falls back to mass times the multiplier.
            Assert.False(rival.RubberBandingBack);
            Assert.Equal(rival.MyRigidbody.mass * SROptions.Current.TorqueMultiplier, rival.finalTorqueMult);
        }

        [Fact]
        public void ARivalWithThePlayerCloseAheadInItsSubLaneDetectsItDraftsAndLinksToOvertake()
        {
            race.Go();
            float maxSpeed = rival.MaxSpeed;
            // The player steers into the rival's sub lane, eight ahead of it.
            Place(rival, RaceRig.SubLaneSeparation, 50f);
            Place(race.Player, RaceRig.SubLaneSeparation, 58f);
            // Press then release the lane change, so one change is requested rather than one per
            // frame.
            TouchInput.ChangeLanesDown();
            EngineLoop.Step();
            TouchInput.ChangeLanesNone();
            EngineLoop.Run(30);

            Assert.Contains(race.Player.GetComponent<BoxCollider>(), RaceRig.Action<DetectEnviromentAction>(rival).FoundRacers);
            Assert.Same(race.Player, RaceRig.Action<OvertakeAction>(rival).LinkedVehicle);
            Assert.True(rival.IsDrafting);
            // Drafting raises the top speed by exactly the overtake action's constant over the
            // value read before the setup.
            Assert.Equal(maxSpeed + OvertakeAction.DRAFTING_SPEED_ADDITION, rival.MaxSpeed);
        }

        [Fact]
        public void AnOvertakeEffectStartsHiddenWithItsFollowerOff()
        {
            var go = new GameObject("OvertakeEffect");
            var follower = go.AddComponent<FollowVehicleTrackComponent>();
            // Sets the follower through its serialized field, as a prefab would.
            Inspector.Set(go.AddComponent<VehiclePartAccelerationOvertakeEffectCache>(), "vehicleFollower", follower);
            EngineLoop.Step();

            Assert.False(go.activeSelf);
            Assert.False(follower.enabled);
        }
    }
}
