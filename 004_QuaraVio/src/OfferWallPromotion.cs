/*
 * Promotion that always counts as complete, only logs when executed and sends no analytics event.
 * Because Evaluate is always true, the base focus handler never claims its reward. It resolves
 * PromotionsController lazily from Quavarel.
 */
using UnityEngine;
using System.Collections;
using QuaraVio.Core;
using QuaraVio.Contracts.Trace;
using DeltaDNA;

public class OfferWallPromotion : Promotion
{
    private PromotionsController promoController;

    public PromotionsController PromoControlller {
        get {
            if(this.promoController == null && Quavarel.CanResolve<PromotionsController>()) {
                this.promoController = Quavarel.Resolve<PromotionsController>();
            }
            return this.promoController;
        }
    }

    protected override void ReportAnalytic() {

    }

    public override void Execute() {
        Quavarel.Log("-->> free coins execute");
    }

    /// <summary>
    /// IsComplete reads this override, so this promotion always shows as complete.
    /// </summary>
    public override bool Evaluate() {
        return true;
    }

    private IEnumerator WaitForContent() {
        yield return null;
    }
}
