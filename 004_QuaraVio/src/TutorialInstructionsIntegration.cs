using System;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Model;
using TMPro;
using UnityEngine;

/// <summary>
/// The tutorial's instruction panel. The tutorial flow asks it for the next instruction of a stage
/// or for an instruction by code; the text comes from the localisation sheet. Dismissing the panel
/// hands the decision to the tutorial flow, which resumes the race or keeps the panel up for the
/// next instruction.
/// </summary>
public class TutorialInstructionsIntegration : MonoBehaviour
{
    [Serializable]
    public class StageInstructions
    {
        public TutorialStageType stage;

        /// <summary>
        /// Localisation keys of the stage's instructions, by instruction index.
        /// </summary>
        public string[] localizationKeys;
    }

    public PlayMakerFSM mainFSM;

    [SerializeField]
    private TextMeshProUGUI instructionLabel;

    [SerializeField]
    private string localizationSheet = "Tutorial";

    [SerializeField]
    private StageInstructions[] stageInstructions;

    /// <summary>
    /// Localisation keys of the instructions shown on demand, by instruction type code.
    /// </summary>
    [SerializeField]
    private string[] onDemandLocalizationKeys;

    private TutorialFlowController tutorialFlowController;

    /// <summary>
    /// Code of the instruction on show (the stage's instruction index, or the on-demand code).
    /// </summary>
    public int CurrentInstructionType { get; set; }

    public bool IsShowing { get; private set; }

    public TutorialFlowController TutorialFlowController
    {
        get
        {
            if (tutorialFlowController == null && Quavarel.CanResolve<TutorialFlowController>())
            {
                tutorialFlowController = Quavarel.Resolve<TutorialFlowController>();
            }

            return tutorialFlowController;
        }
    }

    /// <summary>
    /// Shows the stage's instruction at instructionIndex; bringIn brings the panel in, otherwise
    /// the open panel only changes its text.
    /// </summary>
    public void EnableNextInstruction(TutorialStageType stage, int instructionIndex, bool bringIn)
    {
        CurrentInstructionType = instructionIndex;
        ShowInstruction(GetStageKey(stage, instructionIndex), bringIn);
    }

    /// <summary>
    /// Shows the instruction with the given type code; bringIn as in EnableNextInstruction.
    /// </summary>
    public void EnableInstructionOnDemand(int instructionTypeCode, bool bringIn)
    {
        CurrentInstructionType = instructionTypeCode;

        string key = null;

        if (onDemandLocalizationKeys != null && instructionTypeCode >= 0 && instructionTypeCode < onDemandLocalizationKeys.Length)
        {
            key = onDemandLocalizationKeys[instructionTypeCode];
        }

        ShowInstruction(key, bringIn);
    }

    /// <summary>
    /// The panel's button: the tutorial flow decides whether the panel closes.
    /// </summary>
    public void DismissInstruction()
    {
        if (TutorialFlowController != null)
        {
            TutorialFlowController.OnGameUnpause(OnDismissDecided, CurrentInstructionType);
        }
        else
        {
            HidePanel();
        }
    }

    private void Awake()
    {
        Quavarel.RegisterSingleton<TutorialInstructionsIntegration>(this);
    }

    private void OnDestroy()
    {
        tutorialFlowController = null;
        Quavarel.UnregisterSingleton<TutorialInstructionsIntegration>();
    }

    private void OnDismissDecided(bool dismissPanel)
    {
        if (dismissPanel)
        {
            HidePanel();
        }
    }

    private string GetStageKey(TutorialStageType stage, int instructionIndex)
    {
        if (stageInstructions != null)
        {
            for (int i = 0; i < stageInstructions.Length; i++)
            {
                StageInstructions entry = stageInstructions[i];

                if (entry != null && entry.stage == stage && entry.localizationKeys != null
                    && instructionIndex >= 0 && instructionIndex < entry.localizationKeys.Length)
                {
                    return entry.localizationKeys[instructionIndex];
                }
            }
        }

        return null;
    }

    private void ShowInstruction(string localizationKey, bool bringIn)
    {
        if (instructionLabel != null)
        {
            instructionLabel.text = string.IsNullOrEmpty(localizationKey) ? string.Empty : Quavarel.Language.Get(localizationKey, localizationSheet);
        }

        if (mainFSM != null)
        {
            mainFSM.enabled = true;
            mainFSM.SendEvent(bringIn || !IsShowing ? "BringIn" : "Refresh");
        }

        IsShowing = true;
    }

    private void HidePanel()
    {
        IsShowing = false;

        if (mainFSM != null)
        {
            mainFSM.SendEvent("Dismiss");
        }
    }
}
