/*
 * Asset holding one map point's zone and event numbers, race events and tournament event; its
 * context-menu command copies all four from MapPointTouch's current static values.
 */
using UnityEngine;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore.Controllers;
using System.Collections.Generic;
using QuaraVio.ObmeZaWTCore.Controllers;

public class MapPointAsset : ScriptableObject
{
    public int zoneNumber;
    public int eventNumber;
    public List<RaceEventAsset> raceEvent;
    public TournamentEventAsset tournamentEvent;

    [ContextMenu("Paste point config")]
    void PastePointInfo()
    {
        zoneNumber = MapPointTouch.CurrentZoneNumber;
        eventNumber = MapPointTouch.CurrentEventNumber;    
        raceEvent = MapPointTouch.RaceEventList;
        tournamentEvent = MapPointTouch.TournamentEvent;
    }
}
