/*
 * Shows and dismisses the pre-race panel, and lets the race-track intro be skipped by hiding that
 * panel and telling RaceIntroAnimationController to end the intro. The view registers itself with
 * C2gs while it exists so other code can resolve it as a singleton, and it holds a
 * StartAnimationFinishedEvent subscription for that same lifetime.
 */
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.Cameras;
using QuaraVio.NitroChimpWT.UI;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using UnityEngine;

public class PreRaceView : MonoBehaviour
{
    public PreRacePanelIntegration preRaceIntegration;    
    public RaceIntroViewModel raceIntroViewModel;
    private RaceStartCameraAnimator raceStartCameraAnimator;

    #region properties
    /// <summary>
    /// Resolves the camera animator from C2gs when first read and again whenever the cached one has
    /// been disposed. It returns null when nothing can be resolved or the resolved instance is
    /// already disposed, so callers must check for null.
    /// </summary>
    public RaceStartCameraAnimator RaceStartCameraAnimatior
    {
        get
        {
            if (raceStartCameraAnimator == null || (raceStartCameraAnimator != null && raceStartCameraAnimator.IsDisposed))
            {
                if (C2gs.CanResolve<RaceStartCameraAnimator>())
                {
                    raceStartCameraAnimator = C2gs.Resolve<RaceStartCameraAnimator>();

                    if (raceStartCameraAnimator != null && raceStartCameraAnimator.IsDisposed)
                    {
                        raceStartCameraAnimator = null;
                    }
                }
                else
                {
                    raceStartCameraAnimator = null;
                }
            }

            return raceStartCameraAnimator;
        }

    }
    #endregion

    #region unity behaviour

    private void Awake()
    {
        C2gs.RegisterSingleton<PreRaceView>(this);
        C2gs.EventAggregator.GetEvent<StartAnimationFinishedEvent>().Subscribe(OnStartAnimationFinished);
    }
        
    private void OnDestroy()
    {
        C2gs.UnregisterSingleton<PreRaceView>();
        C2gs.EventAggregator.GetEvent<StartAnimationFinishedEvent>().Unsubscribe(OnStartAnimationFinished);
    }
    #endregion


    #region events and methods
    void OnStartAnimationFinished()
    {        
    }

    public void HidePanel()
    {
        C2gs.Log("-->> hide panel");
        if (preRaceIntegration != null)
        {
            // Both panel calls do nothing when no integration is assigned in the inspector.
            preRaceIntegration.Dismiss();
        }
    }

    public void SkipRaceTrackIntro()
    {
        HidePanel();
        RaceIntroAnimationController.Instance.EndIntro();
    }
    
    public void ShowPanel()
    {       
        if (preRaceIntegration != null)
        {
            preRaceIntegration.BringIn();
        }
    }
    
    #endregion
}
