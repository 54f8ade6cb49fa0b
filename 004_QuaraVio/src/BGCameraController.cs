/*
 * Keeps a static handle to the most recently awakened instance, cleared on destroy, so other code
 * can switch the background camera on or off through ToggleBGCamera.
 */
using UnityEngine;

public class BGCameraController : MonoBehaviour {
    #region Members
    static BGCameraController instance;
    public Camera bgCamera;
    #endregion
    #region Accesors
    public static BGCameraController Instance
    {
        get { return instance; }
    }
    #endregion

    #region MonoBehaviour
    void Awake()
    {
        instance = this;
    }
    void OnDestroy()
    {
        instance = null;
    }
    public void ToggleBGCamera(bool state)
    {
        bgCamera.enabled = state;
    }
    #endregion
}
