/*
 * Declares the swipe-input switch event, whose payload is a single bool.
 */
using QuaraVio.Core.EventAggregator;
using QuaraVio.NitroChimpWTCore.Events;

namespace QuaraVio.NitroChimpWTCore.Events
{
	public class SwitchInputSwipesEvent : CompositeUnityBaseEvent<bool> {}
}
