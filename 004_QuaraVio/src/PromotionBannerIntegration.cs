/*
 * Links a promotion banner to its FSM. It broadcasts an event to open the promotions panel and
 * copies the store's tutorial-mode flag into the FSM.
 */
using QuaraVio.Core;
using HutongGames.PlayMaker;
using UnityEngine;

public class PromotionBannerIntegration : MonoBehaviour
{
    #region public fields
    public PlayMakerFSM mainFSM;
    #endregion

    #region cachedVariables
    private FsmBool tutorialModeVariable;
    #endregion

    #region unity methods
    void Start()
    {
        tutorialModeVariable = mainFSM.FsmVariables.GetFsmBool(tutorialModeVariableName);
    }
    #endregion

    #region public methods
    public void ShowPromotionsPanel()
    {
        PlayMakerFSM.BroadcastEvent("ShowPromotionsPanel");
    }

    /// <summary>
    /// Uses the variable fetched in Start, so it needs Start to have run.
    /// </summary>
    public void UpdateTutorialFlowFlags()
    {
        tutorialModeVariable.Value = PersistentVariables.Instance.OpenStoreInTutorialMode;
    }
    #endregion

    private static string tutorialModeVariableName = "TutorialMode";
}
