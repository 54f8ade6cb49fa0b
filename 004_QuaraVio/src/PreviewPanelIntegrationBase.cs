/*
 * Abstract base for preview panels driven by a main and a list PlayMaker FSM. Subclasses supply
 * refresh, dismiss and FSM toggling, and this class adds dismissal with the Escape key.
 */
using QuaraVio.Core;
using HutongGames.PlayMaker;
using UnityEngine;

public abstract class PreviewPanelIntegrationBase : MonoBehaviour
{

    #region AbstractMethods

    public abstract void ToggleFsm(bool val);
    public abstract void Refresh();
    public abstract void Dismiss(bool disableFSM = false);

    #endregion

    #region virtual methods

    protected virtual void Start()
    {

    }
    #endregion 
    #region unity methods
    protected virtual void OnDestroy()
    {

    }


    /// <summary>
    /// Escape dismisses only when the main FSM is active and the subclass allows it. Disabling the
    /// component afterwards stops Update, so later presses do nothing until it is re-enabled.
    /// </summary>
    protected void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (mainFSM != null && mainFSM.isActiveAndEnabled)
            {
                if (CanDismissWithSoftKey)
                {
                    Dismiss();
                    enabled = false;
                }
                
            }
        }
    }
    #endregion

    [SerializeField]
    protected Camera camera;
    [SerializeField]
    protected PlayMakerFSM mainFSM;
    [SerializeField]
    protected PlayMakerFSM listFSM;
    #region protected vartiables
    protected abstract bool CanDismissWithSoftKey { get; } 
    #endregion
}
