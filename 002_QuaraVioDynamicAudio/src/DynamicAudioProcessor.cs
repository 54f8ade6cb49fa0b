/*
 * Drives the whole dynamic audio rig by owning the control variables and the layers. Each frame it
 * first damps every variable toward its set value, then updates each layer's modulation, then each
 * of that layer's samples, which read the variables to decide whether they sound and at what
 * volume and pitch. Play and Stop start or stop every sample's AudioSource together.
 */
using UnityEngine;
using System.Collections.Generic;

namespace QuaraVio.DynamicAudio
{
    public class DynamicAudioProcessor : MonoBehaviour
    {
        #region member_variables
        public DynamicAudioLayer[] layers;

        public List<DynamicAudioVariable> variables;
        /// <summary>
        /// maxValue scales normalized variable values into the scale in which sample startValue and
        /// stopValue are expressed.
        /// </summary>
        public float minValue = 0.0f;
        public float maxValue = 1.0f;

        public float masterVolume = 1.0f;
        public float masterPitch = 1.0f;
        #endregion


        #region methods
        public void AddVariable( DynamicAudioVariable variable )
        {
            if ( variables == null )
            {
                variables = new List<DynamicAudioVariable>();
            }

            // Contains compares references here, so the same variable instance is never added
            // twice.
            if ( !variables.Contains( variable ) )
            {
                variables.Add( variable );
            }
        }

        public DynamicAudioVariable GetVariable( int index )
        {
            return variables[ index ];
        }

        public void Play()
        {
            for ( int i = 0; i < layers.Length; i++ )
            {
                for ( int j = 0; j < layers[ i ].samples.Length; j++ )
                {
                    layers[ i ].samples[ j ].Source.Play();
                }
            }
        }

        public void Stop()
        {
            for ( int i = 0; i < layers.Length; i++ )
            {
                for ( int j = 0; j < layers[ i ].samples.Length; j++ )
                {
                    layers[ i ].samples[ j ].Source.Stop();
                }
            }
        }
        #endregion


        #region unity_methods
        void Awake()
        {
            for ( int i = 0; i < variables.Count; i++ )
            {
                // In play mode the Value setter only stores the target, so the value that samples
                // see glides toward startingValue through UpdateVariable instead of jumping to it.
                variables[ i ].Value = variables[ i ].startingValue;
            }
        }

        void Update()
        {
            // Variables are damped first so every reader sees this frame's values. Each layer
            // updates before its samples because UpdateSample multiplies in the layer's
            // MasterVolume and MasterPitch.
            UpdateVariables();

            for ( int i = 0; i < layers.Length; i++ )
            {
                layers[ i ].UpdateLayer();

                for ( int j = 0; j < layers[ i ].samples.Length; j++ )
                {
                    if ( layers[ i ].samples[ j ] == null )
                    {
                        Debug.LogError( "Engine sample missing" );
                        // Returning here skips every remaining sample and layer for this frame,
                        // not only the missing sample.
                        return;
                    }
                    layers[ i ].samples[ j ].UpdateSample();
                }
            }
        }

        void Reset()
        {
            if ( variables == null || variables.Count < 1 )
            {
                variables = new List<DynamicAudioVariable>( 1 );
                DynamicAudioVariable v = new DynamicAudioVariable();
                v.name = "variable";
                v.minValue = minValue;
                v.maxValue = maxValue;
                v.activatesSamples = true;
                v.variableColor = Color.green;

                variables.Add( v );
            }
        }
        #endregion


        #region private_methods
        void UpdateVariables()
        {
            for ( int i = 0; i < variables.Count; i++ )
            {
                variables[ i ].UpdateVariable();
            }
        }
        #endregion
    }
}
