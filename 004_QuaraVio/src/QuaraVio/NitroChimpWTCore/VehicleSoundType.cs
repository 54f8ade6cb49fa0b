namespace QuaraVio.NitroChimpWTCore
{
    /// <summary>
    /// What a vehicle sound controller plays: the engine sound that follows acceleration, or the
    /// crash sound that stays audible while the engine is muted.
    /// </summary>
    public enum VehicleSoundType
    {
        VehicleAcceleration = 0,
        VehicleCrash
    }
}
