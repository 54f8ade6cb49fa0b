/*
 * Component holding a serialized array of preview elements. It exposes index-based reads of their
 * names and textures, plus SetFSM to attach each element's PlayMakerFSM at runtime.
 */
using System;
using QuaraVio.Core;
using UnityEngine;

public abstract class PreviewElementListBase<T> : MonoBehaviour where T: PreviewElementBase
{


    #region public properties
    public T[] ItemList
    {
        get
        {
            return this.itemList;
        }
        set
        {
            this.itemList = value;
        }
    }
    public int listCount
    {
        get
        {
            return itemList.Length;
        }
    }
    #endregion

    #region  public methods

    /// <summary>
    /// Indexes at or past the end are ignored. An object that is not a PlayMakerFSM is stored as
    /// null because of the as cast.
    /// </summary>
    public virtual void SetFSM(int index, UnityEngine.Object fsmObject)
    {
        if(index < listCount)
        {
            itemList[index].Fsm = fsmObject as PlayMakerFSM;
        }
    }
    /// <summary>
    /// Returns an empty string, or null in the texture getter below, when the list is missing or
    /// the index is past the end.
    /// </summary>
    public string GetItemNameAt(int index)
    {
        string name = string.Empty;
        if (this.itemList != null && index < listCount)
        {
            name = itemList[index].ItemName;
        }
        return name;
    }
    public Texture GetPreviewTextureAt(int index)
    {
        Texture texture = null;

        if (this.itemList != null && index < listCount)
        {
            texture = itemList[index].PreviewTexture;
        }

        return texture;
    }

    protected virtual void OnDestroy()
    {
        itemList = null;   
    }
    #endregion

    #region private fileds

    [SerializeField]
    protected T[] itemList;
    #endregion
}
