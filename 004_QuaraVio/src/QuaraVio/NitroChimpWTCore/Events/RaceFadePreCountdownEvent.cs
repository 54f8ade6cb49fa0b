/*
 * Declares the pre-countdown race fade event, with no payload type.
 */
using UnityEngine;
using QuaraVio.Core.EventAggregator;

namespace QuaraVio.NitroChimpWTCore.Events
{
	public class RaceFadePreCountdownEvent : CompositeUnityBaseEvent{}
}
