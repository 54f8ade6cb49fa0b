/*
 * Draws a minimap of the race through a camera, placing one marker per racer over a track image
 * and moving the markers each frame. When a race loads, qualifying event types subscribe to race
 * start, restart, pause and finish, and to the player's crash and restore events. Each of these
 * handlers turns the camera on or off, while CanShowHudMap records whether showing is currently
 * allowed. InitMap loads the map sprite and builds the markers once, then shifts the image by
 * offset and rotates the camera projection by imageRotation. With portrait mode enabled the whole
 * object is active only in landscape, and orientation changes switch it and reset the projection.
 */
namespace QuaraVio.NitroChimpWTCore
{
	using QuaraVio.Core;
	using QuaraVio.NitroChimpWTCore.Controllers;
	using QuaraVio.NitroChimpWTCore.Events;
	using QuaraVio.NitroChimpWTCore.Interfaces;
	using QuaraVio.NitroChimpWTCore.Model;
	using UnityEngine;

	public class CameraHUDMap : MonoBehaviour
	{
		public RaceMap raceMap;
		public UnityEngine.MeshRenderer image = null;
		public UnityEngine.SpriteRenderer spriteImage = null; 
		/// <summary>
		/// Degrees about Z applied to the camera projection; each marker gets the opposite rotation
		/// so it stays upright.
		/// </summary>
		public float imageRotation = 0f;
		/// <summary>
		/// Added to the image position on each MapOffset call and to every marker in GetPosition,
		/// so the markers line up with the shifted image.
		/// </summary>
		public Vector2 offset;
		/// <summary>
		/// FillArray fills this in the same order as avatar, so index i of both arrays refers to
		/// the same vehicle.
		/// </summary>
		public Transform[] racers; 
		public Transform nitroAvatar;
		public Transform mongoAvatar;
		public Transform foxAvatar;
		public Transform minionAvatar;
		public Transform rexAvatar;
		public Transform tanukiAvatar;
        public Transform moleKingAvatar;
        public Transform pointPlayer;
		public Transform pointAi;
		private Transform[] avatar;
		private Camera cameraHudMap;
		/// <summary>
		/// Orthographic size read once in Awake. GetPosition scales by it, and a switch to
		/// landscape restores it after portrait has set a different size.
		/// </summary>
		private float cameraSize;


		#region properties
		private ITrackController trackController;
        private LevelManager levelManager;		
		private bool CanShowHudMap  {get;set;}
		public ITrackController TrackController
        {
            get
            {
                // Resolves again whenever the cached controller is missing or disposed, and yields
                // null rather than a disposed instance.
                if (trackController == null || (trackController != null && trackController.IsDisposed))
                {
                    if(C2gs.CanResolve<ITrackController>())
                    {
                        trackController = C2gs.Resolve<ITrackController>();

                        if (trackController != null && trackController.IsDisposed)
                        {
                            trackController = null;
                        }
                    }
                    else
                    {
                        trackController = null;
                    }
                }

                return trackController;
            }
        }

		protected LevelManager LevelManager
    	{
        	get
        	{
            	// Unlike TrackController, this does not check CanResolve first, so whatever
            	// C2gs.Resolve returns is cached.
            	if (levelManager == null || (levelManager != null && levelManager.IsDisposed))
            	{
                	levelManager = C2gs.Resolve<LevelManager>();
            	}
            	return levelManager;
        	}
    	}
		        
		private bool Landscape {
			get
			{
				// Unknown orientation is treated the same as landscape.
				return (Input.deviceOrientation == DeviceOrientation.LandscapeLeft || Input.deviceOrientation == DeviceOrientation.LandscapeRight  ||
					Input.deviceOrientation == DeviceOrientation.Unknown);
			}

		}
		#endregion

		#region unitybehaviour 
		void Awake()
		{
			cameraHudMap = GetComponent<Camera>();	
			OrientationCheck.OnOrientationChange += CheckMapOnOrientationChange;	
			if (cameraHudMap)
			{
				cameraSize = cameraHudMap.orthographicSize;			
			}
			// The camera starts disabled, so nothing is drawn until a race start allows it.
			HideHudMap();
		}
		void Start()
		{
			C2gs.EventAggregator.GetEvent<RaceLoadedEvent>().Subscribe(OnRaceLoaded);
			CanShowHudMap = false;
			// With portrait mode enabled the map is active only in landscape; otherwise it stays
			// active whatever the orientation.
			if(OrientationCheck.IsPortraitEnabled) {
				gameObject.SetActive(Landscape);
				currentOrientation = Input.deviceOrientation;				
			} else {
				gameObject.SetActive(true);
			}
		}

		void OnDestroy()
		{
            // Every handler is removed here, including those that OnRaceLoaded subscribes only for
            // some event types.
            C2gs.EventAggregator.GetEvent<RaceLoadedEvent>().Unsubscribe(OnRaceLoaded);
			C2gs.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(OnRaceStart);
            C2gs.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(OnRaceRestart);
            C2gs.EventAggregator.GetEvent<PauseGameEvent>().Unsubscribe(OnPauseGame);
            C2gs.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(OnRaceFinish);
			OrientationCheck.OnOrientationChange -= CheckMapOnOrientationChange;	
            if(TrackController!=null)
            {
            	TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleCrashedEvent>().Unsubscribe(OnVehicleCrashed);
				TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent>().Unsubscribe(OnVehicleCrashRestore);
            }
		}		

		private void InitMap()
		{			
			// Only FillArray sets avatar, so once the markers exist, later race loads keep the
			// existing sprite and markers.
			if(avatar != null) { return; }

			// The current event's track definition takes precedence, and the track controller's
			// info is the fallback; with neither, the camera stays hidden. Both paths load the
			// sprite from Resources under MapRace/ followed by the path.
			if (LevelManager != null && LevelManager.CurrentEvent != null 
			    && LevelManager.CurrentEvent.EventTrack != null 
				&& LevelManager.CurrentEvent.EventTrack.Definition!=null
			    && LevelManager.CurrentEvent.EventTrack.Definition.HudMapPath!=null) {
			
				spriteImage.sprite = Resources.Load<Sprite>(string.Format("MapRace/{0}",LevelManager.CurrentEvent.EventTrack.Definition.HudMapPath));
				FillArray();
	
			} else if (TrackController!=null && TrackController.TrackInfo.HudMapPath!=null) {

				spriteImage.sprite = Resources.Load<Sprite>(string.Format("MapRace/{0}",TrackController.TrackInfo.HudMapPath));
				FillArray();
			}
			else
			{
				HideHudMap();
			}

            // These run even on the hidden branch, but each one returns early unless ExistMap
            // finds a map path.
            MapOffset();
            MapRotation();
		}

		[ContextMenu("MapOffset")]
		private void MapOffset()
		{
			if(ExistMap()) {
				if (image!=null)
				{					
					Transform imageTransform = image.GetComponent<Transform>().transform;
					// The offset is added to the current position, so every call, including a run
					// from the context menu, shifts the image by offset again.
					imageTransform.localPosition = new Vector3(imageTransform.localPosition.x + offset.x,imageTransform.localPosition.y +  offset.y, imageTransform.localPosition.z);
				}
				else
				{
					Debug.Log("--> Error image hud map.");
				}
			}
		}

		[ContextMenu("MapRotation")]
		private void MapRotation()
		{
			if(ExistMap()) {
				Matrix4x4 projectionMatrix =  cameraHudMap.projectionMatrix;
				// The rotation is multiplied onto the current matrix, so repeated calls stack; for
				// that reason CheckMapOnOrientationChange resets the projection before calling
				// this.
				projectionMatrix *= Matrix4x4.TRS(Vector3.zero,Quaternion.Euler(0, 0, imageRotation), Vector3.one);
				cameraHudMap.projectionMatrix = projectionMatrix;
			}
		}

		private void OnRaceLoaded()
		{
            if(TrackController!=null)
            {
                // Only SpeedCup, HeadToHead and the final tutorial stage show a map. Any other
                // event type deactivates the object, though InitMap below still runs.
                if(TrackController.TrackInfo.EventType == TrackEventType.SpeedCup ||
                    TrackController.TrackInfo.EventType == TrackEventType.HeadToHead ||
                    (TrackController.TrackInfo.EventType == TrackEventType.Tutorial && 
                    TrackController.TrackInfo.TutorialStage == TutorialStageType.Final 				
                    ))
                {
                    
                    C2gs.EventAggregator.GetEvent<RaceStartEvent>().Subscribe(OnRaceStart);
                    C2gs.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(OnRaceRestart);
                    C2gs.EventAggregator.GetEvent<PauseGameEvent>().Subscribe(OnPauseGame);
                    C2gs.EventAggregator.GetEvent<RaceFinishedEvent>().Subscribe(OnRaceFinish);
                    if(TrackController.PlayerVehicle!= null) {
                    	TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleCrashedEvent>().Subscribe(OnVehicleCrashed);
						TrackController.PlayerVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent>().Subscribe(OnVehicleCrashRestore);
                    }

					// In portrait with portrait mode enabled, the object keeps the state that
					// Start or the orientation handler gave it.
					if(Landscape || !OrientationCheck.IsPortraitEnabled) {
                    	gameObject.SetActive(true);
					}
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
            InitMap();
		}

		private void OnRaceStart()
		{	
			if(avatar==null)
			{
				// Both branches allow showing. When markers exist but ExistMap finds no path, the
				// flag keeps its previous value, and ShowHudMap still needs the player to be
				// racing.
				CanShowHudMap = true;
			}
			else if(ExistMap())
			{
				CanShowHudMap = true;
			}
			ShowHudMap();
		}

		private void FillArray()
		{
			System.Collections.Generic.List<TrackVehicle> tVehicles = TrackController.TrackVehiclesCache;
			
			if (tVehicles != null && tVehicles.Count > 0) {
				racers = new Transform[tVehicles.Count];
				avatar = new Transform[tVehicles.Count];
				
				// Each vehicle gets a marker prefab instance parented to this camera. The player
				// marker draws at sorting order 2 with its head at 3, above AI heads at 1.
				for (int i = 0; i < tVehicles.Count; i++) {
					racers [i] = tVehicles[i].Vehicle.MyTransform;	
					if (tVehicles[i].Vehicle.IsPlayer) {
						avatar[i] =  Instantiate(pointPlayer) as Transform;
						avatar[i].parent = transform;
						avatar[i].localPosition = Vector3.zero;
				                // Rotated against imageRotation so the marker stays upright on the
				                // rotated projection.
				                avatar[i].localRotation = Quaternion.Euler (0, 0, imageRotation*-1);
				                SpriteRenderer sprPlayer = avatar [i].GetComponent<SpriteRenderer> ();
						if (sprPlayer != null) {
							sprPlayer.sortingOrder = 2;
						}

						Character character = tVehicles[i].Vehicle.Character as Character;
						 if(character!=null)
						 {
							 Transform head = GetHeadTransform(character.CharacterType);
							 // A character type not listed in GetHeadTransform returns null, and
							 // that racer then keeps its marker without a head.
							 if(head == null) { continue; }
							 head.parent = avatar[i].transform;
							 head.localPosition = Vector3.zero;
							 head.localRotation = Quaternion.identity;
							 SpriteRenderer spr = head.GetComponent<SpriteRenderer>();
							 if(spr != null)
							 {						
								spr.sortingOrder = 3;
							 }
							 
						 }
					} else {
						avatar[i] = Instantiate(pointAi) as Transform;
						avatar[i].parent = transform;
						avatar[i].localPosition = Vector3.zero;
				                avatar[i].localRotation = Quaternion.Euler (0, 0, imageRotation*-1);

						Character character = tVehicles[i].Vehicle.Character as Character;
						 if(character!=null)
						 {
							Transform head = GetHeadTransform(character.CharacterType);
							if(head == null) { continue; }
							head.parent = avatar[i].transform;
							head.localPosition = Vector3.zero;
							head.localRotation = Quaternion.identity;
							SpriteRenderer spr = head.GetComponent<SpriteRenderer>();
							if(spr != null)
							{						
								spr.sortingOrder = 1;
							}
						 }
					}
				}
				}
		}

        private Transform GetHeadTransform(CharacterType characterType)
        {
            Transform racerHead = null;
            switch(characterType)
			{
				case CharacterType.Nitro:
					racerHead = Instantiate(nitroAvatar) as Transform;
					break;
				case CharacterType.Mongo:
					racerHead = Instantiate(mongoAvatar) as Transform;
					break;
				case CharacterType.Fox:
					racerHead = Instantiate(foxAvatar) as Transform;
					break;
				case CharacterType.Minion1:
					racerHead = Instantiate(minionAvatar) as Transform;
					break;				
				case CharacterType.Rex:
					racerHead = Instantiate(rexAvatar) as Transform;
					break;	
                case CharacterType.Tanuki:
                    racerHead = Instantiate(tanukiAvatar) as Transform;
                    break;
				case CharacterType.MoleKing:
					racerHead = Instantiate(moleKingAvatar) as Transform;
					break;
				default:
					break;
			}
            return racerHead;
        }
		
		void Update()
		{			
			if (avatar != null)
			{			
				for (int i = 0; i < avatar.Length; i++)
				{
					// Markers are repositioned every frame from racers, which FillArray sized to
					// match avatar.
					avatar[i].localPosition = GetPosition(racers[i]);
				}
			}
		}

		private Vector3 GetPosition(Transform characterTrans)
		{
			// Only the horizontal plane counts: world X and Z relative to the map become local X
			// and Y, scaled so that raceMap.HalfSize world units span cameraSize. Example: a racer
			// at x 50, z 20 with the map at the origin, cameraSize 10 and HalfSize 100 gives (5,
			// 2); offset is then added and z is fixed at 1.
			Vector3 posCharantInWorldPosition = new Vector3(characterTrans.position.x,0,characterTrans.position.z) - new Vector3(raceMap.MyTransform.position.x,0,raceMap.MyTransform.position.z);
			Vector3 posOneLevel = new Vector3(posCharantInWorldPosition.x,posCharantInWorldPosition.z,0);
		   
			Vector3 out_vector = posOneLevel * cameraSize/raceMap.HalfSize();

			return new Vector3(out_vector.x + offset.x, out_vector.y + offset.y, 1);
		}

		private bool ExistMap()
		{
			bool existMap = false;
			// && binds tighter than ||, so this is true when either the level definition or the
			// track info has a HudMapPath, the same two sources InitMap loads from.
			if(LevelManager != null && LevelManager.CurrentEvent != null 
			    && LevelManager.CurrentEvent.EventTrack != null 
				&& LevelManager.CurrentEvent.EventTrack.Definition!=null
			    && LevelManager.CurrentEvent.EventTrack.Definition.HudMapPath!=null
				|| TrackController!=null &&TrackController.TrackInfo.HudMapPath!=null)
			{
				existMap = true;
			}
		
			return existMap;
		}
        
        
        private void OnRaceRestart()
        {                        
            // A restart or a crash withdraws permission, so the map stays hidden until a race
            // start or a crash restore allows it again.
            CanShowHudMap = false;
            HideHudMap();
        }

        private void OnVehicleCrashed(CrashDetail obj)
        {
            CanShowHudMap = false;
            HideHudMap();
        }
        

        private void OnVehicleCrashRestore(bool obj) {
            CanShowHudMap = true;
            ShowHudMap();
        }

        /// <summary>
        /// Unpausing goes through ShowHudMap, which still checks CanShowHudMap, so a map hidden by
        /// a crash stays hidden.
        /// </summary>
        private void OnPauseGame(bool ispaused) {
            if (ispaused) {
                HideHudMap();
            }
            else {
                ShowHudMap();
            }
	    }
        private void OnRaceFinish(RaceFinishedEventArguments args) {
			 HideHudMap();           
        }


        #region show/hide
        private void ShowHudMap()
        {        
            // Requires both the flag and a racing player vehicle; otherwise the camera keeps its
            // current state.
            if (CanShowHudMap && TrackController.PlayerVehicle.IsRacing)
            {
                if (cameraHudMap.enabled == false)
                {
                    cameraHudMap.enabled = true;                    
                }
            }            
        }
        
        private void HideHudMap()
        {                                   
            if (cameraHudMap.enabled == true)
            {
                cameraHudMap.enabled = false;                
            }            
        }
        #endregion

	   private DeviceOrientation currentOrientation;
						
		private void CheckMapOnOrientationChange(DeviceOrientation deviceOrientation) {
			
			Debug.Log("device orientation camera hud " + deviceOrientation.ToString());
			// Without portrait mode the map ignores orientation entirely.
			if(!OrientationCheck.IsPortraitEnabled) { return; }
			
			currentOrientation = deviceOrientation;
			gameObject.SetActive(Landscape);
				
			if(!Landscape) {					
				// Portrait uses a fixed size while the object is also deactivated. Landscape
				// restores the stored size and rebuilds the projection from scratch before the
				// rotation is applied again.
				cameraHudMap.orthographicSize = 10;
			} else {
				cameraHudMap.orthographicSize = cameraSize;
				cameraHudMap.ResetProjectionMatrix();
				MapRotation();
			}										
				
		}
		#endregion
    	}
}
