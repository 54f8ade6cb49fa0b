// Stand-in for EZ GUI's EZScreenPlacement: places its object relative to the screen edges. No
// placement settings are authored here (scenes are not written), so there is nothing to move.
using UnityEngine;

public class EZScreenPlacement : MonoBehaviour
{
    public void PositionOnScreen()
    {
    }
}
