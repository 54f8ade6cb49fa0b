/*
 * Plays a bundle item's preview effect. When its PlayMaker FSM holds a currency id and quantity,
 * it also asks the store preview singleton to animate that currency from this item's world
 * position.
 */
using UnityEngine;

using QuaraVio.Core;
using QuaraVio.Core.Effects;
using HutongGames.PlayMaker;

public class BundleContentItemIntegration : PreviewItemItegrationBase
{

    [SerializeField]
    private VisualEffectBase visualEffect;

    private FsmFloat currencyQuantityVariable;

    private FsmString currencyIdVariable;

    protected override void Start()
    {
        // The base Start runs before the two FSM variables are looked up by name.
        base.Start();

        currencyQuantityVariable = fsm.FsmVariables.GetFsmFloat("currencyQuantity");
        currencyIdVariable = fsm.FsmVariables.GetFsmString("currencyId");
    }

    public void PlayEffect()
    {
        // Without a visual effect nothing plays, the currency particles included.
        if (visualEffect != null)
        {
               visualEffect.PlayIntro();

            // Play particles
            if (currencyQuantityVariable != null && currencyIdVariable != null)
            {
                string currencyId = currencyIdVariable.Value;

                // A null or empty id skips the particles, although the intro has already played.
                if (!string.IsNullOrEmpty(currencyId))
                {
                    PlayCurrencyParticles(currencyId, currencyQuantityVariable.Value);
                }

            }
        }
    }


    public void PlayCurrencyParticles(string currencyId, float currencyQuantity)
    {
    
        // Nothing happens when no StoreBundlePreviewIntegration instance exists.
        if (StoreBundlePreviewIntegration.Instance != null)
        {
            StoreBundlePreviewIntegration.Instance.SetCurrencyAnimationParams(transform.position, currencyId, currencyQuantity);
        }

    }

}
