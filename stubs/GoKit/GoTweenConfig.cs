// Stand-in for GoKit (prime31): what a tween changes and what it calls when done. Each setter
// returns the config so calls can be chained.
using System;
using UnityEngine;

public class GoTweenConfig
{
    internal bool hasPosition;
    internal Vector3 endPosition;
    internal bool positionIsRelative;
    internal Action<AbstractGoTween> completeHandler;

    public GoTweenConfig position(Vector3 endValue, bool isRelative)
    {
        hasPosition = true;
        endPosition = endValue;
        positionIsRelative = isRelative;
        return this;
    }

    public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete)
    {
        completeHandler = onComplete;
        return this;
    }
}
