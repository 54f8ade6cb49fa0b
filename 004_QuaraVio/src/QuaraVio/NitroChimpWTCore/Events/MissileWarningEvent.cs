using UnityEngine;
using QuaraVio.Core.EventAggregator;

using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore.Events
{
	/// <summary>
	/// Missile warning.
	/// </summary>
	public class MissileWarningEvent : CompositeUnityBaseEvent<TrackLane> { }
}
