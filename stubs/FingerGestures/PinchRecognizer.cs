// Stand-in for FingerGestures (William Ravaine): the pinch gesture recognizer. No touches are
// recognised here; the game only turns it on and off.
using UnityEngine;

public class PinchRecognizer : MonoBehaviour
{
}
