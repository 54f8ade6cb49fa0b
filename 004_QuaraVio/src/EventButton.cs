/*
 * Shows one of two state objects for a button, selected by ButtonEnabled.
 */
using UnityEngine;

public class EventButton : MonoBehaviour 
{
	public GameObject enabledState;
	public GameObject disabledState;
	private bool buttonEnabled = false;

	public bool ButtonEnabled
	{
		get{return buttonEnabled;}
		// The setter activates exactly one of the two objects; the getter reflects only the last
		// value set.
		set{

			buttonEnabled =value;
			if(buttonEnabled)
			{

				enabledState.SetActive(true);
				disabledState.SetActive(false);
				
			}else
			{

				enabledState.SetActive(false);
				disabledState.SetActive(true);

			}
		}
	}
}
