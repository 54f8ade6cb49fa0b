/*
 * Extends the boost effect with serialized settings for player-only use, a surface type and a
 * linked front-wheel effect; playback comes from VehiclePartBoostEffectCache.
 */
using System;
using QuaraVio.Core;
using UnityEngine;
using QuaraVio.NitroChimpWTCore.Interfaces;

namespace QuaraVio.NitroChimpWTCore.Model
{
	[AddComponentMenu("NitroChimpWT/Logic/Vehicle acceleration effect cache")]
	public class VehiclePartAccelerationEffectCache : VehiclePartBoostEffectCache, IVehiclePartAccelerationEffect, IVehiclePartEffect
	{
		/**
		 * Serializable data fields
		 * */
		[SerializeField]
		private bool onlyPlayer;
		[SerializeField]
		private SurfaceType surfaceType;
		[SerializeField]
		private VehiclePartAccelerationEffectCache frontWheelEffect;


		public VehiclePartAccelerationEffectCache()
		{
			
		}

		/// <summary>
		/// Returns whatever component was assigned in the inspector, exposed through its interface,
		/// possibly none.
		/// </summary>
		public IVehiclePartAccelerationEffect FrontWheelEffect 
		{
			get {
				return frontWheelEffect;
			}
		}

        public bool OnlyPlayer
        {
			get
			{
				return onlyPlayer;
			}
			set
			{
				onlyPlayer = value;
			}
		}

		/// <summary>
		/// Virtual so a subclass can pin the surface type, as the speed effect does.
		/// </summary>
		[HideExposeProperty()]
		public virtual SurfaceType SurfaceType
		{
			get
			{
				return surfaceType;
			}
			set
			{
				surfaceType = value;
			}
		}
	}
}
