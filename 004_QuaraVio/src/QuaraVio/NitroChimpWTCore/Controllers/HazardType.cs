using System;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
    /// <summary>
    /// What hitting a hazard does to a vehicle. The values are flags: oil slows the vehicle down,
    /// so Oil carries the SlowDown bit and tests for SlowDown match it too.
    /// </summary>
    [Flags]
    public enum HazardType
    {
        Deadly = 1,
        SlowDown = 2,
        Destructable = 4,
        Oil = 8 | SlowDown
    }
}
