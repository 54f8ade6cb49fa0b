/*
 * An acceleration effect that follows a vehicle. PlayEffect enables a FollowVehicleTrackComponent
 * and hands it the vehicle before the base playback runs, and StopEffect disables the follower
 * after the base stop. Its surface type is always None.
 */
using System;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Model
{
	[AddComponentMenu("NitroChimpWT/Logic/Vehicle acceleration speed effect cache")]
    public class VehiclePartAccelerationSpeedEffectCache : VehiclePartAccelerationEffectCache, IVehiclePartAccelerationSpeedEffect, IVehiclePartAccelerationEffect, IVehiclePartEffect
    {
        /**
         * Serializable data fields
         * */
        [SerializeField]
        protected FollowVehicleTrackComponent vehicleFollower;



        public VehiclePartAccelerationSpeedEffectCache()
        {
        }

        [HideExposeProperty()]
        public override SurfaceType SurfaceType 
        {
            get
            {
                // Fixed to None; the setter ignores its value and writes None to the base field.
                return SurfaceType.None;
            }
            set
			{
				base.SurfaceType = SurfaceType.None;
			}
		}

        public override void PlayEffect(IVehicleActionObject vehicle)
        {
			if (vehicleFollower)
			{
				vehicleFollower.enabled = true;
			}

            // When no vehicle is passed, the follower keeps its previous vehicle.
            if(vehicle != null && vehicleFollower != null)
            {
                vehicleFollower.Vehicle = vehicle;
            }

			base.PlayEffect(vehicle);
        }

		public override void StopEffect(bool includeSound)
		{
			base.StopEffect(includeSound);

			if (vehicleFollower)
			{
				vehicleFollower.enabled = false;
			}
		}

        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor; the base picks up
        /// the ParticleSystem and this picks up the follower on the same object.
        /// </summary>
        protected override void Reset()
		{
			base.Reset();

			vehicleFollower = GetComponent<FollowVehicleTrackComponent>();
		}

		/// <summary>
		/// Starts with the object hidden and the follower off until PlayEffect activates them.
		/// </summary>
		protected override void Start()
		{
			MyGameObject.SetActive(false);

			if (vehicleFollower)
			{
				vehicleFollower.enabled = false;
			}
        }
    }
}
