using UnityEngine;

/// <summary>
/// One loading-screen tip. It plays its bring-in when it starts and its dismiss when asked, and
/// tells the tips sequence it belongs to (its parent) when each animation has ended.
/// </summary>
public class TipIntegration : MonoBehaviour
{
    /// <summary>
    /// Plays the tip's animations; it is sent "BringIn" and "Dismiss".
    /// </summary>
    public PlayMakerFSM tipFSM;

    [SerializeField]
    private float bringInDuration = 0.5f;

    [SerializeField]
    private float dismissDuration = 0.5f;

    private TipsLoadscreenSequence sequence;

    private bool broughtIn;
    private bool dismissing;

    public TipsLoadscreenSequence Sequence
    {
        get
        {
            if (sequence == null)
            {
                sequence = GetComponentInParent<TipsLoadscreenSequence>();
            }

            return sequence;
        }
    }

    private void Start()
    {
        if (!broughtIn && !dismissing)
        {
            BringInTip();
        }
    }

    public void BringInTip()
    {
        if (tipFSM != null)
        {
            tipFSM.SendEvent("BringIn");
        }

        Invoke("FinishBringIn", bringInDuration);
    }

    public void DismissTip()
    {
        if (dismissing)
        {
            return;
        }

        // A dismiss before the bring-in has ended first reports the bring-in as done, so the
        // sequence never waits for it.
        if (!broughtIn)
        {
            CancelInvoke("FinishBringIn");
            FinishBringIn();
        }

        dismissing = true;

        if (tipFSM != null)
        {
            tipFSM.SendEvent("Dismiss");
        }

        Invoke("FinishDismiss", dismissDuration);
    }

    private void FinishBringIn()
    {
        if (broughtIn)
        {
            return;
        }

        broughtIn = true;

        if (Sequence != null)
        {
            Sequence.FinishTipBringInAnimation();
        }
    }

    private void FinishDismiss()
    {
        dismissing = false;

        if (Sequence != null)
        {
            Sequence.FinishTipDismissAnimation();
        }
    }
}
