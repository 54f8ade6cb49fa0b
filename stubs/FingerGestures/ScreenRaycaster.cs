// Stand-in for FingerGestures (William Ravaine): picks the object under a finger by raycasting from
// the screen. Nothing is raycast here; it holds the layers it is told to ignore.
using UnityEngine;

public class ScreenRaycaster : MonoBehaviour
{
    public LayerMask IgnoreLayerMask;
}
