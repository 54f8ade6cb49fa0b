using UnityEngine;
using System.Collections.Generic;
using QuaraVio.Core;

/// <summary>
/// Holds the promotion list and is resolvable through Quavarel while it is alive.
/// </summary>
public class PromotionsController : MonoBehaviour
{
    public List<Promotion> promotions;

	// Use this for initialization
	void Start () {
        Quavarel.RegisterSingleton<PromotionsController>(this);
    }
	
	/// <summary>
	/// Unregistering stops other components from resolving a destroyed controller.
	/// </summary>
	void OnDestroy () {
        Quavarel.UnregisterSingleton<PromotionsController>();
	}
}
