/*
 * Defines the trick completed event; its payload pairs the TrickType performed with the
 * IVehicleActionObject that performed it.
 */
using UnityEngine;
using QuaraVio.Core.EventAggregator;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore.Interfaces;

namespace QuaraVio.NitroChimpWTCore.Events
{
	public class TrickCompletedEventArguments
	{
		public TrickType CompletedTrick { get; set; }
		public IVehicleActionObject Vehicle { get; set; }
	}
	public class TrickCompletedEvent : CompositeUnityBaseEvent<TrickCompletedEventArguments>{}
}
