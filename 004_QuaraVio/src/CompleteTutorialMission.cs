/*
 * Completes once the player finishes any race listed on tutorialMapPoint and then arrives at a map
 * point. Placing is ignored. Start defers subscribing and StartMission by a frame. A matching race
 * result swaps the race listener for an arrival listener, and that first arrival sets the flag
 * Evaluate returns.
 */
using System;
using System.Collections;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using UnityEngine;
using QuaraVio.Core;
using QuaraVio.Core.EventAggregator;
using QuaraVio.Core.Map;
using QuaraVio.Core.Map.Events;

public class CompleteTutorialMission : Mission
{    
    public MapPointAsset tutorialMapPoint;
    private bool missionComplete;
    
	// Use this for initialization
	IEnumerator Start () 
    {
        yield return null;
        missionComplete = false;

        Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Subscribe(OnRaceFinished);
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
    }

    /// <summary>
    /// Null entries are skipped. With tutorialMapPoint unset, no result ever qualifies.
    /// </summary>
    private void OnRaceFinished(RaceFinishedEventArguments args)
    {
        if (tutorialMapPoint != null)
        {
            for (int i = 0; i < tutorialMapPoint.raceEvent.Count; ++i)
            {
                RaceEventAsset asset = tutorialMapPoint.raceEvent[i];
                if (asset != null)
                {
                    if (asset.Definition.ProfileId == args.EventID)
                    {
                        Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(OnRaceFinished);
                        Quavarel.EventAggregator.GetEvent<MapPointArrivalEvent>().Subscribe(OnMapPointArrival);
                        return;    
                    }
                }
            }
        }
    }

    /// <summary>
    /// The point argument is ignored.
    /// </summary>
    private void OnMapPointArrival(MapPoint point)
    {    
        missionComplete = true;
        Quavarel.EventAggregator.GetEvent<MapPointArrivalEvent>().Unsubscribe(OnMapPointArrival);
    }
}
