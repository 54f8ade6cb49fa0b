using UnityEngine;

namespace QuaraVio.DynamicAudio
{
    /// <summary>
    /// Writing Value sets a target. In play mode the readable Value follows it through SmoothDamp
    /// once per UpdateVariable call. Outside play mode it follows at once.
    /// </summary>
    [System.Serializable]
    public class DynamicAudioVariable
    {
        #region member_variables
        private float setValue;

        private float finalValue;
        public string name = "new variable";
        public float minValue = 0.0f;
        public float maxValue = 1.0f;
        public float startingValue = 0.0f;
        /// <summary>
        /// This is the SmoothDamp smooth time in seconds. The constructor runs after the field
        /// initializers, so new instances get 1.
        /// </summary>
        public float damping = 0.0f;
        public Color variableColor = new Color( 0.0f, 0.0f, 0.0f, 1.0f );

        /// <summary>
        /// Does this variable have an influence over the volume of the audio samples
        /// </summary>
        public bool activatesSamples = true;

        /// <summary>
        /// SmoothDamp state, carried between calls.
        /// </summary>
        private float velocity;
        #endregion


        #region constructors
        public DynamicAudioVariable()
        {
            name = "new variable";
            finalValue = 0.0f;
            minValue = 0.0f;
            maxValue = 1.0f;
            damping = 1.0f;
            variableColor = new Color( 0.0f, 0.0f, 0.0f, 1.0f );
        }
        #endregion


        #region properties
        /// <summary>
        /// Set the current value of the variable
        /// </summary>
        public float Value
        {
            set
            {
                setValue = value;
                // The processor's Update does not run in edit mode, so the value takes effect
                // immediately.
                if ( !Application.isPlaying )
                    finalValue = setValue;
            }
            get
            {
                return finalValue;
            }
        }

        /// <summary>
        /// Return the set value of the variable
        /// </summary>
        public float RawValue
        {
            get
            {
                return setValue;
            }
        }

        /// <summary>
        /// Get the value normalized on its upper range bound
        /// (from 0 to 1)
        /// </summary>
        public float NormalizedValue
        {
            get
            {
                // Not clamped. For example, min 1000, max 7000 and Value 4000 give 0.5, while
                // Value 8000 gives about 1.17. Equal bounds divide by zero.
                return ( Value - minValue ) / ValueRange;
            }
        }

        /// <summary>
        /// Get overall range of the variable's values
        /// </summary>
        public float ValueRange
        {
            get
            {
                return maxValue - minValue;
            }
        }
        #endregion


        public void UpdateVariable()
        {
            if ( Application.isPlaying )
                finalValue = Mathf.SmoothDamp( finalValue, setValue, ref velocity, damping );
            else
                finalValue = setValue;
        }
    }
}
