/*
 * When a vehicle enters, publishes the enabledLanes array on that vehicle's own event aggregator
 * so that its lane changes can be limited.
 */
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
	public class LaneChangeLimiterTrigger : BaseBehaviour {

		public bool[] enabledLanes;

		private void OnTriggerEnter(Collider triggerCollider)
		{
			GameObject responder = null;
			// A wheel collider resolves to its attached rigidbody's object, so a wheel entering
			// counts as the vehicle.
			if (triggerCollider is WheelCollider)
			{
				responder = triggerCollider.attachedRigidbody.gameObject;
			}
			else
			{
				responder = triggerCollider.gameObject;
			}
			var crasher = responder.GetComponent(typeof(IVehicleActionObject)) as IVehicleActionObject;
			if (crasher != null)
			{
				crasher.ActionProcessor.ActionObjectEventAggregator.GetEvent<CrossLaneChangeLimiterEvent>().Publish(new CrossLaneChangeLimiterArguments{EnabledLanes = enabledLanes});
			}
		}
	}
}
