/*
 * A mission that counts as complete once the player has earned at least one cup in the configured
 * tournament event, reading the cup count from the global player stats service.
 */
using QuaraVio.Core;
using QuaraVio.ObmeZaWTCore.Controllers;
using UnityEngine;

public class CompleteTournamentPersistentMission : Mission
{
    public TournamentEventAsset eventToComplete;
    private GlobalPlayerStats playerStats;

    private GlobalPlayerStats PlayerStats
    {
        get
        {
            if (playerStats == null  && C2gs.CanResolve<GlobalPlayerStats> ())
            {
                playerStats = C2gs.Resolve<GlobalPlayerStats> ();
            }
            return playerStats;
        }
    }

    public override float ProgressPercentage
    {
        get
        {
            // Progress is reported as all or nothing: any cup count below 1 shows as 0, and 1 or
            // more shows as 1.
            return Progress < 1 ? 0 : 1;
        }
    }
    
    public virtual string ProgressString
    {
        get
        {
            return string.Empty;
        }
    }
    
    protected override bool Evaluate()
    {
        Progress = PlayerStats.GetRaceEventEarnedCups(eventToComplete.Definition);

        return Progress >= 1f;
    }
}
