/*
 * Defines the tournament finished event; its payload has the same shape as the race finished one,
 * holding the player's finishing position and an event ID string.
 */
using UnityEngine;
using QuaraVio.Core.EventAggregator;
using QuaraVio.NitroChimpWTCore.Events;

namespace QuaraVio.NitroChimpWTCore.Events
{
	public class TournamentFinishedEventArguments
	{
		public int PlayerFinishedPosition { get; set; }
		public string EventID { get; set; }
	}

	/// <summary>
	/// Tournament finished event.
	/// </summary>
	public class TournamentFinishedEvent : CompositeUnityBaseEvent<TournamentFinishedEventArguments> {}
}
