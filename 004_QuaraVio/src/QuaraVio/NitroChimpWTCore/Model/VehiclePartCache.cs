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
        public VehiclePartCache()
        {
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
