/*
 * Serializable settings for one clip, read by AudioManager when it builds the clip's AudioSource.
 * The advanced fields are editable in the inspector but read-only from code through getters.
 * DependenciesCount counts how many registrations reference this instance, and AudioManager
 * destroys the source when the count falls to zero.
 */
using UnityEngine;
using System;

namespace QuaraVio.Core.Audio
{
    [Serializable]
    public class C2AudioClip
    {
        public string name;

        public AudioClip clip;

        /// <summary>
        /// The base volume that AudioManager multiplies by the master volume and restores as the
        /// default.
        /// </summary>
        [Range(0, 1)]
        public float volume = 1;

        [Range(-3, 3)]
        public float pitch = 1;

        //"Advanced properties"
        [SerializeField]
        private float delayTime;
        /// <summary>
        /// Used only when both this distance and maxAudioDistance are greater than zero.
        /// </summary>
        [SerializeField]
        private float minAudioDistance;
        [SerializeField]
        private float maxAudioDistance;
        [SerializeField]
        private float spread;

        public bool playOnAwake;
        public bool loop;

        [Range(0, 1)]
        public float spatialBlend = 0;
        [SerializeField]
        private AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;

        /// <summary>
        /// A private field without SerializeField, so Unity does not serialize it and it starts at
        /// 0 on load.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int dependenciesCount;

        public int DependenciesCount { get => dependenciesCount; set => dependenciesCount = value; }
        public float DelayTime
        {
            get
            {
                return delayTime;
            }
        }
        public float MinAudioDistance
        {
            get
            {
                return minAudioDistance;
            }
        }
        public float MaxAudioDistance
        {
            get
            {
                return maxAudioDistance;
            }
        }
        public float Spread
        {
            get
            {
                return spread;
            }
        }
        public AudioRolloffMode RolloffMode
        {
            get
            {
                return rolloffMode;
            }
        }
    }
}
