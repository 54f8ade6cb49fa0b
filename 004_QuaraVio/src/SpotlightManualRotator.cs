/*
 * Turns horizontal drags of a ScrollRect's content into spotlight camera rotation calls, comparing
 * each drag event's content x with the previous one. It must be on the same object as the
 * ScrollRect.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SpotlightManualRotator : MonoBehaviour, IDragHandler {

	private ScrollRect scroll; 
	private RectTransform scrollRectTransform;
	public CharacterStoreIntegration csi;
	private float lastPosition;
	private float actualPosition;
	
	void Start () 
	{
		scroll = GetComponent<ScrollRect>();
		scrollRectTransform = scroll.content.GetComponent<RectTransform>();
	}
	
	public void OnDrag(PointerEventData data)
	{
		actualPosition = scrollRectTransform.anchoredPosition.x;
		// Within 1 unit of the centre nothing rotates. Outside that band, movement away from
		// centre rotates toward that side, and movement back rotates the other way.
		if(actualPosition > 1.0f)
		{
			if(actualPosition > lastPosition)
				csi.RotateRightSpotlightCamera();
			else
				csi.RotateLeftSpotlightCamera();
		}
		else if(actualPosition < -1.0f)
		{
			if(actualPosition < lastPosition)
				csi.RotateLeftSpotlightCamera();
			else
				csi.RotateRightSpotlightCamera();
		}
		// Updated on every drag event, including ones inside the band.
		lastPosition = scrollRectTransform.anchoredPosition.x;
			
	}
}
