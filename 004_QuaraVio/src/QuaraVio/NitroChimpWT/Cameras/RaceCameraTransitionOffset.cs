/*
 * Serializable camera offset with a transition time, both zero by default.
 */
using UnityEngine;

namespace QuaraVio.NitroChimpWT.Cameras
{
    [System.Serializable]
    public class RaceCameraTransitionOffset
    {
        public Vector3 offset = Vector3.zero;
        public float transitionTime = 0;
    }
}
