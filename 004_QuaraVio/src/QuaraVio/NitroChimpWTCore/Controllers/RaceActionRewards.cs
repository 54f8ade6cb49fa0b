namespace QuaraVio.NitroChimpWTCore.Controllers
{
    /// <summary>
    /// The points and the turbo time (seconds added to a vehicle's TurboTimer) that race actions
    /// award: pickups, hit props and knocked-out racers. The points match the POINTS_TO_AWARD
    /// constants of the triggers and views that award them.
    /// </summary>
    public static class RaceActionRewards
    {
        /// <summary>
        /// Points for a coin pickup (also the number of point particles the coin emits).
        /// </summary>
        public const int CoinPickupPoints = 1;

        /// <summary>
        /// Turbo added for each coin, on top of the coin's own extra boost.
        /// </summary>
        public const float CoinPickupBoost = 0.1f;

        /// <summary>
        /// Points for a boost pickup of less than a second.
        /// </summary>
        public const int BoostPickupPoints = 1;

        /// <summary>
        /// Points for each second of a boost pickup of a second or more, so the award rises
        /// evenly from BoostPickupPoints.
        /// </summary>
        public const float PointsMultiplier = 1f;

        /// <summary>
        /// Points for picking up a surprise (item) box.
        /// </summary>
        public const int ItemBoxPickupPoints = 10;

        /// <summary>
        /// Turbo added for picking up a surprise (item) box.
        /// </summary>
        public const float ItemBoxPickupBoost = 0.5f;

        /// <summary>
        /// Points for running into a hittable prop.
        /// </summary>
        public const int HittablePropPoints = 1;

        /// <summary>
        /// Turbo added for running into a hittable prop.
        /// </summary>
        public const float HittablePropBoost = 0.25f;

        /// <summary>
        /// Points for knocking out a racer.
        /// </summary>
        public const int RacerKilledPoints = 30;

        /// <summary>
        /// Turbo added for knocking out a racer.
        /// </summary>
        public const float RacerKilledBoost = 1f;
    }
}
