/*
 * Drives an AudioDistortionFilter on every sample of the layer it sits on, using the layer's
 * linked variable. Reset creates or reuses one filter per sample and caches them in
 * layerSampleFilters.
 */
using UnityEngine;

namespace QuaraVio.DynamicAudio.ModulationEffects
{
	[RequireComponent( typeof( DynamicAudioLayer ) )]
	public class DistorsionModulator : BaseModulationEffect 
	{
		#region member_variables
		[SerializeField]
		AudioDistortionFilter[] layerSampleFilters;

		private float layerDistorsion = 0.0f;
		private float sampleDistorsion = 0.0f;
		#endregion


		#region overrides
		public override float ApplyModulation( float t )
		{
            // normalize
            float result = Mathf.Clamp01( GetModulatedValue( t ) );

            float updatedPitch = 0.0f;

            // distortion is applied on the layer
            if ( Layer )
            {
                layerDistorsion = result;
                updatedPitch *= layerDistorsion;

                // Every cached filter gets the same clamped curve value, so a curve output of 1.3
                // becomes 1.
                for ( int i = 0; i < layerSampleFilters.Length; i++ )
                {
                    layerSampleFilters[ i ].distortionLevel = result;
                }
            }

            return result;
		}

		public override void Reset()
		{
			base.Reset();

			// This default flat curve at 1 gives full distortion at every position once modulation
			// runs.
			curve = new AnimationCurve( new Keyframe[] {
                new Keyframe( 0 , 1 ),
                new Keyframe( 1 , 1 )
                });

            curveColor = Color.magenta;

			if ( Layer )
			{
				// The filter array is built index for index from Layer.samples only here, so
				// samples added later get no filter until Reset runs again.
				layerSampleFilters = new AudioDistortionFilter[ Layer.samples.Length ];

				for ( int i = 0; i < Layer.samples.Length; i++ )
				{
					AudioDistortionFilter distortionFilter = Layer.samples[ i ].gameObject.GetComponent<AudioDistortionFilter>();

					if ( distortionFilter == null )
					{
						distortionFilter = Layer.samples[ i ].gameObject.AddComponent<AudioDistortionFilter>();
					}

					distortionFilter.distortionLevel = 0;

					layerSampleFilters[ i ] = distortionFilter;
				}
			}
		}
		#endregion
	}
}
