/*
 * A load-screen sequence that forwards start and dismiss to a PlayMaker state machine by event
 * name, without sending the base completion events itself.
 */
using UnityEngine;

public class HowToPlayLoadScreenSequence : LoadScreenSequence
{
    public PlayMakerFSM mainFSM;

    void Start()
    {
        InitLoadScreen();
    }

    void InitLoadScreen()
    {

    }

    public override void StartLoadScreenSequence()
    {
        mainFSM.SendEvent("StartLoadScreenSequence");
    }

    public override void DismissLoadScreenSequence()
    {
        mainFSM.SendEvent("DismissLoadScreenSequence");
    }
}
