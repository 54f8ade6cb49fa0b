/*
 * Serializable base for one previewable entry, holding an FSM reference, a preview texture and an
 * item name behind plain get/set properties; PreviewElementListBase keeps arrays of its
 * subclasses.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class PreviewElementBase
{

    #region public properties

    public PlayMakerFSM Fsm
    {
        get
        {
            return fsm;
        }
        set
        {
            fsm = value;
        }
    }
    public Texture PreviewTexture
    {
        get
        {
            return previewTexture;
        }
        set
        {
            previewTexture = value;
        }
    }
    public string ItemName
    {
        get
        {
            return itemName;
        }
        set
        {
            itemName = value;
        }
    }
    #endregion

    #region public methods
    /// <summary>
    /// This class is not a MonoBehaviour, so Unity never calls this method. It runs only if other
    /// code calls it, and it leaves itemName set.
    /// </summary>
    protected virtual void OnDestroy()
    {
        fsm = null;
        previewTexture = null;
    }
    #endregion

    #region private field

    private PlayMakerFSM fsm;
    private Texture previewTexture;
    private string itemName;
    #endregion
}
