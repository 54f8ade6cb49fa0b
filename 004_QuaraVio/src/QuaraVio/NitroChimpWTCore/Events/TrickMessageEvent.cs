using QuaraVio.Core.EventAggregator;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore.Events
{
	/// <summary>
	/// Trick message.
	/// </summary>
	public class TrickMessageEvent : CompositeUnityBaseEvent<TrickType>{}
}
