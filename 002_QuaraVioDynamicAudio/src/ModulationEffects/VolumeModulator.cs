/*
 * Uses the curve output directly as volume and writes it to the layer's MasterVolume or the
 * sample's SampleVolume, where UpdateSample multiplies it with the other volume factors.
 */
using UnityEngine;

namespace QuaraVio.DynamicAudio.ModulationEffects
{
    public class VolumeModulator : BaseModulationEffect
    {
        #region overrides
        public override float ApplyModulation( float t )
        {
            float v = GetModulatedValue( t );

            // volume can be applied at layer level
            if ( Layer )
            {
                Layer.MasterVolume = v;
            }
            // .. and/or sample level
            if ( Sample )
            {
                Sample.SampleVolume = v;
            }

            return v;
        }

        public override void Reset()
        {
            base.Reset();

            // The default flat curve at 1 leaves volume unchanged across the whole range.
            curve = new AnimationCurve( new Keyframe[] {
                new Keyframe( 0 , 1 ),
                new Keyframe( 1 , 1 )
                });

            curveColor = new Color( 0.25f , 0.6f , 1.0f );
        }
        #endregion
    }
}
