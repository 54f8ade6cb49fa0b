/*
 * Checks each TrackLaneChangeRule against an entering vehicle. For every rule that passes, it
 * publishes a lane switch to the lane at the rule's targetLaneIndex, then calls
 * laneSwitchTriggerEnter if one is set.
 */
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
	public class LaneSwitcher : MonoBehaviour {
		public delegate void LaneSwitchTriggerEnterDelegate(IVehicleActionObject vehicle);
		public TrackLaneChangeRule[] laneChangeRules;

		public LaneSwitchTriggerEnterDelegate laneSwitchTriggerEnter;

		private ITrackController trackController;

		/// <summary>
		/// Re-resolves whenever the cached controller is null or disposed, and returns null when no
		/// live controller can be resolved.
		/// </summary>
		public ITrackController TrackController
		{
			get
			{
				if (trackController == null || (trackController != null && trackController.IsDisposed))
				{
					if (Quavarel.CanResolve<ITrackController>())
					{
						trackController = Quavarel.Resolve<ITrackController>();
						if (trackController != null && trackController.IsDisposed)
						{
							trackController = null;
						}
					} else {
						trackController = null;
					}
				}
				return trackController;
			}
		}

		public void SwitchLane(IVehicleActionObject vehicle, TrackLaneChangeRule rule)
		{
			// The lanes come from the controller for this vehicle, so targetLaneIndex indexes that
			// vehicle's lane list.
			var lanes = TrackController.GetLanesVehicle(vehicle);
			vehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<LaneMainSwitchEvent>().Publish(new LaneMainSwitchEventArguments{TargetTrackLane = lanes[rule.targetLaneIndex]});
		}

		void OnTriggerEnter(Collider triggerCollider)
		{
			GameObject responder = null;
			if (triggerCollider is WheelCollider)
			{
				responder = triggerCollider.attachedRigidbody.gameObject;
			}
			else
			{
				responder = triggerCollider.gameObject;
			}

			var vehicle = responder.GetComponent(typeof(IVehicleActionObject)) as IVehicleActionObject;
			if (vehicle != null)
			{
				// Every rule that passes publishes its own switch, in array order.
				for (int i = 0; i < laneChangeRules.Length; i++)
				{
					if (laneChangeRules[i].EvaluateRule(vehicle))
					{
						SwitchLane(vehicle, laneChangeRules[i]);
					}
				}
			}
			
			// The delegate fires on every entry, with null when the collider is not a vehicle.
			if (laneSwitchTriggerEnter != null)
            {
				laneSwitchTriggerEnter (vehicle);
			}
		}
	}
}
