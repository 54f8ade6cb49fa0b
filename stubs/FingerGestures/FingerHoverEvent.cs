// Stand-in for FingerGestures (William Ravaine): the message sent to an object a finger hovers
// over (as "FingerHover"): the object under the finger and the phase.
using UnityEngine;

public class FingerHoverEvent
{
    public GameObject Selection { get; set; }

    public FingerHoverPhase Phase { get; set; }
}
