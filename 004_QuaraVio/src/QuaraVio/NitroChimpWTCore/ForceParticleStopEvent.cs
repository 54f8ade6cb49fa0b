/*
 * Declares the forced particle stop event, with no payload type.
 */
using QuaraVio.Core.EventAggregator;

namespace QuaraVio.NitroChimpWTCore
{
	public class ForceParticleStopEvent : CompositeUnityBaseEvent {
	}
}
