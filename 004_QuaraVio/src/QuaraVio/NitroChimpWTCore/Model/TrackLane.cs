using System;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Model
{
    /// <summary>
    /// A lane the vehicles ride on. Besides its spline and width it says where it sits on the
    /// track: the upper and lower limit lanes are the outermost ones, offroad lanes slow the
    /// vehicles down, a destruction timer makes staying in a limit lane a crash, and gutter lanes
    /// are the two edges of the lane itself.
    /// </summary>
    [Serializable]
    public class TrackLane : TrackLaneBase
    {
        [SerializeField]
        private bool isUpperLimit;

        [SerializeField]
        private bool isLowerLimit;

        [SerializeField]
        private bool isUpperOffroad;

        [SerializeField]
        private bool isLowerOffroad;

        [SerializeField]
        private bool hasDestructionTimer;

        [SerializeField]
        private bool hasGutterLanes;

        /// <summary>
        /// The outermost lane on the LaneUp side; a vehicle cannot move further up from it.
        /// </summary>
        public bool IsUpperLimit
        {
            get { return isUpperLimit; }
            set { isUpperLimit = value; }
        }

        /// <summary>
        /// The outermost lane on the LaneDown side.
        /// </summary>
        public bool IsLowerLimit
        {
            get { return isLowerLimit; }
            set { isLowerLimit = value; }
        }

        /// <summary>
        /// An offroad lane on the LaneUp side.
        /// </summary>
        public bool IsUpperOffroad
        {
            get { return isUpperOffroad; }
            set { isUpperOffroad = value; }
        }

        /// <summary>
        /// An offroad lane on the LaneDown side.
        /// </summary>
        public bool IsLowerOffroad
        {
            get { return isLowerOffroad; }
            set { isLowerOffroad = value; }
        }

        /// <summary>
        /// Staying in this limit lane crashes the vehicle after a while.
        /// </summary>
        public bool HasDestructionTimer
        {
            get { return hasDestructionTimer; }
            set { hasDestructionTimer = value; }
        }

        /// <summary>
        /// The lane edges, at a full radius from the centre, are gutters.
        /// </summary>
        public bool HasGutterLanes
        {
            get { return hasGutterLanes; }
            set { hasGutterLanes = value; }
        }
    }
}
