/// <summary>
/// A player profile as a row of the game server's profile table. The profile's parts are kept as
/// JSON text columns (Map, Vehicles, Characters, Resources, ...); the numbers are plain columns.
/// The row is found by UserId.
/// </summary>
public class PlayerProfileTable
{
    public string UserId { get; set; }

    public string FacebookId { get; set; }

    public string Name { get; set; }

    public string DeviceModel { get; set; }

    public string Map { get; set; }

    /// <summary>
    /// JSON list of VehicleProfile.
    /// </summary>
    public string Vehicles { get; set; }

    /// <summary>
    /// JSON list of CharacterProfile.
    /// </summary>
    public string Characters { get; set; }

    public string PlayerStats { get; set; }

    public string SelectedVehicleId { get; set; }

    public string SelectedCharacterId { get; set; }

    public string Resources { get; set; }

    /// <summary>
    /// JSON list of accessory ids.
    /// </summary>
    public string CharacterAccessories { get; set; }

    /// <summary>
    /// JSON list of power-up ids.
    /// </summary>
    public string CharacterPowerUps { get; set; }

    public string Settings { get; set; }

    public string CurrentTournamentId { get; set; }

    public int CurrentTournamentEventIndex { get; set; }

    public string StoreInventory { get; set; }

    /// <summary>
    /// JSON list of RaceEventTrimProfile.
    /// </summary>
    public string RaceEventProfiles { get; set; }

    public string MissionProfiles { get; set; }

    public int DebugEnable { get; set; }

    public int ControlGroup { get; set; }

    public int UserLevel { get; set; }

    public int LastUnlockedZone { get; set; }

    public string UnlockedItems { get; set; }

    public string Tournament { get; set; }

    public string TournamentPro { get; set; }

    public string Achievements { get; set; }

    public string Promotions { get; set; }

    public string TournamentItems { get; set; }
}
