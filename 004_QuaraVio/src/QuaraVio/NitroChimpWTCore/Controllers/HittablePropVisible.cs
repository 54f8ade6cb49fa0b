/*
 * Records whether Unity reports this renderer as seen by any camera; props poll it before
 * resetting.
 */
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
public class HittablePropVisible : MonoBehaviour {

	public bool Visible { get; set; }

	void OnBecameVisible()
	{
		Visible = true;
	}

	void OnBecameInvisible()
	{
		Visible = false;
	}
}
}
