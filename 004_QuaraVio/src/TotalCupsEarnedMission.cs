/*
 * Completes when the trophies earned in the configured zone reach amount. Progress is overwritten
 * from GlobalPlayerStats on each Evaluate call.
 */
using System;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore.Events;
using JetBrains.Annotations;
using UnityEngine;

public class TotalCupsEarnedMission : Mission {

    /// <summary>
    /// Zone index passed to GetEarnedTrophyCount.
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
        Progress = PlayerStats.GetEarnedTrophyCount(zone);
        return Progress >= amount;
    }
    #endregion Evaluation
}
