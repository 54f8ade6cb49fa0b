/*
 * Completes once the global consumable usage count reaches amount. Each Evaluate call refreshes
 * Progress from the lazily resolved, cached GlobalPlayerStats service.
 */
using System;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore.Events;
using JetBrains.Annotations;
using UnityEngine;

public class TotalConsumableUsageMission : Mission 
{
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
        Progress = PlayerStats.ConsumableUsageCount;
        return Progress >= amount;
    }
    #endregion Evaluation
}
