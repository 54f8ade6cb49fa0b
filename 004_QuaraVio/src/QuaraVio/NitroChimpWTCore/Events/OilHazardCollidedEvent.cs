using UnityEngine;
using QuaraVio.Core.EventAggregator;
using QuaraVio.NitroChimpWTCore.Events;

namespace QuaraVio.NitroChimpWTCore.Events
{
	/// <summary>
	/// Oil hazard collided event.
	/// </summary>
	public class OilHazardCollidedEvent : CompositeUnityBaseEvent{}
}
