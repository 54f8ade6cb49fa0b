/*
 * Completes once the player's global respawn count reaches amount. Each Evaluate refreshes
 * Progress from the lazily resolved GlobalPlayerStats.
 */
using System;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore.Events;
using JetBrains.Annotations;
using UnityEngine;

public class TotalPlayerRespawnsMission : Mission 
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
	/// <summary>
	/// Example: with amount 5, a respawn count of 4 returns false, and 5 or more returns true.
	/// </summary>
	protected override bool Evaluate()
    {
        Progress = PlayerStats.PlayerRespawnCount;
        return Progress >= amount;
    }
    #endregion Evaluation
}
