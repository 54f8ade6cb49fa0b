/*
 * Declares the map reset event as an aggregator event without payload.
 */
using UnityEngine;
using QuaraVio.Core.EventAggregator;

namespace QuaraVio.NitroChimpWTCore.Events
{
	public class ForceMapResetEvent : CompositeUnityBaseEvent {}
}
