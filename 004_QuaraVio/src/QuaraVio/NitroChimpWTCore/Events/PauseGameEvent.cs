/*
 * Declares the pause event, whose payload is a single bool.
 */
using QuaraVio.Core.EventAggregator;
using QuaraVio.NitroChimpWTCore.Events;

namespace QuaraVio.NitroChimpWTCore.Events
{
	public class PauseGameEvent : CompositeUnityBaseEvent<bool>{}
}
