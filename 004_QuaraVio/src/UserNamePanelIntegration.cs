using UnityEngine;

/// <summary>
/// The name prompt's panel: brings it in and dismisses it through its FSM, and tells the
/// listeners (the enter-your-name mission) when the prompt has been closed.
/// </summary>
public class UserNamePanelIntegration : MonoBehaviour
{
    public delegate void UserNamePanelHandler();

    /// <summary>
    /// Raised each time the panel is dismissed.
    /// </summary>
    public static event UserNamePanelHandler onClosed;

    public PlayMakerFSM mainFSM;

    public void BringIn()
    {
        if (mainFSM != null)
        {
            // The FSM must be enabled before the event is sent, or the event would not be
            // processed.
            mainFSM.enabled = true;
            mainFSM.SendEvent("BringIn");
        }
    }

    public void Dismiss()
    {
        if (mainFSM != null)
        {
            mainFSM.SendEvent("Dismiss");
        }

        if (onClosed != null)
        {
            onClosed();
        }
    }
}
