/*
 * Orbits this object around a target: public calls and the auto-rotate timer update the yaw/pitch
 * pair orbitXY and copy it into orbitParams, and LateUpdate turns orbitParams into a rotation and
 * a position distance units behind the target plus offset. Manual left/right steps pause auto
 * rotation, which resumes after timeToWait seconds.
 */
using UnityEngine;

public class C2OrbitCamera : MonoBehaviour 
{
	public Transform target;
	public Vector3 targetOffset;
	public float distance = 10.0f;
	public float minDistance = 1f;
	public float maxDistance = 20.0f;

	public float xSpeed = 250.0f;
	public float ySpeed = 120.0f;

	public float yMinLimit = -20f;
	public float yMaxLimit = 80f;

	public float x = 0.0f;
	public float y = 0.0f;

	private	Transform myTransform;
	/// <summary>
	/// Yaw in x and pitch in y, in degrees; written by SetOrbitParams and pitch-clamped in
	/// LateUpdate.
	/// </summary>
	private Vector2 orbitParams;

	private Vector3 initialPosition;
	private Quaternion initialRotation;

	public Transform ObjectTransform
	{
		get
		{
			if (myTransform == null) 
			{
				myTransform = GetComponent<Transform>();
			}
			return myTransform;
		}
		set{ myTransform = value; }
	}

	public bool isAutoRotating;
	public Vector2 orbitXY;
	/// <summary>
	/// Vector3.one * 20f converts to a Vector2 of (20, 20).
	/// </summary>
	public Vector2 orbitSpeed = Vector3.one * 20f;

	public bool hasToWait;
	public float timeToWait = 10f;
	private float waitCounter;

	void Awake ()
	{
		if(myTransform == null)
		{
			myTransform = GetComponent<Transform> ();
		}

		initialPosition = myTransform.localPosition;
		initialRotation = myTransform.localRotation;

		waitCounter = timeToWait;
	}

	void OnEnable()
	{
		Vector3 angles = myTransform.eulerAngles;
		x = angles.y;
		y = angles.x;
		if (GetComponent<Rigidbody>())
		{
			GetComponent<Rigidbody>().freezeRotation = true;
		}
	}

	void OnDestroy()
	{
		CleanUp ();
	}

	void CleanUp()
	{
		target = null;
		myTransform = null;
	}

	public void SetOrbitParams(Vector2 orbitPos)
	{
		orbitParams = orbitPos;
	}

	public void SetDistance(float dist)
	{
		if (dist < minDistance)
		{
			distance = minDistance;
		}
		else if (dist > maxDistance)
		{
			distance = maxDistance;
		}
		else
		{
			distance = dist;
		}
	}

	/// <summary>
	/// Adds first, then clamps: distance 19 with zoomVal 5 ends at 20 with the default maxDistance.
	/// </summary>
	public void ZoomCamera(float zoomVal)
	{
		distance += zoomVal;
		if (distance < minDistance)
		{
			distance = minDistance;
		}
		else if (distance > maxDistance)
		{
			distance = maxDistance;
		}
	}

	public void GoToInitialTransform(float angle)
	{
		orbitXY.x = angle;
		SetOrbitParams (orbitXY);
	}


	/// <summary>
	/// Not scaled by Time.deltaTime: with orbitSpeed.x 20, x = 1 adds 0.4 degrees of yaw per frame.
	/// </summary>
	void CalculateOrbitParams(float x, float y)
	{
		orbitXY.x += x * orbitSpeed.x * 0.02f;
		orbitXY.y += -y * orbitSpeed.y * 0.02f;
	}

	public void ActivateAutoRotation()
	{
		isAutoRotating = true;
		waitCounter = timeToWait;
		hasToWait = false;
	}

	public void DeactivateAutoRotation()
	{
		isAutoRotating = false;
		waitCounter = timeToWait;
		hasToWait = false;
	}

	/// <summary>
	/// Steps yaw by orbitSpeed.x * 0.5, 10 degrees by default, and starts the wait; a further step
	/// resets the counter, delaying auto rotation again.
	/// </summary>
	public void RotateRight()
	{
		DeactivateAutoRotation();
		orbitXY.x += 1f * orbitSpeed.x * 0.5f;
		orbitXY.y = 15f;
		SetOrbitParams(orbitXY);
		hasToWait = true;
	}

	public void RotateLeft()
	{
		DeactivateAutoRotation();
		orbitXY.x -= 1f * orbitSpeed.x * 0.5f;
		orbitXY.y = 15f;
		SetOrbitParams(orbitXY);
		hasToWait = true;
	}

	void LateUpdate () 
	{
		if (isAutoRotating)
		{
			CalculateOrbitParams (1f, 0f);
			orbitXY.y = 15f;
			SetOrbitParams(orbitXY);
		}
		else if (hasToWait)
		{
			waitCounter -= Time.deltaTime;
			if (waitCounter < 0)
			{
				waitCounter = timeToWait;
				hasToWait = false;
				isAutoRotating = true;
			}
		}

		if (target)
		{
			orbitParams.y = ClampAngle(orbitParams.y, yMinLimit, yMaxLimit);
			
			var rotation = Quaternion.Euler(orbitParams.y, orbitParams.x, 0);
			// Rotating (0, 0, -distance) puts the camera behind the pivot, facing target.position
			// + targetOffset.
			var position = rotation * new Vector3(0.0f, 0.0f, -distance) + (target.position + targetOffset);

			myTransform.rotation = rotation;
			myTransform.position = position;
		}
	}

	/// <summary>
	/// Wraps at most one turn, then clamps: 370 becomes 10, while 100 is not wrapped and clamps to
	/// 80.
	/// </summary>
	static float ClampAngle (float angle, float min, float max) 
	{	
		if (angle < -360f)
		{
			angle += 360;
		}
		if (angle > 360f)
		{
			angle -= 360f;
		}

		return Mathf.Clamp(angle, min, max);
	}
}
