/*
 * Reads the player vehicle's RPM, turbo timer, gear and gear torque through a TrackController
 * resolved from Quavarel, and returns 0 whenever the controller or the vehicle is missing. The
 * controller is resolved again whenever the cached one is null or disposed. UseDebugLabels limits
 * display to debug builds that have a live player vehicle.
 */
using QuaraVio.NitroChimpWTCore.Controllers;
using UnityEngine;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Model;

public class TestEngineData : MonoBehaviour
{
    private TrackController trackController;
    [SerializeField]
    private bool forceShowData = true;

    public TrackController TrackController
    {
        get
        {
            // A disposed instance is treated like none, so a new one is looked up. If the
            // container still returns a disposed instance, the property yields null.
            if (trackController == null || (trackController != null && trackController.IsDisposed))
            {
                if (Quavarel.CanResolve<TrackController>())
                {
                    trackController = Quavarel.Resolve<TrackController>();
                    if (trackController != null && trackController.IsDisposed)
                    {
                        trackController = null;
                    }
                }
                else
                {
                    trackController = null;
                }
            }
            return trackController;
        }
    }

    public bool UseDebugLabels
    {
        get
        {
            // True only when forceShowData is set, the build is a debug build, and a player
            // vehicle is present.
            return forceShowData && Debug.isDebugBuild && TrackController != null && TrackController.PlayerVehicle != null;
        }
    }

    public float CurrentRPM
    {
        get
        {
            float result = 0;
            if (TrackController != null && TrackController.PlayerVehicle != null)
            {
                result = TrackController.PlayerVehicle.CurrentRPM;
            }
            return result;
        }
    }

    public float CurrentTurboTimer
    {
        get
        {
            float result = 0;
            if (TrackController != null && TrackController.PlayerVehicle != null)
            {
                result = TrackController.PlayerVehicle.TurboTimer;
            }
            return result;
        }
    }

    public int CurrentGear
    {
        get
        {
            int result = 0;
            if (TrackController != null && TrackController.PlayerVehicle != null)
            {
                result = TrackController.PlayerVehicle.CurrentGear;
            }
            return result;
        }
    }

    public float CurrentTorque
    {
        get
        {
            float result = 0;
            if (
                TrackController != null &&
                TrackController.PlayerVehicle != null &&
                TrackController.PlayerVehicle.BikeParams != null &&
                TrackController.PlayerVehicle.BikeParams.Gears != null
            )
            {
                // Indexes the gear table with CurrentGear, which repeats the controller and
                // vehicle checks. Torque is 0 when any link in the chain is null.
                result = TrackController.PlayerVehicle.BikeParams.Gears[CurrentGear].Torque;
            }
            return result;
        }
    }
}
