using QuaraVio.Core.EventAggregator;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore
{
	/// <summary>
	/// Fired punch event.
	/// </summary>
	public class FiredPunchEvent : CompositeUnityBaseEvent<Vector3> {}
}
