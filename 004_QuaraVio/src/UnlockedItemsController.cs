/// <summary>
/// Carries a level-up from the race results to the map, where the unlocked items panel is
/// brought in instead of the map HUD.
/// </summary>
public static class UnlockedItemsController
{
    public static bool leveledUp;
}
