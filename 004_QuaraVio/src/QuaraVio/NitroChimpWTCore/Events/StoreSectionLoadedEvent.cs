using QuaraVio.Core.EventAggregator;
namespace QuaraVio.NitroChimpWTCore.Events
{
	/// <summary>
	/// Store section loaded event.
	/// </summary>
	public class StoreSectionLoadedEvent : CompositeUnityBaseEvent<int> {}
}
