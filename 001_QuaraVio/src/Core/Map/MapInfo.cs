/*
 * Stores map progress as plain serializable data, one MapInfo per level name, each with one
 * PointsInfo per map point. MapInfoList moves state between these records and a MapController.
 * SaveMapInfo copies the live point and path states in, ResetMapInfo writes a fixed starting
 * layout, and LoadMapInfo copies stored states back onto the controller's points by array
 * position. It is the entity handed to the map repository, but its IRepositoryEntityBase members
 * all throw NotSupportedException.
 */
using System;
using UnityEngine;
using QuaraVio.Contracts.Repository;

namespace QuaraVio.Core.Map
{
	[System.Serializable]
	public class MapInfo
	{
		[System.Serializable]
		public class PointsInfo
		{
			public string pointId;
			public MapPointState pointState;
			public MapPathState rightState;
			public MapPathState leftState;
			public MapPathState upState;
			public MapPathState downState;
		}
		
		/// <summary>
		/// Entries line up with MapController.points by index, not by pointId.
		/// </summary>
		public PointsInfo[] pointsInfo;
		/// <summary>
		/// Replaced with the level name whenever MapInfoList creates an entry.
		/// </summary>
		public string name = "Map Name";
		public int currentPoint = 0;
	}
	
	
	[System.Serializable]
	public class MapInfoList : IRepositoryEntityBase
	{
		public MapInfo[] maps = new MapInfo[]{};
		
		/// <summary>
		/// A missing entry is appended first. The entry's currentPoint and whole pointsInfo array
		/// are then overwritten, so its length always matches the controller's current point count.
		/// </summary>
		public void SaveMapInfo(string levelName, MapController mapController)
		{
			int mapIndex = GetMapIndex(levelName);
			
			if (mapIndex == -1){
				MapInfo mapInfo = new MapInfo();
				mapInfo.name = levelName;
				// Array.Resize copies into a new array one longer; with 3 stored maps, the new
				// entry lands at index 3, which the following lookup returns.
				Array.Resize<MapInfo>(ref maps, maps.Length+1);
				maps[maps.Length-1] = mapInfo;
				
				mapIndex = GetMapIndex(levelName);					
			}
			
			maps[mapIndex].currentPoint = mapController.MapLevel.CurrentPointIndex;
			maps[mapIndex].pointsInfo = new MapInfo.PointsInfo[mapController.points.Length];
			
			
			for (int i = 0; i < mapController.points.Length; i++){
				MapInfo.PointsInfo mapPoint = new MapInfo.PointsInfo();
				mapPoint.pointId = mapController.points[i].pointId;
				
				mapPoint.pointState = mapController.points[i].state;
				mapPoint.rightState = mapController.points[i].right.state;
				
				mapPoint.leftState = mapController.points[i].left.state;
				mapPoint.upState = mapController.points[i].up.state;
				mapPoint.downState = mapController.points[i].down.state;
				
				maps[mapIndex].pointsInfo[i] = mapPoint;
			}
		}

		/// <summary>
		/// Uses the controller's current index as it stands (DeleteLevelSavedData sets it to 0
		/// first) and ignores the live point states.
		/// </summary>
		public void ResetMapInfo(string levelName, MapController mapController)
		{
			int mapIndex = GetMapIndex(levelName);
			
			if (mapIndex == -1){
				MapInfo mapInfo = new MapInfo();
				mapInfo.name = levelName;
				Array.Resize<MapInfo>(ref maps, maps.Length+1);
				maps[maps.Length-1] = mapInfo;
				
				mapIndex = GetMapIndex(levelName);					
			}
			
			maps[mapIndex].currentPoint = mapController.MapLevel.CurrentPointIndex;
			maps[mapIndex].pointsInfo = new MapInfo.PointsInfo[mapController.points.Length];
			
			for (int i = 0; i < mapController.points.Length; i++){
				MapInfo.PointsInfo mapPoint = new MapInfo.PointsInfo();
				
				// Index 0 starts won with only its left path open, index 1 starts unlocked with
				// only its right path open, and every later point starts locked with all paths
				// closed; pointId is left unset because loading matches by position.
				if (i == 0){
					mapPoint.pointState = MapPointState.Success;
					mapPoint.rightState = MapPathState.Disabled;
					mapPoint.leftState = MapPathState.Enabled;
					mapPoint.upState = MapPathState.Disabled;
					mapPoint.downState = MapPathState.Disabled;	
				}
				else if (i == 1){
					mapPoint.pointState = MapPointState.Unlocked;
					mapPoint.rightState = MapPathState.Enabled;
					mapPoint.leftState = MapPathState.Disabled;
					mapPoint.upState = MapPathState.Disabled;
					mapPoint.downState = MapPathState.Disabled;	
				}
				else{
					mapPoint.pointState = MapPointState.Locked;
					mapPoint.rightState = MapPathState.Disabled;
					mapPoint.leftState = MapPathState.Disabled;
					mapPoint.upState = MapPathState.Disabled;
					mapPoint.downState = MapPathState.Disabled;
				}
				
				maps[mapIndex].pointsInfo[i] = mapPoint;
			}
		}
		
		public void LoadMapInfo(string levelName, MapController mapController)
		{
			int mapIndex = GetMapIndex(levelName);
			
			// An unknown level changes nothing on the controller.
			if (mapIndex == -1){
				Quavarel.Trace.Log("MapInfo "+levelName+" doesn't exist.");
				return;
			}
			
			// Matches entries to points by position, not pointId; points beyond a shorter saved list
			// keep their current state.
			for (int i= 0; i < mapController.points.Length && i < maps[mapIndex].pointsInfo.Length; i++){	
				
				MapInfo.PointsInfo _mapPoint = maps[mapIndex].pointsInfo[i];
				
				MapPoint mapPoint = mapController.points[i];
				
				mapPoint.state = _mapPoint.pointState;
				mapPoint.right.state = _mapPoint.rightState;
				mapPoint.left.state = _mapPoint.leftState;
				mapPoint.up.state = _mapPoint.upState;
				mapPoint.down.state = _mapPoint.downState;
			}
		}
		
		/// <summary>
		/// Linear exact-name search; with duplicate names the first entry wins, and -1 means none.
		/// </summary>
		private int GetMapIndex(string name)
		{
			int mapIndex = -1;
			
			for (int i = 0; i < maps.Length; i++){
				if (maps[i].name == name){
					mapIndex = i;
					break;
				}
			}
			
			return mapIndex;
		}
		
		/// <summary>
		/// Returns 0 both for an unknown level and for a stored index of 0.
		/// </summary>
		public int GetCurrentPoint(string name)
		{
			int currentPoint = 0;
			
			for (int i = 0; i < maps.Length; i++){
				if (maps[i].name == name){
					currentPoint = maps[i].currentPoint;
					break;
				}
			}
			
			return currentPoint;
		}




		#region IRepositoryEntityBase implementation

		/// <summary>
		/// Every repository identity member throws, so code that reads Id, version or dates from
		/// this entity fails.
		/// </summary>
		public string Id {
			get {
				throw new System.NotSupportedException ();
			}
		}

		public int ItemVersion {
			get {
				throw new System.NotSupportedException ();
			}
		}

		public System.DateTime ModifiedDate {
			get {
				throw new System.NotSupportedException ();
			}
		}

		public string ModifiedDateString {
			get {
				throw new System.NotSupportedException ();
			}
		}

		#endregion




		}
}
