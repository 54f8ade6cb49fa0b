/*
 * Base component for effects that map a control variable's position through an AnimationCurve onto
 * an audio property. On Reset an effect attaches to a DynamicAudioSample on the same GameObject,
 * or failing that a DynamicAudioLayer, registers itself there and copies that owner's processor.
 * The owner then calls GetLinkedVariableValue and ApplyModulation each frame. Subclasses override
 * ApplyModulation and Reset and call the base Reset first, so the owner link exists before they
 * use it. In edit mode, destroying an effect removes it from its owner.
 */
#region includes
using UnityEngine;

using QuaraVio.DynamicAudio;
#endregion  // includes

namespace QuaraVio.DynamicAudio.ModulationEffects
{
    /// <summary>
    /// Base class for modulation effects of the dynamic audio engine
    /// </summary>
    [ExecuteInEditMode]
    public class BaseModulationEffect : MonoBehaviour, IModulationEffect
    {
        #region member_variables
        [SerializeField]
        private DynamicAudioSample sample;

        [SerializeField]
        private DynamicAudioLayer layer;

        /// <summary>
        /// The curve that will define the properties of the modulation
        /// </summary>
        public AnimationCurve      curve;

        /// <summary>
        /// The color that the modulation effect will show in the editor
        /// </summary>
        public Color               curveColor;

        /// <summary>
        /// The variable that will regulate this effect
        /// </summary>
        public int                 linkedVariableIndex;

        public string linkedVariableName = string.Empty;

        [SerializeField]
        DynamicAudioProcessor audioProcessor = null;
        #endregion


        #region properties
        public DynamicAudioProcessor AudioProcessor
        {
            get
            {
                return audioProcessor;
            }
        }

        public DynamicAudioSample Sample
        {
            get
            {
                return sample;
            }
        }

        public DynamicAudioLayer Layer
        {
            get
            {
                return layer;
            }
        }

        public DynamicAudioVariable Variable
        {
            get
            {
                // Indexes the processor's variable list directly, so linkedVariableIndex must be
                // in range and audioProcessor must already have been set by Reset.
                return AudioProcessor.GetVariable( linkedVariableIndex );
            }
        }
        #endregion


        #region virtual_methods
        /// <summary>
        /// defaults the modulated value to the value of the curve
        /// </summary>
        /// <param name="position">position tangent based on the progress of a variable</param>
        public virtual float GetModulatedValue( float position )
        {
            return curve.Evaluate( position );
        }

        public virtual float ApplyModulation( float t )
        {
            return 0.0f;
        }

        public virtual void Reset()
        {
            curve = new AnimationCurve( new Keyframe[] {
                new Keyframe( 0 , 0 ),
                new Keyframe( 1 , 1 )
                });

            sample = GetComponent<DynamicAudioSample>();
            // A sample on the same GameObject takes precedence, so this path never registers an
            // effect with both a sample and a layer.
            if ( sample )
            {
                sample.AddModulationEffect( this );
                audioProcessor = sample.AudioProcessor;
            }
            else
            {
                layer = GetComponent<DynamicAudioLayer>();

                if ( layer )
                {
                    layer.AddModulationEffect( this );
                    audioProcessor = layer.AudioProcessor;
                }
            }
        }
        #endregion


        #region methods
        public float GetModulatedValue()
        {
            return curve.Evaluate( GetLinkedVariableValue() );
        }

        public float GetLinkedVariableValueRaw()
        {
            return Variable.Value;
        }

        public float GetLinkedVariableValue()
        {
            float result = 0;
            float value = GetLinkedVariableValueRaw();

            // For a sample, the damped variable value is measured against the sample window: with
            // startValue 0.2, stopValue 0.6 and a value of 0.5, the result is 0.3 / 0.4 = 0.75.
            // For a layer it is measured against the variable's own range. With neither owner the
            // result stays 0.
            if ( Sample )
            {
                float range = Sample.stopValue - Sample.startValue;

                float tangent = ( value - Sample.startValue ) / range;

                result = tangent;
            }
            else if ( Layer )
            {
                float range = Variable.ValueRange;

                float tangent = ( value - Variable.minValue ) / range;

                result = tangent;
            }

            return result;
        }

        public float GetLayerEffectValue()
        {
            return GetModulatedValue( GetLinkedVariableValue() );
        }

        public float GetSampleEffectValue()
        {
            return GetModulatedValue( GetLinkedVariableValue() );
        }

        public float GetEffectValue()
        {
            return GetModulatedValue( GetLinkedVariableValue() );
        }
        #endregion

        #region unity_methods
        // Use this for initialization
        void Start()
        {

        }


        void OnDestroy()
        {
            // Only in edit mode is the effect removed from its owner's list. In play mode the
            // owners' loops skip entries that compare equal to null, which destroyed components
            // do.
            if ( !Application.isPlaying )
            {
                if ( Sample )
                {
                    Sample.RemoveModulationEffect( this );
                }
                if ( Layer )
                {
                    Layer.RemoveModulationEffect( this );
                }
            }
        }
        #endregion
    }
}
