/*
 * Shows one stat bar slot. Setting Toggled stores the flag and shows or hides toggledOnObject to
 * match, and SetSpecial shows or hides specialIndicator.
 */
using UnityEngine;

public class StatBarIndicator: MonoBehaviour
{
	private bool				toggled = false;
	public GameObject 			toggledOnObject;
	public GameObject 			emptySlot;
	public GameObject 			specialIndicator;

	public bool Toggled
	{
		get 
		{
			return toggled; 
		}
		set
		{
			toggled = value;
			if(toggled)
			{			
				toggledOnObject.SetActive (true);
			}
			else
			{
				toggledOnObject.SetActive (false);
			}
		}
	}

	public void	SetSpecial(bool state)
	{
		specialIndicator.SetActive (state);
	}
}
