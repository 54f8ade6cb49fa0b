using UnityEngine;
using QuaraVio.Core.EventAggregator;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore.Events
{
	/// <summary>
	/// Leaderboard Event.
	/// </summary>
	public class LeaderboardEvent : CompositeUnityBaseEvent<RaceEvent> {}
}
