/*
 * Base load-screen sequence whose start and dismiss complete at once by sending the matching event
 * to the controller's machine. Subclasses override them and call the Send methods when they
 * finish.
 */
using UnityEngine;

public class LoadScreenSequence : MonoBehaviour
{
    public virtual void StartLoadScreenSequence()
    {
        SendSequenceCompleteEvent();
    }

    public virtual void DismissLoadScreenSequence()
    {
        SendSequenceDismissCompleteEvent();
    }

    public void SendSequenceCompleteEvent()
    {
        // Requires LoadScreenController.Instance to be set.
        LoadScreenController.Instance.mainFSM.SendEvent("LoadScreenSequenceComplete");
    }

    public void SendSequenceDismissCompleteEvent()
    {
        LoadScreenController.Instance.mainFSM.SendEvent("LoadScreenSequenceDismissComplete");
    }
}
