using System;

namespace QuaraVio.NitroChimpWTCore.Controllers.QualityLevelSettings
{
    /// <summary>
    /// Optional visual elements that the quality settings turn on; All turns on every element.
    /// </summary>
    [Flags]
    public enum QualityElements
    {
        UseShieldParticles = 1,
        All = ~0
    }
}
