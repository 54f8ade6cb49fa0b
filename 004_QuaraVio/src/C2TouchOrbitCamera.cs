/*
 * Drives the inherited orbit camera from touch input. One moving finger turns orbitXY, and a
 * two-finger pinch zooms. Each Update applies the orbit angles through SetOrbitParams, then zooms
 * by the pinch value times zoomSpeed times the real time since the previous Update. Real time is
 * used, so the zoom rate does not follow Time.timeScale.
 */
using UnityEngine;

using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.Core;

/// <summary>
/// This class implemnents touch gestures over orbitcamera so that camera movement is touch enabled
/// Also it implemetns zooming gesture for both Iphone and android
/// </summary>
public class C2TouchOrbitCamera : C2OrbitCamera
{
    public float zoomSpeed = 1.0f;

    float lastFrameTime;
    float touchTreshHold = 1f;

    [Range (1, 50)][SerializeField]float androidGestureFactor = 10;

    #region Update
    void Update()
    {
        // touches
        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                float gestureBoost = 1f;
                gestureBoost = androidGestureFactor;

                orbitXY.x += Input.GetTouch(0).deltaPosition.x * orbitSpeed.x * gestureBoost * 0.02F;
                // Y is negated, so dragging upward lowers orbitXY.y. Worked case: deltaPosition
                // (4, 2) with orbitSpeed (1, 1) and factor 10 adds 0.8 to x and subtracts 0.4 from
                // y.
                orbitXY.y += -Input.GetTouch(0).deltaPosition.y * orbitSpeed.y * gestureBoost * 0.02F;
            }
        }

        SetOrbitParams(orbitXY);

        // Zoom
        float deltaTime = Time.realtimeSinceStartup - lastFrameTime;
        // lastFrameTime starts at 0, so the first Update's delta is the whole time since startup.
        lastFrameTime = Time.realtimeSinceStartup;
        // The value is negated, so fingers spreading apart (a positive pinch value) give a
        // negative zoom argument.
        ZoomCamera(-GetPinchToZoomValue() * zoomSpeed * deltaTime);
    }
    #endregion

    #region GetPinchToZoomValue 
    public float GetPinchToZoomValue()
    {
        float distBetweenFirstAndLastTouch = 0;
        if (Input.touchCount == 2)
        {
			distBetweenFirstAndLastTouch = (Input.GetTouch(0).position-Input.GetTouch(1).position).magnitude;
			// Each touch's previous position is rebuilt by subtracting its deltaPosition, which
			// gives the finger separation before this frame's movement.
			float distBetweenFirstAndLastTouchBeforeMove = (Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition - (Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition)).magnitude;

			distBetweenFirstAndLastTouch -= distBetweenFirstAndLastTouchBeforeMove;
            // The value is positive when the fingers moved apart and negative when they pinched
            // together. For example, a separation going from 100 to 110 with factor 10 gives 100.
            // Any touch count other than two gives 0.
            distBetweenFirstAndLastTouch *= androidGestureFactor;
        }
        return distBetweenFirstAndLastTouch;
    }
    #endregion
}
