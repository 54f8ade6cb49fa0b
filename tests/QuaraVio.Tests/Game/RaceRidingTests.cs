using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.ComponentAction.Movement;
using QuaraVio.NitroChimpWTCore.ComponentAction.Vehicle;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.GameInput;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.Tests.Core;
using UnityEngine;
using Xunit;

namespace QuaraVio.Tests.Game
{
    /// <summary>G12: the player rides the bike that LevelManager set up, through the race's input controls.</summary>
    public class RaceRidingTests
    {
        readonly RaceRig.Race race;
        readonly Motorcycle bike;
        InputManager keyboard;

        public RaceRidingTests()
        {
            // The race scene's keyboard receiver.
            race = RaceRig.Race.Load(() => keyboard = new GameObject("Keyboard").AddComponent<InputManager>());
            bike = race.Player;
            race.Go();
        }

        [Fact]
        public void G12_TheKeyboardAndTouchControlsAccelerateBrakeChangeLaneWheelieAndBoost()
        {
            var config = (BikeConfig)bike.VehicleConfig;

            // Holding D accelerates: the back wheel is driven with the gear's acceleration.
            Input.SetKey(KeyCode.D, true);
            EngineLoop.Step();
            Assert.True(bike.Acceleration > 0f);
            Assert.True(config.BackWheels[0].motorTorque > 0f);
            Input.SetKey(KeyCode.D, false);
            // The keyboard receiver also sends "no lane change" on every frame, so it is taken
            // away before the lane changes of the touch controls.
            Object.DestroyImmediate(keyboard.gameObject);

            // Braking cuts the drive and brakes the front wheel (and the back) with a quarter of the acceleration.
            TouchInput.Deaccelerate();
            Assert.Equal(0f, config.BackWheels[0].motorTorque);
            Assert.Equal(bike.Acceleration / 4f, config.FrontWheels[0].brakeTorque);

            // A swipe moves the bike one sub lane to the right within the lane it rides (the one
            // on whose spline it started), and its check point on the spline follows.
            TouchInput.ChangeLanesDown();
            EngineLoop.Step();
            TouchInput.ChangeLanesNone();
            EngineLoop.Run(2);
            Assert.Same(race.Track.TrackConfig.Lanes[0], bike.CurrentLane);
            // On the first of the track's two lanes, another lies down and none up.
            var lanes = RaceRig.Action<ChangeLaneSplineAction>(bike);
            Assert.True(lanes.CanSwitchDown && !lanes.CanSwitchUp);
            Assert.Equal(RaceRig.SubLaneSeparation, bike.CurrentLaneOffset.x);
            Assert.Equal(1, bike.LaneChangeDirection);
            Assert.Equal(RaceRig.SubLaneSeparation, bike.LastCheckPoint.Point.x, 2);

            // Held, the changes go on one every 0.2 s up to the lane's edge.
            TouchInput.ChangeLanesDown();
            EngineLoop.Run(50);
            TouchInput.ChangeLanesNone();
            Assert.Equal(RaceRig.LaneRadius, bike.CurrentLaneOffset.x);

            // A held wheelie lifts the front until it is let go.
            TouchInput.DoWheelie();
            EngineLoop.Run(20);
            Assert.True(bike.IsDoingWheelie);
            TouchInput.CancelWheelie();
            EngineLoop.Step();
            Assert.False(bike.IsDoingWheelie);

            // The boost spends the turbo the bike has gathered.
            bool boosted = false;
            Quavarel.EventAggregator.GetEvent<ManualBoostUsedEvent>().Subscribe(() => boosted = true, true);
            bike.TurboTimer = 2f;
            TouchInput.EnableTurbo();
            Assert.True(bike.EnableTurbo);
            Assert.True(boosted);
            EngineLoop.Run(50);
            Assert.Equal(1.5f, bike.TurboTimer, 1);
        }

        [Fact]
        public void ASurfaceHoldsWhileTheBikeIsOnItAndLeavingItReturnsToTheTracksOwnSurface()
        {
            var surface = RaceRig.Action<ChangeSurfaceFrictionAction>(bike);
            var mud = new GameObject("MudPatch").AddComponent<SwitchSurfaceTrigger>();
            mud.SurfaceType = SurfaceType.Mud;
            var dirt = new GameObject("DirtPatch").AddComponent<SwitchSurfaceTrigger>();
            dirt.SurfaceType = SurfaceType.Dirt;
            var body = bike.GetComponent<BoxCollider>();
            Assert.Equal(SurfaceType.Asphalt, surface.CurrentSurface);

            mud.SendMessage("OnTriggerEnter", body);
            Assert.Equal(SurfaceType.Mud, surface.CurrentSurface);
            // Mud's wheel grip: next to none forward, more than the road's sideways.
            var backWheel = bike.VehicleConfig.BackWheels[0];
            Assert.Equal(1e-05f, backWheel.forwardFriction.stiffness);
            Assert.Equal(0.1f, backWheel.sidewaysFriction.stiffness);
            dirt.SendMessage("OnTriggerEnter", body);
            mud.SendMessage("OnTriggerExit", body);

            // Not back to the dirt it is still on: leaving any surface returns to the default.
            Assert.Equal(SurfaceType.Asphalt, surface.CurrentSurface);
            Assert.Equal(SurfaceType.Dirt, surface.PreviousSurface);
        }

        [Fact]
        public void ACrashedBikeIgnoresThrottleAndLaneInputUntilItIsRestored()
        {
            var lanes = RaceRig.Action<ChangeLaneSplineAction>(bike);
            var backWheel = bike.VehicleConfig.BackWheels[0];
            CrashTrigger.SendCrashMessage(bike, CrashResponsible.Track);

            TouchInput.Accelerate();
            TouchInput.ChangeLanesDown();
            EngineLoop.Run(5);
            Assert.Equal(0f, backWheel.motorTorque);
            Assert.Equal(LaneSwitch.None, lanes.LaneSwitch);

            // The track controller restores the bike two seconds after the crash.
            EngineLoop.Run(100);
            TouchInput.Accelerate();
            TouchInput.ChangeLanesDown();
            Assert.True(backWheel.motorTorque > 0f);
            Assert.Equal(LaneSwitch.LaneDown, lanes.LaneSwitch);
        }
    }

    /// <summary>G12: a bike whose parameters hold a single gear rides as well.</summary>
    public class RaceSingleGearTests
    {
        [Fact]
        public void ABikeWithOneGearRunsItsOtherActions()
        {
            RaceRig.Start();
            foreach (string frame in RaceRig.BikeFrames)
            {
                Inspector.Set(Resources.Load<GameObject>("Vehicles/" + frame).GetComponent<Motorcycle>(), "bikeParams", new BikeParams { Gears = new[] { RaceRig.Gear(0f, 90f, 300f) } });
            }
            var race = RaceRig.Race.Next(null, RaceRig.MapEvent(), false);
            race.Go();

            TouchInput.DoWheelie();
            EngineLoop.Run(20);
            Assert.True(race.Player.Acceleration > 0f);
            Assert.True(race.Player.IsDoingWheelie);
        }
    }
}
