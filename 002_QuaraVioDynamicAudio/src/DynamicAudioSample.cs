/*
 * Represents one audio clip that sounds only while a control variable lies inside its window from
 * startValue to stopValue. Each frame the processor calls UpdateSample, which scans every variable
 * and enables or disables the AudioSource. It then runs the sample's own modulation effects and
 * sets volume and pitch as the product of the sample, layer and processor values. The layer is
 * taken from the direct parent transform and the processor is found by walking up the parents;
 * both are cached on first use.
 */
using UnityEngine;
using System.Collections.Generic;

namespace QuaraVio.DynamicAudio
{
    [ExecuteInEditMode, RequireComponent( typeof( AudioSource ) )]
    public class DynamicAudioSample : MonoBehaviour
    {
        #region member_variables
        public AudioClip clip;
        
        /// <summary>
        /// startValue and stopValue bound the sample's window in the same scale as the processor's
        /// maxValue. If stopValue is below startValue, no value passes the range checks.
        /// </summary>
        public float startValue = 0.0f;
        public float stopValue = 1.0f;

        AudioSource source;

        [SerializeField]
        private List<ModulationEffects.BaseModulationEffect> modulationEffects;
        [SerializeField]
        private Transform myTransform = null;

        [SerializeField]
        private DynamicAudioProcessor audioProcessor = null;

        [SerializeField]
        private DynamicAudioLayer layer = null;

        /// <summary>
        /// Set by sample-level modulators, then multiplied with the layer and processor masters
        /// each frame.
        /// </summary>
        public float sampleVolume = 1.0f;
        public float samplePitch = 1.0f;
        #endregion


        #region properties
        public Transform MyTransform
        {
            get
            {
                if ( myTransform == null )
                {
                    myTransform = GetComponent<Transform>();
                }

                return myTransform;
            }
        }

        public float SampleVolume
        {
            get
            {
                return sampleVolume;
            }

            set
            {
                sampleVolume = value;
            }
        }


        public float SamplePitch
        {
            get
            {
                return samplePitch;
            }

            set
            {
                samplePitch = value;
            }
        }

        public DynamicAudioProcessor AudioProcessor
        {
            get
            {
                if ( audioProcessor == null )
                {
                    audioProcessor = GetParentAudioProcessor();
                }

                return audioProcessor;
            }
        }

        public DynamicAudioLayer Layer
        {
            get
            {
                if ( layer == null )
                {
                    // Only the immediate parent is checked, so the sample must sit directly under
                    // its layer's GameObject.
                    layer = MyTransform.parent.GetComponent<DynamicAudioLayer>();
                }

                return layer;
            }
        }

        public List<ModulationEffects.BaseModulationEffect> ModulationEffects
        {
            get
            {
                if ( modulationEffects == null )
                {
                    modulationEffects = new List<ModulationEffects.BaseModulationEffect>();
                }

                return modulationEffects;
            }
        }

        public float Volume
        {
            get
            {
                return Source.volume;
            }

            set
            {
                Source.volume = value;
            }
        }

        public float Pitch
        {
            get
            {
                return Source.pitch;
            }

            set
            {
                Source.pitch = value;
            }
        }
        #endregion


        #region unity_methods
        void Start()
        {
        }
        #endregion


        #region private_methods
        DynamicAudioProcessor GetParentAudioProcessor()
        {

            Transform t = MyTransform;

            while ( ( audioProcessor = t.GetComponent<DynamicAudioProcessor>() ) == null )
            {
                t = t.parent;
            }

            return audioProcessor;
        }
        #endregion


        #region properties
        public AudioSource Source
        {
            get
            {
                if ( source == null )
                {
                    source = GetComponent<AudioSource>();
                }
                return source;
            }
            set
            {
                source = value;
            }
        }

        public float SampleLength
        {
            get
            {
                return stopValue - startValue;
            }
        }

        /// <summary>
        /// Both this value and NormalizedWidth divide by the processor's maxValue. For example,
        /// startValue 0.2, stopValue 0.6 and maxValue 1 give a position of 0.2 and a width of 0.4.
        /// </summary>
        public float NormalizedPosition
        {
            get
            {
                return startValue / AudioProcessor.maxValue;
            }
        }

        public float NormalizedWidth
        {
            get
            {
                return SampleLength / AudioProcessor.maxValue;
            }
        }
        #endregion


        #region unity_methods
        void Reset()
        {
            clip = Source.clip;

            // The list is replaced either way, so any effects registered earlier through
            // AddModulationEffect are dropped in favour of the components found on this
            // GameObject.
            var effects = GetComponents<ModulationEffects.BaseModulationEffect>();

            if ( effects != null && effects.Length > 0 )
                modulationEffects = new List<ModulationEffects.BaseModulationEffect>( effects );
            else
                modulationEffects = new List<ModulationEffects.BaseModulationEffect>();
        }

        #endregion


        #region methods
        public void AddModulationEffect( ModulationEffects.BaseModulationEffect modEffect )
        {
            if ( modulationEffects == null )
                modulationEffects = new List<ModulationEffects.BaseModulationEffect>();

            if ( modulationEffects.Contains( modEffect ) )
                return;

            modulationEffects.Add( modEffect );
        }

        public void RemoveModulationEffect( ModulationEffects.BaseModulationEffect modEffect )
        {
            if ( modulationEffects == null || modulationEffects.Count <= 0 )
                return;

            modulationEffects.Remove( modEffect );
        }
        #endregion


        #region private_methods
        private void ApplyModulationEffects()
        {
            if ( modulationEffects == null || modulationEffects.Count <= 0 )
                return;

            for ( int i = 0; i < modulationEffects.Count; i++ )
            {
                if ( modulationEffects[ i ] == null || !modulationEffects[ i ].enabled )
                    continue;

                float linkedVariableValue = modulationEffects[ i ].GetLinkedVariableValue();

                // Maps the effect's 0 to 1 position back into sample coordinates. With startValue
                // 0.2, stopValue 0.6 and a linked value of 0.5, this gives 0.5 * 0.4 + 0.2 = 0.4,
                // which is inside the window, so the effect applies. Linked values outside 0 to 1
                // land outside the window and are skipped.
                float variableToSampleValue = linkedVariableValue * SampleLength + startValue;

                if ( variableToSampleValue >= startValue && variableToSampleValue <= stopValue )
                {
                    modulationEffects[ i ].ApplyModulation( linkedVariableValue );
                }

            }
        }
        #endregion


        #region public_methods
        public void UpdateSample()
        {
            // A disabled sample component also silences its AudioSource and skips all modulation.
            if ( !enabled )
            {
                Source.enabled = false;
                return;
            }

            bool sampleTypeActive = false;

            // The sample is active if any variable flagged activatesSamples lies in its window;
            // variables without the flag are checked but cannot activate it. For example, a
            // variable with minValue 0, maxValue 8000 and Value 4000 is normalized to 0.5, which
            // with a processor maxValue of 1 falls inside a 0.2 to 0.6 window.
            for ( int i = 0; i < AudioProcessor.variables.Count; i++ )
            {
                // get normalized value of the variable
                float currentValue = AudioProcessor.variables[ i ].NormalizedValue * AudioProcessor.maxValue;

                // check if current value of the variable is within range of the sample
                if ( currentValue >= startValue && currentValue <= stopValue )
                {
                    if ( AudioProcessor.variables[ i ].activatesSamples )
                        sampleTypeActive = true;
                }
            }

            // This first pass only decides the outcome when the sample is inactive. When it is
            // active, the block below recomputes the volume and sets the enabled state again.
            if ( !sampleTypeActive || Source.volume <= 0.0f )
            {
                Source.enabled = false;
            }
            else if ( Source.volume > 0.0f )
            {
                Source.enabled = true;
            }


            if ( sampleTypeActive )
            {
                ApplyModulationEffects();
                // Modulation runs before these products so that values written this frame are
                // heard. For example, SampleVolume 0.8, layer 0.5 and processor 1 give a source
                // volume of 0.4.
                Source.volume = SampleVolume * Layer.MasterVolume * AudioProcessor.masterVolume;
                Source.pitch = SamplePitch * Layer.MasterPitch * AudioProcessor.masterPitch;
                // A zero product disables the source so a silent sample does not keep playing.
                Source.enabled = Source.volume > 0.0f;
            }
        }

        #endregion
    }
}
