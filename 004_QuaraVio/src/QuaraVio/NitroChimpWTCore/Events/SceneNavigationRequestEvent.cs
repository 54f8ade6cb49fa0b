using QuaraVio.Core.EventAggregator;

namespace QuaraVio.NitroChimpWTCore.Events
{
	/// <summary>
	/// Scene navigation request event.
	/// </summary>
	public class SceneNavigationRequestEvent : CompositeUnityBaseEvent<int> {}
}
