/*
 * Wraps a camera for converting between world and viewport coordinates; viewport-to-world results
 * have their z replaced by targetWorldZOffset. Start optionally snaps the local position, and
 * Reset fills uiCamera from this object.
 */
using TMPro;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public Camera uiCamera;
	public bool repositionOnStart;
	public Vector3 startLocalPosition;

	public float targetWorldZOffset = 1f;

	// Use this for initialization
	void Start()
	{
		if (repositionOnStart)
		{
			transform.localPosition = startLocalPosition;
		}
	}

	public Vector3 GetObjectViewportPosition(Vector3 worldPos)
	{
		return uiCamera.WorldToViewportPoint(worldPos);
	}

	public Vector3 GetObjectViewportToWorldPosition(Vector3 viewportPos)
	{
		Vector3 outPos = uiCamera.ViewportToWorldPoint(viewportPos);
		// The input z sets the depth used for the conversion, but the returned z is always
		// targetWorldZOffset. For example, with the default offset of 1, any viewport point
		// returns a world point with z = 1.
		outPos.z = targetWorldZOffset;
		return outPos;
	}

	void Reset()
	{
		uiCamera = GetComponent<Camera>();
	}
}
