/*
 * Declares the language switch event as an aggregator event without payload.
 */
using QuaraVio.Core.EventAggregator;

namespace QuaraVio.NitroChimpWTCore.Events
{
	public class SwitchLanguageEvent : CompositeUnityBaseEvent {}
}
