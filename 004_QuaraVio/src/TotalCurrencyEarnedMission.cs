/*
 * Completes when total coins or gems earned reach amount. type chooses which total feeds Progress,
 * and GlobalPlayerStats is resolved lazily and cached.
 */
using System;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Model;
using JetBrains.Annotations;
using UnityEngine;

public class TotalCurrencyEarnedMission : Mission 
{
    public CurrencyType type;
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
        // Only SoftCurrency and HardCurrency are handled. Any other type leaves Progress at its
        // previous value, so completion depends on whatever Progress already held.
        switch (type)
        {
            case CurrencyType.SoftCurrency:
                Progress = PlayerStats.TotalCoinsEarned;
                break;
            case CurrencyType.HardCurrency:
                Progress = PlayerStats.TotalGemsEarned;
                break;
        }

        return Progress >= amount;

    }
    #endregion Evaluation
}
