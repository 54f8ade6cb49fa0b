// Stand-in for PlayMaker (HutongGames.PlayMaker): the state machine an FSM component runs. No
// state graph is loaded (those are authored in the editor), so the machine stays in its start
// state (a test may set ActiveState); every event sent to it is recorded in order in
// ReceivedEvents for the tests to read.
using System;
using System.Collections.Generic;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public class FsmState
    {
        public FsmState(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    [Serializable]
    public class Fsm
    {
        List<string> receivedEvents = new List<string>();

        public Fsm()
        {
            Variables = new FsmVariables();
            ActiveState = new FsmState("State 1");
        }

        public FsmVariables Variables { get; private set; }

        public FsmState ActiveState { get; set; }

        public List<string> ReceivedEvents
        {
            get { return receivedEvents; }
        }

        public void SendEvent(string eventName)
        {
            receivedEvents.Add(eventName);
        }
    }
}
