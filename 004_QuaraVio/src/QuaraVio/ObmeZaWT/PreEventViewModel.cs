using QuaraVio.Core;
using QuaraVio.Core.Map;
using QuaraVio.Core.Map.Events;
using QuaraVio.Core.NotifyPropertyChanged;
using QuaraVio.ObmeZaWT;
using QuaraVio.ObmeZaWTCore;
using QuaraVio.ObmeZaWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Model;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;

namespace QuaraVio.ObmeZaWT
{
	/// <summary>
	/// Holds the preview data for one map event point: its name, the cups won there, the cups
	/// needed to unlock it, and whether the player's avatar stands on it.
	/// </summary>
	public class PreEventViewModel : BaseBehaviour
	{
        private Vector3 mapPointPosition;

        private MapPoint ownerPoint;
        private MapPoint currentAvatarPoint;
        private int totalEventCups = 0;
        private bool canShowPanel = false;

        private int cupsRequiredToUnlock;

        private bool isPlayerPosition;

        private int totalPointCupsWon;

        private string eventName;

        //This bool is used to display additional options when the event
		//point is physically near to the point the user has entered 
		//location
		bool showNearbyOptions = false;

		bool showMultipleOptions = false;


		//This bool keeps track of if the event is unlocked or locked
		bool isLocked = false;

		//Travel Button Press indicator
		//Must set to false on hide or panel won't show next time
		bool travelButtonPresed;

		//Local FingerGestureController cache
		private FingerGestureController fingerGestureController;

		private MapLevelInfo levelInfo;

		//EventViewModel cache
		private EventViewModel eventViewModel;

        public PreEventViewModel() : base()
        {
        }

		public MapPoint OwnerPoint
		{
			get { return ownerPoint; }
			set { ownerPoint = value;}
		}


		/// <summary>
		/// Is true if the player is in the same point.
		/// </summary>
		public bool IsPlayerPosition { 
			get { return isPlayerPosition;}
			set { isPlayerPosition = value; OnPropertyChanged("IsPlayerPosition");}
		}

		public bool TravelButtonPresed{
			get { return travelButtonPresed; }
			set { travelButtonPresed = value; }
		}

		public EventViewModel EventViewModel
		{
			get
			{
				// Re-resolves when the cached instance has been disposed, so a model torn down
				// between scenes is never handed out; returns null when none can be resolved.
				if (eventViewModel == null || (eventViewModel != null && eventViewModel.IsDisposed))
				{
					if (Quavarel.CanResolve<EventViewModel>())
					{
						eventViewModel = Quavarel.Resolve<EventViewModel>();

						// A freshly resolved instance can itself be disposed already, so it is
						// dropped and null is returned.
						if (eventViewModel != null && eventViewModel.IsDisposed)
						{
							eventViewModel = null;
						}
					}
					else
					{
						eventViewModel = null;
					}
				}

				return eventViewModel;
			}
		}

		public MapPoint CurrentAvatarPoint{
			get{
				return currentAvatarPoint;
			}
			set{
				currentAvatarPoint = value;
			}
		}

		public bool ShowMultipleOptions{
			get{ return showMultipleOptions;}
			set{showMultipleOptions = value;}
		}

		//Bool used for signaling show pannel
		public bool CanShowPanel{
			get{ return canShowPanel;}
			set{ canShowPanel = value;}
		}

		public Vector3 MapPointPosition{
			get {
				return mapPointPosition;
			}
			set {
				mapPointPosition = value;
			}
		}
		/// <summary>
		/// This auto-property has its own backing store and never reads or writes the
		/// showNearbyOptions field.
		/// </summary>
		public bool ShowNearbyOptions { get; set; }

        public MapLevelInfo LevelInfo
        {
            get
            {
                // Resolved lazily and cached; stays null and is retried on the next access while
                // no MapLevelInfo is registered.
                if (levelInfo == null && Quavarel.CanResolve<MapLevelInfo>())
                {
					levelInfo = Quavarel.Resolve<MapLevelInfo> ();
                }

                return levelInfo;
            }
        }


		public FingerGestureController FingerGestureController
		{
			get
			{
				if (fingerGestureController == null && Quavarel.CanResolve<FingerGestureController>())
				{
					fingerGestureController = Quavarel.Resolve<FingerGestureController>();
				}

				return fingerGestureController;
			}
		}
			
		public int TotalPointCupsWon{
			get { 
				return totalPointCupsWon;
			}
			set {
				totalPointCupsWon = value;
				OnPropertyChanged ("TotalPointCupsWon");
			}
		}

		public int TotalEventCups{
			get { 
				return totalEventCups;
			}
			set {
				totalEventCups = value;
				OnPropertyChanged ("TotalEventCups");
			}
		}

		/// <summary>
		/// These cups are required to unlock the event.
		/// </summary>
		/// <value>The cups required to unlock.</value>
		public int CupsRequiredToUnlock{
			get { 
				return cupsRequiredToUnlock;
			}
			set {
				cupsRequiredToUnlock = value;
				OnPropertyChanged ("CupsRequiredToUnlock");
			}
		}

        public string EventName
		{
			get { return eventName; }
			set { eventName = value;
			OnPropertyChanged("EventName");}
		}


		/// <summary>
		/// Returns true if the event data is locked.
		/// i.e. More Medals or Cups are required to access the event
		/// </summary>
		/// <value><c>true</c> if is locked; otherwise, <c>false</c>.</value>
		public bool IsLocked
		{
			get { return isLocked; }
			set { isLocked = value; OnPropertyChanged("IsLocked"); }
		}
		protected override void Awake()
		{
			base.Awake();
			// Raises change notifications as soon as the object wakes up, so bound UI can read the
			// starting values.
			NotifyPropertyChanged();


		}


		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		protected override void Start ()
		{
			base.Start ();
			//Set Panel Show Bool On and off to hide panel
			CanShowPanel = false;

			//Find model that contains the List<Event> for event mgmt
			SendMessageUpwards ("GetPreEventViewModel", this, SendMessageOptions.DontRequireReceiver);
		}

		void Update ()
		{
		}


		/// <summary>
		/// Tabulates the cups won by the player on a given event point.
		/// </summary>
		/// <param name="eventsList">Events list.</param>
		public void GetCompleteCups (List<RaceEventAsset> eventsList)
		{
			// Each event gives 0 to 3 cups, and a higher medal counts only if the lower ones are
			// held. Bronze plus silver gives 2, and gold alone gives 0.
			int cups = 0;
			if (EventViewModel != null && eventsList != null) {
				for (int i = 0; i < eventsList.Count; i++) {
					if (EventViewModel.CheckBronceMedal (eventsList [i].Definition)) {
						cups++;

						if (EventViewModel.CheckSilverMedal (eventsList [i].Definition)) {
							cups++;
							if (EventViewModel.CheckGoldMedal (eventsList [i].Definition)) {
								cups++;
							}
						}
					}
				}
			}
			// Set even when the model or list is null, so the count falls to 0 instead of keeping
			// an old value.
			TotalPointCupsWon = cups;
		}



		/// <summary>
		/// Tabulates the cups won by the player on a given Tournament point.
		/// </summary>
		/// <param name="tournamentEvent">Tournament event.</param>
		public void GetTournamentCompleteCups (RaceEvent tournamentEvent)
		{

			// Unlike GetCompleteCups, a null model or event leaves TotalPointCupsWon unchanged.
			if (EventViewModel != null && tournamentEvent != null) {
                int cups = 0;
					if (EventViewModel.CheckBronceMedal (tournamentEvent)) {
						cups++;
						if (EventViewModel.CheckSilverMedal (tournamentEvent)) {
							cups++;
							if (EventViewModel.CheckGoldMedal (tournamentEvent)) {
								cups++;
							}
						}
					}
				TotalPointCupsWon = cups;
				}


			}


		private void MoveCameraToPoint()
		{
			if (FingerGestureController != null && FingerGestureController.CameraMapPan != null && OwnerPoint != null)
			{
				// The pan target is the point's world position moved by the camera's configured
				// offset.
				Vector3 position = OwnerPoint.MyTransform.position + FingerGestureController.CameraMapPan.MoveCameraToPointOffset;
				FingerGestureController.CameraMapPan.MoveToPoint(position);
			}
		}

		public void GoToEventDetails()
		{
			// The parent is asked to push this point's events to the EventViewModel before details
			// are opened.
			SendMessageUpwards ("SendEventsToTheEventViewModel", this, SendMessageOptions.DontRequireReceiver);
			if (OwnerPoint != null && CurrentAvatarPoint != null) {
				// A different point opens its details; the point the avatar already stands on only
				// recentres the camera.
				if (OwnerPoint != CurrentAvatarPoint) {
					if (EventViewModel != null) EventViewModel.PreEventPanelPointOwner = OwnerPoint;
                    Quavarel.EventAggregator.GetEvent<EventDetailsEvent>().Publish(OwnerPoint); 
				} else {
					MoveCameraToPoint ();
				}
                  // The panels are dismissed on both paths, and the pre-event data is removed
                  // after the publish.
                  Quavarel.EventAggregator.GetEvent<DismissPreEventPanelsEVents>().Publish();
				//Remove pre event data
				if (EventViewModel != null) EventViewModel.RemoveEvent ();
			}
		}

		/// <summary>
		/// Gos to unlock.
		/// Displays the PreEvent Models to the user to "unlock new events"
		/// </summary>
		public void GoToUnlock()
		{
			if (EventViewModel != null) {
				EventViewModel.GoToUnLockEvent ();
			}
		}
			

		/// <summary>
		/// Changes the property of a given Pre-Event Ui
		/// This is required because the difference methods to call this data is 
		/// rather awkward on the FSM
		/// </summary>
		public void ChangeProperty(){
			if(CanShowPanel){

				OnPropertyChanged ("ShowMultipleOptions");

				// The coroutine only yields one frame and does nothing else.
				StartCoroutine (PauseFingerGestureController ());
			}
		}

		IEnumerator PauseFingerGestureController(){
			yield return null; // wait until the next frame. see http://docs.unity3d.com/ScriptReference/MonoBehaviour.StartCoroutine.html.
		}
	}

	/// <summary>
	/// A plain holder for one event's best results and medal flags, kept as display strings and
	/// booleans.
	/// </summary>
	public class SelectedEventInfo
	{
        public string BestScore { get; set; }
        public string BestTime { get; set; }
        public bool hasBronceMedal { get; set; }
        public bool hasSilverMedal { get; set; }
        public bool hasGoldMedal { get; set; }
    }
}
