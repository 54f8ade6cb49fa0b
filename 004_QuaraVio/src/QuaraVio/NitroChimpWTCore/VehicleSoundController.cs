/*
 * Sets up one 3D sound clip on a vehicle's AudioManager component. Awake reuses an AudioManager
 * already on the same GameObject or adds one, registers the serialized clip, and applies the
 * serialized minimum and maximum distances through Set3DSoundSettings. The VehicleAudioManager
 * getter looks up the component once, marks a found one as sound effects, and caches it.
 */
namespace QuaraVio.NitroChimpWTCore
{
    using QuaraVio.Core;
    using QuaraVio.Core.Audio;
    using UnityEngine;

    [AddComponentMenu("NitroChimpWT/Audio/Vehicle Sound Controller")]
    public class VehicleSoundController : BaseBehaviour
    {
        #region Public Properties
        public AudioManager VehicleAudioManager
        {
            get
            {
                if (vehicleAudioManager == null)
                {
                    // Lazy lookup; only a component found here has isSoundFX set by this getter.
                    vehicleAudioManager = MyGameObject.GetComponent<AudioManager>();
                    if (vehicleAudioManager != null)
                    {
                        vehicleAudioManager.isSoundFX = true;
                    }
                }
                return vehicleAudioManager;
            }
            private set
            {
                vehicleAudioManager = value;
            }
        }
        public VehicleSoundType SoundType
        {
            get { return soundType; }
            set { soundType = value; }
        }
        #endregion Public Properties

        #region Serializable Properties
        [SerializeField]
        private C2AudioClip clip;

        [SerializeField]
        private VehicleSoundType soundType;

        [SerializeField]
        private float minDistance;

        [SerializeField]
        private float maxDistance;
        #endregion Serializable Properties

        #region Private Data
        private AudioManager vehicleAudioManager;
        #endregion Private Data

        #region Component Lifecycle
        protected override void Awake()
        {
            if(VehicleAudioManager == null)
            {
                // The added component is cached through the setter, so the getter's isSoundFX
                // assignment is skipped for it.
                VehicleAudioManager = MyGameObject.AddComponent<AudioManager>();
            }
            VehicleAudioManager.AddClip(clip);
            // Passes the serialized min and max distances; the first and last arguments are fixed
            // at 0.
            VehicleAudioManager.Set3DSoundSettings(0, minDistance, maxDistance, 0.0f);

            base.Awake();
        }
        #endregion Component Lifecycle
    }
}
