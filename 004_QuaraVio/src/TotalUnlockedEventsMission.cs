/*
 * Completes when the number of unlocked events in the configured zone reaches amount. Progress is
 * re-read from the lazily cached GlobalPlayerStats on each Evaluate.
 */
using System;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore.Events;
using JetBrains.Annotations;
using UnityEngine;

public class TotalUnlockedEventsMission : Mission 
{
    /// <summary>
    /// Zone index passed to GetUnlockedEventsCount.
    /// </summary>
    public int zone;
    private GlobalPlayerStats playerStats;
    
    private GlobalPlayerStats PlayerStats
    {
        get
        {
            if (playerStats == null && Quavarel.CanResolve<GlobalPlayerStats>())
            {
                playerStats = Quavarel.Resolve<GlobalPlayerStats>();
            }
            return playerStats;
        }
    }

    #region Evaluation
	protected override bool Evaluate()
    {
        Progress = PlayerStats.GetUnlockedEventsCount(zone);
        // Completes once the unlocked count reaches amount, even if more events were unlocked
        // before evaluation.
        return Progress >= amount;
    }
    #endregion Evaluation
}
