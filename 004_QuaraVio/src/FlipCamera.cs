/*
 * Rotates the camera's rendered image 45° about the view axis by post-multiplying its projection
 * matrix in Start. After this assignment Unity no longer recomputes the projection from the field
 * of view or aspect ratio.
 */
using UnityEngine;


public class FlipCamera : MonoBehaviour
{
    void Awake()
    {
        myCamera = GetComponent<Camera>();
    }

	void Start ()
	{
        Matrix4x4 m = myCamera.projectionMatrix;
        m *= Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0,0, 45), Vector3.one);
        myCamera.projectionMatrix = m;
	}

    Camera myCamera;
}
