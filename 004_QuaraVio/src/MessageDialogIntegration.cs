/*
 * Mirrors a DialogView's texts and button flags into PlayMaker FSM variables so the FSM can draw
 * the dialog. Start binds the variables by name and disables the component. BringIn enables the
 * FSM, sends "BringIn", pushes the current view values with a "Refresh" event and claims the
 * StandardDialog softkey state. While that state holds, Escape reverts it, dismisses the FSM and
 * cancels the view's dialog.
 */
using System;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.UI;
using HutongGames.PlayMaker;
using UnityEngine;

public class MessageDialogIntegration : MonoBehaviour
{
	
	
	#region Inspector variables
	
    public PlayMakerFSM mainFSM;
	
    public DialogView dialogView;

    #endregion
	
	#region Private variables
	private const string dialogTitleVariableName = "MessageTitle";
	private const string dialogTextVariableName = "MessageText";
	
	private const string soloOKVariableName = "IsSoloOK";
	private const string soloCancelVariableName = "IsSoloCancel";
	private const string okButtonVariableName = "OkButton";
	private const string cancelButtonVariableName = "CancelButton";
	private const string okButtonLabelVariableName = "OkLabelText";
	private const string cancelButtonLabelVariableName = "CancelLabelText";
    private const string enableTitleBannerVariableName = "EnableBanner";
	
	
    private FsmString dialogTitleVariable;
    private FsmString dialogTextVariable;
    private FsmString okButtonLabelVariable;
	private FsmString cancelButtonLabelVariable;
	
    private FsmBool soloOKVariable;
    private FsmBool soloCancelVariable;
    private FsmBool okButtonVariable;
    private FsmBool cancelButtonVariable;
	private FsmBool enableTitleBannerVariable;
	
	#endregion

	#region Mono methods
	
	void Start ()
	{
        dialogTitleVariable = mainFSM.FsmVariables.GetFsmString(dialogTitleVariableName);
        dialogTextVariable = mainFSM.FsmVariables.GetFsmString(dialogTextVariableName);
        okButtonLabelVariable = mainFSM.FsmVariables.GetFsmString(okButtonLabelVariableName);
        cancelButtonLabelVariable = mainFSM.FsmVariables.GetFsmString(cancelButtonLabelVariableName);
        soloOKVariable = mainFSM.FsmVariables.GetFsmBool(soloOKVariableName);
        soloCancelVariable = mainFSM.FsmVariables.GetFsmBool(soloCancelVariableName);
        okButtonVariable = mainFSM.FsmVariables.GetFsmBool(okButtonVariableName);
        cancelButtonVariable = mainFSM.FsmVariables.GetFsmBool(cancelButtonVariableName);
		enableTitleBannerVariable = mainFSM.FsmVariables.GetFsmBool(enableTitleBannerVariableName);

		// Disabled so Update ignores Escape until OnBackStateChange sees StandardDialog.
		enabled = false;
		AndroidSoftkeyController.onStateChange += OnBackStateChange;
	}

	#endregion
	
	#region Public methods
	
	public void BringIn()
	{
		mainFSM.enabled = true;
        mainFSM.SendEvent("BringIn");
		// Refresh runs after BringIn, so the FSM gets a second event, "Refresh", carrying the
		// copied values.
		Refresh();

		AndroidSoftkeyController.State = AndroidSoftkeyController.UIState.StandardDialog;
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
	
	#endregion
	
	
	#region Private methods
	
	private void UpdateVariables()
	{
		dialogTitleVariable.Value = dialogView.TitleLabel;
		dialogTextVariable.Value = dialogView.DialogLabel;
		okButtonVariable.Value = dialogView.OkButton;
		cancelButtonVariable.Value = dialogView.CancelButton;
		okButtonLabelVariable.Value = dialogView.OkLabel;
		cancelButtonLabelVariable.Value = dialogView.CancelLabel;

        // The title banner is shown only when the title is non-empty.
        if (String.IsNullOrEmpty(dialogView.TitleLabel))
        {
            enableTitleBannerVariable.Value = false;
        }
        else
        {
            enableTitleBannerVariable.Value = true;
        }

		// In one-button mode OK takes priority: with OkButton and CancelButton both true, only the
		// solo OK flag ends up set, and with neither set no solo flag is on.
		if (dialogView.JustOneButton)
		{
			soloOKVariable.Value = false;
			soloCancelVariable.Value = false;
			if (dialogView.OkButton)
			{
				soloOKVariable.Value = true;
			}
			else if (dialogView.CancelButton)
			{
				soloCancelVariable.Value = true;
			}
			
			// This overwrites the values assigned above. In one-button mode both solo flags are
			// cleared first, so only the chosen one is set.
			okButtonVariable.Value = false;
			cancelButtonVariable.Value = false;
		}
		else
		{
			// Two-button mode mirrors the view's buttons directly and turns both solo flags off.
			okButtonVariable.Value = dialogView.OkButton;
			cancelButtonVariable.Value = dialogView.CancelButton;
			soloOKVariable.Value = false;
			soloCancelVariable.Value = false;
		}
	}

	void OnBackStateChange(AndroidSoftkeyController.UIState state) {
		enabled = state == AndroidSoftkeyController.UIState.StandardDialog;
	}
	
	void OnDestroy()
    {
		AndroidSoftkeyController.onStateChange -= OnBackStateChange;
    }
	
	private void Update () {
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// The state is reverted first, which may switch this component off through
			// OnBackStateChange, but the dialog is still dismissed and cancelled in this same
			// frame.
			AndroidSoftkeyController.RevertState();
			Dismiss();
			
			if (dialogView != null)
			{
				dialogView.CancelDialog();
			}
		}
	}
	
	#endregion
}
