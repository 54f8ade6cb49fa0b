using QuaraVio.NitroChimpWTCore.ComponentAction.Movement;
using QuaraVio.NitroChimpWTCore.ComponentAction.Vehicle;
using QuaraVio.NitroChimpWTCore.GameInput;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;
using Xunit;

namespace QuaraVio.Tests.Game
{
    /// <summary>G13: a rival driven by the computer on the race track.</summary>
    public class RaceRivalTests
    {
        readonly RaceRig.Race race;
        readonly Motorcycle rival;

        public RaceRivalTests()
        {
            // A rival that always goes for the racers beside it and never stunts.
            race = RaceRig.Race.Load(new AIProfile { aIType = AIType.Medium, VehicleCrasher = 1f, BoostOverPercentage = 0.5f });
            rival = race.Rival.Bike;
        }

        static void Place(Motorcycle bike, float x, float z)
        {
            bike.transform.position = new Vector3(x, 1f, z);
        }

        [Fact]
        public void G13_ARivalAcceleratesAndOnceItEvaluatesSteersIntoTheRacerBesideItAndFiresItsFullTurbo()
        {
            Place(rival, 0f, 50f);
            Place(race.Player.Bike, 1.5f, 50f);
            race.Track.StartRace();
            EngineLoop.Step();
            Assert.True(rival.VehicleConfig.BackWheels[0].motorTorque > 0f);

            // The rival holds its decisions for four to six seconds after the start.
            EngineLoop.Run(150);
            Assert.Equal(LaneSwitch.None, race.Rival.Lanes.LaneSwitch);

            for (int i = 0; i < 200; i++)
            {
                rival.TurboTimer = rival.MaxTurboTimer;
                EngineLoop.Step();
            }
            Assert.Equal(LaneSwitch.LaneDown, race.Rival.Lanes.LaneSwitch);
            Assert.True(rival.EnableTurbo);
        }

        [Fact]
        public void ARivalWithThePlayerCloseAheadInItsSubLaneDetectsItDraftsAndLinksToOvertake()
        {
            race.Go();
            float maxSpeed = rival.MaxSpeed;
            // The player steers into the rival's sub lane, eight ahead of it.
            Place(rival, RaceRig.SubLaneSeparation, 50f);
            Place(race.Player.Bike, RaceRig.SubLaneSeparation, 58f);
            TouchInput.ChangeLanesDown();
            EngineLoop.Step();
            TouchInput.ChangeLanesNone();
            EngineLoop.Run(30);

            Assert.Contains(race.Player.Bike.GetComponent<BoxCollider>(), race.Rival.Detect.FoundRacers);
            Assert.Same(race.Player.Bike, race.Rival.Overtake.LinkedVehicle);
            Assert.True(rival.IsDrafting);
            Assert.Equal(maxSpeed + OvertakeAction.DRAFTING_SPEED_ADDITION, rival.MaxSpeed);
        }

        [Fact]
        public void ARivalFarBehindThePlayerRubberBandsWithFourTimesTheTorque()
        {
            race.Track.StartRace();
            EngineLoop.Step();
            Place(rival, 0f, 20f);
            Place(race.Player.Bike, 1.5f, 120f);
            EngineLoop.Run(30);

            Assert.Equal(-100f, rival.DistanceToPlayer, 1);
            Assert.True(rival.RubberBandingBack);
            Assert.Equal(rival.MyRigidbody.mass * 4f * SROptions.Current.TorqueMultiplier, rival.finalTorqueMult);

            // Once it is within five of the player the rubber banding stops.
            Place(rival, 0f, 117f);
            EngineLoop.Run(30);
            Assert.False(rival.RubberBandingBack);
            Assert.Equal(rival.MyRigidbody.mass * SROptions.Current.TorqueMultiplier, rival.finalTorqueMult);
        }
    }
}
