namespace QuaraVio.Core.SubActions
{
    /// <summary>
    /// An action object with a second sub action manager that holds the powerups queued for the
    /// race start.
    /// </summary>
    public interface IActionObjectWithRaceStartPowerupManager
    {
        ISubActionManager RaceStartPowerupSubActionManager { get; set; }
    }
}
