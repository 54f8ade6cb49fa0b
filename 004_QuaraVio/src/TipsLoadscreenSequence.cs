/*
 * A load-screen sequence that shows one tip prefab loaded from Resources. The first start across
 * all instances shows entry 0 as the default screen, tracked by a shared static flag. Later starts
 * pick randomly among the other entries. Dismissal goes through the tip's TipIntegration
 * component, or finishes at once when no tip was created.
 */
using UnityEngine;

public class TipsLoadscreenSequence : LoadScreenSequence
{
    public string[] tipsReferenceArray;

    private GameObject pickedTip;

    private string tipReferencePath;
    private int tipsArraySize;

    private static bool hasDefaultLoadscreenLoaded = false;

    public override void StartLoadScreenSequence()
    {
        if(hasDefaultLoadscreenLoaded){
            PickRandomTip();
        }else{
            ShowDefaultLoadscreen();
        }
    }

    public override void DismissLoadScreenSequence()
    {
        if (pickedTip != null)
        {
            // The tip object must carry a TipIntegration component.
            pickedTip.GetComponent<TipIntegration>().DismissTip();
        }
        else
        {
            FinishTipDismissAnimation();
        }
    }

    public void FinishTipBringInAnimation()
    {
        SendSequenceCompleteEvent();
    }

    public void FinishTipDismissAnimation()
    {
        // The dismiss-complete event is sent before the tip object is destroyed.
        SendSequenceDismissCompleteEvent();

        if (pickedTip != null)
        {
            Destroy(pickedTip.gameObject);
        }
    }
    
    public void ShowDefaultLoadscreen(){
        
        tipReferencePath = tipsReferenceArray[0];
        
        InstantiateTip(tipReferencePath);
                
        hasDefaultLoadscreenLoaded = true;
    }

    public void PickRandomTip()
    {
        tipsArraySize = tipsReferenceArray.Length;

        // Integer Random.Range excludes its upper bound and starts at 1 here, so entry 0 is never
        // picked; with 4 paths it returns 1, 2 or 3. The array needs at least two entries.
        tipReferencePath = tipsReferenceArray[Random.Range(1, tipsArraySize)];
     
        InstantiateTip(tipReferencePath);
    }
    
    private void InstantiateTip(string tipPath){
        pickedTip = Instantiate(Resources.Load(tipPath, typeof(GameObject))) as GameObject;
        // Scale and position are then reset, so the tip sits at this sequence's origin at unit
        // scale.
        pickedTip.transform.SetParent(this.transform, false);
        pickedTip.transform.localScale = Vector3.one;
        pickedTip.transform.localPosition = Vector3.zero;
    }
}
