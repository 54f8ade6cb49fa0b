/*
 * Detects one swipe at a time from touch input each frame and sends it to TouchInput.DoStunt. The
 * first touch to begin while no swipe is tracked becomes the tracked finger. A swipe fires once
 * that finger moves more than minMovement from its start. Lifting or cancelling the finger ends
 * tracking without a swipe.
 */
using UnityEngine;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.GameInput;

public class SwipeTest : MonoBehaviour
{
    #region Members
    private Vector2 StartPos;
    /// <summary>
    /// -1 means no finger is tracked; while a finger is tracked, touches that begin with other
    /// fingers are ignored.
    /// </summary>
    private int SwipeID = -1;
    private float minMovement = 20;

#endregion

    #region Public Methods
    void Update()
    {
        foreach (Touch touch in Input.touches)
        {
            Vector2 position = touch.position;
            if (touch.phase == TouchPhase.Began)
            {//1st finger
                if (SwipeID == -1)
                {//no swipe currently in progress
                    SwipeID = touch.fingerId;
                    StartPos = position;
                }
            }
            else if (touch.fingerId == SwipeID)
            {
                Vector2 delta = position - StartPos;
                // Distance is in screen pixels from the start point and is checked only on Moved
                // frames.
                if (touch.phase == TouchPhase.Moved && delta.magnitude > minMovement)
                {//moved far enough to satisfy swipe movement
                    SwipeID = -1;

                    // Sends unit direction and length: a delta of (30, 40) gives direction (0.6,
                    // 0.8) and magnitude 50.
                    TouchInput.DoStunt(delta / delta.magnitude, delta.magnitude, 1f);
                }
                else if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended)
                {
                    SwipeID = -1;
                }
            }
        }
    }

    #endregion
}
