/*
 * Builds an engine-sound rig: a DynamicAudioProcessor with one variable, rpm, and one layer whose
 * two samples split 0..1 at 0.5. The tests then step the player loop. They check which sample's
 * source plays, how the master volume and pitch multiply into each sample, how modulator curves on
 * the layer and on a sample set volume, pitch and distortion, and when a source stays off.
 */
using System.Collections.Generic;
using QuaraVio.DynamicAudio;
using QuaraVio.DynamicAudio.ModulationEffects;
using UnityEngine;
using Xunit;

namespace QuaraVio.Tests.DynamicAudio
{
    /// <summary>A1 and A2: the engine-sound rig as a scene holds it, run by the player loop.</summary>
    public class DynamicAudioTests
    {
        readonly GameObject root;
        readonly DynamicAudioProcessor processor;
        readonly DynamicAudioLayer layer;
        readonly DynamicAudioSample low;
        readonly DynamicAudioSample high;
        readonly DynamicAudioVariable rpm;

        public DynamicAudioTests()
        {
            EngineLoop.Reset();
            // Built inactive and then switched on, as a loaded scene wakes its serialized objects.
            root = new GameObject("Engine");
            root.SetActive(false);
            processor = root.AddComponent<DynamicAudioProcessor>();
            // With damping 0.01, the 30 steps of DriveTo bring Value to within 0.001 of the
            // target, as A1 asserts.
            rpm = new DynamicAudioVariable { name = "rpm", damping = 0.01f };
            processor.variables = new List<DynamicAudioVariable> { rpm };
            processor.masterVolume = 0.5f;
            processor.masterPitch = 2f;

            var layerObject = new GameObject("Layer");
            layerObject.transform.SetParent(root.transform);
            layer = layerObject.AddComponent<DynamicAudioLayer>();
            low = AddSample(layerObject, "Low", 0f, 0.5f);
            high = AddSample(layerObject, "High", 0.5f, 1f);
            layer.samples = new[] { low, high };
            processor.layers = new[] { layer };
            root.SetActive(true);
        }

        /// <summary>
        /// Adds a sample under the layer with the window start..stop and a sample volume of 0.8,
        /// the first factor in every expected Volume.
        /// </summary>
        static DynamicAudioSample AddSample(GameObject layerObject, string name, float start, float stop)
        {
            var sampleObject = new GameObject(name);
            sampleObject.transform.SetParent(layerObject.transform);
            var sample = sampleObject.AddComponent<DynamicAudioSample>();
            sample.startValue = start;
            sample.stopValue = stop;
            sample.sampleVolume = 0.8f;
            return sample;
        }

        /// <summary>
        /// Sets rpm before each of 30 steps. The assertions that follow rely on that many frames
        /// for the damped value to settle.
        /// </summary>
        void DriveTo(float value)
        {
            for (int i = 0; i < 30; i++)
            {
                rpm.Value = value;
                EngineLoop.Step();
            }
        }

        [Fact]
        public void A1_SampleWhoseWindowHoldsTheValuePlaysWithTheMastersMultipliedIn()
        {
            processor.Play();
            DriveTo(0.8f);

            Assert.Equal(0.8f, rpm.Value, 3);
            Assert.False(low.Source.enabled);
            Assert.True(high.Source.enabled);
            Assert.True(high.Source.isPlaying);
            // Volume is 0.8 sample × 1 layer × 0.5 processor master = 0.4. Pitch is 1 × 1 × master
            // pitch 2.
            Assert.Equal(0.8f * 1f * 0.5f, high.Volume, 4);
            Assert.Equal(1f * 1f * 2f, high.Pitch, 4);

            DriveTo(0.2f);

            Assert.True(low.Source.enabled);
            Assert.False(high.Source.enabled);

            // Silenced for a frame by the processor's master volume, the sample sounds again after it.
            processor.masterVolume = 0f;
            EngineLoop.Step();
            processor.masterVolume = 0.5f;
            EngineLoop.Step();
            Assert.True(low.Source.enabled);
            Assert.Equal(0.8f * 1f * 0.5f, low.Volume, 4);
        }

        [Fact]
        public void A2_CurvesOnTheLayerAndTheSampleSetVolumePitchAndDistortion()
        {
            var volume = layer.gameObject.AddComponent<VolumeModulator>();
            // Reset is called directly because adding a component in code does not invoke it. The
            // curve assigned afterwards replaces whatever curve Reset set.
            volume.Reset();
            volume.curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            var distortion = layer.gameObject.AddComponent<DistorsionModulator>();
            distortion.Reset();
            distortion.curve = AnimationCurve.Linear(0f, 0f, 1f, 0.5f);
            var pitch = high.gameObject.AddComponent<PitchModulator>();
            pitch.Reset();
            pitch.curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

            DriveTo(0.8f);

            // Layer curves read the variable over its whole range: 0.8.
            Assert.Equal(0.8f, layer.MasterVolume, 3);
            // The distortion curve maps 0.8 to 0.4, and the value lands on the high sample's
            // AudioDistortionFilter.
            Assert.Equal(0.4f, high.GetComponent<AudioDistortionFilter>().distortionLevel, 3);
            // The sample curve reads it over the sample's window: (0.8 - 0.5) / 0.5 = 0.6,
            // which scales minPitch 1 .. maxPitch 2 to 1.6.
            Assert.Equal(1.6f, high.SamplePitch, 3);
            // Volume now takes in the layer curve's 0.8, giving 0.8 × 0.8 × 0.5 = 0.32. Pitch is
            // 1.6 × 2 = 3.2.
            Assert.Equal(0.8f * 0.8f * 0.5f, high.Volume, 3);
            Assert.Equal(1.6f * 1f * 2f, high.Pitch, 3);
        }

        [Fact]
        public void AVariableThatDoesNotActivateSamplesOrADisabledSampleLeavesTheSourceOff()
        {
            // With activatesSamples off, no source is enabled. Afterwards, a disabled sample
            // component keeps its source off even though its window holds the value.
            rpm.activatesSamples = false;
            DriveTo(0.8f);
            Assert.False(high.Source.enabled);

            rpm.activatesSamples = true;
            high.enabled = false;
            DriveTo(0.8f);
            Assert.False(high.Source.enabled);
        }
    }
}
