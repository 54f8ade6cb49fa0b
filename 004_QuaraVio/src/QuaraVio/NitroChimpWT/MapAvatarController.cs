/*
 * Spawns the player's character-and-vehicle avatar on the map and drives it along spline paths
 * between map points. A tap (EventDetailsEvent) asks GraphController for a route, then the route
 * is walked one leg at a time: OnStopPlayerMove advances graphIndex and GoToNextPoint queues a
 * FollowSplineAction on the matching neighbour path. When a leg ends, CompleteSpline publishes
 * StopPlayerMoveEvent, which this class also handles, so the next leg starts from there. Update
 * ramps the animator's CurrentSpeed up or down from two flags. The avatar is built from the
 * profile selection or from store equipment, then snapped to the current point by coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using QuaraVio.Contracts.UI;
using QuaraVio.Core;
using QuaraVio.Core.Interfaces;
using QuaraVio.Core.Map;
using QuaraVio.Core.Map.Events;
using QuaraVio.Core.Map.Path;
using QuaraVio.Core.Util;
using QuaraVio.NitroChimpWT.Map;
using QuaraVio.NitroChimpWT.UI.Store.ViewModels;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.Store.StoreEntities;
using UnityEngine;

namespace QuaraVio.NitroChimpWT
{
    public class MapAvatarController : BaseBehaviour
    {
        public MapViewModel mapViewModel;

        #region serialized fields

        [SerializeField]
        private GameObject overlayCameraObject;
        [SerializeField]
        private GameObject overlayPodiumObject;
        [SerializeField]
        private Transform avatarParent;
        [SerializeField]
        private float walkTimeMultiplier = 1f;
        /// <summary>
        /// Optional transform whose C2FollowTransform, if it has one, is pointed at the spawned
        /// vehicle so the engine sound tracks it.
        /// </summary>
        public Transform soundMoto;
        /// <summary>
        /// Slots 1 and 2 are played when a trip's first leg starts; slot 2 is stopped when the trip
        /// ends.
        /// </summary>
        public Core.Audio.AudioManager audioManager;

        #endregion

        #region private fields

        private IDialogBox dialogBox;
        private ProfileManager profileManager;
        private NitroMapController mapController;
        /// <summary>
        /// Target of the leg in progress, set in MovePlayer and cleared in CompleteSpline.
        /// </summary>
        private NitroMapPoint nextDestination;
        private GraphController graphController;
        /// <summary>
        /// Action of the current leg, kept so CompleteSpline can detach its callback.
        /// </summary>
        private FollowSplineAction followSplineAction;
        /// <summary>
        /// Index into pointList of the point the current leg heads to; OnTouchPoint resets it to 0
        /// and each OnStopPlayerMove advances it before moving.
        /// </summary>
        private int graphIndex;
        private MapLevelInfo mapLevel;
        /// <summary>
        /// Route from GraphController for the last accepted tap; entry 0 is never moved to because
        /// graphIndex is incremented before its first use.
        /// </summary>
        private List<MapPoint> pointList = new List<MapPoint>();
        /// <summary>
        /// True while idle; MovePlayer clears it when it starts the trip sounds, which needs an
        /// audioManager, and OnStopPlayerMove sets it once graphIndex passes the end of pointList.
        /// </summary>
        private bool arrivedToPoint = true;
        /// <summary>
        /// Spawned avatar; null between the start of a rebuild and the async load callback, which
        /// PlayerPositionRefresh waits for.
        /// </summary>
        public IVehicleActionObject vehicle;
        /// <summary>
        /// Definitions of the spawned avatar, compared against incoming store equipment to decide
        /// whether a rebuild is needed.
        /// </summary>
        private MotorcyleBaseDefinition equipedVehicleDefinition;
        private CharacterBaseDefinition equipedCharacterDefinition;
        /// <summary>
        /// Ramp flags read every frame by Update; MovePlayer sets accelerating and clears
        /// slowingDown, the end of a trip does the reverse, so this class never sets both.
        /// </summary>
        private bool slowingDown;
        private bool accelerating;
        /// <summary>
        /// Increase of the animator's CurrentSpeed per second while accelerating; at the default 60
        /// the clamp value of 60 is reached from rest after one second.
        /// </summary>
        public float accelerateAnimationSpeed = 60f;
        /// <summary>
        /// Decrease per second while slowing down; at the default 30 a speed of 60 falls to 0 in
        /// two seconds.
        /// </summary>
        public float slowDownAnimationSpeed = 30f;
        /// <summary>
        /// Cached animator hash for CurrentSpeed; 0 means not yet computed, and it is filled in
        /// Update or when a vehicle finishes loading.
        /// </summary>
        private int currentSpeedHash;
        private StoreViewModel storeViewModel;
        private EventViewModel viewModel;
        private bool hashCalculated;

        #endregion

        /// <summary>
        /// Movement starts allowed so the first tap can request a route.
        /// </summary>
        public MapAvatarController()
        {
            CanMove = true;
        }

        #region properties

        public bool ArrivedToPoint
        {
            get
            {
                return arrivedToPoint;
            }
        }

        public StoreViewModel StoreViewModel
        {
            get
            {
                // Resolved lazily from the Quavarel container on first access and cached; while it
                // cannot be resolved the property returns null and tries again next time.
                if (storeViewModel == null && Quavarel.CanResolve<StoreViewModel>())
                {
                    storeViewModel = Quavarel.Resolve<StoreViewModel>();
                }
                return storeViewModel;
            }
        }

        /// <summary>
        /// Camera instance created for each spawned avatar and parented to its character.
        /// </summary>
        public GameObject OverlayCharacterCameraObject { get; protected set; }

        public ProfileManager ProfileManager
        {
            get
            {
                // Same lazy resolve-and-cache pattern as StoreViewModel.
                if (profileManager == null && Quavarel.CanResolve<ProfileManager>())
                {
                    profileManager = Quavarel.Resolve<ProfileManager>();
                }
                return profileManager;
            }
        }

        public IDialogBox DialogBox
        {
            get
            {
                if (dialogBox == null && Quavarel.CanResolve<IDialogBox>())
                {
                    dialogBox = Quavarel.Resolve<IDialogBox>();
                }
                return dialogBox;
            }
        }

        public EventViewModel ViewModel
        {
            get
            {
                // Re-resolved whenever the cached instance is missing or disposed; a freshly
                // resolved instance that is already disposed is dropped, so callers get a live
                // model or null.
                if (viewModel == null || (viewModel != null && viewModel.IsDisposed))
                {
                    if (Quavarel.CanResolve<EventViewModel>())
                    {
                        viewModel = Quavarel.Resolve<EventViewModel>();
                        if (viewModel != null && viewModel.IsDisposed)
                        {
                            viewModel = null;
                        }
                    }
                    else
                    {
                        viewModel = null;
                    }
                }
                return viewModel;
            }
        }

		protected MapViewModel MapViewModel
        {
            get
            {
                // Reads the shared MapViewModel.Instance, not the public mapViewModel field.
                return MapViewModel.Instance;
            }
        }

        /// <summary>
        /// Ids of the accessories worn by the spawned character; set only from non-empty values in
        /// the load callback and cleared before an equipment-driven rebuild.
        /// </summary>
        protected string EquipedHeadAccessoryId { get; set; }
        protected string EquipedBodyAccessoryId { get; set; }
        protected string EquipedNeckAccessoryId { get; set; }
        /// <summary>
        /// False while a spline leg is running; OnTouchPoint ignores taps until CompleteSpline sets
        /// it back.
        /// </summary>
        private bool CanMove { get;  set; }

        #endregion

        #region public methods

        /// <summary>
        /// Destroys the current avatar and builds a new one from the profile selection.
        /// </summary>
        public void ClearVehicles()
        {
            ClearVehicles(true);
        }

        #endregion

        #region protected methods

        protected override void Awake()
        {
			base.Awake();

            // Registers this instance so other code can resolve it; OnDestroy unregisters it.
            Quavarel.RegisterSingleton<MapAvatarController>(this);

            mapController = GetComponent<NitroMapController>();
            // Level info is captured once here; its CurrentPointIndex is read each time the
            // avatar's current point is needed.
            mapLevel = mapController.MapLevel;
            graphController = GetComponent<GraphController>();

            // Each subscription is undone in OnDestroy with the same handler.
            Quavarel.EventAggregator.GetEvent<EventDetailsEvent>().Subscribe(OnTouchPoint);
            Quavarel.EventAggregator.GetEvent<LoadMapEvent>().Subscribe(OnLoadMap);
            Quavarel.EventAggregator.GetEvent<StopPlayerMoveEvent>().Subscribe(OnStopPlayerMove);
            Quavarel.EventAggregator.GetEvent<SceneLoadedEvent>().Subscribe(OnSceneLoadedEvent);
        }

        protected override void Start()
        {
            base.Start();
			
            // Integrated-store listeners apply only when the store is not a separate scene;
            // OnDestroy repeats this test before unsubscribing.
            if (MapViewModel != null && !MapViewModel.LoadSeparateStoreScene)
            {
                Quavarel.EventAggregator.GetEvent<IntegratedStoreEquipmentChangeEvent>().Subscribe(this.OnIntegratedStoreItemEquipmentChange);

                StoreViewModel.OnVirtualStoreItemPurchased += OnVirtualStoreItemPurchased;
            }
        }

        private void Update()
        {
            // Runs only while a spawned character has an animator controller.
            if(vehicle != null && vehicle.Character != null && vehicle.Character.AnimationController != null)
            {
                vehicle.Character.AnimationController.SetBool("BothWheelsGrounded", true);
                
                // Computes the hash once and keeps it; StringToHash returns the same value for the
                // same name.
                if (currentSpeedHash == 0)
                {
                    currentSpeedHash = Animator.StringToHash("CurrentSpeed");
                    hashCalculated = true;
                }
                else
                {
                    hashCalculated = true;
                }
                
                // Ramp example: accelerating with a deltaTime of 0.02 adds 60 × 0.02 = 1.2 per
                // frame; the result is clamped to 0..60, so the speed stops at either end.
                float currentSpeed = vehicle.Character.AnimationController.GetFloat(currentSpeedHash);
                if (slowingDown)
                {
                    currentSpeed = currentSpeed - (slowDownAnimationSpeed * Time.deltaTime);
                }
                if (accelerating)
                {
                    currentSpeed = currentSpeed + (accelerateAnimationSpeed * Time.deltaTime);
                }
                vehicle.Character.AnimationController.SetFloat(currentSpeedHash, Mathf.Clamp(currentSpeed, 0f, 60f));
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Quavarel.UnregisterSingleton<MapAvatarController>();

            Quavarel.EventAggregator.GetEvent<EventDetailsEvent>().Unsubscribe(OnTouchPoint);
            Quavarel.EventAggregator.GetEvent<LoadMapEvent>().Unsubscribe(OnLoadMap);
            Quavarel.EventAggregator.GetEvent<StopPlayerMoveEvent>().Unsubscribe(OnStopPlayerMove);
            Quavarel.EventAggregator.GetEvent<SceneLoadedEvent>().Unsubscribe(OnSceneLoadedEvent);
            
            StoreViewModel.OnVirtualStoreItemPurchased -= OnVirtualStoreItemPurchased;

            if (MapViewModel != null && !MapViewModel.LoadSeparateStoreScene )
                Quavarel.EventAggregator.GetEvent<IntegratedStoreEquipmentChangeEvent>().Unsubscribe(this.OnIntegratedStoreItemEquipmentChange);
        }

        /// <summary>
        /// A confirmed result dismisses the shared dialog box through CancelDialog; a false result
        /// does nothing.
        /// </summary>
        void ConfirmDialog(bool confirmed)
        {
            if (confirmed)
            {
                this.DialogBox.CancelDialog();
            }
        }

        /// <summary>
        /// Builds the avatar from the profile's selected character and vehicle ids; both ids must
        /// be non-empty and both lookups must succeed, otherwise nothing is spawned.
        /// </summary>
        private void InstantiateVehicles()
        {
            if (this.ProfileManager != null && !string.IsNullOrEmpty(this.ProfileManager.CurrentPlayerProfile.SelectedCharacterId) && !string.IsNullOrEmpty(this.ProfileManager.CurrentPlayerProfile.SelectedVehicleId))
            {
                CharacterBaseDefinition characterDefinition = this.ProfileManager.GetCharacterById(this.ProfileManager.CurrentPlayerProfile.SelectedCharacterId);
                MotorcyleBaseDefinition vehicleDefinition = this.ProfileManager.GetVehicleById(this.ProfileManager.CurrentPlayerProfile.SelectedVehicleId);

                if (characterDefinition != null && vehicleDefinition != null)
                {
                    InstantiateVehicles(characterDefinition, vehicleDefinition);
                }
            }
            else if (MapViewModel != null)
            {
                // Without a selection, default equipment is fetched and this method runs again
                // from the callback, so the id check is repeated.
                MapViewModel.RetrieveDefaultEquipment(() =>
                                                       {
                                                           this.InstantiateVehicles();
                                                       });
            }
        }

        private void InstantiateVehicles(CharacterBaseDefinition characterDefinition, MotorcyleBaseDefinition vehicleDefinition)
        {
            // The Started phase here is matched by Completed in PostPlayerPositionRefreshCR after
            // a spawn, or in the else branch below when a definition is missing.
            if (MapViewModel != null && MapViewModel.LoadSeparateStoreScene)
                Quavarel.EventAggregator.GetEvent<Core.EventAggregator.Events.BackgroundProcessEvent>()
                    .Publish(new Core.EventAggregator.Events.BackgroundProcessArguments("LoadMap",
                                                                    Core.EventAggregator.Events.BackgroundProcessPhase.Started));            

            // The old reference is dropped before the async load so PlayerPositionRefresh waits
            // for the new avatar instead of placing the old one.
            vehicle = null;
            equipedVehicleDefinition = null;
            
            if (characterDefinition != null && vehicleDefinition != null)
            {
                LevelManager.InstanceBasicVehicleFromPrefabPathAsync(vehicleDefinition, characterDefinition, delegate (IVehicleActionObject loadedVehicle)
                    {
                        vehicle = loadedVehicle;
                        equipedVehicleDefinition = vehicleDefinition;
                        equipedCharacterDefinition = characterDefinition;
                        // Accessory ids are copied only when non-empty, so an empty value keeps
                        // whatever id was stored before.
                        if (!string.IsNullOrEmpty(characterDefinition.CurrentBodyAccessory))
                        {
                            EquipedBodyAccessoryId = characterDefinition.CurrentBodyAccessory;
                        }
                        if (!string.IsNullOrEmpty(characterDefinition.CurrentHeadAccessory))
                        {
                            EquipedHeadAccessoryId = characterDefinition.CurrentHeadAccessory;
                        }
                        if (!string.IsNullOrEmpty(characterDefinition.CurrentNeckAccessory))
                        {
                            EquipedNeckAccessoryId = characterDefinition.CurrentNeckAccessory;
                        }

                        // Places the new avatar at the current map point; the coroutine's wait for
                        // a vehicle is already satisfied here.
                        StartCoroutine(PlayerPositionRefresh());
                    
                        if (vehicle != null)
                        {
                            Transform podiumTransform = null;
                            if (overlayPodiumObject != null)
                            { 
                                Transform characterPositionTransform = vehicle.ReferencePoints.GetTransform("CharacterPosition");
                                if (characterPositionTransform != null)
                                {
                                    // The podium is placed at CharacterPosition through parenting
                                    // with zero local offset, then re-parented to the vehicle
                                    // root; Transform.parent keeps the world position, so it stays
                                    // at the character spot but moves with the vehicle.
                                    GameObject overlayPodiumGO = Instantiate(overlayPodiumObject) as GameObject;
                                    podiumTransform = overlayPodiumGO.transform;
                                    podiumTransform.parent = characterPositionTransform;
                                    podiumTransform.localPosition = Vector3.zero;
                                    podiumTransform.parent = vehicle.MyTransform;
                                }
                            }
                            if (vehicle.Character != null)
                            {
                                Transform characterTransform = vehicle.Character.MyTransform;
                                if (overlayCameraObject != null)
                                {
                                    OverlayCharacterCameraObject = Instantiate(overlayCameraObject) as GameObject;
                                    Transform overlayCharacterCameraTransform = OverlayCharacterCameraObject.transform;
                                    overlayCharacterCameraTransform.parent = characterTransform;
                                    overlayCharacterCameraTransform.localPosition = Vector3.zero;
                                    // The camera follows the podium when one was created,
                                    // otherwise the character itself.
                                    C2FollowTransform followTransform = OverlayCharacterCameraObject.GetComponent<C2FollowTransform>();

                                    if(followTransform!= null)
                                    {
                                        if (podiumTransform != null)
                                        {
                                            followTransform.TransformFollow = podiumTransform;
                                        }
                                        else
                                        {
                                            followTransform.TransformFollow = characterTransform;
                                        }
                                    }
                                }
                                else
                                {
                                    Debug.LogError("Omega: No overlay camera object");
                                }
                            }
                            else
                            {
                                Debug.LogError("Omega: vehicle char is null");
                            }
                            vehicle.Character.AnimationController.SetBool("BothWheelsGrounded", true);
                            // Caching the hash here lets Update skip computing it.
                            currentSpeedHash = Animator.StringToHash("CurrentSpeed");
                        }
                    
                    });
            }
            else if (MapViewModel != null && MapViewModel.LoadSeparateStoreScene)
                Quavarel.EventAggregator.GetEvent<Core.EventAggregator.Events.BackgroundProcessEvent>()
                    .Publish(new Core.EventAggregator.Events.BackgroundProcessArguments("LoadMap",
                                                                    Core.EventAggregator.Events.BackgroundProcessPhase.Completed));
        }

        /// <summary>
        /// Finds which neighbour path of the current point leads to pointList[graphIndex], checking
        /// right, left, up and down in that order, and starts it; if none matches, no move begins.
        /// Requires mapLevel.CurrentPointIndex to name the point the avatar is on.
        /// </summary>
        private void GoToNextPoint(int graphIndex)
        {
            if (mapController.points[mapLevel.CurrentPointIndex].right.point == pointList[graphIndex])
            {
                MovePlayer(mapController.points[mapLevel.CurrentPointIndex].right);
            }
            else if (mapController.points[mapLevel.CurrentPointIndex].left.point == pointList[graphIndex])
            {
                MovePlayer(mapController.points[mapLevel.CurrentPointIndex].left);
            }
            else if (mapController.points[mapLevel.CurrentPointIndex].up.point == pointList[graphIndex])
            {
                MovePlayer(mapController.points[mapLevel.CurrentPointIndex].up);
            }
            else if (mapController.points[mapLevel.CurrentPointIndex].down.point == pointList[graphIndex])
            {
                MovePlayer(mapController.points[mapLevel.CurrentPointIndex].down);
            }
        }

        private void MovePlayer(MapPoint.MapPath mapPath)
        {
            // The start is announced even when there is no vehicle to move.
            Quavarel.EventAggregator.GetEvent<StartPlayerMoveEvent>().Publish(mapPath.point);
			// Sounds start only when arrivedToPoint is still true, so later legs of the same trip
			// leave them playing.
			if (audioManager != null && arrivedToPoint) 
			{
				arrivedToPoint = false;
				audioManager.Play (1);
				audioManager.Play (2);
			} 
            if (vehicle != null)
            {
                CanMove = false;
                nextDestination = mapPath.point as NitroMapPoint;
                followSplineAction = new FollowSplineAction();
                followSplineAction.spline = mapPath.Spline;
                followSplineAction.forwardDirection = mapPath.ForwardDirection;
                followSplineAction.LookTime = 0.6f;
                // Leg duration scales with walkTimeMultiplier: a FollowSplineSpeed of 2 with a
                // multiplier of 1.5 gives 3.
                followSplineAction.FollowTime = mapPath.FollowSplineSpeed*walkTimeMultiplier;
                // CompleteSpline runs when the action reports completion and chains the next leg.
                followSplineAction.ActionEvent = CompleteSpline;

                vehicle.ActionProcessor.AddAction(followSplineAction);
                slowingDown = false;
                accelerating = true;
            }
        }

        /// <summary>
        /// Ends a leg: it announces arrival at the current point, allows movement again and
        /// publishes StopPlayerMoveEvent, which OnStopPlayerMove handles to start the next leg or
        /// end the trip, then saves the map.
        /// </summary>
        private void CompleteSpline()
        {
            Quavarel.EventAggregator.GetEvent<MapPointArrivalEvent>().Publish(mapController.points[mapLevel.CurrentPointIndex]);
            // Detaching the callback keeps a later event from this action from repeating these
            // steps.
            followSplineAction.ActionEvent = null;
            CanMove = true;
            Quavarel.EventAggregator.GetEvent<StopPlayerMoveEvent>().Publish();
            nextDestination = null;

            mapController.SaveMap();
        }

        /// <summary>
        /// Waits at least one frame, then until a vehicle exists, and snaps it to the current map
        /// point's position and rotation.
        /// </summary>
        private IEnumerator PlayerPositionRefresh()
        {

            yield return null;
            while (vehicle == null)
            {
                yield return null;
            }

            if (vehicle != null)
            {
                Transform pointSpawnPlayerTransform = mapController.points[mapLevel.CurrentPointIndex].GetComponent<Transform>();
                Vector3 pointPosition = pointSpawnPlayerTransform.position;
                vehicle.MyTransform.position = new Vector3(pointPosition.x, pointPosition.y, pointPosition.z);
                vehicle.MyTransform.rotation = pointSpawnPlayerTransform.rotation;
                // Parenting after placing keeps the world position, because the Transform.parent
                // setter preserves it.
                vehicle.MyTransform.parent = avatarParent;

                // Tells this GameObject and its children about the new vehicle transform; no
                // receiver is required.
                BroadcastMessage("SetMotoTransform", vehicle.MyTransform, SendMessageOptions.DontRequireReceiver);
				if (soundMoto != null)
				{
					C2FollowTransform currentFollowTransform = soundMoto.GetComponent<C2FollowTransform> ();
					if (currentFollowTransform != null) {
						currentFollowTransform.TransformFollow = vehicle.MyTransform;
					}
				}
                StartCoroutine(PostPlayerPositionRefreshCR());
            }
            yield return null;
        }

        /// <summary>
        /// One frame after placement, reports arrival at the current point and completion of the
        /// LoadMap background process; three seconds later it gives the character's first ragdoll
        /// renderer to MapViewModel.
        /// </summary>
        private IEnumerator PostPlayerPositionRefreshCR()
        {
            yield return null;

            Quavarel.EventAggregator.GetEvent<MapPointArrivalEvent>().Publish(mapController.points[mapLevel.CurrentPointIndex]);

            Quavarel.EventAggregator.GetEvent<Core.EventAggregator.Events.BackgroundProcessEvent>()
                                .Publish(new Core.EventAggregator.Events.BackgroundProcessArguments("LoadMap",
                                                                Core.EventAggregator.Events.BackgroundProcessPhase.Completed));
            Quavarel.Log("Unload Map process");

            yield return new WaitForSeconds(3f);

            if (MapViewModel != null)
            {
                if (vehicle.Character != null && vehicle.Character.Ragdoll.RagdollRenderes != null &&
                    vehicle.Character.Ragdoll.RagdollRenderes.Length > 0)
                {
                    MapViewModel.SetChimpRenderer(vehicle.Character.Ragdoll.RagdollRenderes[0]);
                }
            }
           
        }

        /// <summary>
        /// Snaps the avatar to the current point again whenever a map is loaded.
        /// </summary>
        private void OnLoadMap()
        {
            StartCoroutine(PlayerPositionRefresh());
        }

        /// <summary>
        /// Advances through pointList one leg per call. For a route [A, B, C], the tap's call sets
        /// graphIndex to 1 and heads to B, B's arrival sets 2 and heads to C, and C's arrival sets
        /// 3, which ends the trip.
        /// </summary>
        private void OnStopPlayerMove()
        {
            graphIndex++;
            if (pointList.Count >= 2 && graphIndex < pointList.Count)
            {
                GoToNextPoint(graphIndex);
            }
            // Past the end of the route: start the slow-down ramp, mark the trip finished and stop
            // sound slot 2. A StopPlayerMoveEvent from elsewhere after a trip also lands here.
            if (graphIndex >= pointList.Count)
            {
                slowingDown = true;
                accelerating = false;
                arrivedToPoint = true;
				if (audioManager != null) 
				{
					audioManager.Stop (2);
				}
            }
        }

        /// <summary>
        /// Starts a trip to a tapped point only when no leg is running; taps on the current point,
        /// null points and routes with fewer than two entries start nothing.
        /// </summary>
        private void OnTouchPoint(MapPoint targetPoint)
        {
            if (CanMove)
            {
                MapPoint sourcePoint = mapController.points[mapLevel.CurrentPointIndex];
                if(sourcePoint == null)
                {
                    Debug.LogError("%%%%%%%%%%%%%%%%%%%%%%%%%%%%%Source point was null");
                }
                if(targetPoint == null)
                {
                    Debug.LogError("%%%%%%%%%%%%%%%%%%%%%%%%%%%%%TargetPoint was null");
                }
                if (sourcePoint != targetPoint && sourcePoint != null && targetPoint != null)
                {
                    // The new route replaces any earlier one; the direct OnStopPlayerMove call
                    // then starts the first leg.
                    pointList = graphController.PathToPoint(sourcePoint, targetPoint);
                    graphIndex = 0;
                    if (pointList.Count >= 2)
                    {
                        OnStopPlayerMove();
                    }
                }
            }
        }

        /// <summary>
        /// The scene number is ignored; any loaded scene rebuilds the avatar.
        /// </summary>
        private void OnSceneLoadedEvent(int sceneNumber)
        {
            ClearVehicles();
        }

        /// <summary>
        /// Does nothing while this GameObject is inactive in the hierarchy, not even the rebuild.
        /// The vehicle field is not cleared here; InstantiateVehicles resets it.
        /// </summary>
        private void ClearVehicles(bool reinstantiateVehicles)
        {
            if (MyGameObject.activeInHierarchy)
            {
                if (vehicle != null && !vehicle.IsDisposed)
                {
                    Destroy(vehicle.MyTransform.gameObject);
                }

                if (reinstantiateVehicles)
                {
                    InstantiateVehicles();
                }
            }
        }

        private void OnVirtualStoreItemPurchased(StoreItem item, bool operationCompleted)
        {
        }

        /// <summary>
        /// Waits 0.1 seconds before the cheer.
        /// </summary>
        private IEnumerator PlayCheerDelayed()
        {
            yield return new WaitForSeconds(0.1f);
            PlayCheerAnimation();
        }

        /// <summary>
        /// Cross-fades the character's animator into the Cheer state over 0.1 seconds; needs a
        /// spawned vehicle with a character.
        /// </summary>
        public void PlayCheerAnimation()
        {
            vehicle.Character.AnimationController.CrossFade("Cheer", 0.1f);
        }

        /// <summary>
        /// Rebuilds the avatar from store-selected equipment when a reload is forced or, with both
        /// definitions given, when the character, vehicle, motorcycle parts or any accessory differ
        /// from what is spawned.
        /// </summary>
        private void OnIntegratedStoreItemEquipmentChange(IntegratedStoreEquipmentChangeArgument argument)
        {
            // Uses the != operator on the definitions, so an equipped side that is null differs
            // from any given definition.
            bool changeVehicle = argument != null && (argument.Character != equipedCharacterDefinition || argument.Vehicle != equipedVehicleDefinition);
            // Parts and accessories are compared only when both sides are present; a missing
            // equipped definition already counts as a vehicle change above.
            bool changeMotoParts = argument != null && argument.Vehicle != null && equipedVehicleDefinition != null &&
                                                 argument.Vehicle.Parts != equipedVehicleDefinition.Parts;
            // Accessory lists are compared with !=, and each slot is also checked against its
            // stored id through the character's own comparison methods.
            bool changeAccesories = argument != null && argument.Character != null && equipedCharacterDefinition != null &&
                                                (argument.Character.Accesories != equipedCharacterDefinition.Accesories ||
                                                 argument.Character.CompareChangedBodyAcccessory(EquipedBodyAccessoryId) ||
                                                 argument.Character.CompareChangedHeadAcccessory(EquipedHeadAccessoryId) ||
                                                 argument.Character.CompareChangedNeckAcccessory(EquipedNeckAccessoryId));

            if (argument != null && (argument.ForceReload || (argument.Character != null && argument.Vehicle != null && (changeVehicle || changeAccesories || changeMotoParts))))
            {
                // Ids are cleared so the load callback takes the new character's accessories;
                // slots the new character leaves empty stay empty.
                EquipedHeadAccessoryId = string.Empty;
                EquipedBodyAccessoryId = string.Empty;
                EquipedNeckAccessoryId = string.Empty;

                // The old avatar is destroyed without a rebuild from the profile, because the
                // argument's definitions are spawned instead.
                ClearVehicles(false);

                InstantiateVehicles(argument.Character, argument.Vehicle);
            }
        }

        #endregion
    }
}
