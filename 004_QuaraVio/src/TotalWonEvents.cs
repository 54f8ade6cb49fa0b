/*
 * Completes once completed events of eventType reach amount. Evaluate pulls the count from
 * GlobalPlayerStats, which is resolved on first successful access and kept.
 */
using System;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Model;
using JetBrains.Annotations;
using UnityEngine;

public class TotalWonEvents : Mission 
{
    public TrackEventType eventType;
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
        // Counts completed events of the chosen type.
        Progress = PlayerStats.GetCompletedEventsByType(eventType);
        return Progress >= amount;
    }
    #endregion Evaluation
}
