/*
 * Declares the event that enables the start powerup button, with no payload type.
 */
using UnityEngine;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.Core.EventAggregator;
using QuaraVio.Core;

namespace QuaraVio.NitroChimpWTCore.Events
{
	public class EnableStartPowerupButtonEvent : CompositeUnityBaseEvent
	{
	}
}
