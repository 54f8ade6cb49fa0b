/*
 * PlayMaker action that, on entering its state, has the list UI create an item from a game object,
 * stores the new item's GameObject and finishes.
 */
using QuaraVio.Core;
using HutongGames.PlayMaker;
using UnityEngine;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Model;

[ActionCategory("c2/UI")]
public class AddItemToList : FsmStateAction
{
    public ItemListUI list;
    public FsmGameObject itemToAdd;

    public FsmGameObject newObjectInstance;

    public override void OnEnter()
    {
        newObjectInstance.Value = list.CreateItem(itemToAdd.Value).gameObject;
        Finish();
    }
}
