/*
 * Adds race-restart handling to the speed effect. Once started it subscribes to RaceRestartEvent,
 * and each restart stops the effect while leaving sound playing.
 */
using System;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Model
{
	[AddComponentMenu("NitroChimpWT/Logic/Vehicle acceleration overtake effect cache")]
	public class VehiclePartAccelerationOvertakeEffectCache : VehiclePartAccelerationSpeedEffectCache, IVehiclePartAccelerationOvertakeEffect, IVehiclePartAccelerationSpeedEffect, IVehiclePartAccelerationEffect, IVehiclePartEffect
	{
		public VehiclePartAccelerationOvertakeEffectCache()
		{
			
		}

        protected override void Start()
        {
			base.Start();

			// base.Start runs first so the object starts hidden; OnDestroy removes this handler
			// again.
			Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(OnRaceRestart);
        }

        private void OnDestroy()
        {
			Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(OnRaceRestart);
        }

		private void OnRaceRestart()
		{
			// Passing false leaves the sound clips playing; only the particles and the follower
			// stop.
			StopEffect(false);
		}
	}
}
