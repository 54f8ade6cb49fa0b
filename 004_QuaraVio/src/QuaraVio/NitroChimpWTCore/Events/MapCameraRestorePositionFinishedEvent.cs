/*
 * Declares the event signalling that map camera position restoration has finished.
 */
using QuaraVio.Core.EventAggregator;

namespace QuaraVio.NitroChimpWTCore.Events
{
	public class MapCameraRestorePositionFinishedEvent : CompositeUnityBaseEvent {}
}
