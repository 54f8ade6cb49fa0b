/*
 * Completes once the number of owned items in storeCategory reaches amount. Progress is re-read
 * from GlobalPlayerStats at every evaluation.
 */
using System;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWTCore.Events;
using JetBrains.Annotations;
using UnityEngine;

public class TotalItemsOwnedMission : Mission 
{
    public StoreCategory storeCategory;
    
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
	/// Owned count, not purchase count. This differs from TotalItemsPurchasedMission only in the
	/// GlobalPlayerStats call.
	/// </summary>
	protected override bool Evaluate()
    {
        Progress = PlayerStats.GetOwnedItemsCount(storeCategory);
        return Progress >= amount;
    }
    #endregion Evaluation
}
