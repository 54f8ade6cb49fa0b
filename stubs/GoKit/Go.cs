// Stand-in for GoKit (prime31): starts tweens. A tween ends at once: the final value is set on the
// target and then the config's completion handler is called with the tween.
using UnityEngine;

public static class Go
{
    sealed class GoTween : AbstractGoTween
    {
    }

    public static AbstractGoTween to(Transform target, float duration, GoTweenConfig config)
    {
        var tween = new GoTween();
        if (config.hasPosition)
        {
            target.position = config.positionIsRelative ? target.position + config.endPosition : config.endPosition;
        }
        if (config.completeHandler != null)
        {
            config.completeHandler(tween);
        }
        return tween;
    }
}
