/*
 * Relays pointer input to the MapGesturesTouch on the same GameObject: mouse enter and exit become
 * hover and exit, taps count only when they select that object, and hover events on MyGameObject
 * in any phase except Enter count as an exit.
 */
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Controllers;
using UnityEngine;

public class MapPointGesture : BaseBehaviour
{
	private MapGesturesTouch mapGesturesTouch;
	private GameObject pointObject;

	protected override void Awake()
	{
		mapGesturesTouch = GetComponent<MapGesturesTouch>();
		pointObject = mapGesturesTouch.gameObject;
	}

	private void OnMouseEnter()
	{
		mapGesturesTouch.OnFingerHover();
	}

	private void OnMouseExit()
	{
		mapGesturesTouch.OnFingerExit();
	}

	private void FingerTap(TapGesture gesture)
	{
		if (gesture.Selection == pointObject)
		{
			mapGesturesTouch.OnFingerTap();
		}		
	}

	private void FingerHover(FingerHoverEvent e)
	{
		if (e.Selection == MyGameObject)
		{
			switch (e.Phase)
			{
				case FingerHoverPhase.Enter:

					break;
				default:
					mapGesturesTouch.OnFingerExit();
					break;
			}	
		}
		
	}
}
