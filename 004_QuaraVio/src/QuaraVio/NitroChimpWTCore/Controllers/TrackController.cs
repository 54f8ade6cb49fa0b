namespace QuaraVio.NitroChimpWTCore.Controllers
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	using QuaraVio.Core;
	using QuaraVio.Core.EventAggregator.Events;
	using QuaraVio.Core.Util;
	using QuaraVio.NitroChimpWTCore.Controllers.Props;
	using QuaraVio.NitroChimpWTCore.Events;
    using QuaraVio.NitroChimpWTCore.Interfaces;
    using QuaraVio.NitroChimpWTCore.Model;

    using UnityEngine;

	/// <summary>
	/// Track controller. Controlls the track.
	/// </summary>
	[AddComponentMenu ("NitroChimpWT/Logic/track controller")]
	public class TrackController : BaseBehaviour, ITrackController
	{
		/// <summary>
		/// Show or hide the start and endpositions of the track.
		/// </summary>
		public bool showStartEndGizmos;

		/// <summary>
		/// The update rate of the position cache of vehicles in the race.
		/// </summary>
		private const float POSITION_UPDATE_RATE = 0.15f;

		/// <summary>
		/// All the vehicles for racing or other purposes.
		/// </summary>
		private static IList<IVehicleActionObject> trackVehicles;

		/// <summary>
		/// Cache of the position of the vehicles.
		/// </summary>
		private static List<TrackVehicle> trackVehiclesCache;

		/// <summary>
		/// Instance ID based identification.
		/// </summary>
		private static Dictionary<int, TrackVehicle> vehicleIdTrack;

		/// <summary>
		/// The config file for the bridge.
		/// </summary>
		private TrackConfig bridgeConfig;

		/// <summary>
		/// The bridge length.
		/// </summary>
		[SerializeField]
		private float bridgeLength;

		/// <summary>
		/// The bridge prefab instance.
		/// </summary>
		[SerializeField]
		private GameObject bridgePrefabInstance;

		/// <summary>
		/// The bridge transform.
		/// </summary>
		private Transform bridgeTransform;

		/// <summary>
		/// The end position can be the start for the first track if is a lap track.
		/// Or the end of the track if is a point to point track or end of the bridge.
		/// </summary>
		private Transform endPosition;

		/// <summary>
		/// The finish line position.
		/// </summary>
		protected Transform finishLinePosition;

		/// <summary>
		/// The common race finish event sent.
		/// </summary>
		private bool generalRaceFinishEventSent;

		/// <summary>
		/// True if the race is processed.
		/// </summary>
		private bool isRacing;

		/// <summary>
		/// The is reloaded track.
		/// </summary>
		private bool isReloadedTrack;

		/// <summary>
		/// The lap position calculator.
		/// </summary>
		private ILapPositionCalculator lapPositionCalculator;

		/// <summary>
		/// The player vehicle.
		/// </summary>
		private IVehicleActionObject playerVehicle;

		/// <summary>
		/// The player track vehicle.
		/// </summary>
		private TrackVehicle playerTrackVehicle;

		/// <summary>
		/// The race loaded notified.
		/// </summary>
		private bool raceLoadedNotified;

		/// <summary>
		/// The race start time.
		/// </summary>
		private float raceStartTime;

		/// <summary>
		/// The start position is the place where the first vehicle will be positioned.
		/// Also with the choose track in a circuit loop is the finish position.
		/// </summary>
		private Transform startPosition;

		/// <summary>
		/// The config file with the definitions of the track.
		/// </summary>
		protected TrackConfig trackConfig;

		/// <summary>
		/// The track info.
		/// </summary>
		[SerializeField]
		private Track trackInfo;

		/// <summary>
		/// The track length.
		/// </summary>
		[SerializeField]
		private float trackLength;

		/// <summary>
		/// The level manager.
		/// </summary>
		private LevelManager levelManager;

		/// <summary>
		/// The lowest point for the ground on the track calculated.
		/// </summary>
		private float trackLowestPoint;

		/// <summary>
		/// The track prefab instance.
		/// </summary>
		[SerializeField]
		private GameObject trackPrefabInstance;

		/// <summary>
		/// The time attack checkpoints.
		/// </summary>
		public TimeAttackCheckpointController [] timeAttackCheckpoints;

		/// <summary>
		/// The track transform.
		/// </summary>
		protected Transform trackTransform;

        /// <summary>
        /// bike reset timer
        /// </summary>
        private float bikeResetTime = 2;

        private SurfaceType currentSurface;

		/// <summary>
		/// The distance lanes instantiated for every lap.
		/// </summary>
		private List<TrackLaneBase> distanceLanes = new List<TrackLaneBase>();

		/// <summary>
		/// The overlap distance between the track and the bridge.
		/// </summary>
		[SerializeField]
		private float terrainOverlap = 20f;

		#region Properties

		/// <summary>
		/// The trackLowestPoint backing field.
		/// </summary>
		protected float TrackLowestPoint
		{
			get { return trackLowestPoint; }
			set { trackLowestPoint = value; }
		}

		/// <summary>
		/// Gets the level manager.
		/// </summary>
		/// <value>The level manager.</value>
		public LevelManager LevelManager
		{
			get
			{
				// A disposed manager is resolved again so a replaced service is picked up.
				if (levelManager == null || (levelManager != null && levelManager.IsDisposed))
				{
					levelManager = C2gs.Resolve<LevelManager>();
				}

				return levelManager;
			}
		}

        public float BikeResetTime
        {
            get
            {
                return bikeResetTime;
            }
        }

        public GameObject BridgePrefabInstance
        {
        	get { return bridgePrefabInstance; }
		}

        public System.DateTime CountdownTime
        {
            get
            {
                return PlayerTrackVehicle.RaceCountdownTime;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this is a loop.
        /// </summary>
        public virtual bool IsLoop
		{
			get { return false; }
		}

		/// <summary>
		/// Gets the lap position calculator.
		/// </summary>
		/// <value>The lap position calculator.</value>
		public ILapPositionCalculator LapPositionCalculator
		{
			get
			{
				if (lapPositionCalculator == null ||
				    (lapPositionCalculator != null && lapPositionCalculator.IsDisposed))
				{
					if (C2gs.CanResolve<ILapPositionCalculator>())
					{
						lapPositionCalculator = C2gs.Resolve<ILapPositionCalculator>();
						// A disposed instance from the container counts as no calculator.
						if (lapPositionCalculator != null && lapPositionCalculator.IsDisposed)
						{
							lapPositionCalculator = null;
						}
					}
					else
					{
						lapPositionCalculator = null;
					}
				}

				return lapPositionCalculator;
			}
		}

		/// <summary>
		/// Gets the player track vehicle.
		/// </summary>
		/// <value>The player track vehicle.</value>
		public TrackVehicle PlayerTrackVehicle
		{
			get
			{
				if (playerTrackVehicle == null && this.PlayerVehicle != null)
				{
					// Throws if the player vehicle has not been registered in the cache by
					// FillVehiclesCache.
					playerTrackVehicle = vehicleIdTrack[this.PlayerVehicle.GetInstanceID()];
				}

				return playerTrackVehicle;
			}
		}

		/// <summary>
		/// Gets or sets the player vehicle from here the intro animation and
		/// and other components are processed.
		/// </summary>
		/// <value>The player vehicle.</value>
		public IVehicleActionObject PlayerVehicle
		{
			get { return playerVehicle; }
			set
			{
				playerVehicle = value;

				if (playerVehicle.ActionProcessor == null)
				{
					C2gs.Log("[DebugCheck]Player vehicle set, action processor == null");
				}
				else
				{
					C2gs.Log("[DebugCheck]Player vehicle set, action processor is valid");
				}

				OnPropertyChanged("PlayerVehicle");
				OnPropertyChanged("PlayerTrackVehicle");

				if (playerVehicle.ActionProcessor == null)
				{
					C2gs.Log("[DebugCheck]Player vehicle set after OnPropertyChanged, action processor == null");
				}
				else
				{
					C2gs.Log("[DebugCheck]Player vehicle set after OnPropertyChanged, action processor is valid");
				}
			}
		}

		/// <summary>
		/// Gets the race time.
		/// </summary>
		/// <value>The race time.</value>
		public DateTime RaceTime
		{
			get { return new DateTime(this.RaceTimeTimeSpan.Ticks, DateTimeKind.Local); }
		}

		/// <summary>
		/// Gets the race time time span.
		/// </summary>
		/// <value>The race time time span.</value>
		public TimeSpan RaceTimeTimeSpan
		{
			// Zero before StartRace; counts real game time since the start, so time scale changes
			// affect it.
			get {return IsRacing ? TimeSpan.FromSeconds(Time.time - raceStartTime) : default(TimeSpan); }
		}

		/// <summary>
		/// Gets the terrain overlap.
		/// </summary>
		public float TerrainOverlap
		{
			get { return terrainOverlap; }
		}

		/// <summary>
		/// Gets the track info.
		/// </summary>
		/// <value>The track info.</value>
		public Track TrackInfo
		{
			get { return trackInfo; }
			private set
			{
				trackInfo = value;
				OnPropertyChanged("TrackInfo");
			}
		}

		/// <summary>
		/// Gets the track prefab instance.
		/// </summary>
		/// <value>The track prefab instance.</value>
		public GameObject TrackPrefabInstance
		{
			get { return trackPrefabInstance; }
			set { trackPrefabInstance = value; }
		}

		/// <summary>
		/// Gets the track vehicles cache.
		/// </summary>
		/// <value>The track vehicles cache.</value>
		public List<TrackVehicle> TrackVehiclesCache
		{
			get { return trackVehiclesCache; }
		}

		/// <summary>
		/// The length of the track.
		/// </summary>
		/// <value>The length of the track.</value>
		public float TrackLength
		{
			get { return trackLength; }
			private set { trackLength = value; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance is racing.
		/// </summary>
		/// <value><c>true</c> if this instance is racing; otherwise, <c>false</c>.</value>
		protected bool IsRacing
		{
			get { return isRacing; }
			private set { isRacing = value; }
		}

		/// <summary>
		/// The length of the bridge.
		/// </summary>
		/// <value>The length of the bridge.</value>
		protected float BridgeLength
		{
			get { return bridgeLength; }
			private set { bridgeLength = value; }
		}

		/// <summary>
		/// Gets the bridge transform.
		/// </summary>
		/// <value>The bridge transform.</value>
		protected Transform BridgeTransform
		{
			get { return bridgeTransform; }
			private set { bridgeTransform = value; }
		}

        public List<TrackLaneBase> DistanceLanes
        {
            get { return distanceLanes; }
            set { distanceLanes = value; }
        }

		/// <summary>
		/// Gets the track configuration.
		/// </summary>
		public TrackConfig TrackConfig
		{
			get { return trackConfig; }
			set { trackConfig = value; }
		}

		/// <summary>
		/// Gets the track transform.
		/// </summary>
		/// <value>The track transform.</value>
		protected Transform TrackTransform
		{
			get { return trackTransform; }
			private set { trackTransform = value; }
		}

		public SurfaceType CurrentSurface
		{
			get { return currentSurface; }
			set { currentSurface = value; }
		}

        /// <summary>
        /// Gets the vehicles that are added to the current track.
        /// </summary>
        /// <value>The track vehicles.</value>
        protected IList<IVehicleActionObject> TrackVehicles
		{
			get { return trackVehicles; }
		}

		#endregion

		/// <summary>
		/// Gets the track vehicle.
		/// </summary>
		/// <returns>The track vehicle.</returns>
		/// <param name="id">Identifier.</param>
		public TrackVehicle GetTrackVehicle(int id)
		{
			// Throws for unknown IDs, as with GetVehicleByID.
			return vehicleIdTrack[id];
		}

		/// <summary>
		/// Calculates the position coefficient for the given track vehicle.
		/// </summary>
		/// <returns>The position coefficient.</returns>
		/// <param name="trackVehicle">Track vehicle.</param>
		public float CalculatePositionCoefficient(TrackVehicle trackVehicle)
		{
			// Unlike UpdateLapPosition, this adds the full LapCount (starting at 1) times the
			// track length, so the result is one track length larger than RunningDistance for the
			// same vehicle; only compare it with other coefficients.
			return trackVehicle.LapCount * this.TrackLength + trackVehicle.RunningDistance;
		}

		/// <summary>
		/// Gets the distance between two vehicles positions.
		/// </summary>
		/// <returns>The distance to position.</returns>
		/// <param name="fromPosition">From position.</param>
		/// <param name="toPosition">To position.</param>
		public float DistanceToPosition(int fromPosition, int toPosition)
		{
			float distance = 0;

			if (TrackVehiclesCache != null)
			{
				// Positions are 1-based race places; they are clamped to valid cache indices, so
				// out-of-range places read the first or last vehicle instead of throwing. An empty
				// cache clamps to 0 and then indexes an empty list.
				fromPosition = Mathf.Clamp(fromPosition - 1, 0, TrackVehiclesCache.Count - 1);

				toPosition = Mathf.Clamp(toPosition - 1, 0, TrackVehiclesCache.Count - 1);

				distance = Mathf.Abs(TrackVehiclesCache[fromPosition].RunningDistance -
				TrackVehiclesCache[toPosition].RunningDistance);
			}

			return distance;
		}

        /// <summary>
        /// Gets the distance lanes for the vehicle given.
        /// </summary>
        /// <returns>The lanes.</returns>
        /// <param name="vehicleFilter">Vehicle filter.</param>
        public List<TrackLaneBase> GetDistanceLanesVehicle(IVehicleActionObject vehicleFilter)
		{
			return DistanceLanes;
		}

		/// <summary>
		/// Gets the lanes for the vehicle given.
		/// </summary>
		/// <returns>The lanes.</returns>
		/// <param name="vehicleFilter">Vehicle filter.</param>
		public virtual List<TrackLane> GetLanesVehicle(IVehicleActionObject vehicleFilter)
		{
			List<TrackLane> lanes = null;

			if (vehicleFilter != null && TrackConfig != null)
			{
				lanes = TrackConfig.Lanes;
			}

			return lanes;
		}

		/// <summary>
		/// Gets the track vehicle by identifier.
		/// </summary>
		/// <returns>The vehicle by I.</returns>
		/// <param name="vehicleID">Vehicle I.</param>
		public TrackVehicle GetVehicleByID(int vehicleID)
		{
			TrackVehicle trackVehicle = null;

			if (vehicleIdTrack != null)
			{
				// The indexer throws for an ID not in the map instead of returning null;
				// CheckVehicleByID tests first.
				trackVehicle = vehicleIdTrack[vehicleID];
			}

			return trackVehicle;
		}

		/// <summary>
		/// Checks if the given id exists.
		/// </summary>
		/// <returns><c>true</c>, if vehicle was checked, <c>false</c> otherwise.</returns>
		/// <param name="vehicleID">vehicle identifier.</param>
		public bool CheckVehicleByID(int vehicleID)
		{
			bool result = false;
			if (vehicleIdTrack != null)
			{
				result = vehicleIdTrack.ContainsKey(vehicleID);
			}

			return result;
		}

		/// <summary>
		/// Loads the track, sets the track in the position given on the editor.
		/// And creates components for be used by it.
		/// </summary>
		/// <remarks>
		/// The IList vehicles given, must contain atleast a collection of one.
		/// </remarks>
		public void LoadTrack(Track track, IList<IVehicleActionObject> vehicles)
		{
			IsRacing = false;
			TrackInfo = track;
			generalRaceFinishEventSent = false;
			trackVehicles = vehicles;

            if (TrackVehicles != null && TrackVehicles.Count > 0)
            {
                CurrentSurface = TrackInfo.DefaultSurfaceType;
                SwitchSurfaceArguments args = new SwitchSurfaceArguments()
                {
                    Surface = TrackInfo.DefaultSurfaceType,
                    IsDefaultSurface = true
                };
            
                for (int i = 0; i < trackVehicles.Count; i++)
                {
                    this.TrackVehicles[i].ResetVehicle();
                    // Every vehicle starts on the track's default surface.
                    this.TrackVehicles[i].ActionProcessor.ActionObjectEventAggregator.GetEvent<SwitchSurface>().Publish(args);
                 }
            }

			if (trackPrefabInstance == null)
			{
				Debug.Log ("trackPrefabInstance == null");
			}
			else
			{
				Debug.Log ("trackPrefabInstance is valid");
			}
			if (trackVehicles == null)
			{
				Debug.Log ("trackVehicles == null");
			}
			else
			{
				Debug.Log ("trackVehicles is valid");
			}
			// This line reads Count even when trackVehicles is null.
			Debug.Log ("trackVehicles count == " + trackVehicles.Count);
			
			if (trackPrefabInstance != null && trackVehicles != null && trackVehicles.Count > 0)
			{
                this.FillVehiclesCache(this.TrackVehicles);

			    if (vehicles[0].ActionProcessor == null)
			    {
			        C2gs.Log("[DebugCheck]vehicles[0] action processor == null");
			    }
			    else
			    {
			        C2gs.Log("[DebugCheck]vehicles[0] action processor is valid");
			    }

				// The first vehicle in the list is always the player; UpdateAIVehicles and
				// NotifyStopParticlesOnMoveTrack skip index 0 for this reason.
				this.PlayerVehicle = vehicles[0];

				// Configs, lengths and lanes are read only on the first load; later reloads keep
				// them and only replace vehicles and placement.
				if (!this.isReloadedTrack)
				{
					this.TrackConfig = TrackPrefabInstance.GetComponent<TrackConfig>();

					if (this.BridgePrefabInstance != null)
					{
						this.bridgeConfig = BridgePrefabInstance.GetComponent<TrackConfig>();
					}

					if (this.TrackConfig != null)
					{
						this.startPosition = TrackConfig.ReferencePoints.GetTransform("StartPosition");
						this.TrackConfig.RecalculateSegmentLenght();
						this.TrackLength = this.TrackConfig.SegmentLenght;
					}

					// Without a bridge, the end and the start are the same point on a single
					// section.
					if (this.bridgeConfig == null)
					{
						this.endPosition = TrackConfig.ReferencePoints.GetTransform("StartPosition");
						this.finishLinePosition = TrackConfig.ReferencePoints.GetTransform("FinishLinePosition");
					}
					else
					{
						this.endPosition = bridgeConfig.ReferencePoints.GetTransform("StartPosition");
						this.finishLinePosition = bridgeConfig.ReferencePoints.GetTransform("FinishLinePosition");
						// A bridge without its own finish marker uses the track start.
						if (this.finishLinePosition == null)
						{
							this.finishLinePosition = startPosition;
						}

						this.bridgeConfig.RecalculateSegmentLenght();
						this.BridgeLength = this.bridgeConfig.SegmentLenght;
					}

					this.TrackLowestPoint = this.TrackConfig.SegmentLowestPoint;
					this.SetTrackLanes();
                    this.CompleteDistanceLanes();
                }

				if (this.TrackLength > 0)
				{
					if (this.startPosition != null && this.endPosition != null && this.finishLinePosition != null)
					{
						this.LoadTrackPositionSections();

						// Configured start slots are used only when there is one for every
						// vehicle; otherwise all are lined up in lanes at the finish line.
						if (TrackConfig.startPositions != null &&
						    TrackConfig.startPositions.Length >= vehicles.Count)
						{
							this.PlaceVehicles(vehicles, TrackConfig.startPositions, TrackConfig.startLaneIndeces, true);
						}
						else
						{
							this.PlaceVehicles(vehicles, this.finishLinePosition, true);
						}
					}
					else
					{
						C2gs.LogError(
							string.Format(
								"The track prefab {0} does not contain start reference points.",
								track.TrackSceneName));
					}
				}
				else
				{
					C2gs.LogError(
						string.Format(
							"The track config does not contain all the box colliders."));
				}
			}

			// The lap timer is stopped until StartRace; distances are cleared around one update so
			// the cache is reset but still sorted once.
			CancelInvoke("UpdateLapPosition");
			ClearRunningDistance();
			UpdateLapPosition();
			ClearRunningDistance();

			// The loaded event is published only on the first load, not on reloads.
			if (!raceLoadedNotified)
			{
			    raceLoadedNotified = true;
				C2gs.EventAggregator.GetEvent<RaceLoadedEvent>().Publish();
			    C2gs.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("LoadRace", BackgroundProcessPhase.LoadingComplete));
			}

			if (!isReloadedTrack)
			{
				isReloadedTrack = true;
			}

			// Collecting before and after unloading assets frees the previous race's objects and
			// their finalizers.
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
		}

		/// <summary>
		/// Sorts the track vehicles group according to lap positions.
		/// </summary>
		public void SortTrackVehiclesAccordingLapPositions()
		{
			if (this.LapPositionCalculator != null)
			{
				this.LapPositionCalculator.CalculateLapPosition(TrackVehiclesCache);
			}
		}

		/// <summary>
		/// Starts a race.
		/// </summary>
		public void StartRace()
		{
			this.raceStartTime = Time.time;
			this.IsRacing = true;
			PausePanelIntegration.wonWithCheat = false;

			this.CancelInvoke("UpdateLapPosition");
			this.InvokeRepeating("UpdateLapPosition",POSITION_UPDATE_RATE, POSITION_UPDATE_RATE);

			C2gs.EventAggregator.GetEvent<RaceStartEvent>().Publish();

			this.SetTimeAttackCheckPoints();
		}

		/// <summary>
		/// Races the restarted.
		/// Sets the variables to track vehicles and resets the lap and distance.
		/// </summary>
		private void RaceRestarted()
		{
			ClearRunningDistance();
			UpdateLapPosition();
		}

		/// <summary>
		/// Sets the time attack check points.
		/// </summary>
		private void SetTimeAttackCheckPoints()
		{
			if (this.timeAttackCheckpoints != null)
			{
				if (LevelManager != null && LevelManager.CurrentEvent != null)
				{
					if (LevelManager.CurrentEvent.EventType == TrackEventType.TimeAttack &&
					    LevelManager.CurrentEvent.CheckpointsTimeToAdd != null)
					{
						float timeToAdd = 0;
						// Checkpoints beyond the configured times reuse the last time given, or 0
						// if none.
						for (int i=0; i< this.timeAttackCheckpoints.Length; i++)
						{
							if (i < LevelManager.CurrentEvent.CheckpointsTimeToAdd.Length)
							{
								timeToAdd = LevelManager.CurrentEvent.CheckpointsTimeToAdd [i];
							}

							this.timeAttackCheckpoints [i].TimeToAdd = timeToAdd;
						}
					}
				}
			}
		}

		/// <summary>
		/// Configure object on awake.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			// These statics are replaced on every Awake, so only the latest controller's vehicles
			// are visible to all instances.
			vehicleIdTrack = new Dictionary<int, TrackVehicle>();
			trackVehiclesCache = new List<TrackVehicle>();

			bool areConfigured = (this.trackPrefabInstance != null);

			if (areConfigured)
			{
				// Registered only when the track prefab is set, and unregistered in OnDestroy.
				C2gs.RegisterSingleton<TrackController>(this);
				C2gs.RegisterSingleton<ITrackController>(this);

				this.trackTransform = this.trackPrefabInstance.transform;

				if (this.bridgePrefabInstance != null)
				{
					this.bridgeTransform = bridgePrefabInstance.transform;
				}
			}
			else
			{
				C2gs.LogError("Not all the components are defined for the track.");
			}

			if (!RaceIntroAnimationController.Instance)
			{
				this.gameObject.AddComponent<RaceIntroAnimationController>();
			}

			C2gs.EventAggregator.GetEvent<CrossFinishLineEvent>().Subscribe(VehicleCrossesFinishLine);
			C2gs.EventAggregator.GetEvent<VehicleCrashedEvent>().Subscribe(VehicleCrashed);
			C2gs.EventAggregator.GetEvent<PauseGameEvent>().Subscribe(PausedGame);
			C2gs.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(RaceRestarted);
		}


		#region Functions
		/// <summary>
		/// bridge or track changes its parent transform on the fly when the player reaches some key position.
		/// </summary>
		protected void ChangePlayerVehicleParentTransform()
		{
			// Only toggles between the two sections; a player parented anywhere else goes to the
			// track.
			if (this.playerVehicle.MyTransform.parent == trackTransform)
			{
				this.playerVehicle.MyTransform.parent = bridgeTransform;
			}
			else
			{
				this.playerVehicle.MyTransform.parent = trackTransform;
			}
		}

		protected virtual void CompleteDistanceLanes()
		{
			if (DistanceLanes == null)
			{
				DistanceLanes = new List<TrackLaneBase>();
			}

			if (TrackConfig != null
            && TrackInfo != null)
			{
                DistanceLanes.Clear();

                List<TrackLaneBase> lanes = TrackConfig.DistanceLanes;
                TrackLaneBase lane = null;
                MonoBehaviour newDistanceSpline = null;
                // One lap of world distance covers both sections, as they are placed end to end.
                float totalTrackLength = BridgeLength + TrackLength;

                for (int i = 0; i < lanes.Count; i++)
                {
                    // One copy per lap plus one extra, because the loop runs up to TotalLaps
                    // inclusive; 3 laps give 4 copies per lane.
                    for(int j = 0;j<= TrackInfo.TotalLaps; j++) {
                        newDistanceSpline = (MonoBehaviour)Instantiate(lanes[i].Spline, lanes[i].Spline.gameObject.transform.position, lanes[i].Spline.gameObject.transform.rotation);

					    if(newDistanceSpline != null) {

                        newDistanceSpline.transform.parent = MyTransform;

                        lane = new TrackLaneBase()
                        {
                            Radius = lanes[i].Radius,
                            Spline = newDistanceSpline,
                            ISplineTypeString = lanes[i].ISplineTypeString,
                        };

                          // Each copy is shifted forward by a full track plus bridge length per
                          // lap, so copy j covers lap j in world z.
                          lane.MoveLane( Vector3.forward * totalTrackLength * j);

					    }

                        // This add runs even when the instantiation returned null, and then adds
                        // the previous lane again.
                        DistanceLanes.Add(lane);
                    }
                }

				C2gs.Log(string.Format("Number of distance lanes {0}", DistanceLanes.Count));
			}
		}

		/// <summary>
		/// Sets the colliders for the track.
		/// </summary>
		protected virtual void SetTrackLanes()
		{
		}

		/// <summary>
		/// Set lanes offsets center for the track.
		/// </summary>
		protected virtual void SetTrackLanesOffsets()
		{
		}

		/// <summary>
		/// Design position of the sections taking into account which one is before.
		/// </summary>
		/// <param name="trackFirst">If set to <c>true</c> track first.</param>
		protected void DesignPositionTrack(bool trackFirst)
		{
			if (bridgePrefabInstance == null)
			{
				C2gs.LogError("Bridge instance missing.");
			}

            if (trackPrefabInstance == null)
            {
                C2gs.LogError("Track instance missing.");
            }

			if (bridgePrefabInstance != null && trackPrefabInstance != null)
			{
				TrackConfig bridgeConfig = bridgePrefabInstance.GetComponent<TrackConfig>();
				TrackConfig trackConfig = trackPrefabInstance.GetComponent<TrackConfig>();

				bridgeConfig.RecalculateSegmentLenght();
				trackConfig.RecalculateSegmentLenght();
				// The null check comes after the recalculation calls above, which would already
				// throw on a missing config.
				if (bridgeConfig != null
				    && trackConfig != null)
				{
					trackConfig.MyTransform.position = new Vector3(trackConfig.MyTransform.position.x,
					                                               trackConfig.MyTransform.position.y,
					                                               0);

					bridgeConfig.MyTransform.position = new Vector3(bridgeConfig.MyTransform.position.x,
					                                                bridgeConfig.MyTransform.position.y,
					                                                0);

					if (trackFirst)
					{
						this.PositionSections(trackConfig.MyTransform, trackConfig.SegmentLenght, bridgeConfig.MyTransform, bridgeConfig.SegmentLenght);
					}
					else
					{
						this.PositionSections(bridgeConfig.MyTransform, bridgeConfig.SegmentLenght, trackConfig.MyTransform, trackConfig.SegmentLenght);
					}

					bridgePrefabInstance.transform.parent = this.MyTransform.parent;
					trackPrefabInstance.transform.parent = this.MyTransform.parent;
				}
			}
		}

		/// <summary>
		/// Designs the position for track, when the track is before bridge.
		/// </summary>
		[ContextMenu("Position Track bridge first")]
		protected void DesignPositionTrackBridgeFirst()
		{
			DesignPositionTrack(false);
		}

		/// <summary>
		/// Designs the position for track, when the track is first than the bridge.
		/// </summary>
		[ContextMenu("Position Track track first")]
		protected void DesignPositionTrackTrackFirst()
		{
			DesignPositionTrack(true);
		}

		/// <summary>
		/// Loads the track position sections.
		/// </summary>
		protected virtual void LoadTrackPositionSections()
		{
			// z is reset to 0 so sections always start from the same origin, whatever a previous
			// race left.
			this.trackTransform.position = new Vector3(this.trackTransform.position.x, this.trackTransform.position.y, 0);
			if (this.bridgeTransform != null)
			{
				this.bridgeTransform.position = new Vector3(this.bridgeTransform.position.x, this.bridgeTransform.position.y, 0);

				// On load the bridge goes first and the track follows it.
				this.PositionSections(bridgeTransform, this.BridgeLength, this.trackTransform, this.TrackLength);
			}
		}

        protected override void OnDestroy()
        {
            // Timers are stopped before clearing so no respawn runs after the controller is gone.
            if (!IsDisposed)
            {
                if (trackVehiclesCache != null)
                {
                    for (int i = 0; i < trackVehiclesCache.Count; i++)
                    {
                        if (trackVehiclesCache[i].RestoreTimeEvent != null)
                        {
                            C2gs.Timer.StopTimeEvent(trackVehiclesCache[i].RestoreTimeEvent);
                            trackVehiclesCache[i].RestoreTimeEvent = null;
                        }
                    }

                    trackVehiclesCache.Clear();
                    // Clears the list passed to LoadTrack, which the caller also holds.
                    if (trackVehicles != null)
                    {
                        trackVehicles.Clear();
                    }
                }

                C2gs.EventAggregator.GetEvent<CrossFinishLineEvent>().Unsubscribe(VehicleCrossesFinishLine);
                C2gs.EventAggregator.GetEvent<VehicleCrashedEvent>().Unsubscribe(VehicleCrashed);
                C2gs.EventAggregator.GetEvent<PauseGameEvent>().Unsubscribe(PausedGame);
                C2gs.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(RaceRestarted);
                C2gs.UnregisterSingleton<TrackController>();
                C2gs.UnregisterSingleton<ITrackController>();
            }

            lapPositionCalculator = null;
            levelManager = null;
            base.OnDestroy();
        }

		/// <summary>
		/// Raises the draw gizmos event, when editor mode in on.
		/// </summary>
		protected virtual void OnDrawGizmos()
		{
			if (this.showStartEndGizmos)
			{
				if (this.startPosition != null)
				{
					Gizmos.color = new Color(Color.yellow.r, Color.yellow.g, Color.yellow.b, 0.5f);
					Gizmos.DrawSphere(this.startPosition.position, 4f);
				}

				if (this.endPosition != null)
				{
					Gizmos.color = new Color(Color.blue.r, Color.blue.g, Color.blue.b, 0.5f);
					Gizmos.DrawSphere(this.endPosition.position, 6f);
				}
			}
		}

		/// <summary>
		/// Places an AI vehicle when leaps through bridge or track during a change sections. Uses the
		/// rule of other vehicle must be between the limits ahead and behind, the parent transform is set
		/// in accordance with the player, this thank to the colliders setted to Overlap AI offset. The player
		/// is the only who changes the configurations based on it position.
		/// </summary>
		/// <param name="vehicle">The vehicle.</param>
		protected void PlaceAIVehicle(IVehicleActionObject vehicle)
		{
			// AI vehicles within terrainOverlap of the player in z share the player's parent, so
			// they move with the section the player is on; e.g. overlap 20 and player z 500 covers
			// 480 to 520.
			if (vehicle.MyTransform.position.z > this.playerVehicle.MyTransform.position.z - this.terrainOverlap &&
			    vehicle.MyTransform.position.z < this.playerVehicle.MyTransform.position.z + this.terrainOverlap)
			{
				if (vehicle.MyTransform.parent != this.playerVehicle.MyTransform.parent)
				{
					vehicle.MyTransform.parent = this.playerVehicle.MyTransform.parent;
				}

				return;
			}

			// Outside that window, AI vehicles are handed between track and bridge on their own as
			// they pass each section's middle.
			if (vehicle.MyTransform.parent == trackTransform)
			{
				// The track is ahead of the bridge, so an AI leaving the track jumps back to the
				// bridge's start point instead of continuing forward.
				if (trackTransform.position.z > bridgeTransform.position.z)
				{
					// Half the overlap is used here so the jump happens before the vehicle reaches
					// the edge that the player's switch uses.
					if (vehicle.MyTransform.localPosition.z > this.TrackLength / 2 - terrainOverlap / 2)
					{
						vehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<ForceParticleStopEvent>().Publish();

						vehicle.MyTransform.parent = this.bridgeTransform;
						// The height is raised to at least 3 so the teleported vehicle is not
						// dropped inside the ground, and z is moved to the bridge start.
						vehicle.MyTransform.position = new Vector3(vehicle.MyTransform.position.x,
						                                           vehicle.MyTransform.position.y > 3 ? vehicle.MyTransform.position.y : 3,
						                                           this.endPosition.position.z);

						// Local x is clamped to the destination section's lane limits, which apply
						// only after the parent change.
						vehicle.MyTransform.localPosition = new Vector3(Mathf.Clamp(vehicle.MyTransform.localPosition.x, this.bridgeConfig.MinLaneLimit, this.bridgeConfig.MaxLaneLimit),
						                                                vehicle.MyTransform.localPosition.y,
						                                                vehicle.MyTransform.localPosition.z);
					}
				}
				else
				{
					if (vehicle.MyTransform.localPosition.z > this.TrackLength / 2 + terrainOverlap)
					{
						vehicle.MyTransform.parent = this.bridgeTransform;
					}
				}

				// A vehicle that fell below the lowest ground point of the track is recovered onto
				// the bridge start whatever its z.
				if (vehicle.MyTransform.position.y < TrackLowestPoint)
				{
					C2gs.LogWarning(string.Format("Emergency teleport 1. y: {0:N3}", vehicle.MyTransform.position.y));
					vehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<ForceParticleStopEvent>().Publish();

					vehicle.MyTransform.parent = this.bridgeTransform;
					vehicle.MyTransform.position = new Vector3(vehicle.MyTransform.position.x,
					                                           vehicle.MyTransform.position.y > 3 ? vehicle.MyTransform.position.y : 3,
					                                           this.endPosition.position.z);

					vehicle.MyTransform.localPosition = new Vector3(Mathf.Clamp(vehicle.MyTransform.localPosition.x, this.bridgeConfig.MinLaneLimit, this.bridgeConfig.MaxLaneLimit),
					                                                vehicle.MyTransform.localPosition.y,
					                                                vehicle.MyTransform.localPosition.z);
				}
			}
			else
			{
				if (trackTransform.position.z > bridgeTransform.position.z)
				{
					if (vehicle.MyTransform.localPosition.z > this.BridgeLength / 2 + terrainOverlap)
					{
						vehicle.MyTransform.parent = this.trackTransform;
					}
				}
				else
				{
					if (vehicle.MyTransform.localPosition.z > this.BridgeLength / 2 + terrainOverlap / 2)
					{
						vehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<ForceParticleStopEvent>().Publish();

						vehicle.MyTransform.parent = this.trackTransform;
						vehicle.MyTransform.position = new Vector3(vehicle.MyTransform.position.x,
						                                           vehicle.MyTransform.position.y > 3 ? vehicle.MyTransform.position.y : 3,
						                                           this.startPosition.position.z);

						vehicle.MyTransform.localPosition = new Vector3(Mathf.Clamp(vehicle.MyTransform.localPosition.x, this.TrackConfig.MinLaneLimit, this.TrackConfig.MaxLaneLimit),
						                                                vehicle.MyTransform.localPosition.y,
						                                                vehicle.MyTransform.localPosition.z);
					}
				}

				// The same fall recovery for vehicles on the bridge, placing them at the track
				// start.
				if (vehicle.MyTransform.position.y < TrackLowestPoint)
				{
					vehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<ForceParticleStopEvent>().Publish();
					C2gs.LogWarning(string.Format("Emergency teleport 2. y: {0:N3}", vehicle.MyTransform.position.y));

					vehicle.MyTransform.parent = this.trackTransform;
					vehicle.MyTransform.position = new Vector3(vehicle.MyTransform.position.x,
					                                           vehicle.MyTransform.position.y > 3 ? vehicle.MyTransform.position.y : 3,
					                                           this.startPosition.position.z);

					vehicle.MyTransform.localPosition = new Vector3(Mathf.Clamp(vehicle.MyTransform.localPosition.x, this.TrackConfig.MinLaneLimit, this.TrackConfig.MaxLaneLimit),
					                                                vehicle.MyTransform.localPosition.y,
					                                                vehicle.MyTransform.localPosition.z);
				}
			}
		}

		/// <summary>
		/// Places the vehicle in the start position.
		/// </summary>
		/// <param name="vehicle">Vehicle.</param>
		/// <param name="startPosition">Start position.</param>
		/// <param name="stopped">If set to <c>true</c> stopped.</param>
		protected void PlaceVehicle(IVehicleActionObject vehicle, Transform startPosition, bool stopped)
		{
			// Kinematic bodies keep their velocity and rotation; only dynamic bodies are stopped.
			if (stopped && !vehicle.MyRigidbody.isKinematic)
			{
				vehicle.MyRigidbody.velocity = Vector3.zero;
				vehicle.MyTransform.rotation = Quaternion.identity;
			}

            vehicle.RestoreVehicle();

			if (this.bridgeTransform == null)
			{
				vehicle.MyTransform.parent = TrackTransform;
			}
			else
			{
				vehicle.MyTransform.parent = BridgeTransform;
			}

			vehicle.MyTransform.forward = startPosition.forward;
			// The vehicle is pushed along the start direction by its own offset and lifted by its
			// pivot height so it rests on the ground.
			vehicle.MyTransform.position = startPosition.position + vehicle.MyTransform.forward * vehicle.StartPositionDistanceOffset + vehicle.MyTransform.up * vehicle.PivotToGroundDistance;
		}

		/// <summary>
		/// Places the vehicles on the start position, for sorting use indexes pair and impair.
		/// </summary>
		/// <param name="vehicles">Vehicles.</param>
		/// <param name="startPosition">Start position.</param>
		/// <param name="stopped">If set to <c>true</c> stopped.</param>
		protected void PlaceVehicles(IList<IVehicleActionObject> vehicles,
			Transform startPosition, bool stopped)
		{
			float lane = TrackConfig.Lanes[0].SubLaneSeparation;
			float position = 0;
			int calculationCount = 1;

			for (int i = 0; i < vehicles.Count; i++)
			{
				PlaceVehicle(vehicles[i], startPosition, stopped);

				// The first vehicle stays centred; later ones alternate right and left with
				// growing distance: with separation 2, offsets run 0, 2, -2, 4, -4.
				if (i > 0)
				{
					if (i % 2 == 0)
					{
						position = calculationCount * -lane;
						calculationCount++;
					}
					else
					{
						position = calculationCount * lane;
					}
				}
				Vector3 offset = vehicles[i].CurrentLaneOffset;
				offset.x = position;
				vehicles[i].CurrentLaneOffset = offset;
				// The lane shift is added after PlaceVehicle set the world position, so it stacks
				// on the start point.
				vehicles[i].MyTransform.localPosition += startPosition.right * position;// set lane based on index in race
			}
		}

		/// <summary>
		/// Places the vehicles on the start position, this one uses arrays of transform and the lane indeces in the track config
		/// for starting positions.
		/// </summary>
		/// <param name="vehicles">Vehicles.</param>
		/// <param name="startPositions">Start position.</param>
		/// <param name="startLanes">Start Lanes.</param>
		/// <param name="stopped">If set to <c>true</c> stopped.</param>
		protected void PlaceVehicles(IList<IVehicleActionObject> vehicles,
			Transform[] startPositions, int[] startLanes, bool stopped)
		{
			float lane = TrackConfig.Lanes[0].SubLaneSeparation;
			float position = 0;
			int calculationCount = 1;

			for (int i = 0; i < vehicles.Count; i++)
			{
				this.PlaceVehicle(vehicles[i], startPositions[i], stopped);
				
				Vector3 offset = vehicles[i].CurrentLaneOffset;
				// Lane offsets come from configured lane indices; startLanes needs at least as
				// many entries as there are vehicles.
				offset.x = startLanes[i] * TrackConfig.Lanes[0].SubLaneSeparation;
				vehicles[i].CurrentLaneOffset = offset;
			}
		}

		/// <summary>
		/// Sets independent sections of the track according player reach a
		/// a stage on the track, this information is taking from the track config.
		/// </summary>
		/// <param name="firstSectionTransform">First section transform.</param>
		/// <param name="firstSectionLenght">First section lenght.</param>
		/// <param name="secondSectionTransform">Second section transform.</param>
		/// <param name="secondSectionLenght">Second section lenght.</param>
		protected void PositionSections(Transform firstSectionTransform, float firstSectionLenght, Transform secondSectionTransform, float secondSectionLenght)
		{
			if (firstSectionTransform != null && firstSectionLenght > 0
			    && secondSectionTransform != null && secondSectionLenght > 0)
			{
				if (firstSectionTransform.parent != this.MyTransform)
				{
					firstSectionTransform.parent = this.MyTransform;
				}

				if (secondSectionTransform.parent != this.MyTransform)
				{
					secondSectionTransform.parent = this.MyTransform;
				}

				// Both sections are centred on their transforms, so the second centre sits half of
				// each length ahead: lengths 1000 and 400 place it 700 in front.
				secondSectionTransform.position = firstSectionTransform.position + Vector3.forward * firstSectionLenght / 2 + Vector3.forward * secondSectionLenght / 2;

					// Lanes are recomputed after the move so their world positions match the new
					// section position.
					if (bridgeConfig != null)
					{
						bridgeConfig.UpdateLanes();
					}

					if (TrackConfig != null)
					{
						TrackConfig.UpdateLanes();
					}
			}
			else
			{
				C2gs.LogError("Components for positioning incomplete");
			}
		}

		/// <summary>
		/// Positions track or bridge in accordance with the player.
		/// </summary>
		protected virtual void PositionTrack()
		{
			// A player parented to neither section leaves both where they are.
			if (this.playerVehicle.MyTransform.parent == this.bridgeTransform)
			{
				this.PositionSections(this.bridgeTransform, this.BridgeLength, this.trackTransform, this.TrackLength);
			}
			else
			{
				if (this.playerVehicle.MyTransform.parent == this.trackTransform)
				{
				this.PositionSections(this.trackTransform, this.TrackLength, this.bridgeTransform, this.BridgeLength);
				}
			}
		}

		/// <summary>
		/// Repositions the floating player.
		/// </summary>
		protected virtual void RepositionFloatingPlayer(IVehicleActionObject vehicle, bool isOnBridge)
		{
			// Falling below the lowest ground point counts as a track crash and lifts the vehicle
			// to at least 3 in height.
			if (vehicle.MyTransform.position.y < TrackLowestPoint)
			{
				C2gs.LogWarning(string.Format("Emergency crash. y: {0:N3}", vehicle.MyTransform.position.y));
				vehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<ForceParticleStopEvent>().Publish();
				CrashTrigger.SendCrashMessage(vehicle, CrashResponsible.Track);

				vehicle.MyTransform.position = new Vector3(vehicle.MyTransform.position.x,
				                                           vehicle.MyTransform.position.y > 3 ? vehicle.MyTransform.position.y : 3,
				                                           vehicle.MyTransform.position.z);

				if (isOnBridge)
				{
					vehicle.MyTransform.localPosition = new Vector3(Mathf.Clamp(vehicle.MyTransform.localPosition.x, this.bridgeConfig.MinLaneLimit, this.bridgeConfig.MaxLaneLimit),
					                                                vehicle.MyTransform.localPosition.y,
					                                                vehicle.MyTransform.localPosition.z);
				}
				else
				{
					vehicle.MyTransform.localPosition = new Vector3(Mathf.Clamp(vehicle.MyTransform.localPosition.x, this.TrackConfig.MinLaneLimit, this.TrackConfig.MaxLaneLimit),
					                                                vehicle.MyTransform.localPosition.y,
					                                                vehicle.MyTransform.localPosition.z);
				}
			}
		}

		/// <summary>
		/// Updates the player and AI State.
		/// </summary>
		protected virtual void Update()
		{
			if (this.PlayerVehicle != null)
			{
				if (this.PlayerVehicle.MyTransform.parent == this.TrackTransform)
				{
					// The player switches parent only after passing the far end of the current
					// section plus the overlap, measured from the section centre: length 1000 and
					// overlap 20 trigger at local z 520.
					if (this.PlayerVehicle.MyTransform.localPosition.z > this.TrackLength / 2 + this.TerrainOverlap)
					{
						// Order matters: the parent changes first, then AI vehicles follow the new
						// parent, particles are stopped, and last the section behind is moved
						// ahead of the new parent.
						this.ChangePlayerVehicleParentTransform();
						this.UpdateAIVehicles();

						this.NotifyStopParticlesOnMoveTrack(this.trackTransform);

						this.PositionTrack();
					}
					else
					{
						this.UpdateAIVehicles();
					}
				}
				else if (this.PlayerVehicle.MyTransform.parent == this.bridgeTransform)
				{
					if (this.PlayerVehicle.MyTransform.localPosition.z > this.BridgeLength / 2 + this.TerrainOverlap)
					{
						this.ChangePlayerVehicleParentTransform();
						this.UpdateAIVehicles();

						this.NotifyStopParticlesOnMoveTrack(this.bridgeTransform);

						this.PositionTrack();
					}
					else
					{
						this.UpdateAIVehicles();
					}
				}

				// Runs every frame, including frames without a switch, so a fallen player is
				// caught at once.
				this.RepositionFloatingPlayer(this.PlayerVehicle, this.PlayerVehicle.MyTransform.parent == this.BridgeTransform);
			}
		}

		/// <summary>
		/// Updates the AI vehicles.
		/// </summary>
		protected void UpdateAIVehicles()
		{
			if (this.TrackVehicles != null && this.TrackVehicles.Count > 1)
			{
				// Updates the other vehicles but self, because the main player will be changing the scene.
				for (int i = 1; i < this.TrackVehicles.Count; i++)
				{
					this.PlaceAIVehicle(this.TrackVehicles[i]);
				}
			}
		}

		/// <summary>
		/// Updates the lap position.
		/// </summary>
		protected virtual void UpdateLapPosition()
		{
			if (this.TrackVehiclesCache != null)
			{
				TrackVehicle trackVehicle = null;
				float distanceRunning = 0;

				for (int i = 0; i < TrackVehiclesCache.Count; i++)
				{
					trackVehicle = TrackVehiclesCache[i];

					if (trackVehicle.Vehicle.LastCheckPoint != WayPoint.Empty)
					{
                        float distanceSpline;
						WayPoint wp = trackVehicle.Vehicle.LastCheckPoint;
						distanceSpline = wp.DistanceSpline;

                        if (distanceSpline < 0)
                        {
                            // A negative spline distance wraps back from the lap end: TrackLength
                            // 1000 and -20 give 980.
                            distanceSpline = TrackLength + distanceSpline;
                        }

                        trackVehicle.LapDistance = distanceSpline;

                        // A drop in lap distance means the vehicle wrapped past the spline start;
                        // the lap only counts if the finish line event armed UpdateLapCount first,
                        // so jitter backwards on a waypoint cannot add laps.
                        if ( trackVehicle.LapDistance < trackVehicle.PrevLapDistance)
                        {
                            if (trackVehicle.UpdateLapCount)
                            {
                                trackVehicle.LapCount++;
                                trackVehicle.UpdateLapCount = false;
                            }
                        }

                        // Running distance counts completed laps only, because LapCount starts at
                        // 1: lap 3 at 250 on a 1000 track gives 2 * 1000 + 250 = 2250. The clamp
                        // keeps the first lap at zero laps and caps at 99 laps.
                        distanceRunning = Mathf.Clamp(trackVehicle.LapCount - 1, 0, 99) * this.TrackLength + distanceSpline;
						trackVehicle.RunningDistance = trackVehicle.Vehicle.RunningDistance = distanceRunning;

						TrackLaneBase lane = trackVehicle.Vehicle.LastCheckPoint.GetLane();

						if (lane != null)
						{
							trackVehicle.RunningPercentage = lane.Length > 0 ? (distanceSpline / lane.Length) : 0;
						}

                        // Stored after the lap check so the next tick compares against this
                        // sample; reordering would make every tick look like a wrap or never
                        // detect one.
                        trackVehicle.PrevLapDistance = distanceSpline;
                    }
				}
			}

			// Sorting runs even when the cache is null, so lap positions are still recalculated
			// when the calculator can resolve.
			SortTrackVehiclesAccordingLapPositions();
		}

		/// <summary>
		/// Updates the vehicle checkpoint.
		/// </summary>
		/// <param name="trackVehicle">Track vehicle.</param>
		protected virtual void UpdateVehicleCheckpoint(TrackVehicle trackVehicle)
		{
			if (trackVehicle != null)
			{
                // The vehicle argument is ignored; all vehicles share one distance lane list.
                List<TrackLaneBase> lanes = GetDistanceLanesVehicle(trackVehicle.Vehicle);
				if (lanes != null)
				{
                    TrackLaneBase lane = null;
					Vector3 position = trackVehicle.Vehicle.MyTransform.position;

                    if (lanes.Count == 1)
					{
						lane = lanes[0];
					}
					else
					{
                        lane = lanes.GetClosestLane(position);
					}

					if (lane != null)
					{
						WayPoint wayPoint = lane.GetClosestWayPoint(position, Vector3.zero);

						if (wayPoint != WayPoint.Empty)
						{
							trackVehicle.Vehicle.LastCheckPoint = wayPoint;
                        }
					}
				}
				else
				{
					C2gs.LogWarning(string.Format("No distance lanes for vehicle {0}", trackVehicle.Vehicle.GetInstanceID()));
				}
			}
		}

		/// <summary>
		/// Raises the vehicle hit event.
		/// </summary>
		/// <param name="crashDetail">Crash detail.</param>
		protected void VehicleCrashed(CrashDetail crashDetail)
		{
			int intanceID = crashDetail.VehicleID;

			// Instance ID 0 is treated as no vehicle and rejected together with IDs not registered
			// in this race.
			if (intanceID != 0
			    && vehicleIdTrack.ContainsKey(intanceID))
			{
				TrackVehicle crashedVehicleCache = this.GetVehicleByID(intanceID);

				if (crashedVehicleCache != null)
				{

					// A vehicle already waiting to respawn ignores further crash events so only
					// one restore timer exists per vehicle.
					if (crashedVehicleCache.RestoreTimeEvent == null)
					{
						var resetTime = BikeResetTime;

						// AI vehicles that are rubber banding back respawn in a quarter of the
						// time: 2 seconds becomes 0.5.
						if (!crashedVehicleCache.Vehicle.IsPlayer
							&& crashedVehicleCache.Vehicle.RubberBandingBack)
						{
							resetTime = resetTime * 0.25f;
						}

						// schedule the restart of the vehicle
						crashedVehicleCache.RestoreTimeEvent = C2gs.Timer.ScheduleTimeEvent(() => 
						                                                                    {
							// Cleared before restoring so a crash raised during restore can
							// schedule a new timer.
							crashedVehicleCache.RestoreTimeEvent = null;
							crashedVehicleCache.Vehicle.RestoreVehicle();
						}, 
						                                                                    resetTime, false);
					}
					else
					{
						C2gs.LogWarning(string.Format("Vehicle already crashed waiting for respawn with instance ID: {0}", intanceID));
					}
				}
			}
			else
			{
				C2gs.LogError(string.Format("Unknown vehicle crashed with instance ID: {0}", intanceID));
			}
		}

		/// <summary>
		/// Raises the vehicle cross finish line event.
		/// </summary>
		/// <param name="vehicleIntanceID">Instance ID of the vehicle.</param>
		protected virtual void VehicleCrossesFinishLine(int vehicleIntanceID)
		{
			if (vehicleIntanceID != 0
			    && vehicleIdTrack.ContainsKey(vehicleIntanceID))
			{
				// The finish crossing of lap N is seen here before UpdateLapPosition increments
				// LapCount, so LapCount + 1 is the lap being completed; more than TotalLaps means
				// the race is over for this vehicle.
				int count = vehicleIdTrack[vehicleIntanceID].LapCount + 1;

				TrackVehicle vehicle = vehicleIdTrack[vehicleIntanceID];

				// Arms the lap increment that UpdateLapPosition performs once the lap distance
				// wraps.
				vehicle.UpdateLapCount = true;

				// Every vehicle that finishes gets its own finish event and race time, but only
				// the player triggers the global finish below.
				if (count > this.TrackInfo.TotalLaps)
				{
					vehicle.RaceTime = new DateTime(this.RaceTime.Ticks);

					vehicle.Vehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<RaceFinishedEvent>().Publish(
						new RaceFinishedEventArguments
						{
							PlayerFinishedPosition = PlayerTrackVehicle.RacePosition,
							EventID = this.TrackInfo.EventID
						});
				}

				// The global finish is sent once per load; generalRaceFinishEventSent is reset
				// only in LoadTrack.
				if (vehicle == this.PlayerTrackVehicle && count > this.TrackInfo.TotalLaps && !generalRaceFinishEventSent)
				{
					// Periodic updates stop and one final update runs so the player's RacePosition
					// is current when published.
					this.CancelInvoke("UpdateLapPosition");
					C2gs.Log("<color=teal>Updating positions after crossed finish line</color>");
					this.UpdateLapPosition();

					C2gs.EventAggregator.GetEvent<RaceFinishedEvent>().Publish(
						new RaceFinishedEventArguments
						{
							PlayerFinishedPosition = PlayerTrackVehicle.RacePosition,
							EventID = this.TrackInfo.EventID
						});

					generalRaceFinishEventSent = true;
				}
			}
			else
			{
				C2gs.LogError(string.Format("Unknown vehicle cross the finish line with instance ID: {0}", vehicleIntanceID));
			}
		}
		#endregion

		/// <summary>
		/// Clears the distances in the cache.
		/// </summary>
		private void ClearRunningDistance()
		{
			if (trackVehiclesCache != null)
			{
				for (int i = 0; i < trackVehiclesCache.Count; i++)
				{
					trackVehiclesCache[i].RunningDistance = 0;
					// LapCount restarts at 1, the lap being run, not the laps completed.
					trackVehiclesCache[i].LapCount = 1;
                    trackVehiclesCache[i].PrevLapDistance = 0;
                    trackVehiclesCache[i].UpdateLapCount = false;
				}

				// The player cache is dropped so PlayerTrackVehicle reads the new entry on next
				// access.
				playerTrackVehicle = null;
			}
		}

		/// <summary>
		/// Fills the vehicles cache.
		/// </summary>
		/// <param name="vehicles">Vehicles.</param>
		private void FillVehiclesCache(IList<IVehicleActionObject> vehicles)
		{
			if (vehicles != null && vehicles.Count > 0)
			{
				vehicleIdTrack.Clear();

				// Pending respawn timers are stopped before the cache is cleared so none fires for
				// a vehicle from a previous race.
				for (int i = 0; i < trackVehiclesCache.Count; i++)
				{
					if (trackVehiclesCache[i].RestoreTimeEvent != null)
					{
						C2gs.Timer.StopTimeEvent(trackVehiclesCache[i].RestoreTimeEvent);
						trackVehiclesCache[i].RestoreTimeEvent = null;
					}
				}

				trackVehiclesCache.Clear();

				int instanceId;
				TrackVehicle newTrackVehicle = null;

				for (int i = 0; i < vehicles.Count; i++)
				{
					instanceId = vehicles[i].GetInstanceID();

					// This index will be used to detect the index of the
					// vehicle in the array and determine the player layout for the ui.
					vehicles[i].IndexInVehicleArray = i;

					newTrackVehicle = new TrackVehicle()
					{
						Vehicle = vehicles[i],
						LapCount = 1,
						RunningDistance = 0
					};

					// Add throws if the same vehicle appears twice in the list.
					vehicleIdTrack.Add(instanceId, newTrackVehicle);
					trackVehiclesCache.Add(newTrackVehicle);
				}
			}
		}

		private void NotifyStopParticlesOnMoveTrack(Transform parentTrack)
		{
			for (int i = 1; i < TrackVehicles.Count; i++)
			{
				if (TrackVehicles[i].MyTransform.parent == parentTrack)
				{
					TrackVehicles[i].ActionProcessor.ActionObjectEventAggregator.GetEvent<ForceParticleStopEvent>().Publish();
				}
			}
		}

		/// <summary>
		/// Respawn timers pause with the game so a pause does not shorten the respawn delay.
		/// </summary>
		private void PausedGame(bool ispaused)
		{
			for (int i = 0; i < trackVehiclesCache.Count; i++)
			{
				if (trackVehiclesCache[i].RestoreTimeEvent != null)
				{
					trackVehiclesCache[i].RestoreTimeEvent.Paused = ispaused;
				}
			}
		}

        public WayPoint GetWaypointAtDistancePercent(float distancePercent)
        {
            return new WayPoint();
        }
    }
}
