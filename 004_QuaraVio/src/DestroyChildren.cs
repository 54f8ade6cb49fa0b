/*
 * PlayMaker action that destroys the parent's child GameObjects and finishes; Unity defers Destroy
 * to the end of the frame, so childCount and indices stay fixed while the loop runs.
 */
using UnityEngine;
using HutongGames.PlayMaker;

[ActionCategory("C2")]
public class DestroyChildren : FsmStateAction
{

    public FsmGameObject     parentObject;

    public override void OnEnter()
    {
        var parent = parentObject.Value.GetComponent<Transform>();
        for (int i = 0; i < parent.childCount; i++)
        {
            Object.Destroy(parent.GetChild(i).gameObject);
        }

        Finish();
    }
}
