// Stand-in for EZ GUI's EZAnimation: the base of its animations, their modes and easing
// functions. Here every animation ends at once: the value the interpolator gives at the end of
// the duration is set, then the start and completion delegates are called, in that order.
//
// Modes: To goes from the current value to the target; FromTo sets the start value first; By
// goes from the start value (the current one when none is given) by the amount given.
using UnityEngine;

public class EZAnimation
{
    public enum ANIM_MODE
    {
        FromTo = 0,
        To = 1,
        TO = To,
        By = 2
    }

    public enum EASING_TYPE
    {
        Spring
    }

    public delegate float Interpolator(float time, float start, float delta, float duration);

    public delegate void CompletionDelegate(EZAnimation anim);

    public static float linear(float time, float start, float delta, float duration)
    {
        return delta * time / duration + start;
    }

    public static float spring(float time, float start, float delta, float duration)
    {
        float t = Mathf.Clamp01(time / duration);
        float v = (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
        return start + delta * v;
    }

    /// <summary>The end value of one component: start + delta as the interpolator reaches it.</summary>
    protected static float End(Interpolator interpolator, float start, float delta, float duration)
    {
        if (interpolator == null || duration <= 0f)
        {
            return start + delta;
        }
        return interpolator(duration, start, delta, duration);
    }

    protected static Vector3 End(Interpolator interpolator, ANIM_MODE mode, Vector3 start, Vector3 target, float duration)
    {
        Vector3 delta = mode == ANIM_MODE.By ? target : target - start;
        return new Vector3(
            End(interpolator, start.x, delta.x, duration),
            End(interpolator, start.y, delta.y, duration),
            End(interpolator, start.z, delta.z, duration));
    }

    protected static void Finish(EZAnimation anim, CompletionDelegate startDelegate, CompletionDelegate doneDelegate)
    {
        if (startDelegate != null)
        {
            startDelegate(anim);
        }
        if (doneDelegate != null)
        {
            doneDelegate(anim);
        }
    }
}
