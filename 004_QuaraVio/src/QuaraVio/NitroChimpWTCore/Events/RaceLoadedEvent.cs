/*
 * Declares the race loaded event, an aggregator event without payload.
 */
using UnityEngine;
using QuaraVio.Core.EventAggregator;
using QuaraVio.NitroChimpWTCore.Events;

namespace QuaraVio.NitroChimpWTCore.Events
{
	public class RaceLoadedEvent : CompositeUnityBaseEvent{}
}
