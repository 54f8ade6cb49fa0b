/*
 * Controls a PlayMaker pop-up. Start caches the message and ccCap string variables, BringIn shows
 * the pop-up and refreshes it, and Continue or Dismiss send Dismiss. UpdateVariables writes
 * nothing, so Refresh only resends the FSM's Refresh event.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class MotoNerfIntegration : MonoBehaviour
{
    public PlayMakerFSM mainFSM;

    HutongGames.PlayMaker.FsmString messageVariable;

    HutongGames.PlayMaker.FsmString ccDowngradeToVariable;

    string messageVariableName = "message";

    string ccDowngradeToVariableName = "ccCap";

    /// <summary>
    /// The names looked up here must match variables on mainFSM.
    /// </summary>
    void Start()
    {
        messageVariable = mainFSM.FsmVariables.GetFsmString(messageVariableName);

        ccDowngradeToVariable = mainFSM.FsmVariables.GetFsmString(ccDowngradeToVariableName);
    }

    public void BringIn()
    {
        mainFSM.SendEvent("BringIn");
        Refresh();
    }

    public void Dismiss()
    {
        mainFSM.SendEvent("Dismiss");
    }

    [ContextMenu("Refresh")]
    public void Refresh()
    {
        UpdateVariables();
        mainFSM.SendEvent("Refresh");
    }

    void UpdateVariables()
    {

    }

    public void Continue()
    {
        Dismiss();
    }

    void Update()
    {
        
    }
}
