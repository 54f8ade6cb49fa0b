// Stand-in for FingerGestures (William Ravaine): the message sent to a tapped object (as
// "FingerTap"): the object the tap selected.
using UnityEngine;

public class TapGesture
{
    public GameObject Selection { get; set; }
}
