/*
 * Resizes a backing frame to fit this panel's content and shifts two sets of objects by half the
 * frame's change in height. Unlike the base RepositionPanel, it does not recurse into child
 * containers or restore the saved position first.
 */
using UnityEngine;

namespace QuaraVio.UI
{
public class StackPanelResizer : StackPanelContainer {

	[SerializeField] PackedSprite backFrame;
	[SerializeField] GameObject[] objectsToMoveDown;
	[SerializeField] GameObject[] objectsToMoveUp;
	[SerializeField] float heightOffSet = 0.5f;
	[SerializeField] float widthOffSet = 0.5f;
	
	// reposition this panel
	public override void RepositionPanel()
	{
		// The content size comes from this call, and SetSize adds the width and height offsets to
		// it.
		CalculateViewableArea();
		// The height is read before and after SetSize so objects move by the size actually
		// applied. For example, if the height goes from 2 to 3, objects to move down drop 0.5 and
		// objects to move up rise 0.5.
		float backFrameOldHeight = backFrame.height;
		backFrame.SetSize(ViewableArea.x + widthOffSet, ViewableArea.y + heightOffSet);
		float backFrameNewHeight = backFrame.height;
		Debug.Log("back frame initial " + backFrameOldHeight + " back frame actual " + backFrameNewHeight);
		
		if (objectsToMoveDown != null) {
			for (int i =0; i <objectsToMoveDown.Length; i++) {
				Vector3 newPos = new Vector3(objectsToMoveDown[i].transform.localPosition.x,
				                             objectsToMoveDown[i].transform.localPosition.y - ((backFrameNewHeight - backFrameOldHeight)/2f),
				                             objectsToMoveDown[i].transform.localPosition.z);
				objectsToMoveDown[i].transform.localPosition = newPos;
			}
		}
		
		if (objectsToMoveUp != null) {
			for (int i =0; i <objectsToMoveUp.Length; i++) {
				Vector3 newPos = new Vector3(objectsToMoveUp[i].transform.localPosition.x,
				                             objectsToMoveUp[i].transform.localPosition.y + ((backFrameNewHeight - backFrameOldHeight)/2f),
				                             objectsToMoveUp[i].transform.localPosition.z);
				objectsToMoveUp[i].transform.localPosition = newPos;
			}
		}
	}
}
}
