// Stand-in for PlayMaker's PlayMakerFSM component: holds one state machine (Fsm) with its named
// variables. SendEvent records the event on the machine; BroadcastEvent sends it to every active
// FSM in the scene and records it in BroadcastEvents for the tests to read.
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    static readonly List<string> broadcastEvents = new List<string>();

    Fsm fsm = new Fsm();

    public static List<string> BroadcastEvents
    {
        get { return broadcastEvents; }
    }

    public Fsm Fsm
    {
        get { return fsm; }
    }

    public FsmVariables FsmVariables
    {
        get { return fsm.Variables; }
    }

    public string ActiveStateName
    {
        get { return fsm.ActiveState == null ? string.Empty : fsm.ActiveState.Name; }
    }

    public void SendEvent(string eventName)
    {
        fsm.SendEvent(eventName);
    }

    public static void BroadcastEvent(string eventName)
    {
        broadcastEvents.Add(eventName);
        foreach (PlayMakerFSM target in FindObjectsOfType<PlayMakerFSM>())
        {
            target.SendEvent(eventName);
        }
    }
}
