/*
 * Declares the start powerup pressed event, whose payload is a bool.
 */
using QuaraVio.Core.EventAggregator;
using QuaraVio.NitroChimpWTCore.Events;

namespace QuaraVio.NitroChimpWTCore.Events
{
	public class StartPowerupPressedEvent : CompositeUnityBaseEvent<bool>{}
}
