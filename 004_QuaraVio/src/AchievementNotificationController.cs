/*
 * Shows a pop-up for each completed achievement mission, one at a time. Start subscribes to the
 * static MissionController.OnAchievementMissionComplete event and hides the panel. Each completion
 * is queued, and it is shown at once only when no pop-up is up. PresentNotification takes the next
 * queued mission, fills the title, description and icon, and activates the PlayMaker FSM with a
 * BringIn event. A later call to PresentNotification shows the next mission, or on an empty queue
 * hides the panel and clears NotificationUp.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.Core.Audio;
using QuaraVio.Core;

public class AchievementNotificationController : MonoBehaviour {

	#region ATTRIBUTES

	public PlayMakerFSM	mainFSM;

	public TextMeshProUGUI achievementTitle;
	public TextMeshProUGUI achievementDesc;

	public RawImage achievementIcon;
	/// <summary>
	/// Created in Start, so completions raised before Start would find it null.
	/// </summary>
	private Queue<Mission> completeReportQueue;

	public AudioManager audioManager;

	private bool notificationUp = false;

	#endregion /ATTRIBUTES

	#region PROPERTIES

	public bool NotificationUp{
		get {
			return notificationUp;
		}
		set {
			notificationUp = value;
		}
	}

	#endregion /PROPERTIES
	// Use this for initialization
	void Start () {
		completeReportQueue = new Queue<Mission> ();
		MissionController.OnAchievementMissionComplete += OnAchievementComplete;

		mainFSM.gameObject.SetActive (false);
	}



	void OnDestroy()
	{
		// Unsubscribing keeps the static event from calling into a destroyed component.
		MissionController.OnAchievementMissionComplete -= OnAchievementComplete;
	}

	void OnAchievementComplete (Mission achievementMissionComplete) {


		completeReportQueue.Enqueue (achievementMissionComplete);
		// While a pop-up is up, the mission only waits in the queue for a later
		// PresentNotification call.
		if (!this.NotificationUp)
			PresentNotification ();
	}

	/// <summary>
	/// Raises the mission completed callback event.
	/// </summary>    
	public void PresentNotification()
	{
		if (completeReportQueue.Count > 0) 
		{
			Mission missionComplete = completeReportQueue.Dequeue();

			achievementTitle.text = missionComplete.name;
			achievementDesc.text = missionComplete.description;
			achievementIcon.texture = missionComplete.Icon;


			BringIn(missionComplete);
			this.NotificationUp = true;
		} 
		else 
		{
			mainFSM.gameObject.SetActive (false);

			this.NotificationUp = false;
		}
	}

	/// <summary>
	/// The parameter is not used; only the FSM's BringIn state animates the panel, which is why it
	/// is activated first.
	/// </summary>
	[ContextMenu("BringIn")]
	public void BringIn(Mission missionCompleted)
	{
		mainFSM.gameObject.SetActive (true);
		mainFSM.SendEvent ("BringIn");
	}

	public void Dismiss()
	{
		mainFSM.SendEvent ("Dismiss");
	}

	public void PlaySFX(int index)
	{
		audioManager.Play ( index);
	}
}
