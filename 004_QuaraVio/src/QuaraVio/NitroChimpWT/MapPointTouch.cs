/*
 * Links one map point object to the map event bus and to the view models that show its race or
 * tournament events. Awake copies the zone, event number and event assets from the point asset,
 * caches the gesture and effects components, and subscribes handlers for touch, arrival, scene
 * load, path animation and stop-flow events; OnDestroy removes the same subscriptions. On scene
 * load it counts unplayed events and records unlock effects in the shared map level info. Arrival
 * and the end of a path animation refresh the pre-event panel after half a second. A touch pushes
 * unlock requirements, panel data and event lists to the view models.
 */
using QuaraVio.ObmeZaWT;
using QuaraVio.ObmeZaWTCore.Controllers;
#pragma warning disable 1591

namespace QuaraVio.NitroChimpWT {

	using System;
	using System.Collections;
	using System.Collections.Generic;
	using QuaraVio.Core;
	using QuaraVio.Core.Map;
	using QuaraVio.Core.Map.Events;
	using QuaraVio.Core.EventAggregator;
	using QuaraVio.Contracts.UI;
	using QuaraVio.NitroChimpWTCore;
	using QuaraVio.NitroChimpWTCore.Model;
	using UnityEngine;
	using QuaraVio.NitroChimpWTCore.Controllers;
	using Map;

	/// <summary>
	/// Every instance receives every published map event, so most handlers first compare the
	/// event's point with this object's own point (CurrentPoint) or with the avatar's point.
	/// </summary>
	public class MapPointTouch : BaseBehaviour  {

		/// <summary>
		/// When assigned, Awake overwrites zoneNumber, eventNumber, raceEvent and tournamentEvent
		/// from this asset, so the serialized values only count when it is null.
		/// </summary>
		public MapPointAsset pointDefinition;

		[SerializeField]
		private string targetPropertyName = "NewEvents";
		private string targetTypeName = "MapPointTouch";

		private MapPointFx mapPointFX;

		/// <summary>
		/// Filled in Awake from a MapPointFx on the same GameObject, and null when there is none.
		/// </summary>
		public MapPointFx MapPointFX {
			get { return mapPointFX; }
		}

		/// <summary>
		/// Optional. Awake hands this component to it, and the setters below forward their values
		/// only when Unity's object test passes, so an unassigned or destroyed signal is skipped.
		/// </summary>
		public RouteSignalController routeSignal;

		/// <summary>
		/// Shared by every instance and written by OnTouchPoint and CopyPointConfig, so they hold
		/// whatever the last touched or copied point set.
		/// </summary>
		public static List<RaceEventAsset> RaceEventList;
		public static TournamentEventAsset TournamentEvent;

		public static int CurrentZoneNumber;
		public static int CurrentEventNumber;

		/// <summary>
		/// Static, so it holds the adjacency result of the last touch that published
		/// EventDetailsEvent, whichever instance handled it.
		/// </summary>
		public static bool isAdjacent = false;
		private bool isAdjacentNoTouch = false;

		public bool IsAdjacentNoTouch {
			get { return isAdjacentNoTouch; }
		}

		/// <summary>
		/// Set from StopMapFlowEvent. While it is true, UpdatePanels leaves the pre-event view
		/// model untouched.
		/// </summary>
		private bool canShowPreEventPanels;

		/// <summary>
		/// Set from MapPointArrivalEvent to the point the avatar stands on. It stays null until the
		/// first arrival.
		/// </summary>
		private MapPoint currentPointAvatar;
		/// <summary>
		/// The last point touched on the map, not necessarily this object's point.
		/// </summary>
		private MapPoint currentPointTouch;

		private IDialogBox dialogBox;
		private MapGesturesTouch mapGesturesTouch;
		private PreEventViewModel preEventViewModel;
		private ProfileManager profileManager;

		private int unPlayedEventsCount;

		private int totalEventCups;

		/// <summary>
		/// Three cups per race event, or three for a tournament (see UpdatePanels and
		/// UpdateSignalCups). Setting it raises a change notification and mirrors the value on the
		/// route signal.
		/// </summary>
		public int TotalEventCups {
			get { return totalEventCups; }
			set {
				totalEventCups = value;
				OnPropertyChanged("TotalEventCups");
				if(routeSignal){
					routeSignal.TotalEventCups = totalEventCups;
				}
			}
		}
		private int cupsWonOnEvent;
		public int CupsWonOnEvent {
			get { return cupsWonOnEvent; }
			set {
				cupsWonOnEvent = value;
				OnPropertyChanged("CupsWonOnEvent");
				if(routeSignal){
					routeSignal.CupsWonOnEvent = cupsWonOnEvent;
				}
			}
		}

		public int UnPlayedEventsCount {
			get { return unPlayedEventsCount; }
			set {
				unPlayedEventsCount = value;
				if(routeSignal){
					routeSignal.UnPlayedEventsCount = unPlayedEventsCount;
				}
			}
		}
		/// <summary>
		/// Supplied from outside through GetPreEventViewModel. Every use below checks it for null
		/// first.
		/// </summary>
		public PreEventViewModel PreEventViewModel {
			get { return preEventViewModel; }
			set {
				preEventViewModel = value;
			}
		}

		private bool canUnlockPoint;

		public bool CanUnlockPoint
		{
            get { return canUnlockPoint;}
            set
            {
                canUnlockPoint = value;
				OnPropertyChanged("CanUnlockPoint");
            }
        }

		private bool zoneBlocked;
		public bool ZoneBlocked
		{
			get { return zoneBlocked;}
			set
			{
				zoneBlocked = value;
				OnPropertyChanged("ZoneBlocked");
			}
		}
		[SerializeField]
        private GameObject blockIndicatorObject;

        [SerializeField]
        private CloudsBehavior cloudBehavior;
		[SerializeField]
		private bool hasZoneBlocker;

		private NitroChimpWT.Map.NitroMapController mapController;

		/// <summary>
		/// Resolves again on every read while a MapController is registered. The cast yields null
		/// when the registered controller is a different type, and the last value stays when none
		/// is registered.
		/// </summary>
		public NitroChimpWT.Map.NitroMapController MapController
		{
			get{
				if(C2gs.CanResolve<MapController>()){
					mapController = C2gs.Resolve<MapController>() as Map.NitroMapController;
				}
				return mapController;
			}
		}

		private EventViewModel viewModel;

		/// <summary>
		/// Resolves again whenever the cache is empty or disposed, and returns null when nothing is
		/// registered or the resolved model is already disposed, so callers must allow for null.
		/// </summary>
		public EventViewModel ViewModel {
			get{

				if(viewModel == null || viewModel != null && viewModel.IsDisposed){
					if(C2gs.CanResolve<EventViewModel>()){
						viewModel = C2gs.Resolve<EventViewModel>();

						if(viewModel != null && viewModel.IsDisposed){
							viewModel = null;
						}
					}else{
						viewModel = null;
					}
				}

				return viewModel;
			}
		}


		private PlayerResources playerResources;
		/// <summary>
		/// Gets the current player resources.
		/// </summary>
		/// <returns>The player resource.</returns>
		public PlayerResources CurrentPlayerResources{
	       // Reads the current profile's resources on every call while a ProfileManager resolves;
	       // otherwise it returns the last cached value, which is null if none was ever read.
	       get
	       {
	          if (ProfileManager != null)
	             playerResources = ProfileManager.CurrentPlayerProfile.Resources;
	          return playerResources;
	       }
	    }

		/// <summary>
		/// Cached after the first successful resolve. Until then every read tries again and may
		/// return null.
		/// </summary>
		public IDialogBox DialogBox{
			get{
				if(dialogBox == null){
					if(C2gs.CanResolve<IDialogBox>())
						dialogBox = C2gs.Resolve<IDialogBox>();
				}
				return dialogBox;
			}
		}

		/// <summary>
       /// Gets the profile manager.
       /// </summary>
       public ProfileManager ProfileManager {
           get{
 				// Cached after the first successful resolve, like DialogBox.
 				if(profileManager == null){
                 if(C2gs.CanResolve<ProfileManager>())
                    profileManager = C2gs.Resolve<ProfileManager>();
              }
              return profileManager;
           }
       }

	   /// <summary>
	   /// The point handled by the MapGesturesTouch on this GameObject, that is, this object's own
	   /// map point. It is null before Awake or without that component.
	   /// </summary>
	   public MapPoint CurrentPoint
	   {
	   		get{

				if(mapGesturesTouch != null){
					return  mapGesturesTouch.Point;
				}else{
					return null;
				}
	   		}
	   }

		private bool enableSignal;
		public bool EnableSignal {
			get { return enableSignal; }
			set {
				enableSignal = value;
				OnPropertyChanged("EnableSignal");
				if(routeSignal){
					routeSignal.EnableSignal = enableSignal;
				}
			}
		}

		[SerializeField]
		private int eventNumber;
		public int EventNumber {
			get { return eventNumber; }
			set {
				eventNumber = value;
				if(routeSignal){
					routeSignal.EventNumber = eventNumber;
				}
			}
		}

		[SerializeField]
		private int zoneNumber;
		public int ZoneNumber {
			get { return zoneNumber; }
			set {
				zoneNumber = value;
				if(routeSignal){
					routeSignal.ZoneNumber = zoneNumber;
				}
			}
		}

		[SerializeField]
		private List<RaceEventAsset> raceEvent;

		[SerializeField]
		private TournamentEventAsset tournamentEvent;

		private bool allEventsOnGold;
		public bool AllEventsOnGold
		{
			get { return allEventsOnGold; }
			set
			{
				allEventsOnGold = value;
				OnPropertyChanged("AllEventsOnGold");
				if(routeSignal){
					routeSignal.AllEventsOnGold = allEventsOnGold;
				}
			}
		}

		private int newEvents;
		/// <summary>
		/// The notification names NewEventsAvailable, the computed property, so bindings on it
		/// re-read once the count changes.
		/// </summary>
		public int NewEvents
		{
			get{ return newEvents; }
            set
            {
				newEvents = value;
				OnPropertyChanged("NewEventsAvailable");
				if(routeSignal){
					routeSignal.NewEvents = newEvents;
				}

            }
		}

		private NitroMapLevelInfo mapLevelInfo;

		/// <summary>
		/// Cached once a NitroMapLevelInfo resolves. If the registered object is another
		/// MapLevelInfo type, the cast gives null and later reads try again.
		/// </summary>
		public NitroMapLevelInfo MapLevelInfo {
			get {
			if(mapLevelInfo == null){
				if(C2gs.CanResolve<MapLevelInfo>()){
					mapLevelInfo = C2gs.Resolve<MapLevelInfo>() as NitroMapLevelInfo;
				}
			}
		 	return mapLevelInfo;

		 }
		}

		public bool NewEventsAvailable
		{
			get{
				// Example: a LOCKED point with 2 new events gives false; an OPENED point with 2
				// gives true; an OPENED point with 0 gives false.
				return (CurrentPoint != null && (CurrentPoint.state == MapPointState.UNLOCKED || CurrentPoint.state == MapPointState.OPENED) && NewEvents > 0);
			}
		}

		public List<RaceEventAsset> RaceEvents
		{
			get{
				return raceEvent;
			}
		}
		public TournamentEventAsset TournamentEventDefinition
		{
			get{
				return tournamentEvent;
			}

		}
		/// <summary>
		/// On null it logs and keeps the previously stored model.
		/// </summary>
		public void GetPreEventViewModel(PreEventViewModel preEventViewModel)
		{
			if(preEventViewModel == null)
			{
				C2gs.Log("-->> PreEventViewModel is null, check message");
				return;
			}
			this.PreEventViewModel = preEventViewModel;
		}

		/// <summary>
		/// Handles SceneLoadedEvent and ignores sceneIndex. It counts events with no recorded
		/// position that the view model allows to show, updates the per-point unlock effect record,
		/// refreshes the signal and stores the count in NewEvents.
		/// </summary>
		private void GetNotPlayedEvents(int sceneIndex){
			if(gameObject.activeInHierarchy){
				CheckUnlockPointBadge();

				int indexPosition = 0;
				var i = 0;
				// An event counts as unplayed when its profile's EventPosition is zero or below
				// and ViewModel.CanShowEvent accepts it. Example: three events, one with position
				// 2, gives 2.
				while (i < raceEvent.Count)
				{
					var e = ProfileManager.GetEventProfileById(raceEvent[i].Definition.ProfileId, false);
					if(e.PlayerEventResult.EventPosition <= 0 && ViewModel.CanShowEvent(raceEvent[i])){
						indexPosition++;
					}
					i++;
				}
				// The map level info is shared by all points, so whichever instance runs first
				// creates the collections and the others reuse them.
				if(MapLevelInfo.UnlockEffectDict == null){
					MapLevelInfo.UnlockEffectDict = new Dictionary<int, int>();
				}
				if(MapLevelInfo.UnlockEffectList == null){
					MapLevelInfo.UnlockEffectList = new List<MapPoint>();
				}
				if(CurrentPoint.state == MapPointState.UNLOCKED || CurrentPoint.state == MapPointState.OPENED){
					if(raceEvent.Count > 0){
						// The key is the point's index in MapController.points. Index 0 and the -1
						// of a point not in the array are both excluded by the test below.
						var index = Array.IndexOf(MapController.points,CurrentPoint);
						if(index > 0){

						// A rising count updates the record and queues the point in
						// UnlockEffectList again; a first nonzero count adds it; a falling count
						// only lowers the record. Example: record 1, count 2 gives record 2 and
						// the point queued; a later count of 1 sets the record to 1 without
						// queueing.
						if(MapLevelInfo.UnlockEffectDict.ContainsKey(index) && indexPosition > MapLevelInfo.UnlockEffectDict[index]){
							MapLevelInfo.UnlockEffectDict[index] = indexPosition;
							MapLevelInfo.UnlockEffectList.Add(CurrentPoint);
						}
						if(!MapLevelInfo.UnlockEffectDict.ContainsKey(index) && indexPosition != 0){
							MapLevelInfo.UnlockEffectDict.Add(index,indexPosition);
							MapLevelInfo.UnlockEffectList.Add(CurrentPoint);
						}
						if(MapLevelInfo.UnlockEffectDict.ContainsKey(index) && indexPosition < MapLevelInfo.UnlockEffectDict[index]){
							MapLevelInfo.UnlockEffectDict[index] = indexPosition;
						}
						}
					}
				}
				OnMapPointSuccess(mapGesturesTouch.Point);
				NewEvents = indexPosition;
			}
			// Started after the block, so the coroutine below repeats the same pass one frame
			// later.
			StartCoroutine(GetNotPlayerEventsCR());
		}

		/// <summary>
		/// Waits one frame, then runs the same counting and effect-record pass as
		/// GetNotPlayedEvents, so it sees state that changed during the load frame.
		/// </summary>
		IEnumerator GetNotPlayerEventsCR(){
			yield return null;
			if(gameObject.activeInHierarchy){
				CheckUnlockPointBadge();

				int indexPosition = 0;
				var i = 0;
				while (i < raceEvent.Count)
				{
					var e = ProfileManager.GetEventProfileById(raceEvent[i].Definition.ProfileId, false);
					if(e.PlayerEventResult.EventPosition <= 0 && ViewModel.CanShowEvent(raceEvent[i])){
						indexPosition++;
					}
					i++;
				}
				if(MapLevelInfo.UnlockEffectDict == null){
					MapLevelInfo.UnlockEffectDict = new Dictionary<int, int>();
				}
				if(MapLevelInfo.UnlockEffectList == null){
					MapLevelInfo.UnlockEffectList = new List<MapPoint>();
				}
				if(CurrentPoint.state == MapPointState.UNLOCKED || CurrentPoint.state == MapPointState.OPENED){
					if(raceEvent.Count > 0){
						var index = Array.IndexOf(MapController.points,CurrentPoint);
						if(index > 0){

						if(MapLevelInfo.UnlockEffectDict.ContainsKey(index) && indexPosition > MapLevelInfo.UnlockEffectDict[index]){
							MapLevelInfo.UnlockEffectDict[index] = indexPosition;
							MapLevelInfo.UnlockEffectList.Add(CurrentPoint);
						}
						if(!MapLevelInfo.UnlockEffectDict.ContainsKey(index) && indexPosition != 0){
							MapLevelInfo.UnlockEffectDict.Add(index,indexPosition);
							MapLevelInfo.UnlockEffectList.Add(CurrentPoint);
						}
						if(MapLevelInfo.UnlockEffectDict.ContainsKey(index) && indexPosition < MapLevelInfo.UnlockEffectDict[index]){
							MapLevelInfo.UnlockEffectDict[index] = indexPosition;
						}
						}
					}
				}
				OnMapPointSuccess(mapGesturesTouch.Point);
				NewEvents = indexPosition;
			}
		}

		/// <summary>
		/// Sets CanUnlockPoint from the player's cups and records each unlockable locked point once
		/// in the shared UnlockPointEffectDict (value 0) and UnlockPointEffectList.
		/// </summary>
		private void CheckUnlockPointBadge(){
			if(MapLevelInfo.UnlockPointEffectDict == null){
				MapLevelInfo.UnlockPointEffectDict = new Dictionary<int, int>();
			}
			if(MapLevelInfo.UnlockPointEffectList == null){
				MapLevelInfo.UnlockPointEffectList = new List<MapPoint>();
			}

			if(CurrentPoint != null && CurrentPlayerResources != null){
				var index = Array.IndexOf(MapController.points,CurrentPoint);

				var currentPoint = CurrentPoint as NitroMapPoint;
				if(currentPoint != null && currentPoint.state == MapPointState.LOCKED){
					// The cup quantity is cast to int before comparing. Example: needing 12 with
					// 15 cups passes, needing 12 with 11 fails, and a requirement of 0 never
					// passes.
					if(currentPoint.CupsToUnlockPoint != 0 && currentPoint.CupsToUnlockPoint <= (int)CurrentPlayerResources.EventsCups.Quantity){
						if(raceEvent.Count > 0 || tournamentEvent != null){
							if(currentPoint.UseCupsToUnlock){
								CanUnlockPoint = true;
								if(MapLevelInfo != null && !MapLevelInfo.UnlockPointEffectDict.ContainsKey(index)){

									MapLevelInfo.UnlockPointEffectDict.Add(index,0);
									MapLevelInfo.UnlockPointEffectList.Add(MapController.points[index]);
								}
							}
						}
					}
				}

				// An opened or unlocked point with events clears the flag, so the badge only
				// applies while the point is locked.
				if(CurrentPoint.state == MapPointState.UNLOCKED || CurrentPoint.state == MapPointState.OPENED){
					if(raceEvent.Count > 0 || tournamentEvent != null){
						CanUnlockPoint = false;
					}
				}
			}
		}

		public QuaraVio.Core.Map.MapPoint CurrentPointAvatar
		{
			get { return currentPointAvatar; }
		}

		/// <summary>
		/// Handles SceneLoadedEvent and ignores sceneIndex. An empty list leaves the result false,
		/// and the loop stops at the first event without gold. Example: gold then silver gives
		/// false.
		/// </summary>
		private void CheckAllEventsComplete(int sceneIndex){
			if(gameObject.activeInHierarchy){
				bool allEventCompletes = false;
				for (int i = 0; i < raceEvent.Count; i++)
				{
					allEventCompletes = ViewModel.CheckGoldMedal(raceEvent[i].Definition);
					if(!allEventCompletes){
						break;
					}
				}
				AllEventsOnGold = allEventCompletes;
			}
		}

		/// <summary>
		/// Handles both MapPointSuccessEvent and PathAnimationEndEvent and is also called after the
		/// unplayed-event pass. It ignores its argument and reads this object's own point.
		/// </summary>
		private void OnMapPointSuccess(QuaraVio.Core.Map.MapPoint obj)
		{
			CheckUnlockPointBadge();

			// This local shadows the field; the EnableSignal property is set from it at the end,
			// after the binding refresh.
			bool enableSignal = false;
			if(mapGesturesTouch.Point.state == MapPointState.OPENED || mapGesturesTouch.Point.state == MapPointState.UNLOCKED)
			{
				enableSignal = true;
				// For a zone-blocked point that has become reachable, it starts the cloud fade if
				// the indicator is still active and clears ZoneBlocked.
				if(hasZoneBlocker)
				{

					if(blockIndicatorObject != null && blockIndicatorObject.activeInHierarchy)
					{
						cloudBehavior.startFade = true;
					}

					ChangeZoneBlockedValue();

				}
			}

			OnPropertyChanged("NewEventsAvailable");
			if(routeSignal){
				routeSignal.RefreshNewEventsAvailableBinding();
			}
			EnableSignal = enableSignal;

		}

		/// <summary>
		/// Closes the dialog only when the answer is a confirmation.
		/// </summary>
		void ConfirmDialog(bool confirmed)
		{
			if(confirmed){
				DialogBox.CancelDialog();
			}
		}

		private void ChangeZoneBlockedValue()
		{
			ZoneBlocked = false;
		}

		/// <summary>
		/// Start runs after Awake, so the cup totals use the event assets copied from
		/// pointDefinition.
		/// </summary>
		protected override void Start ()
		{
			base.Start ();
			UpdateSignalCups ();
		}

		protected override void Awake ()
		{

			// The link back is set before base.Awake, so the route signal can reach this
			// controller as soon as the base setup runs.
			if(routeSignal){
				routeSignal.MapPointTouchController = this;
			}

			mapPointFX = GetComponent<MapPointFx>();

			base.Awake ();
			if(pointDefinition != null){
				ZoneNumber = pointDefinition.zoneNumber;
				EventNumber = pointDefinition.eventNumber;
				raceEvent = pointDefinition.raceEvent;
				tournamentEvent = pointDefinition.tournamentEvent;
			}

			// The block indicator is switched on at start. OnMapPointSuccess only starts the cloud
			// fade while it is active.
			if(blockIndicatorObject != null)
            {
                if(!blockIndicatorObject.activeInHierarchy)
                {
                    blockIndicatorObject.SetActive(true);
                }

            }

			mapGesturesTouch = GetComponent<MapGesturesTouch>();

			// Each subscription here is removed in OnDestroy. PathAnimationEndEvent and
			// SceneLoadedEvent each get two handlers.
			C2gs.EventAggregator.GetEvent<TouchPointEvent>().Subscribe(OnTouchPoint);
			C2gs.EventAggregator.GetEvent<MapPointArrivalEvent>().Subscribe(OnMapPointArrivalEvent);
			C2gs.EventAggregator.GetEvent<SceneLoadedEvent>().Subscribe(GetNotPlayedEvents);
			C2gs.EventAggregator.GetEvent<MapPointSuccessEvent>().Subscribe(OnMapPointSuccess);
			C2gs.EventAggregator.GetEvent<PathAnimationEndEvent>().Subscribe(OnMapPointSuccess);
			C2gs.EventAggregator.GetEvent<PathAnimationEndEvent>().Subscribe(OnPathAnimationEnd);
			C2gs.EventAggregator.GetEvent<SceneLoadedEvent>().Subscribe(CheckAllEventsComplete);
			C2gs.EventAggregator.GetEvent<PathAnimationStartEvent>().Subscribe(OnPathAnimationStart);
			C2gs.EventAggregator.GetEvent<StopMapFlowEvent>().Subscribe(CancelPreEventsPanel);

			// Only warns when both are set; ShowRaceEvent and arrival filtering then use the
			// tournament.
			if(tournamentEvent != null && raceEvent != null)
			{
				C2gs.LogWarning(string.Format("tournamentAsset and raceEvent, just one may be configured in point {0}", MyGameObject.name));
			}

			// Blocker points start blocked until OnMapPointSuccess sees them opened or unlocked.
			if(hasZoneBlocker)
			{
				ZoneBlocked = true;
			}

			NotifyPropertyChanged();
		}

		/// <summary>
		/// Unsubscribes the same handlers, so the aggregator does not call into a destroyed object.
		/// </summary>
		protected override void OnDestroy ()
		{
			base.OnDestroy ();

			C2gs.EventAggregator.GetEvent<TouchPointEvent>().Unsubscribe(OnTouchPoint);
			C2gs.EventAggregator.GetEvent<MapPointArrivalEvent>().Unsubscribe(OnMapPointArrivalEvent);
			C2gs.EventAggregator.GetEvent<SceneLoadedEvent>().Unsubscribe(GetNotPlayedEvents);
			C2gs.EventAggregator.GetEvent<MapPointSuccessEvent>().Unsubscribe(OnMapPointSuccess);
			C2gs.EventAggregator.GetEvent<PathAnimationEndEvent>().Unsubscribe(OnMapPointSuccess);
			C2gs.EventAggregator.GetEvent<PathAnimationEndEvent>().Unsubscribe(OnPathAnimationEnd);
			C2gs.EventAggregator.GetEvent<SceneLoadedEvent>().Unsubscribe(CheckAllEventsComplete);
			C2gs.EventAggregator.GetEvent<PathAnimationStartEvent>().Unsubscribe(OnPathAnimationStart);
			C2gs.EventAggregator.GetEvent<StopMapFlowEvent>().Unsubscribe(CancelPreEventsPanel);

		}

		/// <summary>
		/// Stores the stop-flow flag, then reschedules the panel update for the avatar's point if
		/// an arrival has been seen.
		/// </summary>
		private void CancelPreEventsPanel(bool obj)
		{
			canShowPreEventPanels = obj;
			if(currentPointAvatar != null)
			{
				StartCoroutine(UpdatePanels(currentPointAvatar));
			}
		}

		/// <summary>
		/// Cleared by the first UpdatePanels that gets past its delay, in either branch, so the
		/// load-time EventDetail panel opens at most once per instance.
		/// </summary>
		private bool onlyOnLoad = true;
		/// <summary>
		/// True between PathAnimationStartEvent and PathAnimationEndEvent; the panel update does
		/// nothing while it is set.
		/// </summary>
		private bool pathAnimationStarted;
		/// <summary>
		/// The point argument is not read. After the half-second wait, the check compares this
		/// object's point with the avatar point as it is then, so arrivals during the wait are
		/// taken into account.
		/// </summary>
		private IEnumerator UpdatePanels(MapPoint point)
		{
			yield return new WaitForSeconds(0.5f);
			if(CurrentPoint == currentPointAvatar  || CheckAdjacentPointsNoTouch(CurrentPoint))
			{
				if(PreEventViewModel != null && !pathAnimationStarted && !canShowPreEventPanels)
				{
					if(CurrentPoint == currentPointAvatar)
					{
						PreEventViewModel.IsPlayerPosition = true;
						PreEventViewModel.IsLocked = false;
					}
					else
					{
						PreEventViewModel.IsPlayerPosition = false;
					}
					// Only when the map was loaded from an event detail does this object fill and
					// show the panel itself, and only once.
					if(MapLevelInfo.LoadMapFromSceneType == QuaraVio.Core.Map.MapLevelInfo.LoadMapFrom.EventDetail){
						if(raceEvent.Count > 0 || tournamentEvent != null)
						{
							if(onlyOnLoad)
							{
								if(PreEventViewModel != null)
								{
									PreEventViewModel.MapPointPosition = MyGameObject.transform.position;
									PreEventViewModel.CanShowPanel = true;
									PreEventViewModel.OwnerPoint = CurrentPoint;
									PreEventViewModel.EventName = CurrentPoint.pointName;
									PreEventViewModel.ChangeProperty();
								}

								onlyOnLoad = false;
							}
						}
					}
					if(CurrentPoint.state == MapPointState.OPENED || CurrentPoint.state == MapPointState.UNLOCKED)
					{
						PreEventViewModel.IsLocked = false;
						if(raceEvent.Count > 0)
						{
							PreEventViewModel.GetCompleteCups(raceEvent);
							// Three cups per race event. Example: 4 events gives 12. If a
							// tournament is also set, the next block overwrites the totals with 3.
							PreEventViewModel.TotalEventCups = raceEvent.Count * 3;
							TotalEventCups = raceEvent.Count * 3;
						}
						if(tournamentEvent != null)
						{
							PreEventViewModel.GetTournamentCompleteCups(tournamentEvent.Definition);
							PreEventViewModel.TotalEventCups = 3;
							TotalEventCups = 3;
						}

					}

					if(CurrentPoint.state == MapPointState.LOCKED)
					{
						PreEventViewModel.IsLocked = true;
					}
				}
			}
			else
			{
				// A point that is neither the avatar's nor adjacent also gives up the load-time
				// panel.
				onlyOnLoad = false;

			}
		}

		private void OnPathAnimationStart()
		{
			pathAnimationStarted = true;
		}

		/// <summary>
		/// Cups won are only read when a view model resolves, but the total is always set. Callers
		/// rely on CurrentPoint, so the gesture component must be present.
		/// </summary>
		private void UpdateSignalCups(){
			if(CurrentPoint.state == MapPointState.OPENED || CurrentPoint.state == MapPointState.UNLOCKED){
				if(raceEvent.Count > 0)
				{
					if(ViewModel != null)
					{
						CupsWonOnEvent = GetCompletedEvents(raceEvent);
					}
					TotalEventCups = raceEvent.Count * 3;
				}
				if(tournamentEvent != null)
				{
					if(ViewModel != null)
					{
						CupsWonOnEvent = GetTournamentCompleteCups(tournamentEvent.Definition);
					}
					TotalEventCups = 3;
				}

			}
		}

		/// <summary>
		/// Every instance records the arrival point and schedules a panel update. Only the instance
		/// whose own point is the arrival point filters the view model, preferring the tournament
		/// over race events.
		/// </summary>
		private void OnMapPointArrivalEvent(MapPoint point)
		{
			currentPointAvatar = point;
			if(PreEventViewModel != null)
			{
				PreEventViewModel.CurrentAvatarPoint = currentPointAvatar;
			}
			StartCoroutine(UpdatePanels(point));
			if(ViewModel != null)
			{
				ViewModel.CurrentAvatarMapPoint = currentPointAvatar;
                if (CurrentPoint == currentPointAvatar)
                {
    				if(tournamentEvent != null)
    				{
    					ViewModel.FilterPoints(tournamentEvent);
    				}
    				else if(raceEvent != null)
    				{
    					ViewModel.FilterPoints(raceEvent);
    				}
                }

			}


		}

	 	/// <summary>
	 	/// Counts 0 to 3 cups per event in nested order, so silver counts only with bronze and gold
	 	/// only with both. Example: one bronze-only event and one with all three medals gives 1 + 3
	 	/// = 4. It returns 0 when ViewModel or the list is null.
	 	/// </summary>
	 	public int GetCompletedEvents(List<RaceEventAsset> eventsList)
		{
			int count = 0;
			if(ViewModel != null && eventsList != null)
			{
				for (int i = 0; i < eventsList.Count; i++)
				{
					var randomEvent = eventsList[i].Definition;
					// The second argument tells the profile lookup whether the definition is a
					// TournamentEvent.
					var eventProfile = ProfileManager.GetEventProfileById(randomEvent.ProfileId, randomEvent is TournamentEvent);
					if(eventProfile.HasBronceMedal)
					{
						count++;

						if(eventProfile.HasSilverMedal)
						{
							count++;

							if(eventProfile.HasGoldMedal)
							{
								count++;
							}
						}

					}
				}
			}

			return count;
		}

		/// <summary>
		/// Same nested 0 to 3 count for a single definition, using the view model's medal checks.
		/// It returns 0 when either the view model or the definition is null.
		/// </summary>
		public int GetTournamentCompleteCups(RaceEvent tournamentEvent)
		{
			int totalCount = 0;
			if(ViewModel != null && tournamentEvent != null)
			{
				if(ViewModel.CheckBronceMedal(tournamentEvent))
				{
					totalCount++;

					if(ViewModel.CheckSilverMedal(tournamentEvent))
					{
						totalCount++;

						if(ViewModel.CheckGoldMedal(tournamentEvent))
						{
							totalCount++;
						}
					}
				}
			}
			return totalCount;
		}

		/// <summary>
		/// Clears the animation flag before scheduling, so the delayed panel check is not blocked.
		/// </summary>
		private void OnPathAnimationEnd(MapPoint obj)
		{
			pathAnimationStarted = false;
			StartCoroutine(UpdatePanels(currentPointAvatar));
			UpdateSignalCups();
		}

		private void ShowRaceEventDelay()
		{
			StartCoroutine(ShowRaceEvent());
		}

	 	/// <summary>
	 	/// Returns true only when the point is this object's own point and is one of the avatar
	 	/// point's four neighbours. It reads currentPointAvatar's links without a null check, so an
	 	/// arrival must have been seen first.
	 	/// </summary>
	 	public bool CheckAdjacentPoints(MapPoint point)
		{

			var currentAdjacentPoints = new List<MapPoint>();
			var isAdjacentFinal = false;

			if(mapGesturesTouch.Point == point)
			{
				if(currentPointAvatar.left.point != null)
				{
					currentAdjacentPoints.Add(currentPointAvatar.left.point);
				}
				if(currentPointAvatar.right.point != null)
				{
					currentAdjacentPoints.Add(currentPointAvatar.right.point);
				}
				if(currentPointAvatar.up.point != null)
				{
					currentAdjacentPoints.Add(currentPointAvatar.up.point);
				}
				if(currentPointAvatar.down.point != null)
				{
					currentAdjacentPoints.Add(currentPointAvatar.down.point);
				}
				for (int i = 0; i < currentAdjacentPoints.Count; i++)
                {
					if(point == currentAdjacentPoints[i]){
						isAdjacentFinal = true;
						break;
					}
                }
			}
			return isAdjacentFinal;
		}
		/// <summary>
		/// Unlike CheckAdjacentPoints it does not require the point to be this object's own point,
		/// and it logs and returns false when no arrival has been seen yet.
		/// </summary>
		public bool CheckAdjacentPointsNoTouch(MapPoint point)
		{
			var isAdjacentFinal = false;
			if(currentPointAvatar != null)
			{
				if(currentPointAvatar.left.point !=null && currentPointAvatar.left.point == point)
				{
					isAdjacentFinal = true;
				}

				if(currentPointAvatar.right.point !=null && currentPointAvatar.right.point == point)
				{
					isAdjacentFinal = true;
				}

				if(currentPointAvatar.up.point !=null && currentPointAvatar.up.point == point)
				{
					isAdjacentFinal = true;
				}

				if(currentPointAvatar.down.point !=null && currentPointAvatar.down.point == point)
				{
					isAdjacentFinal = true;
				}
			}
			else
			{
				C2gs.Log("CheckAdjacentPointsNoTouch null");
			}

            return isAdjacentFinal;
		}


		/// <summary>
		/// Every instance handles every touch. The unlock requirements come from the touched point,
		/// which must be a NitroMapPoint, and the panel, detail event and static config are only
		/// sent by the instance that owns the touched point.
		/// </summary>
		private void OnTouchPoint(MapPoint point)
		{
			currentPointTouch = point;
			var isAdjacentPoint = CheckAdjacentPoints(point);

			NitroMapPoint nmp = point as NitroMapPoint;
			// Each instance writes the same touched-point values into the shared map level info
			// and view model.
			MapLevelInfo.RequiredCups = nmp.CupsToUnlockPoint;
			MapLevelInfo.RequiredLevel = nmp.LevelToUnlock;
			MapLevelInfo.RequiredCoins = nmp.CoinsToUnlock;
			ViewModel.RequiredCupsToUnlock = MapLevelInfo.RequiredCups;
			ViewModel.RequiredCoinsToUnlock = MapLevelInfo.RequiredCoins;
			ViewModel.UpdatePointUnlockRequirements();

			if(PreEventViewModel != null)
			{
				// Only the owning instance shows the panel, and not when the avatar already stands
				// there; every other instance sets CanShowPanel to false.
				if(point == mapGesturesTouch.Point && point != currentPointAvatar)
				{
					PreEventViewModel.MapPointPosition = MyGameObject.transform.position;
					PreEventViewModel.EventName = point.pointName;
					PreEventViewModel.CanShowPanel = true;
					PreEventViewModel.OwnerPoint = CurrentPoint;
					PreEventViewModel.CupsRequiredToUnlock = nmp.CupsToUnlockPoint;
					if(point.state == MapPointState.OPENED || point.state == MapPointState.UNLOCKED){
						PreEventViewModel.IsLocked = false;
					}
					else if(point.state == MapPointState.LOCKED)
					{
						PreEventViewModel.IsLocked = true;
					}
					PreEventViewModel.ChangeProperty();
				}
				else
				{
					PreEventViewModel.CanShowPanel = false;
				}

			}

			if(point == mapGesturesTouch.Point){
				if(point != null && currentPointAvatar != null ) {
					// Touching the avatar's own point publishes no detail event.
					if(point != currentPointAvatar){
						isAdjacent = CheckAdjacentPoints(point);
						C2gs.EventAggregator.GetEvent<EventDetailsEvent>().Publish(point);
				    }
				}

				if(point == mapGesturesTouch.Point)
				{
					if(point.state == MapPointState.OPENED || point.state == MapPointState.UNLOCKED)
					{
						// Event lists are only pushed for a reachable point that is not next to
						// the avatar. A locked neighbour instead sets UnLockEvent below.
						if(!isAdjacentPoint)
						{
							StartCoroutine(ShowRaceEvent());
						}
					}
				}

				C2gs.Log("-->> point state " + point.state + " isAdjacent state " + isAdjacentPoint);
				if(point.state == MapPointState.LOCKED)
				{
                    	if (isAdjacentPoint)
                        {
                            C2gs.Log("-->> set unlockevent");
                            ViewModel.UnLockEvent = true;
                        }

				}
			    CurrentZoneNumber = this.ZoneNumber;
			    CurrentEventNumber = this.EventNumber;
			    TournamentEvent = tournamentEvent;
			    RaceEventList = raceEvent;
			}

			if(ViewModel != null)
			{
				ViewModel.CurrentAvatarMapPoint = currentPointAvatar;
                // Filtering on touch only uses race events, and only when no tournament is set.
                if (CurrentPoint == currentPointTouch)
                {
					if(tournamentEvent == null && raceEvent != null)
					{
						ViewModel.FilterPoints(raceEvent);
					}
                }
			}

			if(point == mapGesturesTouch.Point)
			{
				if(ViewModel != null)
				{
					ViewModel.PointName = point.pointName;
				}
			}

		}

		private void SendEventsToTheEventViewModel()
		{
			StartCoroutine(ShowRaceEvent());
		}

		/// <summary>
		/// Waits one frame, then marks the view model locked from the last touched point's state
		/// and sends the tournament if one is set, otherwise the race events.
		/// </summary>
		private IEnumerator ShowRaceEvent()
		{
			yield return null;
			if(currentPointTouch != null && currentPointTouch.state == MapPointState.LOCKED)
			{
				ViewModel.IsLocked = true;
			}
			else
			{
				ViewModel.IsLocked = false;
			}

			if(tournamentEvent != null)
			{
				ViewModel.UpdateTournamentEvent(tournamentEvent);
			}
			else if(raceEvent != null)
			{
				ViewModel.UpdateEvent(raceEvent);
			}

		}

		/// <summary>
		/// Listed in the component's context menu in the Unity editor; it copies this point's
		/// config into the static fields the same way a touch does.
		/// </summary>
		[ContextMenu("Copy point config")]
		void CopyPointConfig(){
			CurrentZoneNumber = this.ZoneNumber;
			CurrentEventNumber = this.EventNumber;
			RaceEventList = raceEvent;
			TournamentEvent = tournamentEvent;
		}
	}
}
#pragma warning restore 1591
