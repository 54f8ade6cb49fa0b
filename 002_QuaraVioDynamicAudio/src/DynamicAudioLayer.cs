/*
 * Holds one group of audio samples and the modulation effects that act on the group as a whole.
 * The processor calls UpdateLayer each frame before it updates this layer's samples, so layer
 * effects such as the volume and pitch modulators can write MasterVolume and MasterPitch first,
 * and each sample then multiplies those values into its own AudioSource. Effects add themselves
 * through AddModulationEffect in their Reset. The owning processor is found lazily by walking up
 * the transform hierarchy.
 */
using UnityEngine;
using System.Collections.Generic;

namespace QuaraVio.DynamicAudio
{
    public class DynamicAudioLayer : MonoBehaviour
    {
        #region member_variables
        /// <summary>
        /// The processor's Update, Play and Stop read this array directly to reach every sample of
        /// the layer.
        /// </summary>
        public DynamicAudioSample[] samples;
        [HideInInspector, SerializeField]
        private List<ModulationEffects.BaseModulationEffect> modulationEffects;
        [HideInInspector, SerializeField]
        private Transform myTransform = null;
        [HideInInspector, SerializeField]
        private DynamicAudioProcessor audioProcessor = null;
        /// <summary>
        /// masterVolume and masterPitch are written by layer-level modulators and multiplied with
        /// the sample and processor values in DynamicAudioSample.UpdateSample, so a value of 1
        /// leaves the sample's own value unchanged.
        /// </summary>
        [SerializeField]
        float masterVolume = 1.0f;
        [SerializeField]
        float masterPitch = 1.0f;
        #endregion


        #region properties
        public Transform MyTransform
        {
            get
            {
                if (myTransform == null)
                {
                    myTransform = GetComponent<Transform>();
                }

                return myTransform;
            }
        }

        public DynamicAudioProcessor AudioProcessor
        {
            get
            {
                if (audioProcessor == null)
                {
                    audioProcessor = GetParentAudioProcessor();
                }

                return audioProcessor;
            }
        }

        public float MasterVolume
        {
            get
            {
                return masterVolume;
            }

            set
            {
                masterVolume = value;
            }
        }

        public float MasterPitch
        {
            get
            {
                return masterPitch;
            }

            set
            {
                masterPitch = value;
            }
        }

        public List<ModulationEffects.BaseModulationEffect> ModulationEffects
        {
            get
            {
                return modulationEffects;
            }
        }
        #endregion


        #region methods
        /// <summary>
        /// Starts at this object's own transform and climbs through the parents until one carries a
        /// DynamicAudioProcessor. The loop condition also stores the result in audioProcessor.
        /// </summary>
        DynamicAudioProcessor GetParentAudioProcessor()
        {
            Transform t = MyTransform;

            while ((audioProcessor = t.GetComponent<DynamicAudioProcessor>()) == null)
            {
                t = t.parent;
            }

            return audioProcessor;
        }

        public void AddModulationEffect(ModulationEffects.BaseModulationEffect modEffect)
        {
            if (modulationEffects == null)
            {
                modulationEffects = new List<ModulationEffects.BaseModulationEffect>();
            }

            // Duplicates are ignored, so an effect that is reset more than once still runs only
            // once per frame.
            if (modulationEffects.Contains(modEffect))
            {
                return;
            }

            modulationEffects.Add(modEffect);
        }

        public void RemoveModulationEffect(ModulationEffects.BaseModulationEffect modEffect)
        {
            if (modulationEffects == null || modulationEffects.Count <= 0)
            {
                return;
            }

            modulationEffects.Remove(modEffect);
        }

        private void ApplyModulationEffects()
        {
            if (modulationEffects == null || modulationEffects.Count <= 0)
            {
                return;
            }

            for (int i = 0; i < modulationEffects.Count; i++)
            {
                if (modulationEffects[i] == null || !modulationEffects[i].enabled)
                {
                    continue;
                }

                if (modulationEffects[i].enabled)
                {
                    // Layer effects receive the variable's position measured over the variable's
                    // full min to max range, with no check against any sample window.
                    float linkedVariableValue = modulationEffects[i].GetLinkedVariableValue();
                    modulationEffects[i].ApplyModulation(linkedVariableValue);
                }
            }
        }

        public void UpdateLayer()
        {
            ApplyModulationEffects();
        }
        #endregion
    }
}
