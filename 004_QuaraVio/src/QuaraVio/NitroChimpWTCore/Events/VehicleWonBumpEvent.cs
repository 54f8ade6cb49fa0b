/*
 * Declares the event for a vehicle winning a bump, without payload.
 */
using UnityEngine;
using QuaraVio.Core.EventAggregator;
using QuaraVio.NitroChimpWTCore.Events;

namespace QuaraVio.NitroChimpWTCore.Events
{
	public class VehicleWonBumpEvent : CompositeUnityBaseEvent{}
}
