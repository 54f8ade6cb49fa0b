// Stand-in for EZ GUI's AnimateRect as the game calls it: moves an object's local position to a
// target (see EZAnimation).
using UnityEngine;

public class AnimateRect : EZAnimation
{
    public static AnimateRect Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
    {
        var anim = new AnimateRect();
        sub.transform.localPosition = End(interp, mode, sub.transform.localPosition, dest, dur);
        Finish(anim, startDel, del);
        return anim;
    }
}
