/*
 * Declares the vehicle landed event, with no payload type.
 */
using UnityEngine;
using QuaraVio.Core.EventAggregator;
using QuaraVio.NitroChimpWTCore.Events;

namespace QuaraVio.NitroChimpWTCore.Events
{
	public class VehicleLandedEvent : CompositeUnityBaseEvent{}
}
