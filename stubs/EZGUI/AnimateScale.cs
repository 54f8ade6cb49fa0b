// Stand-in for EZ GUI's AnimateScale: scales an object (its local scale; see EZAnimation).
using UnityEngine;

/// <summary>
/// Ignores delay and sets the end scale at once, while EZ GUI animates it.
/// </summary>
public class AnimateScale : EZAnimation
{
    public static AnimateScale Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
    {
        return Do(sub, mode, sub.transform.localScale, dest, interp, dur, delay, startDel, del);
    }

    public static AnimateScale Do(GameObject sub, ANIM_MODE mode, Vector3 start, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
    {
        var anim = new AnimateScale();
        sub.transform.localScale = End(interp, mode, start, dest, dur);
        Finish(anim, startDel, del);
        return anim;
    }
}
