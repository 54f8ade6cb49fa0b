/*
 * Declares the event signalling that a map camera move finished.
 */
using QuaraVio.Core.EventAggregator;

namespace QuaraVio.NitroChimpWTCore.Events
{
	public class MapCameraMoveFinishedEvent : CompositeUnityBaseEvent {}
}
