using QuaraVio.Core.EventAggregator;

namespace QuaraVio.NitroChimpWTCore.Events
{
	/// <summary>
	/// User level up event.
	/// </summary>
	public class UserLevelUpEvent : CompositeUnityBaseEvent { }
}
