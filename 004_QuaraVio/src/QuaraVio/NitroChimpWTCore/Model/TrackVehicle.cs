using System;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Interfaces;

namespace QuaraVio.NitroChimpWTCore.Model
{
    /// <summary>
    /// The race state of one vehicle on the track: its laps, the distance it has run, its place
    /// and its times. The track controller keeps one per vehicle and updates it while racing.
    /// </summary>
    public class TrackVehicle
    {
        /// <summary>
        /// The vehicle this entry follows.
        /// </summary>
        public IVehicleActionObject Vehicle { get; set; }

        /// <summary>
        /// The lap being run, starting at 1.
        /// </summary>
        public int LapCount { get; set; }

        /// <summary>
        /// Set when the vehicle crosses the finish line, so the lap counts once the lap distance
        /// wraps back to the start.
        /// </summary>
        public bool UpdateLapCount { get; set; }

        /// <summary>
        /// Distance along the lap on the last update, and on the update before it.
        /// </summary>
        public float LapDistance { get; set; }
        public float PrevLapDistance { get; set; }

        /// <summary>
        /// Distance run in the whole race: the completed laps plus the distance in this lap.
        /// </summary>
        public float RunningDistance { get; set; }

        /// <summary>
        /// Part of the lap run, from 0 to 1.
        /// </summary>
        public float RunningPercentage { get; set; }

        /// <summary>
        /// Place in the race, starting at 1; 0 until positions are first calculated.
        /// </summary>
        public int RacePosition { get; set; }

        /// <summary>
        /// The time the vehicle finished the race in; DateTime.MinValue while it has not finished.
        /// </summary>
        public DateTime RaceTime { get; set; }

        /// <summary>
        /// The time left on the countdown in a time attack race.
        /// </summary>
        public DateTime RaceCountdownTime { get; set; }

        /// <summary>
        /// The pending respawn of a crashed vehicle; null when none is pending.
        /// </summary>
        public TimeEvent RestoreTimeEvent { get; set; }
    }
}
