using QuaraVio.Core.EventAggregator;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Events
{
	/// <summary>
	/// Publish transform event.
	/// </summary>
	public class PublishTransformEvent : CompositeUnityBaseEvent<Vector3> {}
}
