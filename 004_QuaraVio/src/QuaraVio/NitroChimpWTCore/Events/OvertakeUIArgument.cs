namespace QuaraVio.NitroChimpWTCore.Events
{
    /// <summary>
    /// What the HUD shows for an overtake link. PlayerAttack and PlayerDefend are the names the
    /// overtake action publishes when the player's link power fires; they are the same values as
    /// the offence and defence starts the HUD handles.
    /// </summary>
    public enum OvertakeUIArgument
    {
        StartLink = 0,
        StopLink,
        StartPlayerOffenceAction,
        StartPlayerDefenseAction,
        StopPlayerAction,
        PlayerAttack = StartPlayerOffenceAction,
        PlayerDefend = StartPlayerDefenseAction
    }
}
