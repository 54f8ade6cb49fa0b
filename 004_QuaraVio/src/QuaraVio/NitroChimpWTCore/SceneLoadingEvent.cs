using QuaraVio.Core.EventAggregator;
namespace QuaraVio.NitroChimpWTCore
{
	/// <summary>
	/// Scene loading begin event.
	/// </summary>
	public class SceneLoadingEvent : CompositeUnityBaseEvent<int> {}
}
