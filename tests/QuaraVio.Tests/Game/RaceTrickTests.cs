using System.Collections.Generic;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.Adapters.Input;
using QuaraVio.NitroChimpWTCore.ComponentAction.Character;
using QuaraVio.NitroChimpWTCore.ComponentAction.Vehicle;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.GameInput;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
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
            // The track scene's touch controls.
            race = RaceRig.Race.Load(() => new GameObject("TouchControls").AddComponent<UnityTouchInputAdapter>());
            bike = race.Player;
            flip = RaceRig.Action<FlipAction>(bike);
            stunts = RaceRig.Action<TricksControllerAction>(bike);
            tricks = (TricksController)Quavarel.Resolve<ITricksController>();
            race.Go();
            // The player's own tricks: the rival does its own on the same road.
            bike.ActionProcessor.ActionObjectEventAggregator.GetEvent<TrickCompletedEvent>().Subscribe(args => completed.Add(args.CompletedTrick), true);
        }

        [Fact]
        public void G16_ABikeThrownAboveTheRoadFlipsTwiceAndScoresTheComboWithTurboWhenItLands()
        {
            int finished = 0;
            tricks.OnNotifyComboFinished = () => finished++;
            float turbo = bike.TurboTimer;
            RaceRig.Jump(bike);
            Assert.False(bike.BackWheelGrounded || bike.FrontWheelGrounded);
            Assert.True(bike.IsFalling);
            Assert.Equal(9f, bike.DistanceToGround, 3);

            TouchInput.DoBackFlip();
            // Nose up past the vertical starts the flip; upside down, nose down completes it;
            // upright again, nose down, ends it.
            RaceRig.Pitch(bike, -60f);
            Assert.True(flip.DoingBackFlip);
            RaceRig.Pitch(bike, -240f);
            RaceRig.Pitch(bike, -300f);
            Assert.False(flip.DoingBackFlip);
            RaceRig.Pitch(bike, -420f);
            RaceRig.Pitch(bike, -600f);
            Assert.Equal(new[] { TrickType.BackFlip, TrickType.BackFlip }, completed);
            Assert.Equal(200f, stunts.CurrentStuntScore);
            Assert.Equal(0f, stunts.TotalStuntScore);

            RaceRig.Land(bike);
            Assert.True(bike.BackWheelGrounded && bike.FrontWheelGrounded);
            Assert.False(bike.IsFalling);
            Assert.Equal(200f, stunts.TotalStuntScore);
            Assert.Equal(0f, stunts.CurrentStuntScore);
            Assert.Equal(1, finished);
            Assert.EndsWith(" x 2", tricks.PlayerComboString);
            // The turbo of each flip, minus what the boost spent over the landing frame.
            Assert.Equal(turbo + 2 * 0.5f, bike.TurboTimer, 1);
            Assert.Equal(FlipType.None, flip.FlipType);
        }

        [Fact]
        public void ASidewaysSwipeWheeliesForItsTimeAndPaysAtOnceAndACrashThrowsAwayTheComboInTheAir()
        {
            float turbo = bike.TurboTimer;

            // A swipe to the left on the right of the screen lifts the front for the wheelie's time.
            RaceRig.Swipe(new Vector2(1000f, 360f), new Vector2(800f, 370f));
            Assert.True(bike.IsDoingWheelie);
            Assert.Empty(completed);
            EngineLoop.Run(50);
            Assert.False(bike.IsDoingWheelie);
            Assert.Equal(new[] { TrickType.Wheelie }, completed);
            Assert.True(bike.TurboTimer > turbo);
            Assert.Equal(20f, stunts.TotalStuntScore);

            // A flip in the air is lost when the bike crashes before landing.
            RaceRig.Jump(bike);
            TouchInput.DoBackFlip();
            RaceRig.Pitch(bike, -60f);
            RaceRig.Pitch(bike, -240f);
            Assert.Equal(100f, stunts.CurrentStuntScore);
            CrashTrigger.SendCrashMessage(bike, CrashResponsible.Track);
            RaceRig.Land(bike);
            Assert.Equal(20f, stunts.TotalStuntScore);
        }
    }
}
