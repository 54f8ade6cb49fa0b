using UnityEngine;

/// <summary>
/// Watches how the device is held and tells the screens when it turns. Only Portrait,
/// LandscapeLeft and LandscapeRight count; face up, face down and unknown keep the last
/// orientation. Portrait counts only while portrait support is enabled; the screen turns with the
/// accepted orientation.
/// </summary>
public class OrientationCheck : MonoBehaviour
{
    public delegate void OrientationChangeHandler(DeviceOrientation orientation);

    /// <summary>
    /// Raised with the new orientation when the device turns, and with the current one when a
    /// check is asked for (CheckOrientationChanges).
    /// </summary>
    public static event OrientationChangeHandler OnOrientationChange;

    [SerializeField]
    private bool portraitEnabled = true;

    private static OrientationCheck instance;

    private DeviceOrientation currentOrientation = DeviceOrientation.LandscapeLeft;

    public static OrientationCheck Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Whether the game may be played held upright; false while no checker exists.
    /// </summary>
    public static bool IsPortraitEnabled
    {
        get
        {
            return instance != null && instance.portraitEnabled;
        }
    }

    public DeviceOrientation GetCurrentDeviceOrientation()
    {
        return currentOrientation;
    }

    /// <summary>
    /// Reads the device orientation and tells every listener the orientation in force, whether it
    /// changed or not, so a screen that has just opened can lay itself out.
    /// </summary>
    public void CheckOrientationChanges()
    {
        ReadDeviceOrientation();
        RaiseOrientationChange();
    }

    private void Awake()
    {
        instance = this;

        // The screen's own orientation is the starting point until the device reports one.
        currentOrientation = IsPortraitEnabled && Screen.orientation == ScreenOrientation.Portrait
            ? DeviceOrientation.Portrait
            : DeviceOrientation.LandscapeLeft;

        ReadDeviceOrientation();
    }

    private void Update()
    {
        if (ReadDeviceOrientation())
        {
            RaiseOrientationChange();
        }
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Takes the device orientation when it counts and differs from the current one; true when it
    /// changed.
    /// </summary>
    private bool ReadDeviceOrientation()
    {
        DeviceOrientation deviceOrientation = Input.deviceOrientation;

        bool counts = deviceOrientation == DeviceOrientation.LandscapeLeft
            || deviceOrientation == DeviceOrientation.LandscapeRight
            || (deviceOrientation == DeviceOrientation.Portrait && IsPortraitEnabled);

        if (!counts || deviceOrientation == currentOrientation)
        {
            return false;
        }

        currentOrientation = deviceOrientation;
        Screen.orientation = currentOrientation == DeviceOrientation.Portrait ? ScreenOrientation.Portrait : ScreenOrientation.LandscapeLeft;

        return true;
    }

    private void RaiseOrientationChange()
    {
        OrientationChangeHandler handler = OnOrientationChange;

        if (handler != null)
        {
            handler(currentOrientation);
        }
    }
}
