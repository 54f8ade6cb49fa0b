/*
 * Opens and closes a PlayMaker-driven panel, pausing finger gestures while it is shown and setting
 * the Android softkey state to Facebook. The component itself stays disabled, so Update does not
 * poll Escape, except while the softkey controller reports the Facebook state. Escape then calls
 * Dismiss, which reverts the softkey state, tells the FSM to dismiss and unpauses gestures.
 */
using UnityEngine;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore;

public class FBSinginIntegration : MonoBehaviour
{
	public PlayMakerFSM mainFSM;

	// Variables
	private HutongGames.PlayMaker.FsmString messageVariable;
	private HutongGames.PlayMaker.FsmBool canShowMessageVariable;

	private static string messageVariableName = "message";
	private static string canShowMessageVariableName = "canShowMessage";

	private FingerGestureController fingerGestureController;
	/// <summary>
	/// Resolved lazily from the container. While it cannot be resolved this returns null, and
	/// resolution is retried on the next access.
	/// </summary>
	public FingerGestureController FingerGestureController
	{
		get
		{
			if( fingerGestureController == null && C2gs.CanResolve<FingerGestureController>() )
			{
				fingerGestureController = C2gs.Resolve<FingerGestureController>();
			}
			
			return fingerGestureController;
		}
	}
	
	void Start()
	{
		messageVariable = mainFSM.FsmVariables.GetFsmString(messageVariableName);
		canShowMessageVariable = mainFSM.FsmVariables.GetFsmBool(canShowMessageVariableName);

		enabled = false;
		AndroidSoftkeyController.onStateChange += OnBackStateChange;
	}

	public void BringIn()
	{
		AndroidSoftkeyController.State = AndroidSoftkeyController.UIState.Facebook;
		
		if( FingerGestureController != null )
		{
			FingerGestureController.Pause(true);
		}

		mainFSM.enabled = true;
		mainFSM.SendEvent("BringIn");
		Refresh();
	}

	public void Dismiss()
	{
		AndroidSoftkeyController.RevertState();
		mainFSM.SendEvent("Dismiss");

		if( FingerGestureController != null )
		{
			FingerGestureController.Unpause();
		}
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

	void OnDestroy()
	{
		// onStateChange is a static event, so the handler must be removed here or the destroyed
		// component would stay referenced by it.
		AndroidSoftkeyController.onStateChange -= OnBackStateChange;
	}
	
	void OnBackStateChange (AndroidSoftkeyController.UIState state)
	{
		enabled = state == AndroidSoftkeyController.UIState.Facebook;
	}

	void Update ()
	{
        if ( Input.GetKeyDown(KeyCode.Escape) )
        {
            Dismiss();
        }
    }
}
