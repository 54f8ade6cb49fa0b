/*
 * Defines the race finished event; its payload holds the player's finishing position and the event
 * ID string.
 */
using UnityEngine;
using QuaraVio.Core.EventAggregator;
using QuaraVio.NitroChimpWTCore.Events;

namespace QuaraVio.NitroChimpWTCore.Events
{
	public class RaceFinishedEventArguments
	{
		public int PlayerFinishedPosition { get; set; }
		public string EventID { get; set; }
	}

	/// <summary>
	/// Race finished event.
	/// </summary>
	public class RaceFinishedEvent : CompositeUnityBaseEvent<RaceFinishedEventArguments> {}
}
