using System.Collections.Generic;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.ComponentAction.Character;
using QuaraVio.NitroChimpWTCore.ComponentAction.Vehicle;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.GameInput;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.Tests.Core;
using UnityEngine;
using Xunit;

namespace QuaraVio.Tests.Game
{
    /// <summary>G16: flips in the air and wheelies, scored as combos when the bike lands.</summary>
    public class RaceTrickTests
    {
        readonly RaceRig.Race race;
        readonly Motorcycle bike;
        readonly TricksController tricks;
        readonly FlipAction flip;
        readonly TricksControllerAction stunts;
        readonly List<TrickType> completed = new List<TrickType>();

        public RaceTrickTests()
        {
            race = RaceRig.Race.Load();
            bike = race.Player;
            flip = RaceRig.Action<FlipAction>(bike);
            stunts = RaceRig.Action<TricksControllerAction>(bike);
            tricks = (TricksController)Quavarel.Resolve<ITricksController>();
            // Wheel contact and height come from the physics, which the stand-in does not run:
            // the ground detector is taken off and each test sets them as the bike jumps and lands.
            RaceRig.Action<ChangeSurfaceFrictionAction>(bike).IsActive = false;
            race.Go();
            Quavarel.EventAggregator.GetEvent<TrickCompletedEvent>().Subscribe(args => completed.Add(args.CompletedTrick), true);
        }

        void Airborne()
        {
            bike.BackWheelGrounded = false;
            bike.FrontWheelGrounded = false;
            bike.DistanceToGround = 10f;
            bike.IsFalling = true;
        }

        void Land()
        {
            bike.BackWheelGrounded = true;
            bike.FrontWheelGrounded = true;
            bike.DistanceToGround = 0f;
            bike.IsFalling = false;
            bike.transform.rotation = Quaternion.identity;
            EngineLoop.Step();
        }

        /// <summary>Turns the bike about its right axis, as the flip torque does: negative pitches the nose up.</summary>
        void Pitch(float degrees)
        {
            bike.transform.rotation = Quaternion.Euler(degrees, 0f, 0f);
            EngineLoop.Step();
        }

        [Fact]
        public void G16_TwoBackFlipsInOneJumpMakeAComboScoredWithTurboWhenTheBikeLands()
        {
            int finished = 0;
            tricks.OnNotifyComboFinished = () => finished++;
            float turbo = bike.TurboTimer;
            Airborne();

            TouchInput.DoBackFlip();
            // Nose up past the vertical starts the flip; upside down, nose down completes it;
            // upright again, nose down, ends it.
            Pitch(-60f);
            Assert.True(flip.DoingBackFlip);
            Pitch(-240f);
            Pitch(-300f);
            Assert.False(flip.DoingBackFlip);
            Pitch(-420f);
            Pitch(-600f);
            Assert.Equal(new[] { TrickType.BackFlip, TrickType.BackFlip }, completed);
            Assert.Equal(200f, stunts.CurrentStuntScore);
            Assert.Equal(0f, stunts.TotalStuntScore);

            Land();
            Assert.Equal(200f, stunts.TotalStuntScore);
            Assert.Equal(0f, stunts.CurrentStuntScore);
            Assert.Equal(1, finished);
            Assert.EndsWith(" x 2", tricks.PlayerComboString);
            // The turbo of each flip, minus what the boost spent over the landing frame.
            Assert.Equal(turbo + 2 * 0.5f, bike.TurboTimer, 1);
            Assert.Equal(FlipType.None, flip.FlipType);
        }

        [Fact]
        public void AWheeliePaysItsTurboAtOnceAndACrashThrowsAwayTheComboInTheAir()
        {
            Land();
            float turbo = bike.TurboTimer;

            // A wheelie on the ground, held and then let go.
            TouchInput.DoWheelie();
            EngineLoop.Run(20);
            Assert.True(bike.IsDoingWheelie);
            Assert.Empty(completed);
            TouchInput.CancelWheelie();
            EngineLoop.Step();
            Assert.Equal(new[] { TrickType.Wheelie }, completed);
            Assert.True(bike.TurboTimer > turbo);
            EngineLoop.Step();
            Assert.Equal(20f, stunts.TotalStuntScore);

            // A flip in the air is lost when the bike crashes before landing.
            Airborne();
            TouchInput.DoBackFlip();
            Pitch(-60f);
            Pitch(-240f);
            Assert.Equal(100f, stunts.CurrentStuntScore);
            CrashTrigger.SendCrashMessage(bike, CrashResponsible.Track);
            Land();
            Assert.Equal(20f, stunts.TotalStuntScore);
        }
    }
}
