/*
 * Drives a level-select map: it owns the array of map points, tracks which one is current, unlocks
 * paths between points and persists their states. It listens on the event aggregator for player
 * moves, touches and point success, and is registered as the MapController singleton from Awake
 * until OnDestroy. The current position and unlock rules live in a MapLevelInfo shared through the
 * static mapLevel field and the container. Progress goes through a MapInfoList snapshot into the
 * IRepositoryMapInfoList repository. On enable it loads saved states; if the level was just
 * completed, it marks the current point as won after half a second, unlocks neighbours and saves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using QuaraVio.Core.Map.Events;
using QuaraVio.Core.Interfaces;

namespace QuaraVio.Core.Map
{
	[AddComponentMenu("C2/Map/Map Controller")]
	public class MapController : MonoBehaviour
	{
		public MapPoint startingPoint;

		public MapPoint [] points;
		protected MapPoint currentTouchPoint;
		
		/// <summary>
		/// Static, so all MapController instances share one MapLevelInfo once any of them reads
		/// MapLevel.
		/// </summary>
		protected static MapLevelInfo mapLevel;
		
		public bool succesPointIsCurrentPoint;
		
		protected bool isSucces;
		
		protected IRepositoryMapInfoList repMapInfoList;
		
		protected MapInfoList mapInfoList = new MapInfoList();
		
		/// <summary>
		/// return the current point.
		/// </summary>
		/// <value>The current point.</value>
		public MapPoint CurrentPoint {
			// Throws if CurrentPointIndex is outside the points array.
			get{
				return points [MapLevel.CurrentPointIndex];
			}
		}
		
		public bool IsSucces { 
			get { 
				return this.isSucces; 
			} 
			set { 
				this.isSucces = value; 
			} 
		}
		
		/// <summary>
		/// gets/sets the current map level info.
		/// </summary>
		/// <value>The map level.</value>
		public virtual MapLevelInfo MapLevel {
			// Takes the container's MapLevelInfo if one is registered; otherwise it creates one
			// and registers it, so later resolves return the same object.
			get{
				if (mapLevel == null){
					if (Quavarel.CanResolve<MapLevelInfo>()){
						mapLevel = Quavarel.Resolve<MapLevelInfo>();
					}else{
						mapLevel = new MapLevelInfo();
						Quavarel.RegisterSingleton<MapLevelInfo>(mapLevel);
					}
				}
				
				return mapLevel;
			}
		}
		
		/// <summary>
		/// gets the Repository to save the map info.
		/// </summary>
		/// <value>The rep map info list.</value>
		public IRepositoryMapInfoList RepMapInfoList {
			get {
				if (repMapInfoList == null){
  					if (Quavarel.CanResolve<IRepositoryMapInfoList>()){
						repMapInfoList = Quavarel.Resolve<IRepositoryMapInfoList>();
					}else{
						repMapInfoList = new RepositoryMapInfoList();
						Quavarel.RegisterSingleton<IRepositoryMapInfoList>(repMapInfoList);
					}
				}
				return repMapInfoList;
			}
		}
		
		public MapInfoList MapInfoList {
			get { 
				return this.mapInfoList; 
			} 
			set { 
				this.mapInfoList = value; 
			} 
		}
		
		protected virtual void Awake()
		{
			Quavarel.EventAggregator.GetEvent<StartPlayerMoveEvent>().Subscribe(OnStartPlayerMove);
			Quavarel.EventAggregator.GetEvent<TouchPointEvent>().Subscribe(OnTouchPoint);
			Quavarel.EventAggregator.GetEvent<MapPointArrivalEvent>().Subscribe(OnMapPointArrival);
			Quavarel.EventAggregator.GetEvent<MapPointSuccessEvent>().Subscribe(OnMapSucces);
			
			Quavarel.RegisterSingleton<MapController>(this);
		}
		
		protected virtual void OnDestroy()
		{
			Quavarel.EventAggregator.GetEvent<StartPlayerMoveEvent>().Unsubscribe(OnStartPlayerMove);
			Quavarel.EventAggregator.GetEvent<TouchPointEvent>().Unsubscribe(OnTouchPoint);
			Quavarel.EventAggregator.GetEvent<MapPointArrivalEvent>().Unsubscribe(OnMapPointArrival);
			Quavarel.EventAggregator.GetEvent<MapPointSuccessEvent>().Unsubscribe(OnMapSucces);
			
			Quavarel.UnregisterSingleton<MapController>();
		}
		
		/// <summary>
		/// Loading runs before the completion check so that Success works on the saved point states
		/// rather than the scene defaults.
		/// </summary>
		protected virtual void OnEnable()
		{
			LoadMap();
			
			if (MapLevel.LevelComplete){
				StartCoroutine(SuccessCor());
			}
		}
		
		/// <summary>
		/// Clears the completion flag so that enabling the map again does not run Success a second
		/// time for the same win.
		/// </summary>
		protected virtual void OnDisable()
		{
			if (Quavarel.CanResolve<MapLevelInfo>()){
				Quavarel.Resolve<MapLevelInfo>().LevelComplete = false;
			}
		}
		
		protected virtual IEnumerator SuccessCor()
		{
			
			yield return new WaitForSeconds(0.5f);
			
			Success();

		}
		
		protected virtual void OnMapPointArrival(MapPoint point)
		{
		}
		
		/// <summary>
		/// Only records whether the succeeded point is the current one.
		/// </summary>
		protected virtual void OnMapSucces(MapPoint point)
		{
			if (CurrentPoint != null){
				if (CurrentPoint == point){
					this.succesPointIsCurrentPoint = true;
				}else{
					this.succesPointIsCurrentPoint = false;
				}
			}
		}
		
		protected virtual void OnTouchPoint(MapPoint point)
		{
			currentTouchPoint = point;
		}
		
		/// <summary>
		/// Resets the stored entry for this scene to the fixed starting layout of ResetMapInfo,
		/// with current index 0; the live MapPoint states stay as they are until LoadMap runs
		/// again.
		/// </summary>
		public virtual void DeleteLevelSavedData()
		{
			Quavarel.Trace.Log("Deleting progress");
			RepMapInfoList.DeleteById("");
			MapLevel.CurrentPointIndex = 0;
			mapInfoList.ResetMapInfo(Application.loadedLevelName, this);
			RepMapInfoList.Save(mapInfoList);
		}
		
		/// <summary>
		/// called when the current point has been successfully completed.
		/// </summary>
		[ContextMenu("Success")]
		public virtual void Success()
		{
			// The event is published before the state changes, so handlers still see the point in
			// its previous state. A point already in Success skips the event but still unlocks
			// neighbours and saves.
			if (points[MapLevel.CurrentPointIndex].state != MapPointState.Success){
				Quavarel.Log("-->> no es succes manda evento de point succes");
				Quavarel.EventAggregator.GetEvent<MapPointSuccessEvent>().Publish(CurrentPoint);
				points[MapLevel.CurrentPointIndex].state = MapPointState.Success;
			}
			
			UnlockPoints();
			SaveMap();	
		}
		
		/// <summary>
		/// Same flow as Success, but for any point: a locked point gets the success event and
		/// becomes Unlocked, and unlocking then spreads from it instead of from the touched point.
		/// </summary>
		public virtual void UnlockMapPoint(MapPoint pointToUnlock)
		{
			if (pointToUnlock.state == MapPointState.Locked){
				Quavarel.Log("-->> no es succes manda evento de point succes");
				Quavarel.EventAggregator.GetEvent<MapPointSuccessEvent>().Publish(pointToUnlock);
				pointToUnlock.state = MapPointState.Unlocked;
			}
			
			UnlockPoints(pointToUnlock);
			SaveMap();	
		}

		[ContextMenu("Upgrade to spline all points")]
		protected virtual void Upgradepoints()
		{
			for (int i = 0; i < points.Length; i++){
				points[i].Upgradepoints();
			}
		}
		
		/// <summary>
		/// Opens the path, unlocks the point at its far end and enables that point's own paths that
		/// share this spline, so the route is open from both ends.
		/// </summary>
		protected virtual void UnlockPath(MapPoint point, MapPoint.MapPath mapPath)
		{
			if (mapPath.point.state == MapPointState.Locked){	
				mapPath.point.state = MapPointState.Unlocked;
			}
			mapPath.state = MapPathState.Enabled;
			
			if (mapPath.Spline == mapPath.point.right.Spline &&	mapPath.point.right.state != MapPathState.Enabled){
				Quavarel.Log("-->> point righ");
				mapPath.point.right.state = MapPathState.Enabled;
			}
			
			if (mapPath.Spline == mapPath.point.left.Spline && mapPath.point.left.state != MapPathState.Enabled){
				Quavarel.Log("-->> point left");
				mapPath.point.left.state = MapPathState.Enabled;
			}
			
			if (mapPath.Spline == mapPath.point.up.Spline && mapPath.point.up.state != MapPathState.Enabled){
				Quavarel.Log("-->> point up");
				mapPath.point.up.state = MapPathState.Enabled;
			}
			
			if (mapPath.Spline == mapPath.point.down.Spline && mapPath.point.down.state != MapPathState.Enabled){
				Quavarel.Log("-->> point down");
				mapPath.point.down.state = MapPathState.Enabled;
			}
		}
		
		/// <summary>
		/// With no start point, the last touched point is used. For each unlocked point other than
		/// the start, a disabled direction is tried when its far end is the start point, or when
		/// the point is current and MapLevel allows unlocking that direction.
		/// </summary>
		protected virtual void UnlockPoints(MapPoint startPoint = null)
		{
			if (startPoint == null)
				startPoint = currentTouchPoint;

			for (int i = 0; i < points.Length; i++){
				MapPoint point = points [i];
				
				if (point == startPoint || 	point.state == MapPointState.Locked) continue;

				if (point.right.state == MapPathState.Disabled) {
					if ((startPoint != null && startPoint == point.right.point) ||	(CurrentPoint == point && MapLevel.UnlockRightPointOnComplete)) {
						PointsPath (point, point.right);
					}
				}

				if (point.left.state == MapPathState.Disabled){	
					if ((startPoint != null && startPoint == point.left.point) ||	(CurrentPoint == point && MapLevel.UnlockLeftPointOnComplete)) {
						PointsPath(point, point.left);
					}
				}
				
				if (point.up.state == MapPathState.Disabled){	
					if ((startPoint != null && startPoint == point.up.point) ||	(CurrentPoint == point && MapLevel.UnlockUpPointOnComplete)) {
						PointsPath(point, point.up);
					}
				}
				
				if (point.down.state == MapPathState.Disabled){	
					if ((startPoint != null && startPoint == point.down.point) ||	(CurrentPoint == point && MapLevel.UnlockDownPointOnComplete)) {
						PointsPath(point, point.down);
					}
				}
			}
		}
		
		protected virtual void PointsPath(MapPoint point, MapPoint.MapPath mapPath)
		{
			// Only disabled paths that have a target point and whose success points are all past
			// Locked are opened.
			if (mapPath.state == MapPathState.Disabled && mapPath.point && EnablePath(mapPath)){
				UnlockPath(point, mapPath);
			}
		}
		
		/// <summary>
		/// True unless some success point is still Locked; an empty successPoints array gives true.
		/// </summary>
		protected virtual bool EnablePath(MapPoint.MapPath mapPath)
		{
			bool done = true;
			for (int i = 0; i < mapPath.successPoints.Length; i++){
				MapPoint point = mapPath.successPoints[i];
				
				if (point.state == MapPointState.Locked) {
					done = false;
				}
			}
		
			return done;
		}
		
		/// <summary>
		/// Snapshots the live points into mapInfoList under the loaded scene name before handing
		/// the list to the repository.
		/// </summary>
		public virtual void SaveMap()
		{
			mapInfoList.SaveMapInfo(Application.loadedLevelName, this);
			RepMapInfoList.Save(mapInfoList);
		}
		
		/// <summary>
		/// Saves the given list as it is, without snapshotting this map's points.
		/// </summary>
		public virtual void SaveMapInfoList(MapInfoList mapInfoList)
		{
			RepMapInfoList.Save(mapInfoList);
		}
		
		/// <summary>
		/// A result that is not a MapInfoList leaves the in-memory list and the point states
		/// unchanged; LoadMapEvent is published either way.
		/// </summary>
		public virtual void LoadMap()
		{	
			MapInfoList savedMapInfoList = RepMapInfoList.GetById("") as MapInfoList;
			if (savedMapInfoList != null){
				mapInfoList = savedMapInfoList;
				mapInfoList.LoadMapInfo(Application.loadedLevelName, this);
			}else{
				Quavarel.Trace.Log( string.Format("Error LoadMap {0}",Application.loadedLevelName));				
			}

			Quavarel.EventAggregator.GetEvent<LoadMapEvent>().Publish();
		}
		
		/// <summary>
		/// Returns a copy with one character replaced, e.g. ("abc", 1, 'x') gives "axc"; an index
		/// outside the string throws.
		/// </summary>
		protected virtual string ReplaceAt (string input, int index, char newChar)
		{
			char[] charArray = input.ToCharArray();
			charArray[index] = newChar;
			return new string(charArray);
		}
		
		protected virtual void OnStartPlayerMove(MapPoint point)
		{
			IndexPoint(point);
		}
		
		/// <summary>
		/// Keeps the first matching index; a point not in points leaves CurrentPointIndex
		/// unchanged.
		/// </summary>
		protected virtual void IndexPoint(MapPoint point)
		{
			for (int i = 0; i < points.Length; i++){
				if (points[i] == point){
					MapLevel.CurrentPointIndex = i;
					break;
				}
			}
		}
		
		/// <summary>
		/// Saving first means progress is stored before any EnterPointEvent handler runs.
		/// </summary>
		public virtual void EnterPoint()
		{
			SaveMap();
			Quavarel.EventAggregator.GetEvent<EnterPointEvent>().Publish(CurrentPoint);
		}
	}
}
