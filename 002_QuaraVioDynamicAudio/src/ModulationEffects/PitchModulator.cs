/*
 * Modulates pitch on a layer or a sample. By default it maps the curve's 0 to 1 output into the
 * range minPitch to maxPitch; with autoPitch it uses the curve output as the pitch itself.
 */
using UnityEngine;

namespace QuaraVio.DynamicAudio.ModulationEffects
{
    public class PitchModulator : BaseModulationEffect
    {
        #region member_variables
        public float autoPitchRootValue = 0.0f;

        public float minPitch = 1.0f;
        public float maxPitch = 2.0f;

        public bool autoPitch = false;
        #endregion


        #region methods
        /// <summary>
        /// Builds a straight line through (0, minPitch) and (autoPitchRootValue, 1), evaluates it
        /// at the sample's startValue and stopValue, and returns it as a linear curve over 0 to 1.
        /// With minPitch 0.5 and autoPitchRootValue 0.5 the slope is 1, so a 0.2 to 0.6 sample
        /// gives a curve from 0.7 to 1.1. It needs a Sample, and autoPitchRootValue must differ
        /// from 0 for a finite slope.
        /// </summary>
        public AnimationCurve CalculateAutoPitchCurve( float rootPitch )
        {
            Vector2 p1;
            p1 = new Vector2( 0, minPitch );

            Vector2 p2;
            p2 = new Vector2( autoPitchRootValue, 1 );

            // range value per x
            float steepness = ( p2.y - p1.y ) / ( p2.x - p1.x );

            Vector2 start = new Vector2();
            Vector2 end = new Vector3();

            // slope on the start bound
            start.x = Sample.startValue;
            start.y = ( steepness * start.x ) + minPitch;

            // normalize start bound
            start.x = 0;


            // slope on the end bound
            end.x = Sample.stopValue;
            end.y = ( steepness * end.x ) + minPitch;

            // noramlize end bound
            end.x = 1;

            return AnimationCurve.Linear( start.x , start.y , end.x , end.y );
        }
        #endregion


        #region overrides
        public override float ApplyModulation( float t )
        {
            float result = GetModulatedValue( t );

            float updatedPitch = 0.0f;

            if ( autoPitch )
            {
                updatedPitch = GetModulatedValue( t );
            }
            else
            {
                float pitchRange = maxPitch - minPitch;

                // For example, minPitch 1, maxPitch 2 and a curve output of 0.25 give a pitch of
                // 1.25.
                updatedPitch = pitchRange * result + minPitch;
            }

            // pitch can be applied at layer level
            if ( Layer )
            {
                Layer.MasterPitch = updatedPitch;
            }
            // .. and/or sample level
            if ( Sample )
            {
                Sample.SamplePitch = updatedPitch;
            }

            return updatedPitch;
        }

        public override void Reset()
        {
            base.Reset();

            curveColor = new Color( 1.0f , 0.75f , 0.3f , 1.0f );
        }
        #endregion
    }
}
