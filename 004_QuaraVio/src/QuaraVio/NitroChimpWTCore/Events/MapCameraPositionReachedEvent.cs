/*
 * Declares the event signalling the map camera reached its position.
 */
using QuaraVio.Core.EventAggregator;

namespace QuaraVio.NitroChimpWTCore.Events
{
	public class MapCameraPositionReachedEvent : CompositeUnityBaseEvent {}
}
