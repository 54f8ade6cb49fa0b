using UnityEngine;
using QuaraVio.Core.EventAggregator;

namespace QuaraVio.NitroChimpWTCore.Events
{
	/// <summary>
	/// Missile explode event.
	/// </summary>
	public class MissileExplodeEvent : CompositeUnityBaseEvent
	{

	}
}
