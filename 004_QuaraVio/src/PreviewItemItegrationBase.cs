/*
 * Base component that fetches the FSM's PreviewTexture variable at Start, so subclasses can write
 * preview images into it.
 */
using QuaraVio.Core;
using HutongGames.PlayMaker;
using UnityEngine;

public class PreviewItemItegrationBase : MonoBehaviour
{

    #region unity methods
    protected virtual void Start()
    {
        if (fsm != null)
        {
            // If no FSM is assigned, the variable stays null; a subclass that overrides Start must
            // call this base method to get it.
            previewTextureVariable = fsm.FsmVariables.GetFsmTexture(TEXTURE_VAR_NAME);
        }
    }

    protected virtual void OnDestroy()
    {
        previewTextureVariable = null;
    }
    #endregion

    protected virtual void UpdateVariables()
    {

    }


    #region private fields
    [SerializeField]
    protected PlayMakerFSM fsm;
    #endregion

    #region cachedVariables

    protected FsmTexture previewTextureVariable;

    #endregion

    private const string TEXTURE_VAR_NAME = "PreviewTexture";



}
