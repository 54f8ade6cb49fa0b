/*
 * Completes once items purchased in storeCategory reach amount. Progress is refreshed from the
 * lazily cached GlobalPlayerStats each time Evaluate runs.
 */
using System;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWTCore.Events;
using JetBrains.Annotations;
using UnityEngine;

public class TotalItemsPurchasedMission : Mission 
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
	/// Example: with amount 3, purchase counts of 2 then 3 give false, then true.
	/// </summary>
	protected override bool Evaluate()
    {
        Progress = PlayerStats.GetPurchasedItemsCount(storeCategory);
        return Progress >= amount;
    }
    #endregion Evaluation
}
