/*
 * Completes when successful start boosts, as counted globally, reach amount. GlobalPlayerStats is
 * resolved lazily and cached after the first success.
 */
using System;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore.Events;
using JetBrains.Annotations;
using UnityEngine;

public class TotalStartBoostSuccessMission : Mission {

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
	/// Progress is replaced with the current stat each call.
	/// </summary>
	protected override bool Evaluate()
    {
        Progress = PlayerStats.StartBoostSuccessCount;
        return Progress >= amount;
    }
    #endregion Evaluation
}
