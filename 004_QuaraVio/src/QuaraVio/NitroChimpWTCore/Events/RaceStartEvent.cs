/*
 * Declares the race start event as an aggregator event without payload.
 */
using UnityEngine;
using QuaraVio.Core.EventAggregator;
using QuaraVio.NitroChimpWTCore.Events;

namespace QuaraVio.NitroChimpWTCore.Events
{
	public class RaceStartEvent : CompositeUnityBaseEvent{}
}
