using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;
using QuaraVio.Core;

namespace QuaraVio.NitroChimpWTCore.Model
{
	/// <summary>
	/// Part cache that needs a Rigidbody and a BoxCollider. Reset makes the Rigidbody kinematic.
	/// </summary>
	[AddComponentMenu("NitroChimpWT/Logic/Vehicle part cache")]
    [RequireComponent(typeof(Rigidbody))]
	[RequireComponent(typeof(BoxCollider))]
	public class VehiclePartCache : DestructablePartCache
    {
        [SerializeField]
        private bool crashPart;

        [SerializeField]
        private bool enabledWhileRacing = true;

        public VehiclePartCache()
        {
        }

        /// <summary>
        /// True for a part that belongs to the vehicle's crash (pieces that fly off).
        /// </summary>
        public bool CrashPart
        {
            get { return crashPart; }
        }

        /// <summary>
        /// False for a crash part that stays hidden while the vehicle races.
        /// </summary>
        public bool EnabledWhileRacing
        {
            get { return enabledWhileRacing; }
        }

        /// <summary>
        /// The part's own copy of its renderer's material, made on first read; the vehicle shares
        /// it with its other parts and destroys it with itself. Null when the part has no renderer.
        /// </summary>
        public Material MaterialCache
        {
            get { return HasRenderer ? MyRenderer.material : null; }
        }

        /// <summary>
        /// Draws the part with the given material (the one the vehicle's parts share).
        /// </summary>
        public void UpdateCacheMaterial(Material material)
        {
            if (HasRenderer && material != null)
            {
                MyRenderer.sharedMaterial = material;
            }
        }

		public void UseSpecialShader()
		{
			
		}

		public void ReloadShader()
		{
			
		}

        protected override void Reset()
        {
            var selfRigidbody = GetComponent<Rigidbody>();

            if(selfRigidbody != null)
            {
                // Kinematic by default, so the part does not respond to physics until code changes
                // this flag.
                selfRigidbody.isKinematic = true;
            }

			base.Reset();
		}
	}
}
