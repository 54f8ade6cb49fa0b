namespace QuaraVio.NitroChimpWTCore
{
    /// <summary>
    /// The riding moments an accessory effect can be switched on or off for.
    /// </summary>
    public enum AccessoryEffectTrigger
    {
        Boost,
        Landing,
        MidAir
    }
}
