/*
 * Completes when the global manual boost usage count reaches amount. GlobalPlayerStats is resolved
 * on first successful access and cached.
 */
using System;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore.Events;
using JetBrains.Annotations;
using UnityEngine;

public class TotalManualBoostUsageCountMission : Mission {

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
	/// <summary>
	/// Progress mirrors the stat, so a reset stat lowers Progress as well.
	/// </summary>
	protected override bool Evaluate()
    {
        Progress = PlayerStats.ManualBoostUsageCount;
        return Progress >= amount;
    }
    #endregion Evaluation
}
