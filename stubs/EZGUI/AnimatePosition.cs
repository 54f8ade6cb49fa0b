// Stand-in for EZ GUI's AnimatePosition: moves an object's local position (see EZAnimation).
using UnityEngine;

/// <summary>
/// Ignores delay and sets the end position at once, while EZ GUI animates it.
/// </summary>
public class AnimatePosition : EZAnimation
{
    public static AnimatePosition Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
    {
        return Do(sub, mode, sub.transform.localPosition, dest, interp, dur, delay, startDel, del);
    }

    public static AnimatePosition Do(GameObject sub, ANIM_MODE mode, Vector3 start, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
    {
        var anim = new AnimatePosition();
        sub.transform.localPosition = End(interp, mode, start, dest, dur);
        Finish(anim, startDel, del);
        return anim;
    }
}
