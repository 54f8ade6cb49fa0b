/*
 * Builds the TestEngine on a processor holding rpm and load variables, with three gears. It then
 * holds keys through Input to check the engine's response. Up revs the engine and shifts up,
 * releasing it revs down to the lowest drive gear, Space keeps the gear at 0, and load is set
 * within -1..1.
 */
using System.Collections.Generic;
using QuaraVio.DynamicAudio;
using UnityEngine;
using Xunit;

namespace QuaraVio.Tests.Game
{
    /// <summary>A3: the engine test rig, whose keys drive the RPM, gears and load of an engine sound.</summary>
    public class RaceEngineRigTests
    {
        readonly TestEngine engine;
        readonly DynamicAudioVariable rpm;
        readonly DynamicAudioVariable load;

        public RaceEngineRigTests()
        {
            EngineLoop.Reset();
            var go = new GameObject("EngineRig");
            go.SetActive(false);
            var processor = go.AddComponent<DynamicAudioProcessor>();
            rpm = new DynamicAudioVariable { name = "rpm" };
            load = new DynamicAudioVariable { name = "load" };
            processor.variables = new List<DynamicAudioVariable> { rpm, load };
            engine = go.AddComponent<TestEngine>();
            engine.engineAudio = processor;
            engine.minRPM = 0.1f;
            engine.clutchDelay = 0.2f;
            // Gear 0 is what the neutral test settles in. After release, the engine therefore
            // rests at index 1, not index 0.
            engine.gears = new[]
            {
                new TestEngineGear { rpmDamp = 0.3f, rpmUpShift = 0.5f, rpmDownShift = 0f },
                new TestEngineGear { rpmDamp = 0.4f, rpmUpShift = 0.7f, rpmDownShift = 0.3f },
                new TestEngineGear { rpmDamp = 0.5f, rpmUpShift = 1f, rpmDownShift = 0.5f },
            };
            go.SetActive(true);
        }

        [Fact]
        public void A3_HoldingUpRevsTheEngineUpThroughTheGearsAndLettingGoRevsItDown()
        {
            EngineLoop.Step();
            // After the first step, rpm sits at minRPM, 0.1.
            Assert.Equal(0.1f, rpm.RawValue, 2);

            Input.SetKey(KeyCode.UpArrow, true);
            EngineLoop.Run(150);
            // Holding Up for 150 steps ends in index 2, the highest of the three gears, with rpm
            // above 0.7.
            Assert.Equal(2, engine.currentGear);
            Assert.True(rpm.RawValue > 0.7f);

            Input.SetKey(KeyCode.UpArrow, false);
            EngineLoop.Run(150);
            // Down shifts stop at first gear.
            Assert.Equal(1, engine.currentGear);
            Assert.Equal(0.1f, rpm.RawValue, 1);

            // The load is rolled every 0.3 s, within -1 and 1.
            Assert.NotEqual(0f, load.RawValue);
            Assert.InRange(load.RawValue, -1f, 1f);
        }

        [Fact]
        public void InNeutralTheRevsRiseButTheGearStays()
        {
            Input.SetKey(KeyCode.Space, true);
            Input.SetKey(KeyCode.UpArrow, true);
            EngineLoop.Run(150);

            Assert.Equal(0, engine.currentGear);
            Assert.True(rpm.RawValue > 0.9f);
        }
    }
}
