/*
 * Defines the main lane switch event, whose payload names the target TrackLane.
 */
using UnityEngine;
using QuaraVio.Core.EventAggregator;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore.Events
{
	public class LaneMainSwitchEventArguments
	{
		public TrackLane TargetTrackLane { get; set; }
	}

	public class LaneMainSwitchEvent : CompositeUnityBaseEvent<LaneMainSwitchEventArguments>{}
}
