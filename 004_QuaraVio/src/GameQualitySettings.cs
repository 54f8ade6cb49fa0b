/// <summary>
/// The quality thresholds the game's effects test the engine's quality level against.
/// </summary>
public static class GameQualitySettings
{
    /// <summary>
    /// Quality level indexes (QualitySettings.GetQualityLevel) from which an option is on.
    /// </summary>
    public enum QualityOptions
    {
        /// <summary>
        /// From GOOD up: the effects of the AI vehicles play as well (the level BoostEffectAction
        /// also requires).
        /// </summary>
        HighQuality = (int)QualityLevels.GOOD
    }
}
