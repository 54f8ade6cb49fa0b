// Stand-in for EZ GUI's FadeSpriteAlpha: fades a sprite's colour to a target (see EZAnimation).
using UnityEngine;

public class FadeSpriteAlpha : EZAnimation
{
    public static FadeSpriteAlpha Do(SpriteRoot sprite, ANIM_MODE mode, Color dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
    {
        return Do(sprite, mode, sprite.color, dest, interp, dur, delay, startDel, del);
    }

    public static FadeSpriteAlpha Do(SpriteRoot sprite, ANIM_MODE mode, Color start, Color dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel = null, CompletionDelegate del = null)
    {
        var anim = new FadeSpriteAlpha();
        Color delta = mode == ANIM_MODE.By ? dest : new Color(dest.r - start.r, dest.g - start.g, dest.b - start.b, dest.a - start.a);
        // This stub sets the sprite's colour within this call, whereas EZ GUI fades it over the
        // duration after the delay.
        sprite.SetColor(new Color(
            End(interp, start.r, delta.r, dur),
            End(interp, start.g, delta.g, dur),
            End(interp, start.b, delta.b, dur),
            End(interp, start.a, delta.a, dur)));
        Finish(anim, startDel, del);
        return anim;
    }
}
