/*
 * Shows or hides a UI element through a PlayMakerFSM when the device orientation changes. Start
 * subscribes PerformOrientationAction to OrientationCheck.OnOrientationChange, and hides the
 * element at once if portrait is allowed and the device or screen is in portrait. When
 * hideOnRotation is set, later events send "Dismiss" in portrait and "BringIn" otherwise. Events
 * do nothing while OrientationCheck.IsPortraitEnabled is false.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// this script actions the NGuiComponents on rotation of the device
/// </summary>
public class OrientationActions : MonoBehaviour
{

    public PlayMakerFSM componentFSM;

    public bool hideOnRotation;

    public bool resetEnableOnRotation;

    public GameObject go;

    private DeviceOrientation currentOrientation;

    // Use this for initialization
    void Start()
    {
        OrientationCheck.OnOrientationChange += PerformOrientationAction;
        if (OrientationCheck.IsPortraitEnabled && hideOnRotation && Input.deviceOrientation == DeviceOrientation.Portrait)
        {
            HideUiComponent();
        }
        else
        {
            // This branch hides in portrait even when hideOnRotation is false.
            if (OrientationCheck.IsPortraitEnabled && Screen.orientation == ScreenOrientation.Portrait)
            {
                HideUiComponent();
            }
        }
    }

    private void PerformOrientationAction(DeviceOrientation deviceOrientation)
    {

        if (!OrientationCheck.IsPortraitEnabled)
        {
            return;
        }

        currentOrientation = deviceOrientation;

        if (hideOnRotation)
        {
            if (currentOrientation == DeviceOrientation.Portrait)
            {
                HideUiComponent();
            }
            else
            {
                ShowUiComponent();
            }
        }

        if (resetEnableOnRotation)
        {
            go.SetActive(false);
            go.SetActive(true);
        }
    }

    void HideUiComponent()
    {

        if (componentFSM != null)
        {
            componentFSM.SendEvent("Dismiss");
        }
        else
        {
            Debug.LogError("OrientationActions null FSM in " + gameObject.name);
        }

    }

    void ShowUiComponent()
    {
        if (componentFSM != null)
            componentFSM.SendEvent("BringIn");
        else
        {
            Debug.LogError("OrientationActions null FSM in " + gameObject.name);
        }
    }

    /// <summary>
    /// Asks OrientationCheck.Instance directly rather than reading currentOrientation, so it
    /// answers before any event has arrived.
    /// </summary>
    public bool IsDeviceInPotrait()
    {
        return DeviceOrientation.Portrait == OrientationCheck.Instance.GetCurrentDeviceOrientation();
    }

    private void OnDestroy()
    {
        // Paired with the subscription made in Start.
        OrientationCheck.OnOrientationChange -= PerformOrientationAction;
    }
}
