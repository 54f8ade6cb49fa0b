/*
 * Each frame it reads touches and drives acceleration, either automatically or from the right
 * touch. It applies the rotation gesture to that touch, then turns device tilt into a lane change.
 * ProcessAccelerometer returns a value in [-1, 1], and only its sign is used: negative moves lanes
 * down, positive moves them up, and zero means no change.
 */
using UnityEngine;
using QuaraVio.NitroChimpWTCore.GameInput;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.Adapters.Input;

/// <summary>
/// Built on top of it's ancestor UnityTouchInputAdapter, with minor customizations
/// to make it usable with the controller input.
/// </summary>
public class UnityAccelerometerInputAdapter : UnityTouchInputAdapter
{
	[SerializeField]
	private float accelerometerDeadzone = 0.3f;
	[SerializeField]
	private float accelerometerSensibility = 0.5f;
	[SerializeField]
	private float accelerometerSpeed = 1.0f;
	
	private float laneSwitchValue;
	
	private DeviceOrientation prevDeviceOrientation;
	
	protected override void Update()
	{
		DetectTouch();
		
		if(AutoAccelerate)
			TouchInput.Accelerate();
		else
			ProcessAccelerate(RightTouch);
		
		if(RightTouch != null)
			// Apply the rotation gesture to the right touch
			ApplyRotationGesture(RightTouch);
		
		laneSwitchValue = ProcessAccelerometer();

		if(laneSwitchValue < 0.0f) {
			TouchInput.ChangeLanesDown();
		}
		else if(laneSwitchValue > 0.0f) {
			TouchInput.ChangeLanesUp();
		}
		else {
			TouchInput.ChangeLanesNone();
		}
	}

	private float ProcessAccelerometer()
	{
		float value = 0.0f;
		int sign = 1;
		
		Vector2 forward = Vector2.zero;
		
		DeviceOrientation deviceOrientation = Input.deviceOrientation;
		
		Quavarel.LogWarning(string.Format("Current device orientation: {0}",deviceOrientation));

		// Portrait readings fall back to the stored orientation. FaceUp or FaceDown after
		// LandscapeRight flip the sign, Unknown keeps sign 1, and any other orientation becomes
		// the stored one.
		if(deviceOrientation == DeviceOrientation.Portrait || deviceOrientation == DeviceOrientation.PortraitUpsideDown) {
			deviceOrientation = prevDeviceOrientation;
		}
		else if(deviceOrientation == DeviceOrientation.Unknown) {
			if((prevDeviceOrientation == DeviceOrientation.LandscapeRight)) {	
				sign = 1;
			}
		}
		else if(deviceOrientation == DeviceOrientation.FaceUp||
				deviceOrientation == DeviceOrientation.FaceDown) {
			if((prevDeviceOrientation == DeviceOrientation.LandscapeRight)) {	
				sign = -1;
			}
		}
		else
			prevDeviceOrientation = deviceOrientation;
		
		// Also catches portrait readings whose stored orientation is LandscapeRight.
		if(deviceOrientation == DeviceOrientation.LandscapeRight) {
			sign = -1;
		}
		
		Vector3 acceleration = Input.acceleration;
		forward = new Vector2(acceleration.x, acceleration.y);
		
		Vector2 accelVector = forward.normalized;

		// Deadzone to stop uncontrolled turning
		if (Mathf.Abs(forward.y) > accelerometerDeadzone) {			
			// With speed 1 and sign 1, acceleration (0.2, -0.6) passes the 0.3 deadzone. Its
			// normalized y is about -0.95, and times 1.5 gives -1.42. That is clamped to -1, so
			// lanes change down.
			value = accelVector.y * (1f + accelerometerSensibility);
		}
		
		if(value > 1f) 
			value = 1f;
		else if(value < -1f) 
			value = -1f;
		
		value = (value * accelerometerSpeed * sign);
		
		// Clamp it again, since we multiply value with speed and sign
		if(value > 1f) 
			value = 1f;
		else if(value < -1f) 
			value = -1f;
		
		return value;
	}
}
