using System;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Model
{
    /// <summary>
    /// The riding parameters of a bike: its gears, from first to top gear. The bike fills them
    /// from its engine settings when its parts are loaded.
    /// </summary>
    [Serializable]
    public class BikeParams
    {
        [SerializeField]
        private VehicleGear[] gears = new VehicleGear[0];

        public VehicleGear[] Gears
        {
            get { return gears; }
            set { gears = value; }
        }
    }
}
