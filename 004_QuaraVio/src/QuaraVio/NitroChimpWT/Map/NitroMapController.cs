/*
 * Runs the race map scene on top of MapController: it restores saved point progress, opens
 * neighbouring points after a race is won, and chooses which point to hint to the player. Awake
 * publishes the singleton, subscribes to point arrivals, merges the stored MapInfoList into the
 * scene's point order and saves it. Success marks the current point, then UnlockPoints walks the
 * map and sends each qualifying locked path through PointsPath and UnlockPath before SaveMap
 * persists the states. On the first arrival after load, a delayed coroutine asks GetNextPointHint
 * for a point. Profile, experience and event services are resolved lazily from the C2gs container
 * and cached.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using QuaraVio.Core;
using QuaraVio.Core.EventAggregator;
using QuaraVio.Core.Map;
using QuaraVio.Core.Map.Events;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;
using QuaraVio.ObmeZaWTCore.Controllers;

#pragma warning disable 1591

namespace QuaraVio.NitroChimpWT.Map
{
	[AddComponentMenu("C2/Map/Map Controller")]
	public class NitroMapController : MapController
	{
		/// <summary>
		/// Assigned in Awake and cleared in OnDestroy, so Instance is null outside that component
		/// lifetime.
		/// </summary>
		private static NitroMapController instance;
		ProfileManager profileManager;
		ProfileExperienceManager profileExperienceManager;
		PlayerResources currentPlayerResources;
		private EventViewModel eventViewModel;

		//Last map point to hint
		MapPoint lastMapPointHintGiven = null;
		/// <summary>
		/// Written only by GetNextPointHint: true when no Unlocked point existed and the hint had
		/// to come from an already completed point; FindHintedMapPointOnMapLoad lights the hint
		/// effect only in that case.
		/// </summary>
		bool backTrackingHint = false;

		//Level to load
		private string loadedLevelName = "Start_v1_SCN";

		//Flag used to find the hinted point when a new map loads
		bool firstMapArrival = false;

		public static NitroMapController Instance {
			get { return instance; }
		}

		/// <summary>
		/// When no hint is stored yet, it runs GetNextPointHint(false), which also clears the hint
		/// effect on completed points and rewrites backTrackingHint; it can still return null if no
		/// point qualifies.
		/// </summary>
		public MapPoint LastMapPointHintGiven {
			get {
				if(lastMapPointHintGiven == null){
					GetNextPointHint (false);
				}
				return lastMapPointHintGiven;
			}
		}

		/// <summary>
		/// Reuses a MapLevelInfo already registered in the Quavarel container; otherwise it creates
		/// a NitroMapLevelInfo and registers it as the singleton, so later resolutions get the same
		/// object. The result is cached in mapLevel.
		/// </summary>
		public override MapLevelInfo MapLevel {
			get {
				if(mapLevel == null) {
					if(QuaraVio.Core.Quavarel.CanResolve<MapLevelInfo>()) {
						mapLevel = QuaraVio.Core.Quavarel.Resolve<MapLevelInfo>();
					} else {
						mapLevel = new NitroMapLevelInfo();
						QuaraVio.Core.Quavarel.RegisterSingleton<MapLevelInfo>(mapLevel);
					}
				}
				return mapLevel;
			}
		}

		/// <summary>
		/// Null when the resolved MapLevelInfo is not a NitroMapLevelInfo.
		/// </summary>
		public NitroMapLevelInfo NitroMapLevel {
			get {
				return MapLevel as NitroMapLevelInfo;
			}
		}

		/// <summary>
		/// Cached once resolved; while the container cannot resolve it this returns null and tries
		/// again on the next access.
		/// </summary>
		public ProfileManager ProfileManager {
			get {
				if((profileManager == null) && C2gs.CanResolve<ProfileManager>()) {
					profileManager = C2gs.Resolve<ProfileManager>();
				}
				return profileManager;
			}
		}

		public ProfileExperienceManager ProfileExperienceManager {
			get {
				if(profileExperienceManager == null && C2gs.CanResolve<ProfileExperienceManager>()) {
					profileExperienceManager = C2gs.Resolve<ProfileExperienceManager>();
				}
				return profileExperienceManager;
			}
		}

		/// <summary>
		/// Re-read from the current profile on every access while ProfileManager exists; otherwise
		/// the last cached value, possibly null, is returned.
		/// </summary>
		public PlayerResources CurrentPlayerResources {
			get {
				if(ProfileManager != null) {
					currentPlayerResources = ProfileManager.CurrentPlayerProfile.Resources;
				}
				return currentPlayerResources;
			}
		}

		public EventViewModel EventViewModelInstance{
			get{
				if(eventViewModel == null && C2gs.CanResolve<EventViewModel>()){
					eventViewModel = C2gs.Resolve<EventViewModel>();
				}
				return eventViewModel;
			}
		}

		/// <summary>
		/// Needs ProfileManager to be resolvable. It is the level gate compared with LevelToUnlock
		/// in UnlockPath and CanUnlock.
		/// </summary>
		public int PlayerLevel {
			get{
				return ProfileManager.CurrentPlayerProfile.CurrentLevel;
			}	
		}

		/// <summary>
		/// Compared with CupsToUnlockPoint in CanUnlock.
		/// </summary>
		public float PlayerCups {
			get{
				return CurrentPlayerResources.EventsCups.Quantity;
			}
		}

		/// <summary>
		/// The order matters: the point at CurrentPointIndex must already be Success when
		/// UnlockPoints runs, because CanUnlock only opens points next to a Success neighbour.
		/// SaveMap then persists the new states.
		/// </summary>
		public override void Success()
		{
			PlayerPrefs.SetInt ("c2.TutorialFinished", 1);
			Debug.Log ("-->> no es succes manda evento de point succes");
			C2gs.EventAggregator.GetEvent<MapPointSuccessEvent> ().Publish (this.CurrentPoint);
			points [MapLevel.CurrentPointIndex].state = MapPointState.Success;
			UnlockPoints ();
			SaveMap ();
		}

		/// <summary>
		/// Reads the saved first map, not the live points array. It is true only when that map has
		/// at least four entries and the one at index 3 is Success; any missing level of data gives
		/// false.
		/// </summary>
		public bool SuperRacesUnlocked {
			get {
				
				bool success = false;
				if (mapInfoList != null) {
					if (mapInfoList.maps != null) {
						if (mapInfoList.maps.Length > 0) {
							if (mapInfoList.maps[0].pointsInfo != null) {
								if (mapInfoList.maps[0].pointsInfo.Length > 3) {
									if (mapInfoList.maps [0].pointsInfo [3].pointState == MapPointState.Success) {
										success = true;
									}
								}
							}
						}
					}
				}
					
				return success;
			}
		}

		/// <summary>
		/// Index of the last point in the unbroken run of Success entries from index 0 of the saved
		/// first map. For example, Success, Success, Locked, Success gives 1. It gives 0 both when
		/// only point 0 succeeded and when none did or no data exists.
		/// </summary>
		public int LastPointSuccess{

			get{

				int pointToReturn = 0;
				if (mapInfoList != null) {
					if (mapInfoList.maps != null) {
						if (mapInfoList.maps.Length > 0) {
							if (mapInfoList.maps [0].pointsInfo != null) {
								if (mapInfoList.maps [0].pointsInfo.Length > 0) {
									pointToReturn = 0;
									for (int i = 0; i < mapInfoList.maps [0].pointsInfo.Length; i++) {
										if (mapInfoList.maps [0].pointsInfo [i].pointState != MapPointState.Success) {
											break;
										} else {
											pointToReturn = i;
										}
									}
								}
							}
						}
					}
				}
				return pointToReturn;
			}
		}

		protected override void Awake()
		{
			// Assigned before base.Awake, so Instance is already set while the base class
			// initialises.
			instance = this;

			base.Awake();	
			firstMapArrival = true;
			// Balanced by the Unsubscribe in OnDestroy.
			C2gs.EventAggregator.GetEvent<MapPointArrivalEvent>().Subscribe(OnMapPointArrival);

			PausePanelIntegration.wonWithCheat = false;

			// The stored list is rebuilt as a single map ordered like this scene's points array,
			// matching entries by pointId. For example, with scene ids [a,b,c] and stored entries
			// [c,a], the result is [stored a, new b, stored c]. A point with no stored entry keeps
			// a fresh PointsInfo with only its pointId set.
			MapInfoList mapInfoListReference = RepMapInfoList.GetById(string.Empty) as MapInfoList;
			if(mapInfoListReference != null){
				mapInfoList.maps = new MapInfo[1];
				mapInfoList.maps[0] = new MapInfo ();
				mapInfoList.maps[0].name = mapInfoListReference.maps[0].name;

				mapInfoList.maps[0].currentPoint =  mapInfoListReference.maps[0].currentPoint;

				mapInfoList.maps[0].pointsInfo = new MapInfo.PointsInfo[points.Length];
				mapInfoList.maps[0].pointsInfo = new MapInfo.PointsInfo[points.Length];
				for (int i = 0; i < points.Length; i++) {
					mapInfoList.maps[0].pointsInfo [i] = new MapInfo.PointsInfo ();
					mapInfoList.maps[0].pointsInfo [i].pointId = points [i].pointId;
					for (int j = 0; j < mapInfoListReference.maps[0].pointsInfo.Length; j++) {

						if (points [i].pointId == mapInfoListReference.maps[0].pointsInfo [j].pointId) {
							mapInfoList.maps[0].pointsInfo [i] = mapInfoListReference.maps[0].pointsInfo [j];
							break;
						}
					}
				}
				// The current point is taken from the merged list before it is saved back.
				MapLevel.CurrentPointIndex = mapInfoList.GetCurrentPoint (loadedLevelName);
				SaveMapInfoList (mapInfoList);	
			} else {
				// With nothing stored, the scene's current state is written as the first save.
				SaveMap ();
			}
		}

		/// <summary>
		/// Unity runs Start as a coroutine; the load screen closes half a second after the scene
		/// starts.
		/// </summary>
		IEnumerator Start ()
		{
			yield return new WaitForSeconds (0.5f);
			LoadScreenController.Instance.CloseLoadscreen ();
		}

		void OnDestroy()
		{
			C2gs.EventAggregator.GetEvent<MapPointArrivalEvent>().Unsubscribe(OnMapPointArrival);
			instance = null;
		}

		void LoadScreenFadeOutComplete()
		{
		}

		protected override void OnTouchPoint(MapPoint point)
		{
			base.OnTouchPoint(point);
			if(points != null && MapLevel != null && points.Length >= 1) {
				if(point.state == MapPointState.Locked) {
					int index = System.Array.IndexOf<MapPoint>(points, point);
				} else if(point.state == MapPointState.Success || point.state == MapPointState.Unlocked) {
					NitroMapPoint currentPoint = point as NitroMapPoint;
				}


			}

		}
		private void OnMapPointArrival(MapPoint point)
		{
			if(firstMapArrival){
			//Coroutine to know wich point is suggested
				StartCoroutine(FindHintedMapPointOnMapLoad());
				firstMapArrival = false;
			}
		}

		IEnumerator FindHintedMapPointOnMapLoad()
		{
			// Waits half a second before choosing the hint point.
			yield return new WaitForSeconds (0.5f);

			NitroMapPoint hintedMapPoint = (NitroMapPoint)GetNextPointHint ();
			if(backTrackingHint && hintedMapPoint != null){
				hintedMapPoint.MapPointTouch.MapPointFX.HintedPoint = true;
			}
		}

		/// <summary>
		/// Opens the path and raises its target point from Locked to Unlocked; Success is left
		/// unchanged. Then, for each direction on the target whose Spline equals this path's
		/// Spline, it also unlocks that entry when the neighbour there is a NitroMapPoint whose
		/// LevelToUnlock is at or below PlayerLevel. In this way the same road is also marked open
		/// from the target's side.
		/// </summary>
		protected override void UnlockPath(MapPoint point, MapPoint.MapPath mapPath)
		{
			Debug.Log ("*********Unlocking path " + point.name + " -> " + mapPath.point.name);
			NitroMapPoint casteadPoint = point as NitroMapPoint;
			NitroMapPoint leftPoint   = mapPath.point.left.point as NitroMapPoint;
			NitroMapPoint rightPoint  = mapPath.point.right.point as NitroMapPoint;
			NitroMapPoint upPoint     = mapPath.point.up.point as NitroMapPoint;
			NitroMapPoint downPoint   = mapPath.point.down.point as NitroMapPoint;

			Debug.Log ("*********" + point.name + " entered UnlockPath in state = " + mapPath.point.state);
			if(mapPath.point.state == MapPointState.Locked)
			{
				Debug.Log ("*******Set to " + MapPointState.Unlocked);
				mapPath.point.state = MapPointState.Unlocked;
			}
			mapPath.state = MapPathState.Unlocked;

			if(mapPath.Spline == mapPath.point.right.Spline && rightPoint != null && rightPoint.LevelToUnlock <= PlayerLevel && mapPath.point.right.state != MapPathState.Unlocked) 
			{
				QuaraVio.Core.Quavarel.Log("-->> point righ");
				mapPath.point.right.state = MapPathState.Unlocked;
			}	
			if(mapPath.Spline == mapPath.point.left.Spline && leftPoint != null && leftPoint.LevelToUnlock <= PlayerLevel && mapPath.point.left.state != MapPathState.Unlocked)
			{
				C2gs.Log("-->> point left");
				mapPath.point.left.state = MapPathState.Unlocked;
			}
			if(mapPath.Spline == mapPath.point.up.Spline && upPoint != null && upPoint.LevelToUnlock <= PlayerLevel && mapPath.point.up.state != MapPathState.Unlocked)
			{
				C2gs.Log("-->> point up");
				mapPath.point.up.state = MapPathState.Unlocked;
			}
			if(mapPath.Spline == mapPath.point.down.Spline && downPoint != null && downPoint.LevelToUnlock <= PlayerLevel && mapPath.point.down.state != MapPathState.Unlocked)
			{
				C2gs.Log("-->> point down");
				mapPath.point.down.state = MapPathState.Unlocked;
			}
		}

		/// <summary>
		/// With no start point it uses currentTouchPoint. It skips that point and every Locked
		/// point. From each remaining point it offers each locked path whose neighbour passes
		/// CanUnlock to PointsPath. It makes a single pass in array order, so a point unlocked here
		/// is scanned later in the same pass only if it comes after the current index.
		/// </summary>
		protected override void UnlockPoints(MapPoint startPoint = null)
		{
			Debug.Log (" ************* entro a unlockPoints ");
			if(startPoint == null)
			{
				startPoint = currentTouchPoint;
				Debug.Log (" ************* startPoint == null ");
			}
			for(int index = 0; index < points.Length; index++)
			{
				NitroMapPoint point = points[index] as NitroMapPoint;
				if(point == startPoint) {
					Debug.Log (" ************* point == startPoint "); 
				}
				if(point.state == MapPointState.Locked) {
					Debug.Log (" *************  point.state == MapPointState.Locked"); 
				}
				if(point == startPoint  || point.state == MapPointState.Locked) {
					continue;
				}

				Debug.Log ("******************Testing unlock criteria for " + point.name);
				NitroMapPoint leftPoint   = point.left.point as NitroMapPoint;
				NitroMapPoint rightPoint  = point.right.point as NitroMapPoint;
				NitroMapPoint upPoint     = point.up.point as NitroMapPoint;
				NitroMapPoint downPoint   = point.down.point as NitroMapPoint;


				if (point.right.state == MapPathState.Locked && rightPoint != null && CanUnlock(rightPoint))
				{
		  			PointsPath(point, point.right);
				}
			
				if (point.left.state == MapPathState.Locked && leftPoint != null && CanUnlock(leftPoint))
				{
					PointsPath(point, point.left);
				}
			
				if (point.up.state == MapPathState.Locked && upPoint != null && CanUnlock(upPoint))
				{
					PointsPath(point, point.up);
				}

				if (point.down.state == MapPathState.Locked && downPoint != null && CanUnlock(downPoint))
				{
					PointsPath(point, point.down);
				}
					
			}
		}

		/// <summary>
		/// Needs a Locked path, a target point that passes Unity's object check, and base
		/// EnablePath to approve it before UnlockPath runs.
		/// </summary>
		protected override void PointsPath(MapPoint point, MapPoint.MapPath mapPath)
		{
			if(mapPath.state == MapPathState.Locked && mapPath.point && EnablePath(mapPath))
			{
				UnlockPath(point, mapPath);
			}
		}


		/// <summary>
		/// Needs at least one direct neighbour in Success, plus both the level and the cup
		/// requirement. For example, LevelToUnlock 3 and CupsToUnlockPoint 10 with PlayerLevel 3,
		/// PlayerCups 12 and a Success left neighbour gives true; without a Success neighbour it
		/// gives false whatever the level and cups.
		/// </summary>
		public bool CanUnlock(NitroMapPoint point)
		{
			bool adjacentPointUnlocked = false;
			if(point.left.point != null && point.left.point.state == MapPointState.Success) {
				adjacentPointUnlocked = true;
			}
			if(point.right.point != null && point.right.point.state == MapPointState.Success) {
				adjacentPointUnlocked = true;
			}
			if(point.up.point != null && point.up.point.state == MapPointState.Success) {
				adjacentPointUnlocked = true;
			}
			if(point.down.point != null && point.down.point.state == MapPointState.Success) {
				adjacentPointUnlocked = true;
			}

			bool unlock = point.LevelToUnlock <= PlayerLevel && point.CupsToUnlockPoint <= PlayerCups;

			//keep the point locked if no adjacent point is completed
			if(!adjacentPointUnlocked) {
				unlock = false;
			}

			Debug.Log ("****************CanUnlock " + point.name + " ? = " + unlock + " | level req = " + point.LevelToUnlock +" | cups req = "+ point.CupsToUnlockPoint);
			return unlock;
		}

		/// <summary>
		/// The first Unlocked point in array order wins outright. Otherwise the hint is picked at
		/// random from completed points, trying no-medal ones first, then bronze-only, then silver.
		/// Every showable race event on a completed point adds that point once to the bucket for
		/// its medal count, so a point with several events can appear several times and weigh the
		/// random pick. Events with gold (count 3) add nothing. If every bucket is empty the hint
		/// is null but backTrackingHint is still set.
		/// </summary>
		public MapPoint GetNextPointHint(bool ignoreCurrentPoint = false)
		{
			MapPoint hintedPoint = null;

			bool currentPointReached = false;
			backTrackingHint = false;
			List<MapPoint> unlocksWithNoMedalsNeeded = new List<MapPoint> ();
			List<MapPoint> unlocksWithBronzeMedalsNeeded = new List<MapPoint> ();
			List<MapPoint> unlocksWithSilverMedalsNeeded = new List<MapPoint> ();

			for(int i = 0; i < points.Length; i++){
				if (points [i].state == MapPointState.Success) {
					if (ignoreCurrentPoint && MapLevel.CurrentPointIndex == i) {
						continue;
					}

					NitroMapPoint nitroPoint = points [i] as NitroMapPoint;
					// Hint effects on completed points are cleared here so that only the newly
					// chosen point is lit later.
					nitroPoint.MapPointTouch.MapPointFX.HintedPoint = false;

					for (int k = 0; k < nitroPoint.MapPointTouch.pointDefinition.raceEvent.Count; k++) {
						//is event OnGoing?
						if (EventViewModelInstance.CanShowEvent (nitroPoint.MapPointTouch.pointDefinition.raceEvent [k])) {
							RaceEvent raceEvent = nitroPoint.MapPointTouch.pointDefinition.raceEvent [k].Definition;
							switch(GetRaceEventEarnedCups(raceEvent))
							{
							case 0:
							//No medals acquired on this event, first tutorial?
								unlocksWithNoMedalsNeeded.Add (points [i]);
								break;
							case 1:
								//No gold or silver medal
								unlocksWithBronzeMedalsNeeded.Add(points[i]);
								break;
							case 2:
								unlocksWithSilverMedalsNeeded.Add(points[i]);
								break;
							default:
								break;
							}
						}
					}
				}
				if(points[i].state == MapPointState.Unlocked)
				{
					if(!currentPointReached)
					{
						hintedPoint = points[i];
						currentPointReached = true;
						backTrackingHint = false;
					}
				}
			}

			if(hintedPoint == null)
			{

				if(unlocksWithNoMedalsNeeded.Count > 0)
				{
					hintedPoint = unlocksWithNoMedalsNeeded[UnityEngine.Random.Range(0,unlocksWithNoMedalsNeeded.Count )] ;

				}
				else if(unlocksWithBronzeMedalsNeeded.Count > 0)
				{
					hintedPoint = unlocksWithBronzeMedalsNeeded[UnityEngine.Random.Range (0,unlocksWithBronzeMedalsNeeded.Count )] ;
				}
				else if(unlocksWithSilverMedalsNeeded.Count > 0)
				{
					hintedPoint = unlocksWithSilverMedalsNeeded[UnityEngine.Random.Range (0,unlocksWithSilverMedalsNeeded.Count )] ;
				}
				backTrackingHint = true;
			}
			lastMapPointHintGiven = hintedPoint;
			return hintedPoint;
		}

		/// <summary>
		/// Medals are counted as a chain: silver is checked only after bronze, and gold only after
		/// silver, giving 0 to 3. Without an EventViewModel or an event the result is 0.
		/// </summary>
		public int GetRaceEventEarnedCups(RaceEvent raceEvent)
		{
			int achievedCupsOnEvent = 0;
			
			if (EventViewModelInstance != null && raceEvent != null) {
				if(EventViewModelInstance.CheckBronceMedal (raceEvent))
				{
					achievedCupsOnEvent ++;
					if(EventViewModelInstance.CheckSilverMedal(raceEvent))
					{
						achievedCupsOnEvent ++;
						if(EventViewModelInstance.CheckGoldMedal(raceEvent))
						{
							achievedCupsOnEvent ++;
						}
					}
				}
			}
			return achievedCupsOnEvent;
		}

		/// <summary>
		/// Removes the stored entry, resets the current index to 0, rebuilds the in-memory list
		/// from this controller's points and saves that fresh list.
		/// </summary>
		public override void DeleteLevelSavedData()
		{
			C2gs.Trace.Log("Deleting progress");
			RepMapInfoList.DeleteById(string.Empty);

			MapLevel.CurrentPointIndex = 0;

			mapInfoList.ResetMapInfo(loadedLevelName, this);
			RepMapInfoList.Save(mapInfoList);
		}

		/// <summary>
		/// Copies the controller's point states into mapInfoList under loadedLevelName, then
		/// persists the list.
		/// </summary>
		public override void SaveMap()
		{
			mapInfoList.SaveMapInfo(loadedLevelName, this);
			RepMapInfoList.Save(mapInfoList);
		}

		public override void LoadMap() 
		{
			mapInfoList = RepMapInfoList.GetById(string.Empty) as MapInfoList;

			if (mapInfoList != null) 
			{
				mapInfoList.LoadMapInfo(loadedLevelName, this); 
			}
			else
			{	
				C2gs.Trace.Log (string.Format ("Error LoadMap {0}", loadedLevelName));
			}

			// Published whether or not stored data was found.
			C2gs.EventAggregator.GetEvent<LoadMapEvent>().Publish();
		}

		/// <summary>
		/// Unlocks the given point directly without CanUnlock. UnlockPoints(null) then starts from
		/// currentTouchPoint to open paths around it, and the result is saved.
		/// </summary>
		public void UnlockPointZone(NitroMapPoint point){
			for(int i = 0; i < points.Length; i++) {
				if(points[i] == point) {
					points [i].state = MapPointState.Unlocked;
				}
			}
			UnlockPoints (null);
			SaveMap ();
		}

	}
}
