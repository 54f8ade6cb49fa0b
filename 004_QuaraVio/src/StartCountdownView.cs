/*
 * Links the start countdown to the start power-up UI. Update polls the countdown value and
 * publishes EnableStartPowerupButtonEvent once each time the value reaches 2, and the latch resets
 * at 1. ActivateStartPowerup marks the boost as used on the HUD view model, tells the HUD view,
 * and plays the effect; ActivateTouchStartParticles only plays the effect.
 */
using UnityEngine;
using QuaraVio.Core;
using QuaraVio.Core.Effects;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWT;

public class StartCountdownView : MonoBehaviour
{
    public StartCountdownIntegration startCountdownIntegration;
    
    /// <summary>
    /// Latch that keeps the enable event from being republished every frame while the countdown
    /// shows 2.
    /// </summary>
    private bool eventPublish;
    
    [SerializeField]
    private VisualEffectBase startPowerupEffect;
    
    private GameHudViewModel gameHudViewModel;
    private GameHudView gameHudView;

    /// <summary>
    /// Reads the shared static Instance on each access.
    /// </summary>
    public GameHudViewModel GameHudViewModel
    {
        get { return GameHudViewModel.Instance; }
    }

    public GameHudView GameHudView
    {
        get { return GameHudView.Instance; }
    }

    public void ActivateTouchStartParticles()
    {
        Quavarel.Log("-->> activate start particles");
        if (startPowerupEffect != null)
        {
            startPowerupEffect.PlayEffect();
        }
    }

    public void ActivateStartPowerup()
    {
        Quavarel.Log("-->> **1 activate start power up");
        // The used flag is set before the view is told to activate the power-up.
        GameHudViewModel.startBoostButtonUsed = true;
        GameHudView.ActivateStartPowerup();

        if (startPowerupEffect != null)
        {
            startPowerupEffect.PlayEffect();
        }
    }

    void Update()
    {
        if (startCountdownIntegration != null)
        {
            // For example, the sequence 3, 2, 2, 1 publishes once on the first 2 and clears the
            // latch at 1, so a later 2 would publish again.
            if (startCountdownIntegration.currentCountDownValueVariable.Value == 1)
            {
                eventPublish = false;
            }
            else if (startCountdownIntegration.currentCountDownValueVariable.Value == 2 && !eventPublish)
            {
                eventPublish = true;
                Quavarel.EventAggregator.GetEvent<EnableStartPowerupButtonEvent>().Publish();
            }
        }
    }
}
