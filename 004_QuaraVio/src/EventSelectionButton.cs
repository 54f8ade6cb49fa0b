/*
 * Shows a single event-type button out of six, chosen by the assigned TrackEventType, and lets
 * callers enable or disable whichever one is showing. Two separate indicator objects are toggled
 * on their own. Assigning EventType decides which button is visible. ToggleEventState acts on the
 * button for the type current at that moment, so the type must be set before the button is enabled
 * or disabled.
 */
using UnityEngine;
using QuaraVio.NitroChimpWTCore.Model;

public class EventSelectionButton : MonoBehaviour
{
	public EventButton speedCupButton;
	public EventButton vsButton;
	public EventButton timeAttackButton;
	public EventButton styleCupButton;
	public EventButton eliminationButton;
	public EventButton tutorialButton;
	public GameObject newIndicator;
	public GameObject specialLeaderBoardIndicator;

	/// <summary>
	/// Backing field for EventType; ToggleEventState reads it to pick the button to change.
	/// </summary>
	TrackEventType eventType;
	public TrackEventType EventType
	{
		get
		{
			return eventType;
		}
		set
		{
			eventType = value;
			// first disable all type
			speedCupButton.gameObject.SetActive(false);
			vsButton.gameObject.SetActive(false);
			timeAttackButton.gameObject.SetActive(false);
			styleCupButton.gameObject.SetActive(false);
            tutorialButton.gameObject.SetActive(false);
            eliminationButton.gameObject.SetActive(false);

            // Because all six buttons were hidden just above, a change of type never leaves two of
            // them visible, and a type without a case here leaves none visible.
            switch (eventType)
            {
                case TrackEventType.SpeedCup:
                    speedCupButton.gameObject.SetActive(true);
                    break;
                case TrackEventType.HeadToHead:
                    vsButton.gameObject.SetActive(true);
                    break;
                case TrackEventType.TimeAttack:
                    timeAttackButton.gameObject.SetActive(true);
                    break;
                case TrackEventType.StyleCup:
                    styleCupButton.gameObject.SetActive(true);
                    break;
                case TrackEventType.Elimination:
                    eliminationButton.gameObject.SetActive(true);
                    break;
                case TrackEventType.Tutorial:
                    tutorialButton.gameObject.SetActive(true);
                    break;
			}
		}
	}

	/// <summary>
	/// Only the current type's button changes. The hidden buttons keep whatever ButtonEnabled value
	/// they had, and a type without a case changes nothing.
	/// </summary>
	public void ToggleEventState(bool enabled)
	{
		switch ( EventType )
		{
		case TrackEventType.SpeedCup:
			speedCupButton.ButtonEnabled = enabled;
			break;

		case TrackEventType.TimeAttack:
			timeAttackButton.ButtonEnabled = enabled;
			break;
                
		 case TrackEventType.Elimination:
			eliminationButton.ButtonEnabled = enabled;
			break;
                
        case TrackEventType.StyleCup:
            styleCupButton.ButtonEnabled = enabled;
            break;
                
        case TrackEventType.HeadToHead:
			vsButton.ButtonEnabled = enabled;
			break;
                
		case TrackEventType.Tutorial:
			tutorialButton.ButtonEnabled = enabled;
			break;
		}
	}
    
    public void ToggleNew(bool isNew)
    {
        newIndicator.SetActive(isNew);
    }
    
    public void ToggleSpecialLeaderboardIndicator(bool state)
    {
    	specialLeaderBoardIndicator.SetActive( state );
    }
}
