/*
 * Completes when usages of the configured pickup type reach amount. This counts every use, where
 * TotalSuccesfulPickupUsageMission counts only successful ones.
 */
using System;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Model;
using JetBrains.Annotations;
using UnityEngine;

public class TotalPickupUsageMission : Mission 
{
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
	/// Progress is recomputed from GlobalPlayerStats on every call rather than accumulated here.
	/// </summary>
	protected override bool Evaluate()
    {
        Progress = PlayerStats.GetPickupUsageByType(pickupType);
        return Progress >= amount;
    }
    #endregion Evaluation
}
