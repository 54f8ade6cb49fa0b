using QuaraVio.Core.Interfaces;
using QuaraVio.Core.SubActions;
using QuaraVio.Core.Util;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Interfaces
{
    /// <summary>
    /// An action object that moves along the track: its transform, its action processor and sub
    /// action manager, its speeds and where it is on the track lanes.
    /// </summary>
    public interface IActionObjectMovement : IBasicTransformEntity, IActionObjectWithSubActionManager
    {
        /// <summary>
        /// The speed the movement actions work with.
        /// </summary>
        float CurrentSpeed { get; set; }

        /// <summary>
        /// The measured speed of the object, read only.
        /// </summary>
        float RealCurrentSpeed { get; }

        /// <summary>
        /// Sideways speed in the object's own space; positive is along its right axis.
        /// </summary>
        float CurrentLateralSpeed { get; set; }

        /// <summary>
        /// How fast the object changes lanes.
        /// </summary>
        float TurnSpeed { get; }

        Vector3 SteeringDirection { get; set; }

        float LaneRotationAngles { get; set; }

        /// <summary>
        /// The lane the object rides on, and its offset from the lane centre.
        /// </summary>
        TrackLane CurrentLane { get; set; }
        Vector3 CurrentLaneOffset { get; set; }

        /// <summary>
        /// The last point found on the lane the object follows.
        /// </summary>
        WayPoint LastWayPoint { get; set; }

        /// <summary>
        /// The last point found on the distance lanes; the race positions are measured from it.
        /// </summary>
        WayPoint LastCheckPoint { get; set; }
    }
}
