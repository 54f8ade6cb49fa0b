/*
 * Tracks a two-step goal: finish a chosen race event at a good enough placing, then arrive at any
 * map point. Buying an unlock for a point next to the one that holds the event completes it at
 * once. Start waits a frame, clears the flag and subscribes to race-finished and unlock-purchase
 * events before calling StartMission. A qualifying finish swaps the race listener for a
 * map-arrival listener, and an arrival sets the flag that Evaluate reports. OnDestroy unsubscribes
 * all three handlers so none outlives the component.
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

public class CompleteRaceEventMission : Mission 
{
    /// <summary>
    /// Its ProfileId is matched against race results and against neighbouring points' events.
    /// OnRaceFinished and OnPointUnlockPurchaseComplete read it with no null check, so it must be
    /// assigned.
    /// </summary>
    public RaceEventAsset eventToComplete;
    /// <summary>
    /// Optional. When set, a qualifying finish in any non-null race event listed on this point also
    /// counts.
    /// </summary>
    public MapPointAsset anyEventInMapPoint;
    private bool missionComplete;
    /// <summary>
    /// Worst placing that still qualifies, since the check is position &lt;= this. With 1, only a
    /// win counts; with 3, positions 1 to 3 count.
    /// </summary>
    public int minFinishPosition = 1;
    
	// Use this for initialization
	IEnumerator Start () 
    {
        // Defers clearing the flag, subscribing and StartMission by one frame.
        yield return null;
        missionComplete = false;
        Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Subscribe(OnRaceFinished);
        Quavarel.EventAggregator.GetEvent<MapPointPurchaseUnlockEvent>().Subscribe(OnPointUnlockPurchaseComplete);
	    StartMission();
	}

    protected override bool Evaluate()
    {
        return missionComplete;
    }

    void OnDestroy()
    {
        Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(OnRaceFinished);
        Quavarel.EventAggregator.GetEvent<MapPointArrivalEvent>().Unsubscribe(OnMapPointArrival);
        Quavarel.EventAggregator.GetEvent<MapPointPurchaseUnlockEvent>().Unsubscribe(OnPointUnlockPurchaseComplete);
    }

    /// <summary>
    /// Checks anyEventInMapPoint's events first and returns early on a qualifying match. Otherwise
    /// it falls through to eventToComplete. Example: with minFinishPosition 2, finishing 3rd in a
    /// listed event changes nothing, and finishing 2nd switches listeners.
    /// </summary>
    private void OnRaceFinished(RaceFinishedEventArguments args)
    {
        if (anyEventInMapPoint != null)
        {
            for (int i = 0; i < anyEventInMapPoint.raceEvent.Count; ++i)
            {
                RaceEventAsset asset = anyEventInMapPoint.raceEvent[i];
                if (asset != null)
                {
                    if (asset.Definition.ProfileId == args.EventID)
                    {
                        if (args.PlayerFinishedPosition <= minFinishPosition)
                        {
                            // Removing the race listener first means later results are ignored.
                            // The mission now waits only for the next map-point arrival.
                            Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(OnRaceFinished);
                            Quavarel.EventAggregator.GetEvent<MapPointArrivalEvent>().Subscribe(OnMapPointArrival);
                            return;    
                        }
                    }
                }
            }
        }

        if (eventToComplete.Definition.ProfileId == args.EventID)
        {
            if (args.PlayerFinishedPosition <= minFinishPosition)
            {
                Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(OnRaceFinished);
                Quavarel.EventAggregator.GetEvent<MapPointArrivalEvent>().Subscribe(OnMapPointArrival);
            }
        }    
    }

    /// <summary>
    /// Any arrival completes the mission. The point argument is not inspected.
    /// </summary>
    private void OnMapPointArrival(MapPoint point)
    {    
        missionComplete = true;
        Quavarel.EventAggregator.GetEvent<MapPointArrivalEvent>().Unsubscribe(OnMapPointArrival);
    }

    /// <summary>
    /// Looks up a MapPointTouch under each of the purchased point's four neighbours. A side is
    /// skipped when its link or its point is null.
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

        // Only the first race event on each neighbour is compared. A match completes the mission
        // without needing the race or the arrival.
        string profileToCheck = eventToComplete.Definition.ProfileId;
        if ((leftPointTouch != null && leftPointTouch.RaceEvents != null && leftPointTouch.RaceEvents.Count > 0 && profileToCheck == leftPointTouch.RaceEvents[0].Definition.ProfileId)
            || (rightPointTouch != null && rightPointTouch.RaceEvents != null && rightPointTouch.RaceEvents.Count > 0 && profileToCheck == rightPointTouch.RaceEvents[0].Definition.ProfileId)
            || (upPointTouch != null && upPointTouch.RaceEvents != null && upPointTouch.RaceEvents.Count > 0 && profileToCheck == upPointTouch.RaceEvents[0].Definition.ProfileId)
            || (downPointTouch != null && downPointTouch.RaceEvents != null && downPointTouch.RaceEvents.Count > 0 && profileToCheck == downPointTouch.RaceEvents[0].Definition.ProfileId))
        {
            missionComplete = true;
            // Drops the unlock listener and any pending arrival listener. The race listener stays
            // until a qualifying finish or OnDestroy.
            Quavarel.EventAggregator.GetEvent<MapPointPurchaseUnlockEvent>().Unsubscribe(OnPointUnlockPurchaseComplete);
            Quavarel.EventAggregator.GetEvent<MapPointArrivalEvent>().Unsubscribe(OnMapPointArrival);
        }
    }
}
