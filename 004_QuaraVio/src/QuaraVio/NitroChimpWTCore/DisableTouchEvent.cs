/*
 * Declares the touch-disabling event, whose payload is a single bool flag.
 */
using QuaraVio.Core.EventAggregator;

namespace QuaraVio.NitroChimpWTCore
{
	public class DisableTouchEvent : CompositeUnityBaseEvent<bool> {}
}
