using UnityEngine;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.Core;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class SteerIndicator : MonoBehaviour 
{
    #region FIelds

    public float manualSteerPosition;
    public float autoSteerPosition;

    public float steerAngle;
    public float tolerance = 10f;

    public RectTransform manualSteerIndicator;
    public RectTransform autoSteerIndicator;
    public RectTransform steerBar;

    private TrackController trackControllerInstance;

    #endregion

    #region Properties

    public TrackController TrackControllerInstance {
        get {
            if(this.trackControllerInstance == null && Quavarel.CanResolve<TrackController>()) {
                this.trackControllerInstance = Quavarel.Resolve<TrackController>();
            }
            return this.trackControllerInstance;
        }
    }

    #endregion

    #region Methods

	// Use this for initialization
	void Start () {
	    
    }
	
	// Update is called once per frame
	void Update () {
        if(this.TrackControllerInstance != null && this.TrackControllerInstance.PlayerVehicle != null) {
            this.steerAngle = this.TrackControllerInstance.PlayerVehicle.LeanAngle;

            float steerValue = this.steerAngle != 0 ? this.steerAngle / 25f : 0f;

            steerValue = Mathf.Clamp(steerValue, -1, 1);

            steerValue *= -1;

            this.autoSteerPosition = steerValue * (this.steerBar.sizeDelta.x / 2);
        }

        this.manualSteerPosition = Input.acceleration.x * (this.steerBar.sizeDelta.x / 2);

        this.autoSteerIndicator.sizeDelta = new Vector2(this.tolerance,this.autoSteerIndicator.sizeDelta.y);
        this.autoSteerIndicator.anchoredPosition = new Vector2(this.autoSteerPosition,this.autoSteerIndicator.anchoredPosition.y);
        this.manualSteerIndicator.anchoredPosition = new Vector2(this.manualSteerPosition,this.autoSteerIndicator.anchoredPosition.y);
	}

    #endregion
}
