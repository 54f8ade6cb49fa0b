namespace QuaraVio.Core.Vehicles.VehicleEngine
{
    /// <summary>
    /// The gears of an engine and the one engaged. Gear 0 is the starting gear: the engine shifts
    /// between gear 1 and the top gear and never shifts down into gear 0.
    /// </summary>
    public class Gearbox
    {
        public Gearbox()
        {
            Gears = new EngineGear[0];
        }

        public EngineGear[] Gears { get; set; }

        public int CurrentGear { get; set; }

        /// <summary>
        /// The engaged gear; null when CurrentGear is outside Gears.
        /// </summary>
        internal EngineGear Gear
        {
            get
            {
                EngineGear gear = null;

                if (Gears != null && CurrentGear >= 0 && CurrentGear < Gears.Length)
                {
                    gear = Gears[CurrentGear];
                }

                return gear;
            }
        }

        /// <summary>
        /// The lowest gear shifting goes down to: 1, or 0 with a single gear.
        /// </summary>
        internal int FirstDrivingGear
        {
            get { return Gears != null && Gears.Length > 1 ? 1 : 0; }
        }
    }
}
