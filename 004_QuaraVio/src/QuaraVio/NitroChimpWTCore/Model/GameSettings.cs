using System;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Model
{
    /// <summary>
    /// The player's options, saved with the profile: sound and music, steering, auto accelerate
    /// and language.
    /// </summary>
    [Serializable]
    public class GameSettings
    {
        [SerializeField]
        private bool enableMusic = true;
        [SerializeField]
        private bool enableSoundFx = true;
        [SerializeField]
        private float volumeSFX = 1f;
        [SerializeField]
        private bool autoAccelerate;
        [SerializeField]
        private SteerOption steerOption = SteerOption.Screen;
        [SerializeField]
        private LanguageOption language = LanguageOption.EN;

        public bool EnableMusic
        {
            get { return enableMusic; }
            set { enableMusic = value; }
        }

        public bool EnableSoundFx
        {
            get { return enableSoundFx; }
            set { enableSoundFx = value; }
        }

        /// <summary>
        /// Volume of the sound effects, from 0 to 1.
        /// </summary>
        public float VolumeSFX
        {
            get { return volumeSFX; }
            set { volumeSFX = Mathf.Clamp01(value); }
        }

        public bool AutoAccelerate
        {
            get { return autoAccelerate; }
            set { autoAccelerate = value; }
        }

        public SteerOption SteerOption
        {
            get { return steerOption; }
            set { steerOption = value; }
        }

        /// <summary>
        /// True while steering is done with the on-screen buttons, not by touch gestures or the
        /// accelerometer.
        /// </summary>
        public bool UseSteeringButtons
        {
            get { return steerOption == SteerOption.Buttons; }
        }

        public LanguageOption Language
        {
            get { return language; }
            set { language = value; }
        }

        public bool LanguageEnglish
        {
            get { return language == LanguageOption.EN; }
        }

        public bool LanguageSpanish
        {
            get { return language == LanguageOption.ES; }
        }

        public bool LanguagePortuguese
        {
            get { return language == LanguageOption.PT; }
        }
    }
}
