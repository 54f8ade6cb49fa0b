/*
 * Completes when the global count for trickType reaches amount. Evaluate copies the count into
 * Progress each call.
 */
using System;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Model;
using JetBrains.Annotations;
using UnityEngine;

public class StuntsMission : Mission 
{
    public TrickType trickType;
    private GlobalPlayerStats playerStats;
    
    /// <summary>
    /// Resolves GlobalPlayerStats lazily and caches it once resolved. Until then the getter retries
    /// on each access and returns null.
    /// </summary>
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
        Progress = PlayerStats.GetGlobalTrickCount(trickType);
        return Progress >= amount;
    }
    #endregion Evaluation
}
