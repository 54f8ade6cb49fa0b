using System.Collections.Generic;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore.Interfaces
{
    /// <summary>
    /// Orders the vehicles of a race by the rules of its event type (distance, time, stunt score)
    /// and sets their race positions.
    /// </summary>
    public interface ILapPositionCalculator
    {
        bool IsDisposed { get; }

        void CalculateLapPosition(List<TrackVehicle> vehiclesCache);
    }
}
