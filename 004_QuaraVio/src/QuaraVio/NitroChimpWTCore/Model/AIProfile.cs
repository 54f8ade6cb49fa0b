using System;

namespace QuaraVio.NitroChimpWTCore.Model
{
    /// <summary>
    /// How an AI rider drives. The factors are chances from 0 to 1 (a data factor of 40 is 0.4):
    /// how often it dodges obstacles, bumps rivals, overtakes, goes for pickups, uses items, leaves
    /// the road, does stunts and flips, and hits the start boost. BoostOverPercentage is the turbo
    /// level above which it boosts.
    /// </summary>
    [Serializable]
    public class AIProfile
    {
        /// <summary>
        /// The difficulty; the same value as AIType.
        /// </summary>
        public AIType aIType;

        public AIType AIType
        {
            get { return aIType; }
            set { aIType = value; }
        }

        public float BoostOverPercentage { get; set; }
        public float FlipMaster { get; set; }
        public float ItemUser { get; set; }
        public float ObsticleDodger { get; set; }
        public float OffRoader { get; set; }
        public float Overtaker { get; set; }
        public float PickupStealer { get; set; }
        public float StartBoostAfinity { get; set; }
        public float StuntMaster { get; set; }
        public float VehicleCrasher { get; set; }

        /// <summary>
        /// Per-trick weights for each place of a stunt chain; null when the rider picks its stunts
        /// at random.
        /// </summary>
        public StuntStats Stunts { get; set; }
    }
}
