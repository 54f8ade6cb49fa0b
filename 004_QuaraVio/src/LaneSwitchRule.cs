/*
 * Connects a lane change rule to the TrackLaneSwitcher on the same GameObject. Awake subscribes to
 * the switcher's trigger event and OnDestroy unsubscribes. Each time a vehicle enters the trigger,
 * the rule is evaluated, and the switcher moves the vehicle only if the rule passes.
 */
using UnityEngine;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;

[RequireComponent(typeof(TrackLaneSwitcher))]
public class LaneSwitchRule : MonoBehaviour
{
    public TrackLaneChangeRule laneChangeRule;

    TrackLaneSwitcher laneSwitcher;

    public float minRange = -10.0f;
    public float maxRange = 10.0f;

    private void Awake()
    {
        laneSwitcher = GetComponent<TrackLaneSwitcher> ();

        laneSwitcher.laneSwitchTriggerEnter += new TrackLaneSwitcher.LaneSwitchTriggerEnterDelegate(LaneSwitchTriggerEnter);
    }

    private void OnDestroy()
    {
        // A new delegate made from the same method and target compares equal to the one added in
        // Awake, so this removes that subscription.
        laneSwitcher.laneSwitchTriggerEnter -= new TrackLaneSwitcher.LaneSwitchTriggerEnterDelegate(LaneSwitchTriggerEnter);
    }

    public void LaneSwitchTriggerEnter (IVehicleActionObject vehicle)
    {
        EvaluateRule (vehicle);
    }

    public void EvaluateRule(IVehicleActionObject vehicle)
    {
        if (laneChangeRule.EvaluateRule(vehicle))
        {
            laneSwitcher.SwitchLane (vehicle, laneChangeRule);
        }
    }
}
