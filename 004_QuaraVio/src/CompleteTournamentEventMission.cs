/*
 * Tracks a tournament goal: finish the chosen tournament at a good enough placing, then arrive at
 * any map point. Buying an unlock for a point next to it completes it directly. Start waits a
 * frame, clears the flag, subscribes to tournament-finished and unlock-purchase events, then calls
 * StartMission. A qualifying finish replaces the tournament listener with a map-arrival listener,
 * whose first call sets the flag that Evaluate returns. OnDestroy removes all three subscriptions.
 */
using System;
using System.Collections;
using QuaraVio.Core;
using QuaraVio.Core.EventAggregator;
using QuaraVio.Core.Map;
using QuaraVio.Core.Map.Events;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using UnityEngine;
using QuaraVio.ObmeZaWTCore.Controllers;

public class CompleteTournamentEventMission : Mission
 {
    /// <summary>
    /// Its ProfileId is compared with tournament results and neighbours' first race events. It is
    /// read without a null check, so it must be assigned.
    /// </summary>
    public TournamentEventAsset eventToComplete;
    private bool missionComplete;
    /// <summary>
    /// Qualifies when the player's position is &lt;= this. For example, 1 accepts only first place
    /// and 2 accepts first or second.
    /// </summary>
    public int minFinishPosition = 1;
    
	// Use this for initialization
	IEnumerator Start () 
    {
        yield return null;
        missionComplete = false;
        Quavarel.EventAggregator.GetEvent<TournamentFinishedEvent>().Subscribe(OnTournamentFinished);
        Quavarel.EventAggregator.GetEvent<MapPointPurchaseUnlockEvent>().Subscribe(OnPointUnlockPurchaseComplete);
	    StartMission();
	}

    protected override bool Evaluate()
    {
        return missionComplete;
    }

    void OnDestroy()
    {
        Quavarel.EventAggregator.GetEvent<TournamentFinishedEvent>().Unsubscribe(OnTournamentFinished);
        Quavarel.EventAggregator.GetEvent<MapPointArrivalEvent>().Unsubscribe(OnMapPointArrival);
        Quavarel.EventAggregator.GetEvent<MapPointPurchaseUnlockEvent>().Unsubscribe(OnPointUnlockPurchaseComplete);
    }

    /// <summary>
    /// A result for another event or a worse placing is only logged. The listener stays subscribed
    /// for later tournaments.
    /// </summary>
    private void OnTournamentFinished(TournamentFinishedEventArguments args)
    {
        Debug.Log("OnTournamentFinished, finished position = " + args.PlayerFinishedPosition + " min position = " + minFinishPosition);
        if (eventToComplete.Definition.ProfileId == args.EventID)
        {
            if (args.PlayerFinishedPosition <= minFinishPosition)
            {
                // After this switch, later tournament results are ignored, and the next arrival at
                // any map point completes the mission.
                Quavarel.EventAggregator.GetEvent<TournamentFinishedEvent>().Unsubscribe(OnTournamentFinished);
                Quavarel.EventAggregator.GetEvent<MapPointArrivalEvent>().Subscribe(OnMapPointArrival);
            }
        }    
    }

    /// <summary>
    /// The arrival handler unsubscribes itself, so only the first arrival after a qualifying finish
    /// matters.
    /// </summary>
    private void OnMapPointArrival(MapPoint point)
    {        
        missionComplete = true;
        Quavarel.EventAggregator.GetEvent<MapPointArrivalEvent>().Unsubscribe(OnMapPointArrival);
    }

    /// <summary>
    /// Gathers MapPointTouch components from whichever of the purchased point's four neighbours
    /// exist, skipping null links or points.
    /// </summary>
    private void OnPointUnlockPurchaseComplete(MapPointPurchaseUnlockEventParams args)
    {
        MapPointTouch leftPointTouch = null;
        MapPointTouch rightPointTouch = null;
        MapPointTouch upPointTouch = null;
        MapPointTouch downPointTouch = null;

        if (args.Point.left != null && args.Point.left.point != null)
        {
            leftPointTouch = args.Point.left.point.GetComponentInChildren<MapPointTouch>();
        }
        if (args.Point.right != null && args.Point.right.point != null)
        {
            rightPointTouch = args.Point.right.point.GetComponentInChildren<MapPointTouch>();
        }
        if (args.Point.up != null && args.Point.up.point != null)
        {
            upPointTouch = args.Point.up.point.GetComponentInChildren<MapPointTouch>();
        }
        if (args.Point.down != null && args.Point.down.point != null)
        {
            downPointTouch = args.Point.down.point.GetComponentInChildren<MapPointTouch>();
        }

        // The tournament's ProfileId is compared with each neighbour's RaceEvents[0]. A match on
        // any side completes the mission.
        string profileToCheck = eventToComplete.Definition.ProfileId;
        if ((leftPointTouch != null && leftPointTouch.RaceEvents != null && leftPointTouch.RaceEvents.Count > 0 && profileToCheck == leftPointTouch.RaceEvents[0].Definition.ProfileId)
            || (rightPointTouch != null && rightPointTouch.RaceEvents != null && rightPointTouch.RaceEvents.Count > 0 && profileToCheck == rightPointTouch.RaceEvents[0].Definition.ProfileId)
            || (upPointTouch != null && upPointTouch.RaceEvents != null && upPointTouch.RaceEvents.Count > 0 && profileToCheck == upPointTouch.RaceEvents[0].Definition.ProfileId)
            || (downPointTouch != null && downPointTouch.RaceEvents != null && downPointTouch.RaceEvents.Count > 0 && profileToCheck == downPointTouch.RaceEvents[0].Definition.ProfileId))
        {
            missionComplete = true;
            // Stops listening for unlocks and arrivals. The tournament listener remains until it
            // qualifies or the object is destroyed.
            Quavarel.EventAggregator.GetEvent<MapPointPurchaseUnlockEvent>().Unsubscribe(OnPointUnlockPurchaseComplete);
            Quavarel.EventAggregator.GetEvent<MapPointArrivalEvent>().Unsubscribe(OnMapPointArrival);
        }
    }
}
