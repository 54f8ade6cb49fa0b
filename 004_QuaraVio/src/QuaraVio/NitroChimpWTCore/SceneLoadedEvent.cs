using UnityEngine;
using QuaraVio.Core.EventAggregator;
namespace QuaraVio.NitroChimpWTCore
{
	/// <summary>
	/// Scene loaded event.
	/// </summary>
	public class SceneLoadedEvent : CompositeUnityBaseEvent<int> {}
}
