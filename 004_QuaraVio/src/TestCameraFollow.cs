/*
 * Each LateUpdate, after Update has run, moves this object to the Target's position plus a fixed
 * world-space offset, and does nothing while Target is unset or destroyed.
 */
using UnityEngine;

public class TestCameraFollow : MonoBehaviour
{
    #region Public Properties
    public GameObject Target;
    public Vector3 PositionOffset;
    #endregion

    #region Private Methods
    private void LateUpdate()
    {
        if (!Target)
            return;

        transform.position = Target.transform.position;
        transform.position += PositionOffset;
    }
    #endregion
}
