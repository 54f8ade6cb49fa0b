/*
 * Each race UI panel gets a static delegate slot, and the public instance methods forward a show
 * or hide flag to whatever handler currently sits in that slot. Because the slots are static, a
 * panel script can register a handler and this component can trigger it without either holding a
 * reference to the other. A slot with no handler turns its call into a no-op. OnDestroy empties
 * every slot, so handlers from a torn-down race are not invoked later.
 */
using UnityEngine;

public class RaceUIFlowIntegration : MonoBehaviour
{
    public delegate void PreRaceUIToggle(bool val);
    /// <summary>
    /// Plain assignment replaces any earlier handler, while += chains several handlers so that all
    /// of them receive the flag.
    /// </summary>
    public static PreRaceUIToggle preRaceToggleDelegate;
    public delegate void CountdownUIToggle(bool val);
    public static CountdownUIToggle countdownToggleDelegate;
    public delegate void FinishRaceUIToggle(bool val);
    public static FinishRaceUIToggle finishUIToggleDelegate;
    public delegate void RaceUIToggle(bool val);
    public static RaceUIToggle raceUIToggleDelegate;
    public delegate void RaceRewardsUIToggle(bool val);
    public static RaceRewardsUIToggle rewardsUIToggleDelegate;
    public delegate void RaceResultsUIToggle(bool val);
    public static RaceResultsUIToggle resultsUIToggleDelegate;
    public delegate void PauseUIToggle(bool val);
    public static PauseUIToggle pauseUIToggleDelegate;
    public delegate void ConsumableUIToggle(bool val);
    public static ConsumableUIToggle consumableUIToggleDelegate;

    public void TogglePreRace(bool val)
    {
        // Invoking a null delegate throws, so this check lets panels that never registered a
        // handler be toggled harmlessly.
        if (preRaceToggleDelegate != null)
            preRaceToggleDelegate(val);
    }

    public void ToggleCountdown(bool val)
    {
        if (countdownToggleDelegate != null)
            countdownToggleDelegate(val);
    }

    public void ToggleFinishUI(bool val)
    {
        if (finishUIToggleDelegate != null)
            finishUIToggleDelegate(val);
    }

    public void ToggleRewardsUI(bool val)
    {
        if (rewardsUIToggleDelegate != null)
            rewardsUIToggleDelegate(val);
    }

    public void ToggleResultsUI(bool val)
    {
        if (resultsUIToggleDelegate != null)
            resultsUIToggleDelegate(val);
    }

    public void TogglePauseUI(bool val)
    {
        if (pauseUIToggleDelegate != null)
            pauseUIToggleDelegate(val);
    }

    public void ToggleConsumableUI(bool val)
    {
        if (consumableUIToggleDelegate != null)
            consumableUIToggleDelegate(val);
    }

    public void ToggleRaceUI(bool val)
    {
        if (raceUIToggleDelegate != null)
            raceUIToggleDelegate(val);
    }

    public void CheckOrientation()
    {
        // The check is skipped silently when no OrientationCheck instance exists.
        if (OrientationCheck.Instance != null)
        {
            OrientationCheck.Instance.CheckOrientationChanges();
        }
    }

    void OnDestroy()
    {
        // Static fields outlive this component, so clearing them releases the handlers and the
        // objects those handlers reference.
        preRaceToggleDelegate = null;
        countdownToggleDelegate = null;
        finishUIToggleDelegate = null;
        rewardsUIToggleDelegate = null;
        resultsUIToggleDelegate = null;
        consumableUIToggleDelegate = null;
        pauseUIToggleDelegate = null;
        raceUIToggleDelegate = null;
    }
}
