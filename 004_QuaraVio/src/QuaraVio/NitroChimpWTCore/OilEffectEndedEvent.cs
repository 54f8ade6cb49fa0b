using QuaraVio.Core.EventAggregator;

namespace QuaraVio.NitroChimpWTCore
{
	/// <summary>
	/// Oil effect ended event.
	/// </summary>
	public class OilEffectEndedEvent : CompositeUnityBaseEvent {}
}
