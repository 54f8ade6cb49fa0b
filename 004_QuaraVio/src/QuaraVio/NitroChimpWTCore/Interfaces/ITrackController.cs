/*
 * Race-track controller contract exposing the player's vehicle, race clock, track data, config and
 * lane lists. It looks up vehicles by integer id, lanes by vehicle and waypoints by distance
 * percentage.
 */
using System;
using System.Collections.Generic;
using QuaraVio.Core.Util;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore.Interfaces
{
    public interface ITrackController
    {
        /// <summary>
        /// Disposal state is settable from outside the controller.
        /// </summary>
        bool IsDisposed { get; set; }
        bool IsLoop { get; }

        TrackVehicle PlayerTrackVehicle { get; }
        IVehicleActionObject PlayerVehicle { get; set; }
        DateTime RaceTime { get; }
        TimeSpan RaceTimeTimeSpan { get; }
        Track TrackInfo { get; }
        TrackConfig TrackConfig { get; set; }
        List<TrackLaneBase> DistanceLanes { get; set; }

        List<TrackVehicle> TrackVehiclesCache { get; }

        List<TrackLane> GetLanesVehicle(IVehicleActionObject vehicle);
        TrackVehicle GetVehicleByID(int vehicleID);

        SurfaceType CurrentSurface { get; set; }

        WayPoint GetWaypointAtDistancePercent(float distancePercent);
    }
}
