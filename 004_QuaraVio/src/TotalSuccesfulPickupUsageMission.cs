/*
 * Completes when successful uses of pickupType reach amount. It reads the success-only counter
 * from GlobalPlayerStats, unlike TotalPickupUsageMission's all-uses counter.
 */
using System;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Model;
using JetBrains.Annotations;
using UnityEngine;

public class TotalSuccesfulPickupUsageMission : Mission {
    public PickupEffectType pickupType;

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
	/// Progress tracks successful uses only. Example: with amount 2, ten uses with one success
	/// return false.
	/// </summary>
	protected override bool Evaluate()
    {
        Progress = PlayerStats.GetPickupSuccesfulUsageByType(pickupType);
        return Progress >= amount;
    }
    #endregion Evaluation
}
