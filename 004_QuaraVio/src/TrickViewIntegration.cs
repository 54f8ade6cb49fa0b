/*
 * Shows on-screen stunt feedback during a race. Awake subscribes to race and crash events on the
 * Quavarel event aggregator and caches the label objects and their effects. RaceStart then hooks
 * ShowTrickInfo, ShowTrickValoration and HideAll onto the tricks controller's callbacks, so later
 * control comes from that controller. ShowTrickInfo shows the running combo and score, and
 * ShowTrickValoration shows the rating and final score, publishes a PointsAwardedEvent and
 * schedules HideAll. A race finish or restart hides everything, and OnDestroy undoes the
 * subscriptions, pending invokes and callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using QuaraVio.Core.Effects;

using System;
using QuaraVio;
using QuaraVio.Core;
using QuaraVio.Core.EventAggregator.Events;
using QuaraVio.ObmeZaWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.ObmeZaWT;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore.Controllers;

public class TrickViewIntegration : MonoBehaviour {

    #region Constants
    /// <summary>
    /// Seconds that ShowTrickValoration waits before the invoked HideAll clears the final feedback.
    /// </summary>
    private const float TRICK_FEEDBACK_DELAY = 2f;
    #endregion

    #region Inspector variables
    public TMPro.TextMeshProUGUI valorationLabelTP;
    public RectTransform ValorationParent;
	/// <summary>
	/// Used to project this object's position into viewport coordinates for the PointsAwardedEvent.
	/// </summary>
	[SerializeField] private Camera tricksCamera;
	public TMPro.TextMeshProUGUI stuntComboLabelTP;
    public TMPro.TextMeshProUGUI stuntScoreLabelTP;
    public RectTransform stunValorationParent;
	public TMPro.TextMeshProUGUI finalStuntScoreLabelTP;

	[SerializeField] private SpriteRoot valorationBGSprite;

	//	UI Component version
	public UnityEngine.UI.Image valorationBGSpriteU;
    public UnityEngine.UI.Image stunScoreBackground;
    #endregion

    #region Cached variables
    private GameObject comboLabelGameObject;
    private GameObject valorationLabelGameObject;
    private GameObject scoreLabelGameObject;
    private GameObject finalScoreLabelGameObject;

    private ITricksController tricksController;

    /// <summary>
    /// Read from the GameHudViewModel singleton on every access, so it is null whenever no instance
    /// exists.
    /// </summary>
    private ITricksController TricksController
    {
        get
        {
            ITricksController tricks = null;

            if(GameHudViewModel != null)
            {
                tricks = GameHudViewModel.TricksController;
            }

            return tricks;
        }
    }

    private VisualEffectBase valorationEffects;
    private VisualEffectBase scoreEffects;
    private VisualEffectBase finalScoreEffects;
    private VisualEffectBase comboEffects;

    private TrackController trackController;

    /// <summary>
    /// Lazily resolves the controller from Quavarel and resolves again once the cached one is
    /// disposed. It returns null when nothing can be resolved or the resolved instance is already
    /// disposed, so callers must check for null.
    /// </summary>
    public TrackController TrackController
    {
        get
        {
            if(this.trackController == null || (this.trackController != null && this.trackController.IsDisposed))
            {
                if (Quavarel.CanResolve<TrackController>())
                {
                    this.trackController = Quavarel.Resolve<TrackController>();
                    if(this.trackController == null || this.trackController.IsDisposed)
                    {
                        this.trackController = null;
                    }
                }
                else
                {
                    this.trackController = null;
                }
            }

            return this.trackController;
        }
    }

	public GameHudViewModel GameHudViewModel
	{
		get
		{
			return GameHudViewModel.Instance;
		}
	}

    private bool raceStartFlag = false;
    #endregion

    private GameHudViewModel viewModel;

    #region Monobehaviour's methods   

    /// <summary>
    /// Labels start disabled so nothing shows until a trick callback fires. Each block is skipped
    /// when its inspector reference is unset, which leaves its cached object and effect null; the
    /// Hide methods check for that.
    /// </summary>
    void Awake () {
        Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Subscribe(RaceStart);
        Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Subscribe(RaceFinished);
        Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(RaceRestart);
        Quavarel.EventAggregator.GetEvent<VehicleCrashedEvent>().Subscribe(VehicleCrashed);
        Quavarel.EventAggregator.GetEvent<VehicleRestoreCrashEvent>().Subscribe(RestoreVehicle);

        if (this.stuntComboLabelTP != null)
        {
            this.comboLabelGameObject = this.stuntComboLabelTP.gameObject;
            this.comboEffects = comboLabelGameObject.GetComponent<VisualEffectBase>();
            this.stuntComboLabelTP.enabled = false;
        }

        // The effect comes from ValorationParent rather than the label's own object, so
        // ValorationParent must be assigned whenever valorationLabelTP is.
        if (this.valorationLabelTP != null)
        {
            this.valorationLabelGameObject = this.ValorationParent.gameObject;
            this.valorationEffects = valorationLabelGameObject.GetComponent<VisualEffectBase>();
            this.valorationLabelTP.enabled = false;
        }

        // The score label is not disabled here; its visibility follows stunValorationParent, which
        // ShowTrickInfo activates and HideScoreLabel deactivates.
        if (this.stunValorationParent != null)
        {
            this.scoreLabelGameObject = this.stunValorationParent.gameObject;
            this.scoreEffects = scoreLabelGameObject.GetComponent<VisualEffectBase>();

        }

        if (this.finalStuntScoreLabelTP != null)
        {
            this.finalScoreLabelGameObject = this.finalStuntScoreLabelTP.gameObject;
            this.finalScoreEffects = finalScoreLabelGameObject.GetComponent<VisualEffectBase>();
            this.finalStuntScoreLabelTP.enabled = false;
        }

        if (this.valorationBGSpriteU != null)
        {
            this.valorationBGSpriteU.enabled = false;
        }

    }

    /// <summary>
    /// Cancelling invokes first drops a pending HideAll so it cannot run on a destroyed object.
    /// Clearing the callbacks leaves the controller with no delegates pointing at this component.
    /// </summary>
    private void OnDestroy()
    {
        CancelInvoke();
        Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(RaceStart);
        Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(RaceFinished);
        Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(RaceRestart);
        Quavarel.EventAggregator.GetEvent<VehicleCrashedEvent>().Unsubscribe(VehicleCrashed);
        Quavarel.EventAggregator.GetEvent<VehicleRestoreCrashEvent>().Unsubscribe(RestoreVehicle);

        if (this.TricksController != null)
        {
            this.TricksController.OnNotifyScoreChanged = null;
            this.TricksController.OnNotifyComboFinished = null;
            this.TricksController.OnNotifyComboCancelled = null;
        }
    }
    #endregion

    #region Private/Protected functions

    /// <summary>
    /// Callbacks are assigned, not added, so they replace any earlier ones. If no GameHudViewModel
    /// exists at race start, nothing is hooked and no trick feedback shows for that race.
    /// </summary>
    private void RaceStart ()
    {
        this.raceStartFlag = true;
        if (this.TricksController != null)
        {
            this.TricksController.OnNotifyScoreChanged = ShowTrickInfo;
            this.TricksController.OnNotifyComboFinished = ShowTrickValoration;
            this.TricksController.OnNotifyComboCancelled = HideAll;
        }
    }

    private void RestoreVehicle(bool obj)
    {

    }

    private void VehicleCrashed(CrashDetail obj)
    {

    }

    /// <summary>
    /// Runs on each score change. It cancels the pending auto-hide so updates in the middle of a
    /// combo are not cleared, hides the rating and final score left from a previous combo, then
    /// shows the combo text and running score again. It relies on comboEffects and scoreEffects
    /// existing whenever their labels are assigned.
    /// </summary>
    private void ShowTrickInfo()
    {
            base.CancelInvoke("HideAll");
            HideValorationLabel();
            HideFinalScoreLabel();
            HideComboLabel();

            if (this.stuntComboLabelTP != null)
            {
                this.stuntComboLabelTP.text = TricksController.PlayerComboString;
                this.stuntComboLabelTP.enabled = true;
                this.comboEffects.PlayIntro();
            }

            if (this.stuntScoreLabelTP != null)
            {
                // stunValorationParent must be assigned whenever stuntScoreLabelTP is, or this
                // line throws.
                this.stunValorationParent.gameObject.SetActive(true);

                // N0 groups thousands and drops decimals; for example, 12345 becomes "12,345"
                // under an en-US culture.
                this.stuntScoreLabelTP.text = string.Format("{0:N0}", TricksController.PlayerTrickAction.CurrentStuntScore);
                this.stuntScoreLabelTP.enabled = true;
                this.scoreEffects.PlayIntro();
        }
    }

    /// <summary>
    /// Needs the GameObject cached in Awake, so it does nothing if the label was unset when Awake
    /// ran.
    /// </summary>
    private void HideComboLabel()
    {
        if (this.stuntComboLabelTP != null && this.comboLabelGameObject != null)
        {
            this.comboEffects.PlayEffect();
                
                this.stuntComboLabelTP.enabled = false;
        }
    }

    private void HideValorationLabel()
    {
        if (this.valorationLabelTP != null && this.valorationLabelGameObject != null)
        {
            this.valorationEffects.PlayEffect();
            this.valorationLabelTP.enabled = false;
        }

        if (this.valorationBGSpriteU != null)
        {
            this.valorationBGSpriteU.enabled = false;
        }
        
        
    }

    private void HideFinalScoreLabel()
    {
        if (this.finalStuntScoreLabelTP != null && this.finalScoreLabelGameObject != null)
        {
            this.finalScoreEffects.PlayEffect();
            this.finalStuntScoreLabelTP.enabled = false;                
        }
    }

    /// <summary>
    /// Unlike the other Hide methods, it also deactivates stunValorationParent, reversing the
    /// SetActive(true) in ShowTrickInfo.
    /// </summary>
    private void HideScoreLabel()
    {
        if (this.stuntScoreLabelTP != null && this.scoreLabelGameObject != null)
        {
            this.scoreEffects.PlayEffect();

            this.stunValorationParent.gameObject.SetActive(false);
            this.stuntScoreLabelTP.enabled = false;
        }
    }

    /// <summary>
    /// Runs when a combo finishes. It clears everything, then shows the combo, the rating text that
    /// the controller builds from the current stunt score, the final score and the background.
    /// </summary>
    private void ShowTrickValoration()
    {
        base.CancelInvoke("HideAll");
        HideAll();

		if (this.stuntComboLabelTP != null)
        {
            this.stuntComboLabelTP.text = TricksController.PlayerComboString;
            this.stuntComboLabelTP.enabled = true;
            this.comboEffects.PlayIntro();
        }
        
        if(this.valorationLabelTP != null)
        {
			this.valorationLabelTP.text = this.TricksController.UpdateComboValorationString(TricksController.PlayerTrickAction.CurrentStuntScore);
			this.valorationLabelTP.enabled = true;
            this.valorationEffects.PlayIntro();
        }

        if (this.finalStuntScoreLabelTP != null)
        {            
            this.finalStuntScoreLabelTP.text = string.Format("{0:N0}", TricksController.PlayerTrickAction.CurrentStuntScore);
            this.finalStuntScoreLabelTP.enabled = true;            
            this.finalScoreEffects.PlayIntro();
        }


        if (this.valorationBGSpriteU != null)
        {
           this.valorationBGSpriteU.enabled = true;
        }

        // Publishes this transform's viewport position as seen by tricksCamera, together with the
        // literal arguments 0, -1 and false; tricksCamera must be assigned or this throws.
        EventAgregatorExtensions.GetEvent<PointsAwardedEvent>(Quavarel.EventAggregator).Publish(new PointsAwardedEventArguments(this.tricksCamera.WorldToViewportPoint(this.transform.position), 0, -1, false));
        // Invoke finds HideAll by name, as the CancelInvoke calls do, so renaming the method
        // silently stops the auto-hide.
        base.Invoke("HideAll", TRICK_FEEDBACK_DELAY);
    }

    /// <summary>
    /// Also serves as the combo-cancelled callback and as the target of the delayed invoke.
    /// </summary>
    private void HideAll()
    {
        HideValorationLabel();
        HideFinalScoreLabel();
        HideScoreLabel();
        HideComboLabel();
    }

    /// <summary>
    /// A finish is handled exactly like a restart: the flag is cleared and all labels are hidden.
    /// </summary>
    private void RaceFinished(RaceFinishedEventArguments args)
    {
        RaceRestart();
    }

    private void RaceRestart()
    {
        this.raceStartFlag = false;
        this.HideAll();
    }
    #endregion
}
