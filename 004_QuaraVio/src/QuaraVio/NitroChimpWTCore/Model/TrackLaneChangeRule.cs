using System;
using System.Collections.Generic;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Interfaces;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Model
{
    /// <summary>
    /// A rule of a lane switcher on the track: which vehicles crossing it are moved to which lane.
    /// The lanes are the vehicle's lanes on the loaded track, by index. The rule can be limited to
    /// the player or to the AI riders, and to vehicles riding one lane (sourceLaneIndex; -1 for
    /// any lane).
    /// </summary>
    [Serializable]
    public class TrackLaneChangeRule
    {
        /// <summary>
        /// The lane the vehicles are moved to.
        /// </summary>
        public int targetLaneIndex;

        /// <summary>
        /// The lane the vehicles must ride for the rule to apply; -1 for any lane.
        /// </summary>
        public int sourceLaneIndex = -1;

        public bool applyToPlayer = true;

        public bool applyToAI = true;

        /// <summary>
        /// The lane the last accepted vehicle is moved to: targetLaneIndex kept within the lanes
        /// of the track.
        /// </summary>
        public int ActualTargetLaneIndex { get; private set; }

        /// <summary>
        /// True when the rule applies to the vehicle: it is one the rule is for, it rides the
        /// source lane (when one is set), and it is not already on the target lane. Sets
        /// ActualTargetLaneIndex. False without a track or lanes.
        /// </summary>
        public bool EvaluateRule(IVehicleActionObject vehicle)
        {
            bool result = false;

            if (vehicle != null && (vehicle.IsPlayer ? applyToPlayer : applyToAI) && Quavarel.CanResolve<ITrackController>())
            {
                ITrackController trackController = Quavarel.Resolve<ITrackController>();
                List<TrackLane> lanes = trackController != null && !trackController.IsDisposed ? trackController.GetLanesVehicle(vehicle) : null;

                if (lanes != null && lanes.Count > 0)
                {
                    int currentLaneIndex = vehicle.CurrentLane != null ? lanes.IndexOf(vehicle.CurrentLane) : -1;
                    ActualTargetLaneIndex = Mathf.Clamp(targetLaneIndex, 0, lanes.Count - 1);

                    result = (sourceLaneIndex < 0 || currentLaneIndex == sourceLaneIndex) && currentLaneIndex != ActualTargetLaneIndex;
                }
            }

            return result;
        }
    }
}
