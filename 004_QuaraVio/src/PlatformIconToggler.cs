/*
 * Hides store icons that don't match the device, on Start and on every enable. The iOS icon is
 * always deactivated, and so is either the Google or the Amazon icon, depending on
 * AndroidUtils.IsRunningOnAmazon. Icons are only ever deactivated, and unassigned fields are
 * skipped.
 */
using UnityEngine;
using QuaraVio.Core;

public class PlatformIconToggler : MonoBehaviour 
{
    [SerializeField]
    private GameObject iOSIcon;

    [SerializeField]
    private GameObject googleIcon;

    [SerializeField]
    private GameObject amazonIcon;

	// Use this for initialization
	void Start () 
    {
        Toggle();
	}
	
    void OnEnable()
    {
        Toggle();
    }

    private void Toggle()
    {
        this.ToggleObject(this.iOSIcon, false);
        if (AndroidUtils.IsRunningOnAmazon)
        {
            ToggleObject(googleIcon, false);
        }
        else
        {
            ToggleObject(this.amazonIcon, false);
        }
    }

    private void  ToggleObject(GameObject target, bool val)
    {
        if (target != null)
        {
            target.SetActive(val);
        }
    }
}
