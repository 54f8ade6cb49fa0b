/*
 * A pooled score label that springs in from zero scale when spawned. It then fades its text to
 * transparent and returns itself to the pool lifeTime seconds after spawning.
 */
using QuaraVio.Core;
using QuaraVio.Core.PreAllocatedObjects;
using QuaraVio.NitroChimpWTCore.Controllers;
using TMPro;
using UnityEngine;

public class PointsLabelController : PreAllocatedObject
{
    public TextMeshProUGUI label;

    public float lifeTime = 1.0f;
    public float fadeSpeed = 1.0f;

    bool scaleDone;
    Color labelColor;

    protected override void ObjectInit()
    {
        transform.localScale = Vector3.one;
        iTween.Init(gameObject);
        labelColor = label.color;
    }

    protected override void ObjectSpawned()
    {
        scaleDone = false;
        // Instantly sets the renderer tint back to opaque white, which undoes the fade left by
        // this instance's previous use.
        label.CrossFadeColor(Color.white, 0f, true, true);
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.25f, "easetype", "spring", "oncomplete", "SpawnScaleDone", "oncompletetarget", gameObject));

        Invoke("RecycleInstance", lifeTime);
    }

    protected override void ObjecyRecycle()
    {

    }

    void RecycleInstance()
    {
        RecycleObject();
    }

    void SpawnScaleDone()
    {
        scaleDone = true;

        Color tempColor = labelColor;
        tempColor.a = 0f;
        // Fades to the label's original colour with zero alpha over 0.5 seconds. This starts only
        // after the 0.25-second spring scale has finished.
        label.CrossFadeColor(tempColor, 0.5f, false, true);
    }

    void Update()
    {
        if (scaleDone)
        {
        }
    }
}
