using System.Collections.Generic;
using UnityEngine;

using QuaraVio.Core.Interfaces;

namespace QuaraVio.Core.Map
{
	/// <summary>
	/// Shared state for the map level: the current point, completion flags, per-direction unlock
	/// rules and where the map is loaded from.
	/// </summary>
	public class MapLevelInfo : ILevelInfo
	{
		
		protected bool levelComplete;
		/// <summary>
		/// The only flag here that defaults to true; MapController reads just the four
		/// per-direction flags.
		/// </summary>
		protected bool unlockAnyAdjacentPoint = true;
		protected bool unlockUpPointOnComplete;
		protected bool unlockDownPointOnComplete;
		protected bool unlockLeftPointOnComplete;
		protected bool unlockRightPointOnComplete;
		protected bool endGame;
		/// <summary>
		/// Index into MapController.points; MapController does not range-check it when reading the
		/// current point.
		/// </summary>
		protected int currentPointIndex;
		protected string mapSceneName;
		protected bool loadLevelFromMap;
		/// <summary>
		/// Both dictionaries and both lists start null until they are assigned.
		/// </summary>
		protected Dictionary<int, int> unlockPointEffectDict;
		protected List<MapPoint> unlockPointEffectList;
		protected Dictionary<int, int> unlockEffectDict;
		protected List<MapPoint> unlockEffectList;
		/// <summary>
		/// Defaults to Start, the first value of the enum.
		/// </summary>
		protected LoadMapFrom loadMapFromSceneType;
		
		/// <summary>
		/// Specifies where to load the map from.
		/// </summary>
		public enum LoadMapFrom{
			Start,
			GamePlayScene,
			Menu,
			GoToZone,
			DailyMapNodes,
			EventDetail,
			Main = Start,
			Race = GamePlayScene,
			Map = GamePlayScene,
			MAIN_MAP_SCENE = GamePlayScene
		}
		
		/// <summary>
		/// Gets or sets if the level was complete.
		/// </summary>
		/// <value>
		/// <c>true</c> if level complete; otherwise, <c>false</c>.
		/// </value>
		public bool LevelComplete {
			get {
				return this.levelComplete;
			}
			set {
				this.levelComplete = value;
			}
		}
		
		/// <summary>
		/// Gets and sets if unlock ic complete any adjacent point on complete.
		/// </summary>
		/// <value>
		/// The unlock any adjacent point on complete.
		/// </value>
		public bool UnlockAnyAdjacentPointOnComplete {
			get {
				return this.unlockAnyAdjacentPoint;
			}
			set {
				this.unlockAnyAdjacentPoint = value;
			}
		}
		
		/// <summary>
		/// Gets and sets if up is unlock or not on complete.
		/// </summary>
		/// <value>
		/// The unlock up point on complete.
		/// </value>
		public bool UnlockUpPointOnComplete {
			get {
				return this.unlockUpPointOnComplete;
			}
			set {
				this.unlockUpPointOnComplete = value;
			}
		}
		
		/// <summary>
		/// Gets and sets if down is unlock or not on complete.
		/// </summary>
		/// <value>
		/// The unlock down point on complete.
		/// </value>
		public bool UnlockDownPointOnComplete {
			get {
				return this.unlockDownPointOnComplete;
			}
			set {
				this.unlockDownPointOnComplete = value;
			}
		}
		
		/// <summary>
		/// Gets and sets if left is unlock or not on complete.
		/// </summary>
		/// <value>
		/// The unlock left point on complete.
		/// </value>
		public bool UnlockLeftPointOnComplete {
			get {
				return this.unlockLeftPointOnComplete;
			}
			set {
				this.unlockLeftPointOnComplete = value;
			}
		}
		
		/// <summary>
		/// Gets and sets if right is unlock or not on complete.
		/// </summary>
		/// <value>
		/// The unlock right point on complete.
		/// </value>
		public bool UnlockRightPointOnComplete {
			get {
				return this.unlockRightPointOnComplete;
			}
			set {
				this.unlockRightPointOnComplete = value;
			}
		}
		
		/// <summary>
		/// Gets and set if the level is complete or not.
		/// </summary>
		/// <value>
		/// The end game.
		/// </value>
		public bool EndGame {
			get {
				return this.endGame;
			}
			set {
				this.endGame = value;
			}
		}
		
		/// <summary>
		/// Gets and sets he current point index.
		/// </summary>
		/// <value>
		/// The index of the current point.
		/// </value>
		public int CurrentPointIndex {
			// Updated when the player starts moving to a point that is in the points array, and
			// reset to 0 when saved data is deleted.
			get {
				return this.currentPointIndex;
			}
			set {
				this.currentPointIndex = value;
			}
		}
		
		/// <summary>
		/// Gets and sets the map scene name.
		/// </summary>
		/// <value>
		/// The name of the map scene.
		/// </value>
		public string MapSceneName {
			get {
				return this.mapSceneName;
			}
			set {
				this.mapSceneName = value;
			}
		}
		
		/// <summary>
		/// Gets and sets if the level could be loaded from map.
		/// </summary>
		/// <value>
		/// <c>true</c> if load level from map; otherwise, <c>false</c>.
		/// </value>
		public bool LoadLevelFromMap {
			get {
				return this.loadLevelFromMap;
			}
			set {
				this.loadLevelFromMap = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the unlock point effect dict.
		/// </summary>
		/// <value>
		/// The unlock point effect dict.
		/// </value>
		public Dictionary<int, int> UnlockPointEffectDict {
			get {
				return this.unlockPointEffectDict;
			}
			set {
				this.unlockPointEffectDict = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the unlock point effect list.
		/// </summary>
		/// <value>
		/// The unlock point effect list.
		/// </value>
		public List<MapPoint> UnlockPointEffectList {
			get {
				return this.unlockPointEffectList;
			}
			set {
				this.unlockPointEffectList = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the unlock effect dict.
		/// </summary>
		/// <value>
		/// The unlock effect dict.
		/// </value>
		public Dictionary<int, int> UnlockEffectDict {
			get {
				return this.unlockEffectDict;
			}
			set {
				this.unlockEffectDict = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the unlock effect list.
		/// </summary>
		/// <value>
		/// The unlock effect list.
		/// </value>
		public List<MapPoint> UnlockEffectList {
			get {
				return this.unlockEffectList;
			}
			set {
				this.unlockEffectList = value;
			}
		}
		
		/// <summary>
		/// Gets or sets where the map will be loaded from.
		/// </summary>
		/// <value>
		/// The load map from scene.
		/// </value>
		public LoadMapFrom LoadMapFromSceneType {
			get {
				return this.loadMapFromSceneType;
			}
			set {
				this.loadMapFromSceneType = value;
			}
		}
	}
}
