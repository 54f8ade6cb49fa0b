/*
 * Runs one motorcycle in a lane-based race. It holds tuning constants and per-race state, turns
 * each frame's input into wheel torque and rigidbody forces, counts down the manual and chilli
 * turbo timers, settles vehicle-to-vehicle bumps and stomps, and loads part prefabs asynchronously
 * into the vehicle config. Unity calls Awake (reference points, action processor, centre of mass),
 * then Start (event subscriptions), then Update and FixedUpdate every frame, while OnRaceStart and
 * OnRaceRestart arrive from the global Quavarel event aggregator and switch the racing state.
 * Boosts, coins, crashes and lane switches arrive on the action processor's own aggregator, and
 * several handlers pass them on to the driver character's aggregator. Gear data goes from
 * BikeParams or a loaded engine asset into motoGears, which MaxSpeed and MaxSpeedAcceleration
 * read.
 */
using System;
using System.Collections;
using QuaraVio.ActionProcessing;
using QuaraVio.Contracts.AssetBundle;
using QuaraVio.Core;
using QuaraVio.Core.EventAggregator.Events;
using QuaraVio.Core.SubActions;
using QuaraVio.Core.Util;
using QuaraVio.NitroChimpWTCore.ComponentAction.Analytics;
using QuaraVio.NitroChimpWTCore.ComponentAction.Movement;
using QuaraVio.NitroChimpWTCore.ComponentAction.PickupActions;
using QuaraVio.NitroChimpWTCore.ComponentAction.Vehicle;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Utilities;
using UnityEngine;
using QuaraVio.Core.Interfaces;

namespace QuaraVio.NitroChimpWTCore.Model
{
    /// <summary>
    ///     Class <c>Motorcycle</c> will represent an Entity in the WheelBike racing game.
    /// </summary>
    [AddComponentMenu("NitroChimpWT/Logic/Motorcycle")]
    public class Motorcycle : BaseBehaviour, IVehicleActionObject
    {
        #region ActionParams

        /// <summary>
        /// Public and static, so all motorcycles share it and it can be changed at runtime.
        /// Accelerate multiplies it by Time.deltaTime and applies it backwards once
        /// RealCurrentSpeed reaches the speed limit; a non-null SROptions.Current replaces it with
        /// its SpeedLimitForce.
        /// </summary>
        public static float SPEED_LIMIT_FORCE = 500f;
        /// <summary>
        /// Forward force per second that Accelerate adds while turbo or chilli turbo is on. It is
        /// raised by SPEED_ENHANCEMENT_BOOST_MOD, scaled by ParamModifier for non-player bikes and
        /// doubled by super chill, and it is only applied while both wheels are grounded.
        /// </summary>
        public static float BOOSTING_FORCE = 500f;

        /// <summary>
        /// UpdateTurboTimer drains the turbo timer at this fraction of real time unless
        /// SROptions.Current overrides it; at 0.5 a full 3-second timer lasts 6 seconds of
        /// boosting.
        /// </summary>
        public static float TURBO_TIMER_DRAIN_MULTIPLIER = 0.5f;
        public static float MAX_TIME_OUT_OF_BOUNDS = 0.2f;

        /// <summary>
        ///     The maximum turbo timer.
        /// </summary>
        private const float MAX_TURBO_TIMER_BASE = 3f;

        /// <summary>
        ///     The top speed turbo add percent.
        /// </summary>
        private const float TOP_SPEED_TURBO_ADD_PERCENT = 0f;


        /// <summary>
        ///     Time of vehicle being defenseless after start.
        /// </summary>
        private const float RACE_START_BUMP_COOLDOWN = 3f;

        /// <summary>
        ///     Time for vehicle can take damage after Bump.
        /// </summary>
        private const float BUMP_COOLDOWN = 0.1f;

        /// <summary>
        ///     Addition to turbo multiplier for one point.
        /// </summary>
        private const float COIN_PICKUP_BOOST_ADD = 0.1f;

        private const float SPEED_ENHANCEMENT_TORQUE_MOD = 2f;

        /// <summary>
        /// Speed enhancement multiplies the turbo push force by this, so 500 becomes 600.
        /// </summary>
        private const float SPEED_ENHANCEMENT_BOOST_MOD = 1.2f;

        /// <summary>
        /// Speed enhancement multiplies Accelerate's speed limit (laDx) by this, e.g. 80 becomes
        /// 104, so the backward limiting force starts later.
        /// </summary>
        private const float SPEED_ENHANCEMENT_MAX_SPEED_MOD = 1.3f;

        /// <summary>
        /// ToggleShieldEnhancement writes this to the driver's CharacterStrengthMod when the
        /// enhancement is switched on.
        /// </summary>
        private const float SHIELD_ENHANCEMENT_DEFENCE_MOD = 2f;

        /// <summary>
        /// Also serves as the coin multiplier from 10 collected coins upward in
        /// UpdateCoinBoostMultiplier.
        /// </summary>
        private const float SHIELD_ENHANCEMENT_ATTACK_MOD = 1.5f;

        /// <summary>
        /// Amount ApplyHealOverTimeTic subtracts from BumpWeakness on each tick; ticks come every 2
        /// seconds, so healing 0.2 takes 10 ticks, about 20 seconds after the start delay.
        /// </summary>
        private const float WEAKNESS_HEAL_TIC = 0.02f;

        /// <summary>
        /// Seconds after the latest bump before the first heal tick; VehicleBumped restarts this
        /// delay on every bump.
        /// </summary>
        private const float AUTO_HEAL_START_TIME = 5f;

        #endregion

        #region FIELDS

        private TimeEvent addBoostingTimeEvent;
        /// <summary>
        /// Backing field for AccelerationAdd, whose setter is private.
        /// </summary>
        private float accelerationAdd;
        /// <summary>
        /// Forward ground speed along the yaw-only heading, written by CalculateCurrentSpeed each
        /// Update and read through CurrentSpeed and RealCurrentSpeed. It is negative when the bike
        /// rolls backwards.
        /// </summary>
        private float currentSpeed;
        /// <summary>
        /// World-space movement since the previous Update; OnTriggerEnter compares the lateral
        /// parts of two bikes' deltas to decide who wins a bump.
        /// </summary>
        private Vector3 movementDelta;
        /// <summary>
        /// Position at the end of the previous Update. It starts at the zero vector, so the first
        /// movementDelta equals the bike's whole position.
        /// </summary>
        private Vector3 prevPosition;

        /// <summary>
        /// Backing value for PivotToGroundDistance, editable in the inspector.
        /// </summary>
        [SerializeField]
        private float pivotToGroundDistance = 1;

        /// <summary>
        /// When UseForce is false, turbo sets rear-wheel torque to acceleration * (1 + boostMult),
        /// so the default 2 triples it before the mass-based multiplier.
        /// </summary>
        [SerializeField]
        private float boostMult = 2;

        /// <summary>
        /// Start sets this to the rigidbody's centre of mass lowered by 0.1 on y and writes it back
        /// to the rigidbody.
        /// </summary>
        public Vector3 bikeCenterOfMass;
        /// <summary>
        /// Yaw-only forward direction. Awake seeds it with the transform's forward, and
        /// CalculateCurrentSpeed recomputes it every Update.
        /// </summary>
        private Vector3 flattenedMovementDirection;
        /// <summary>
        /// Transform of the "MissilePosition" reference point. Awake parents it under the pivot
        /// point, and Update eases its rotation towards the pivot's rotation.
        /// </summary>
        private Transform missilePositionTrans;
        /// <summary>
        /// Transform of the first "PivotPoint" reference point; its parent becomes motoMesh.
        /// </summary>
        private Transform pivotPointTrans;

        /// <summary>
        /// Sphere collider created or reused by HamsterBall. OnCollisionEnter checks contacts
        /// against it while shielded.
        /// </summary>
        private SphereCollider hamsterCollider;

        /// <summary>
        /// Inspector centre of mass exposed through CenterOfMass; Awake adds
        /// VehicleConfig.CenterOfMassOffset to it. ApplyCenterOfMass works from
        /// centerOfMassOriginal, not from this field.
        /// </summary>
        [SerializeField]
        private Vector3 centerOfMass = new Vector3(0, -1.5f, 0);

        [SerializeField]
        private Vector3 centerOfMassEndo = new Vector3(0, -1.5f, -4);

        [SerializeField]
        private Vector3 centerOfMassWheelie = new Vector3(0, -2f, -4);

        /// <summary>
        /// Any serialized value is replaced in Awake by a new ActionProcessingEntityBase built
        /// around this motorcycle.
        /// </summary>
        [SerializeField]
        private ActionProcessingEntityBase actionProcessor;
        /// <summary>
        /// Passed as the Force of the boost argument when UseForce is set during turbo;
        /// ApplyBoostForce multiplies it by a base of 25 or less.
        /// </summary>
        [SerializeField]
        private float forceMultiplier = 1f;
        /// <summary>
        /// Named anchor transforms searched by Id in Awake, GetReferencePointTransform and
        /// AddPartFromReferenceAndPath. An empty array means no pivot, missile point, character
        /// position or part anchors are found.
        /// </summary>
        [SerializeField]
        private ActionObjectReferencePoint[] referencePoints = new ActionObjectReferencePoint[0];
        /// <summary>
        /// When false, GravityMultiplier reports 0 whatever gravityMultiplier holds.
        /// </summary>
        [SerializeField]
        private bool applyExtraGravity;

        /// <summary>
        /// Set by RestoreVehicle while racing and cleared by Accelerate on the first call after the
        /// rigidbody is no longer kinematic.
        /// </summary>
        private bool applyStartBoost;

        /// <summary>
        /// Fraction of MaxSpeed that Accelerate hands to CurrentSpeed as a restart floor, e.g. 0.5
        /// * 110 = 55.
        /// </summary>
        private float startBoostPercent = 0.5f;
        /// <summary>
        /// Cached manager, refreshed by the AssetBundleManager property when it is missing or
        /// disposed.
        /// </summary>
        private IAssetBundleManager assetBundleManager;

        /// <summary>
        ///     The bike parameters.
        /// </summary>
        [SerializeField]
        private BikeParams bikeParams;

        /// <summary>
        /// Gear table that MaxSpeed reads from its last entry and MaxSpeedAcceleration from
        /// CurrentGear. It comes from RefreshGears (a shared reference to BikeParams.Gears) or from
        /// the engine asset in GetTotalAddsForGears.
        /// </summary>
        private VehicleGear[] motoGears;

        /// <summary>
        /// Hand and body IK targets copied to the driver character each Update; Start hides the
        /// hand handle objects.
        /// </summary>
        [SerializeField]
        private MotorcycleIKTargets IKtargets;

        // SERIALIZED FIELDS

        /// <summary>
        ///     The boost center of mass.
        /// </summary>
        [SerializeField]
        private Vector3 boostCenterOfMass;

        //End of Action Params

        /// <summary>
        ///     The start position distance offset.
        /// </summary>
        public float startPositionDistanceOffset;

        /// <summary>
        /// Rigidbody centre of mass captured in Awake before any offsets. ApplyCenterOfMass
        /// rebuilds the centre from it on every physics step.
        /// </summary>
        private Vector3 centerOfMassOriginal;
        /// <summary>
        /// Index into motoGears for MaxSpeedAcceleration; it must stay below motoGears.Length.
        /// </summary>
        private int currentGear;
        /// <summary>
        /// Caps set by CalculateCaps. While it is null, MaxSpeed and MaxSpeedAcceleration apply no
        /// speed cap.
        /// </summary>
        private TrackParametersCap currentTrackCap;

        [SerializeField]
        private float gravityMultiplier;

        /// <summary>
        /// Grip bonus from the parts, set uncapped by GetTotalAdds and clamped by CalculateCaps.
        /// </summary>
        private float gripAdd;
        /// <summary>
        /// Handling bonus from the parts, which TurnSpeed returns; GetTotalAdds and CalculateCaps
        /// set it in the same way as gripAdd.
        /// </summary>
        private float handlAdd;

        /// <summary>
        /// Stays true after a wheelie ends so Wheelie keeps rotating the mesh back down until it is
        /// close to level.
        /// </summary>
        private bool wheelieResetRotation;
        private bool isOiled;
        private bool isShielded;

        /// <summary>
        /// Backing field for AlertMissile.
        /// </summary>
        private bool alertMissile;

        //The real iddea of this flag is b/c sometimes the motorbike is kinematic but raycasts doesn't detect the ground
        private bool isLinked;

        /// <summary>
        /// Game time, one second after the last frame that turned CharacterPosition towards a
        /// target. After it passes with no target, SmoothRotation switches itself off.
        /// </summary>
        private float smoothRotationTime;

        /// <summary>
        /// Parts manager that supplies the totals and the speed, acceleration, handling and turbo
        /// parameter values read lazily below.
        /// </summary>
        [SerializeField]
        private VehiclePartsManager motoParts;
        public GameObject raceParts;

        /// <summary>
        /// Controller found under shieldEnhancementProp's instance; loaded only for the player in
        /// LoadVehiclePartsAsync.
        /// </summary>
        private ShieldEnhancementController shieldEnhancement;
        private SpeedEnhancementController speedEnhancement;
        /// <summary>
        /// Damage effect controller that Update feeds with BumpWeakness every frame and that crash
        /// and restart handlers switch off.
        /// </summary>
        private MotorcycleDamageFXController motoDamageFX;

        /// <summary>
        /// Prop placements that LoadVehiclePartsAsync instantiates; motoDamageEffects is
        /// dereferenced for every bike, so it has to be assigned.
        /// </summary>
        public RaceEnhancementPropPlacement shieldEnhancementProp;
        public RaceEnhancementPropPlacement speedEnhancementProp;
        public RaceEnhancementPropPlacement motoDamageEffects;

        /// <summary>
        /// Set only through ToggleShieldEnhancement; VehicleBumped reads it to decide whether the
        /// enhancement defends.
        /// </summary>
        private bool shieldEnhancementActive;
        private bool speedEnhancementActive;
        
        /// <summary>
        /// Material taken from the first loaded part that has a renderer and given to every later
        /// part so they share one material. OnDestroy destroys it.
        /// </summary>
        private Material partMaterialCache;

        private float speedAdd;
        
        /// <summary>
        /// Seconds of turbo left; above zero means turbo is available. The TurboTimer setter clamps
        /// it in alternate boost mode and publishes the player's gains.
        /// </summary>
        private float turboTimer;
      
        [SerializeField]
        private bool useForce;

        /// <summary>
        /// First Collider on this object, found in Awake; RestoreVehicle re-enables it.
        /// </summary>
        private Collider vehicleCollider;

        /// <summary>
        /// Holds the wheel colliders (only index 0 of each array is driven) and the lists of
        /// effects that part loading fills.
        /// </summary>
        [SerializeField]
        private BikeConfig vehicleConfig;

        /// <summary>
        /// Selects the boost mode. When false the timer drains by itself outside chilli mode; when
        /// true it drains only while EnableTurbo is set and is clamped to MaxTurboTimer.
        /// </summary>
        private bool alternateBoost;
        private float currentLateralSpeed;

        /// <summary>
        /// Static, so it is shared by every motorcycle. The player sets it when winning a bump, and
        /// ResetPlayerWinBump clears it 0.5 seconds later.
        /// </summary>
        private static bool playerWinBump;
        /// <summary>
        /// False from restart until EnabledBump runs RACE_START_BUMP_COOLDOWN seconds after race
        /// start; bumps are not started while it is false.
        /// </summary>
        private bool bumpEnabled;
        private float lastBumpTime;
        /// <summary>
        /// True for BUMP_COOLDOWN seconds after VehicleBumped. It blocks new bumps in
        /// OnTriggerEnter and side pushes in OnCollisionEnter.
        /// </summary>
        private bool onBumpCooldown;
        private float bumpWeakness;
        /// <summary>
        /// Last time Accelerate saw a touch or key. After 15 seconds with no input the race counts
        /// as idle and AI bikes get extra speed and torque.
        /// </summary>
        private float lastTouchTime;
        private TrackController trackController;
        /// <summary>
        /// Event and argument object cached in Start; UpdateGutterLanes reuses the one argument
        /// instance for every publish.
        /// </summary>
        private SwitchSurface switchSurfaceEvent;
        private SwitchSurfaceArguments switchSurfaceEventArgs;
        private SurfaceType currentSurface;
        /// <summary>
        /// Parent of the pivot point, set in Awake; Wheelie rotates this mesh rather than the
        /// rigidbody.
        /// </summary>
        private Transform motoMesh;
        /// <summary>
        /// Global camera shake event cached in Start; Accelerate publishes on it during the
        /// player's turbo.
        /// </summary>
        private GameCameraShakeEvent cameraShakeEvent;
        private LevelManager levelManagerSingleton;
        private ILevelLoaderCache levelCache;
        /// <summary>
        /// Coins collected this race. OnCoinPickup adds to it, UpdateCoinBoostMultiplier reads it,
        /// and race start and restart reset it.
        /// </summary>
        private int pickedUpCoins;
        private Character driverCharacter;
        private TrackVehicle trackVehicle;
        
        /// <summary>
        /// Resources path of the engine collection asset loaded in GetTotalAddsForGears.
        /// </summary>
        private string BikeEnginesCollectionPath = "AssetCollections/BikeEngines";
        /// <summary>
        /// Overwritten on each Accelerate call with rigidbody mass times the rubber-banding torque
        /// factor and the optional SROptions multiplier; rear motor torque is multiplied by it.
        /// </summary>
        public float finalTorqueMult = 1f;
        public bool showBikePartGizmos;

        /// <summary>
        /// Gates the movement, speed, wheelie, timer and ground-tracking parts of Update;
        /// EnableBikeActionsUpdate separately gates the action processor.
        /// </summary>
        private bool enableBikeUpdate = true;
        public bool enableBikeActionsUpdate = true;

        /// <summary>
        /// Accelerate reuses this one instance for each shake it publishes, setting magnitude and
        /// time before each publish.
        /// </summary>
        private QuaraVio.NitroChimpWTCore.Events.GameCameraShakeArguments gameCameraShakeArguments =
            new QuaraVio.NitroChimpWTCore.Events.GameCameraShakeArguments { EffectTime = 0.2f };

        /// <summary>
        /// The -1 values mark these four modifiers as not yet read; each property below fetches
        /// NextParameterValue from MotoParts on first use.
        /// </summary>
        private float speedParameterModifier = -1f;
        private float accelerationParameterModifier = -1f;
        private float handlingParameterModifier = -1f;
        private float turboParameterModifier = -1f;
        /// <summary>
        /// Coin multiplier: 1 by default, 1.5 from 10 coins and 2 from 20, reset at race start and
        /// restart.
        /// </summary>
        private float pickedUpCoinMultiplier = 1f;

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Gets or sets the index in vehicle array.
        /// </summary>
        /// <value>
        /// The index in vehicle array.
        /// </value>
        public int IndexInVehicleArray { get; set; }

        /// <summary>
        /// Read by Wheelie and by the missile point rotation in Update to lift the nose and keep
        /// missiles level.
        /// </summary>
        public bool IsDoingWheelie { get; set; }


        /// <summary>
        ///     Gets or sets a value indicating whether [smooth rotation].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [smooth rotation]; otherwise, <c>false</c>.
        /// </value>
        public bool SmoothRotation { get; set; }


        /// <summary>
        ///     Gets a value indicating whether [shield enhancement active].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [shield enhancement active]; otherwise, <c>false</c>.
        /// </value>
        public bool ShieldEnhancementActive
        {
            get { return shieldEnhancementActive; }
        }


        /// <summary>
        ///     Gets a value indicating whether [speed enhacement active].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [speed enhacement active]; otherwise, <c>false</c>.
        /// </value>
        public bool SpeedEnhacementActive
        {
            get { return speedEnhancementActive; }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether the bike update runs.
        /// </summary>
        /// <value>
        ///     <c>true</c> if the bike update runs; otherwise, <c>false</c>.
        /// </value>
        public bool EnableBikeUpdate
        {
            get { return enableBikeUpdate; }
            set { enableBikeUpdate = value; }
        }

        public bool EnableBikeActionsUpdate
        {
            get { return enableBikeActionsUpdate; }
            set { enableBikeActionsUpdate = value; }
        }

        /// <summary>
        ///     Gets or sets the param modifier.
        /// </summary>
        /// <value>
        ///     The param modifier.
        /// </value>
        public float ParamModifier { get; set; }

        /// <summary>
        /// Re-resolves the controller when the cached one is missing or disposed. If the container
        /// cannot resolve one, the old reference is returned unchanged, so it can still be disposed
        /// or null.
        /// </summary>
        private TrackController TrackController
        {
            get
            {
                // The && binds tighter than ||, so this reads "null, or non-null and disposed".
                if (trackController == null || trackController != null && trackController.IsDisposed)
                {
                    if (Quavarel.CanResolve<TrackController>())
                    {
                        trackController = Quavarel.Resolve<TrackController>();
                    }
                }

                return trackController;
            }
        }

        /// <summary>
        /// Resolved once and then cached without any disposal check; it stays null while the
        /// container cannot resolve a LevelManager.
        /// </summary>
        private LevelManager LevelManagerSingleton
        {
            get
            {
                if (levelManagerSingleton == null && Quavarel.CanResolve<LevelManager>())
                {
                    levelManagerSingleton = Quavarel.Resolve<LevelManager>();
                }

                return levelManagerSingleton;
            }
        }

        /// <summary>
        /// Lazily resolved like LevelManagerSingleton; OnDestroy clears the cache so a later
        /// instance resolves again.
        /// </summary>
        private ILevelLoaderCache LevelCache
        {
            get
            {
                if (levelCache == null && Quavarel.CanResolve<ILevelLoaderCache>())
                {
                    levelCache = Quavarel.Resolve<ILevelLoaderCache>();
                }

                return levelCache;
            }
        }

        /// <summary>
        /// Damage level that VehicleBumped's heal schedule lowers by WEAKNESS_HEAL_TIC and that
        /// Update passes to the damage effects. Restore, race start and restart set it to 0.
        /// </summary>
        public float BumpWeakness
        {
            get { return bumpWeakness; }
            set { bumpWeakness = value; }
        }

        /// <summary>
        /// True when the lateral lane offset sits at the negative edge of the lane's scaled radius
        /// at the last waypoint's spline distance and the lane has gutter lanes. For example, a
        /// radius of 4 matches x = -4. CurrentLane and LastWayPoint must be set.
        /// </summary>
        public bool IsOnGutterLaneLeft
        {
            get
            {
                var gutterOffset = CurrentLane.GetScaledRadius(LastWayPoint.DistanceSpline);

                // Mathf.Approximately allows only a tiny float tolerance, so the offset has to be
                // placed exactly at the edge, not merely near it.
                return Mathf.Approximately(CurrentLaneOffset.x, -gutterOffset) && CurrentLane.HasGutterLanes;
            }
        }

        /// <summary>
        /// Mirror of IsOnGutterLaneLeft for the positive edge, x equal to the scaled radius.
        /// </summary>
        public bool IsOnGutterLaneRight
        {
            get
            {
                var gutterOffset = CurrentLane.GetScaledRadius(LastWayPoint.DistanceSpline);

                return Mathf.Approximately(CurrentLaneOffset.x, gutterOffset) && CurrentLane.HasGutterLanes;
            }
        }

        public MotorcycleIKTargets MotoIKtargets
        {
            get { return IKtargets; }
        }

        /// <summary>
        /// OnCollisionEnter writes LaneSwitch on it for side hits, so it must be assigned before a
        /// sideways collision occurs.
        /// </summary>
        public ChangeLaneAction ChangeLaneComponent { get; set; }

        /// <summary>
        /// OnCollisionEnter calls HitHamsterBall on it when a contact touches the shield sphere.
        /// </summary>
        public ShieldAction ShieldComponent { get; set; }

        public DetectEnviromentAction EnviromentDetector { get; set; }

        /// <summary>
        ///     Gets or sets the side the vehicle is supposed to surge to (-1 left, 0 center, 1 right) for model.
        /// </summary>
        /// <value>
        ///     The lane change direction.
        /// </value>
        public int LaneChangeDirection { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is hit succes.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is hit succes; otherwise, <c>false</c>.
        /// </value>
        public bool IsHitSucces { get; set; }

        /// <summary>
        ///     Gets or sets the state of the is bat hit.
        /// </summary>
        /// <value>
        ///     The state of the is bat hit.
        /// </value>
        public bool IsBatHit { get; set; }

        /// <summary>
        /// Gets or sets the current lane.
        /// </summary>
        /// <value>
        /// The current lane.
        /// </value>
        public TrackLane CurrentLane { get; set; }
        /// <summary>
        /// Lateral offset within CurrentLane; its x is compared with the gutter radius.
        /// </summary>
        public UnityEngine.Vector3 CurrentLaneOffset { get; set; }


        /// <summary>
        ///     Gets or sets the pivot to ground distance.
        /// </summary>
        /// <value>
        ///     The pivot to ground distance.
        /// </value>
        public float PivotToGroundDistance
        {
            get { return pivotToGroundDistance; }
            set { pivotToGroundDistance = value; }
        }

        /// <summary>
        ///     Gets or sets the last way point.
        /// </summary>
        /// <value>
        ///     The last way point.
        /// </value>
        public WayPoint LastWayPoint { get; set; }

        /// <summary>
        ///     Gets or sets the last check point.
        /// </summary>
        /// <value>
        ///     The last check point.
        /// </value>
        public WayPoint LastCheckPoint { get; set; }

        /// <summary>
        ///     Gets or sets the lane rotation angles.
        /// </summary>
        /// <value>
        ///     The lane rotation angles.
        /// </value>
        public float LaneRotationAngles { get; set; }

        /// <summary>
        ///     Gets or sets the steering direction.
        /// </summary>
        /// <value>
        ///     The steering direction.
        /// </value>
        public Vector3 SteeringDirection { get; set; }

        /// <summary>
        ///     Gets the steer angle.
        /// </summary>
        /// <value>
        ///     The steer angle.
        /// </value>
        public float SteerAngle { get; set; }

        /// <summary>
        ///     Gets the lean angle.
        /// </summary>
        /// <value>
        ///     The lean angle.
        /// </value>
        public float LeanAngle { get; set; }

        /// <summary>
        ///     Gets the acceleration.
        /// </summary>
        /// <value>
        ///     The acceleration.
        /// </value>
        public float Acceleration { get; set; }

        /// <summary>
        ///     Gets the current rpm.
        /// </summary>
        /// <value>
        ///     The current rpm.
        /// </value>
        public float CurrentRPM { get; set; }

        /// <summary>
        /// Public read of accelerationAdd; only this class can set it.
        /// </summary>
        public float AccelerationAdd
        {
            get { return accelerationAdd; }
            private set { accelerationAdd = value; }
        }

        /// <summary>
        /// Awake replaces any assigned processor, so setting it before Awake has no lasting effect.
        /// </summary>
        public ActionProcessingEntityBase ActionProcessor
        {
            get { return actionProcessor; }
            set { actionProcessor = value; }
        }

        /// <summary>
        ///     Gets or sets the angle ground.
        /// </summary>
        /// <value>
        ///     The angle ground.
        /// </value>
        public float AngleGround { get; set; }

        /// <summary>
        ///     Gets or sets the angle vehicle.
        /// </summary>
        /// <value>
        ///     The angle vehicle.
        /// </value>
        public float AngleVehicle { get; set; }

        /// <summary>
        ///     Gets or sets the angle motoMesh.
        /// </summary>
        /// <value>
        ///     The angle motoMesh.
        /// </value>
        public float AngleMotoMesh { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether the back wheel is grounded.
        /// </summary>
        /// <value>
        ///     <c>true</c> if [back wheel grounded]; otherwise, <c>false</c>.
        /// </value>
        public bool BackWheelGrounded { get; set; }


        // BikeActionParams

        /// <summary>
        ///     Gets the bike parameters.
        /// </summary>
        /// <value>
        ///     The bike parameters.
        /// </value>
        public BikeParams BikeParams
        {
            get { return bikeParams; }
        }

        /// <summary>
        /// Fraction by which turbo raises the max speeds, e.g. 0.1 gives 110% of the normal value;
        /// it also scales MaxTurboTimer. GetTotalAddsForGears sets it from
        /// TOP_SPEED_TURBO_ADD_PERCENT, which is 0.
        /// </summary>
        public float BoostSpeedIncreaseAdd { get; set; }

        /// <summary>
        ///     Gets a value indicating whether [both wheels grounded].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [both wheels grounded]; otherwise, <c>false</c>.
        /// </value>
        public bool BothWheelsGrounded
        {
            // Both flags are set by code outside this class; this property only combines them.
            get { return BackWheelGrounded && FrontWheelGrounded; }
        }

        /// <summary>
        ///     Gets or sets the center of mass.
        /// </summary>
        /// <value>
        ///     The center of mass.
        /// </value>
        public Vector3 CenterOfMass
        {
            get { return centerOfMass; }
            set { centerOfMass = value; }
        }

        /// <summary>
        ///     Gets or sets the character.
        /// </summary>
        /// <value>
        ///     The character.
        /// </value>
        public IAnimationWithRagdollEntity Character { get; set; }

        /// <summary>
        ///     Gets or sets the character definition.
        /// </summary>
        /// <value>
        ///     The character definition.
        /// </value>
        public ICharacterDefinition CharacterDefinition { get; set; }

        /// <summary>
        ///     Gets or sets the index of the gear.
        /// </summary>
        /// <value>
        ///     The index of the gear.
        /// </value>
        public int CurrentGear
        {
            // Used directly as an index into motoGears by MaxSpeedAcceleration.
            get { return currentGear; }
            set { currentGear = value; }
        }


        //End of BikeActionParams

        public float CurrentLateralSpeed
        {
            // NaN from an upstream calculation is stored as 0 so later maths does not spread NaN.
            get { return currentLateralSpeed; }

            set
            {
                if (float.IsNaN(value))
                {
                    currentLateralSpeed = 0f;
                }
                else
                {
                    currentLateralSpeed = value;
                }
            }
        }

        public float CurrentSpeed
        {
            // Returns the forward speed computed by CalculateCurrentSpeed, the same value as
            // RealCurrentSpeed.
            get { return RealCurrentSpeed; }
            set
            {
                if (!MyRigidbody.isKinematic)
                {
                    float vel = MyRigidbody.velocity.y;
                }
            }
        }

        public float RealCurrentSpeed
        {
            // Value last written by CalculateCurrentSpeed; 0 before the first Update.
            get { return currentSpeed; }
        }

        public Vector3 FlattenedMovementDirection
        {
            get { return flattenedMovementDirection; }
        }

        /// <summary>
        ///     Gets or sets the distance to ground.
        /// </summary>
        /// <value>
        ///     The distance to ground.
        /// </value>
        public float DistanceToGround { get; set; }

        /// <summary>
        ///     Gets or sets the ground hit information.
        /// </summary>
        /// <value>
        ///     The ground hit information.
        /// </value>
        public RaycastHit GroundHitInfo { get; set; }

        /// <summary>
        /// Set from outside; read by Accelerate, ApplyCenterOfMass callers, Update's ground
        /// tracking and crash checks.
        /// </summary>
        public bool FrontWheelGrounded { get; set; }

        public float GravityMultiplier
        {
            // Extra gravity is off unless applyExtraGravity is set, in which case the inspector
            // gravityMultiplier is returned.
            get { return applyExtraGravity ? gravityMultiplier : 0f; }
        }

        public float GripAdd
        {
            get { return gripAdd; }
            private set { gripAdd = value; }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether [ground detected].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [ground detected]; otherwise, <c>false</c>.
        /// </value>
        public bool GroundDetected { get; set; }

        public float HandlingAdd
        {
            get { return handlAdd; }
            private set { handlAdd = value; }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is falling.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is falling; otherwise, <c>false</c>.
        /// </value>
        public bool IsFalling { get; set; }

        /// <summary>
        ///     Gets a value indicating whether this instance is falling hard.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is falling hard; otherwise, <c>false</c>.
        /// </value>
        public bool IsFallingHard { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is invulnerable.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is invulnerable; otherwise, <c>false</c>.
        /// </value>
        public bool IsInvulnerable { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is shielded.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is shielded; otherwise, <c>false</c>.
        /// </value>
        public bool IsShielded
        {
            // Stored flag read by OnTriggerEnter on both bikes and by OnCollisionEnter.
            get { return isShielded; }

            set
            {
                isShielded = value;
                // BroadcastMessage reaches this object and its children, so HamsterBall on this
                // class switches the shield sphere collider on or off; DontRequireReceiver stops
                // missing handlers from logging errors.
                BroadcastMessage("HamsterBall", isShielded, SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>
        ///     Gets or sets the character target.
        /// </summary>
        /// <value>
        ///     The character target.
        /// </value>
        public IVehicleActionObject CharacterTarget { get; set; }

        /// <summary>
        ///     Gets or sets the character position.
        /// </summary>
        /// <value>
        ///     The character position.
        /// </value>
        public Transform CharacterPosition { get; set; }

        /// <summary>
        /// Read-only view of the 0.1-second window after a bump.
        /// </summary>
        public bool OnBumpCooldown
        {
            get { return onBumpCooldown; }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is oiled.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is oiled; otherwise, <c>false</c>.
        /// </value>
        public bool IsOiled
        {
            get { return isOiled; }
            set { isOiled = value; }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is drafting.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is drafting; otherwise, <c>false</c>.
        /// </value>
        public bool IsDrafting { get; set; }


        /// <summary>
        ///     Gets or sets a value indicating whether [alert missile].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [alert missile]; otherwise, <c>false</c>.
        /// </value>
        public bool AlertMissile
        {
            get { return alertMissile; }
            set { alertMissile = value; }
        }

        /// <summary>
        ///     Gets a value indicating whether this instance is linked.
        ///     The idea of this property is b/c in some cases the Rigidbody is Kinematic so the property which tell us if the
        ///     vehicle is in the ground doesn't work and we active the funcitonality of IsGrounded.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is linked; otherwise, <c>false</c>.
        /// </value>
        public bool IsLinked
        {
            // Set from outside; this class only stores it.
            get { return isLinked; }
            set { isLinked = value; }
        }

        /// <summary>
        ///     Gets a value indicating whether this instance is player.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is player; otherwise, <c>false</c>.
        /// </value>
        public bool IsPlayer { get; set; }

        /// <summary>
        ///     Gets a value indicating whether this instance is racing.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is racing; otherwise, <c>false</c>.
        /// </value>
        public bool IsRacing { get; private set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is succes hit.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is succes hit; otherwise, <c>false</c>.
        /// </value>
        public bool IsSuccesHit { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether [enable turbo].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [enable turbo]; otherwise, <c>false</c>.
        /// </value>
        public bool EnableTurbo { get; set; }

        /// <summary>
        ///     Gets the boosting time.
        /// </summary>
        /// <value>
        ///     The boosting time.
        /// </value>
        public float BoostingTime { get; private set; }

        /// <summary>
        ///     Gets the maximum speed timer.
        /// </summary>
        /// <value>
        ///     The maximum speed timer.
        /// </value>
        public float MaxSpeedTimer { get; private set; }

        /// <summary>
        ///     Gets or sets a value indicating whether [rubber banding front].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [rubber banding front]; otherwise, <c>false</c>.
        /// </value>
        public bool RubberBandingFront { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether [rubber banding back].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [rubber banding back]; otherwise, <c>false</c>.
        /// </value>
        public bool RubberBandingBack { get; set; }

        /// <summary>
        ///     Gets or sets the running distance.
        /// </summary>
        /// <value>
        ///     The running distance.
        /// </value>
        public float RunningDistance { get; set; }

        /// <summary>
        ///     Gets or sets the distance to player.
        /// </summary>
        /// <value>
        ///     The distance to player.
        /// </value>
        public float DistanceToPlayer { get; set; }

        /// <summary>
        ///     Gets a value indicating whether this instance is turbo on.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is turbo on; otherwise, <c>false</c>.
        /// </value>
        public bool IsTurboOn
        {
            // Turbo counts as on while time is left on the timer. In alternate boost mode the
            // player must also have pressed boost (EnableTurbo); for example a timer of 1.2 with
            // EnableTurbo false gives false.
            get
            {
                var turboOn = turboTimer > 0f;

                if (AlternateBoost)
                {
                    turboOn = turboOn && EnableTurbo;
                }

                return turboOn;
            }
        }


        /// <summary>
        ///     Gets a value indicating whether this instance is chilli turbo on.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is chilli turbo on; otherwise, <c>false</c>.
        /// </value>
        public bool IsChilliTurboOn
        {
            // Chilli turbo runs on its own countdown; while it is positive, UpdateChilliTurboTimer
            // keeps EnableTurbo off.
            get { return ChilliTurboTimer > 0f; }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether [is super chill on].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [is super chill on]; otherwise, <c>false</c>.
        /// </value>
        public bool IsSuperChillOn { get; set; }

        /// <summary>
        ///     Gets the layer.
        /// </summary>
        /// <value>
        ///     The layer.
        /// </value>
        public int Layer
        {
            // Unity layer of this game object; OnTriggerEnter requires it to equal Layers.Vehicle.
            get { return MyGameObject.layer; }
        }

        /// <summary>
        /// Fetched once from the parts manager and then cached. A fetched value of 0 or below is
        /// not kept as cached, so each read asks again. MotoParts must be non-null when this is
        /// read.
        /// </summary>
        public float SpeedParameterModifier
        {
            get
            {
                if (speedParameterModifier <= 0f)
                {
                    speedParameterModifier = MotoParts.SpeedParameter.NextParameterValue;
                }

                return speedParameterModifier;
            }
        }

        /// <summary>
        /// Same lazy pattern as SpeedParameterModifier, using the acceleration parameter.
        /// </summary>
        public float AccelerationParameterModifier
        {
            get
            {
                if (accelerationParameterModifier <= 0f)
                {
                    accelerationParameterModifier = MotoParts.AccelerationParameter.NextParameterValue;
                }

                return accelerationParameterModifier;
            }
        }

        /// <summary>
        /// Same lazy pattern, using the handling parameter.
        /// </summary>
        public float HandlingParameterModifier
        {
            get
            {
                if (handlingParameterModifier <= 0f)
                {
                    handlingParameterModifier = MotoParts.HandlingParameter.NextParameterValue;
                }

                return handlingParameterModifier;
            }
        }

        /// <summary>
        /// Same lazy pattern, using the turbo parameter.
        /// </summary>
        public float TurboParameterModifier
        {
            get
            {
                if (turboParameterModifier <= 0f)
                {
                    turboParameterModifier = MotoParts.TurboParameter.NextParameterValue;
                }

                return turboParameterModifier;
            }
        }


        /// <summary>
        ///     Gets the max speed.
        /// </summary>
        /// <value>
        ///     The max speed.
        /// </value>
        public float MaxSpeed
        {
            // Top speed built from the last gear. Example: top gear max 100, parameter 1.1 gives
            // 110; a track cap of 105 gives 105; turbo with BoostSpeedIncreaseAdd 0.1 gives 115.5;
            // drafting adds 5 for 120.5; SpeedModifier 2 gives 122.5. With an empty gear table the
            // base is 50. motoGears must be assigned first.
            get
            {
                float calcMaxSpeed = 0;


                if (motoGears.Length > 0)
                {
                    calcMaxSpeed = motoGears[motoGears.Length - 1].MaxSpeed;

                    // When the parameter is available this replaces the plain gear maximum rather
                    // than multiplying it again.
                    if (MotoParts != null && MotoParts.SpeedParameter != null && SpeedParameterModifier > 0)
                    {
                        calcMaxSpeed = motoGears[motoGears.Length - 1].MaxSpeed * SpeedParameterModifier;
                    }

                    // A SpeedCap of 0 or below means uncapped; otherwise the value is held to the
                    // range 0 to SpeedCap.
                    if (currentTrackCap != null && currentTrackCap.SpeedCap > 0)
                    {
                        calcMaxSpeed = Mathf.Clamp(calcMaxSpeed, 0, currentTrackCap.SpeedCap);
                    }

                    // Turbo is applied after the cap, so boosted speed can exceed the track cap.
                    if (IsTurboOn || IsChilliTurboOn)
                    {
                        calcMaxSpeed *= 1 + BoostSpeedIncreaseAdd;
                    }

                    // Drafting adds a flat 5 after the cap and the turbo scaling.
                    if (IsDrafting)
                    {
                        calcMaxSpeed += 5f;
                    }
                }
                else
                {
                    calcMaxSpeed = 50;
                }

                // The powerup SpeedModifier is added last, including in the 50 fallback case.
                return calcMaxSpeed + SpeedModifier;
            }
        }

        /// <summary>
        /// Speed limit for the current gear, used by Accelerate. It follows the same steps as
        /// MaxSpeed but starts from motoGears[CurrentGear], has no empty-table fallback and adds no
        /// SpeedModifier. Example: gear max 60 * 1.1 = 66, below a MaxSpeed of 122.5, so 66 is
        /// returned.
        /// </summary>
        public float MaxSpeedAcceleration
        {
            get
            {
                var calcMaxSpeed = motoGears[CurrentGear].MaxSpeed;

                if (SpeedParameterModifier > 0)
                {
                    calcMaxSpeed *= SpeedParameterModifier;
                }

                if (currentTrackCap != null && currentTrackCap.SpeedCap > 0)
                {
                    calcMaxSpeed = Mathf.Clamp(calcMaxSpeed, 0, currentTrackCap.SpeedCap);
                }

                if (IsTurboOn || IsChilliTurboOn)
                {
                    calcMaxSpeed *= 1 + BoostSpeedIncreaseAdd;
                }


                if (IsDrafting)
                {
                    calcMaxSpeed += 5f;
                }

                // Never above the whole-bike MaxSpeed, which does include SpeedModifier.
                if (calcMaxSpeed > MaxSpeed)
                {
                    calcMaxSpeed = MaxSpeed;
                }

                return calcMaxSpeed;
            }
        }

        public VehiclePartsManager MotoParts
        {
            get { return motoParts; }
        }

        /// <summary>
        ///     Gets or sets the reference points.
        /// </summary>
        /// <value>
        ///     The reference points.
        /// </value>
        public ActionObjectReferencePoint[] ReferencePoints
        {
            // Replacing the array after Awake does not re-run the pivot and missile point search.
            get { return referencePoints; }
            set { referencePoints = value; }
        }

        public float SpeedAdd
        {
            get { return speedAdd; }
            private set { speedAdd = value; }
        }

        /// <summary>
        ///     The speed modifier from powerups
        /// </summary>
        public float SpeedModifier { get; set; }

        /// <summary>
        /// Sub-action managers assigned from outside; not used elsewhere in this class.
        /// </summary>
        public ISubActionManager SubActionManager { get; set; }
        public ISubActionManager RaceStartPowerupSubActionManager { get; set; }

        /// <summary>
        ///     Gets or sets the turbo timer.
        /// </summary>
        /// <value>
        ///     The turbo timer.
        /// </value>
        public float TurboTimer
        {
            get { return turboTimer; }
            // The setter is the single entry point for turbo changes, so pickups, restarts and
            // draining all pass through it.
            set
            {
                float turboPrev = turboTimer;
                // Only alternate mode clamps to 0..MaxTurboTimer; otherwise the value is stored as
                // given, even above the maximum or below 0. Example in alternate mode: max 3,
                // current 2.5, adding 1 stores 3.
                turboTimer = !AlternateBoost ? value : Mathf.Clamp(value, 0, MaxTurboTimer);
                // The delta is taken after clamping, so the example above reports 0.5, not 1.
                float turboDelta = turboTimer - turboPrev;

                // Only the player's gains are published, so drain ticks and resets raise no
                // VehicleBoostAddedEvent.
                if (IsPlayer && turboDelta > 0)
                {
                    VehicleBoostAddedEvent myEvt = Quavarel.EventAggregator.GetEvent<VehicleBoostAddedEvent>();

                    var e = new BoostAddedArgument();
                    e.BoostTimerChanged = true;
                    e.BoostTimerDelta = turboDelta;

                    myEvt.Publish(e);
                }
            }
        }

        /// <summary>
        /// Gets or sets the picked up coins.
        /// </summary>
        /// <value>
        /// The picked up coins.
        /// </value>
        public int PickedUpCoins
        {
            get { return pickedUpCoins; }
            set { pickedUpCoins = value; }
        }

        /// <summary>
        /// Gets or sets the picked up coin multiplyer.
        /// </summary>
        /// <value>
        /// The picked up coin multiplayer.
        /// </value>
        public float PickedUpCoinMultiplier
        {
            get { return pickedUpCoinMultiplier; }
            set { pickedUpCoinMultiplier = value; }
        }

        /// <summary>
        ///     Gets the turbo timer percentage.
        /// </summary>
        /// <value>
        ///     The turbo timer percentage.
        /// </value>
        public float TurboTimerPercentage
        {
            // Example: 1.5 / 3 = 0.5. Outside alternate mode the timer is not clamped, so the
            // ratio can go above 1.
            get { return TurboTimer / MaxTurboTimer; }
        }

        /// <summary>
        ///     Gets or sets the turbo timer.
        /// </summary>
        /// <value>
        ///     The turbo timer.
        /// </value>
        public float ChilliTurboTimer { get; set; }

        /// <summary>
        ///     Gets the maximum turbo timer.
        /// </summary>
        /// <value>
        ///     The maximum turbo timer.
        /// </value>
        public float MaxTurboTimer
        {
            // 3 seconds scaled by the turbo speed increase; with BoostSpeedIncreaseAdd at 0 it
            // stays at 3.
            get { return MAX_TURBO_TIMER_BASE * (1f + BoostSpeedIncreaseAdd); }
        }

        /// <summary>
        /// Changes how IsTurboOn, the TurboTimer setter, Update's drain condition and
        /// RestoreVehicle treat the timer.
        /// </summary>
        public bool AlternateBoost
        {
            get { return alternateBoost; }
            set { alternateBoost = value; }
        }

        /// <summary>
        ///     Gets the turn speed.
        /// </summary>
        /// <value>
        ///     The turn speed.
        /// </value>
        public float TurnSpeed { get { return HandlingAdd; } }

        /// <summary>
        ///     Gets a value indicating whether [use force].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [use force]; otherwise, <c>false</c>.
        /// </value>
        public bool UseForce
        {
            // Chooses how Accelerate boosts: true pushes the rigidbody through ApplyBoostForce,
            // false raises rear-wheel torque by boostMult.
            get { return useForce; }
            private set { useForce = value; }
        }

        public Collider VehicleCollider
        {
            get { return vehicleCollider; }
        }

        public IVehicleConfig VehicleConfig
        {
            get { return vehicleConfig; }
        }

        protected override string TypeName
        {
            // Reports the interface name rather than the class name to the base behaviour.
            get { return typeof(IVehicleActionObject).Name; }
        }


        /// <summary>
        ///     Gets the driver character.
        /// </summary>
        /// <value>
        ///     The driver character.
        /// </value>
        public Character DriverCharacter
        {
            // Found lazily on the game object of Character's transform and cached once found. It
            // stays null while Character is null, and the pickup handlers and shield toggles
            // dereference it.
            get
            {
                if (driverCharacter == null && Character != null)
                {
                    driverCharacter = Character.MyTransform.gameObject.GetComponent<Character>();
                }

                return driverCharacter;
            }
        }

        /// <summary>
        ///     Gets the track vehicle.
        /// </summary>
        /// <value>
        ///     The track vehicle.
        /// </value>
        public TrackVehicle TrackVehicle
        {
            // Looked up by this object's instance ID and cached once non-null; TrackController
            // must resolve, because it is dereferenced without a check.
            get
            {
                if (trackVehicle == null)
                {
                    trackVehicle = TrackController.GetVehicleByID(GetInstanceID());
                }

                return trackVehicle;
            }
        }

        /// <summary>
        /// The manager is replaced when missing or disposed, and a freshly resolved but disposed
        /// one is also dropped, so callers get either a live manager or null.
        /// </summary>
        protected IAssetBundleManager AssetBundleManager
        {
            get
            {
                if (assetBundleManager == null || assetBundleManager != null && assetBundleManager.IsDisposed)
                {
                    if (Quavarel.CanResolve<IAssetBundleManager>())
                    {
                        assetBundleManager = Quavarel.Resolve<IAssetBundleManager>();
                        // Resolution can hand back an instance that is already disposed; treating
                        // it as null sends part loading down the Resources path.
                        if (assetBundleManager != null && assetBundleManager.IsDisposed)
                        {
                            assetBundleManager = null;
                        }
                    }
                    else
                    {
                        // When the container cannot resolve one, the old reference is cleared, so
                        // a disposed manager is never returned.
                        assetBundleManager = null;
                    }
                }

                return assetBundleManager;
            }
        }


        /// <summary>
        ///     Gets or sets the start boost percent.
        /// </summary>
        /// <value>
        ///     The start boost percent.
        /// </value>
        protected float StartBoostPercent
        {
            // Fraction of MaxSpeed used by the start boost in Accelerate.
            get { return startBoostPercent; }
            set { startBoostPercent = value; }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether [unlimited speed].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [unlimited speed]; otherwise, <c>false</c>.
        /// </value>
        public bool UnlimitedSpeed { get; set; }

        /// <summary>
        ///     Gets the movement delta.
        /// </summary>
        /// <value>
        ///     The movement delta.
        /// </value>
        public Vector3 MovementDelta
        {
            // Displacement written at the end of each enabled Update.
            get { return movementDelta; }
        }

        /// <summary>
        ///     Gets the start position distance offset.
        /// </summary>
        /// <value>
        ///     The start position distance offset.
        /// </value>
        public float StartPositionDistanceOffset
        {
            // Read-only view of the public startPositionDistanceOffset field.
            get { return startPositionDistanceOffset; }
        }

        /// <summary>
        /// Engine lookup key for GetTotalAddsForGears, lowered to the event's CcCap when that cap
        /// is positive and smaller.
        /// </summary>
        public int VehicleCylindersCategory { get; set; }
        /// <summary>
        /// When true, GetTotalAddsForGears skips the engine asset and keeps the gears from
        /// BikeParams.
        /// </summary>
        public bool UseCustomEngineConfig { get; set; }

        /// <summary>
        /// UpdateGutterLanes compares this with the target surface so it publishes only on a
        /// change.
        /// </summary>
        public SurfaceType CurrentSurface
        {
            get { return currentSurface; }
            set { currentSurface = value; }
        }

        /// <summary>
        /// Updated only on frames where ground was detected and at least one wheel was grounded.
        /// </summary>
        public Vector3 LastGroundedPosition { get; set; }

        #endregion

        #region PUBLIC METHODS

        /// <summary>
        ///     Accelerate this instance.
        /// </summary>
        public void Accelerate()
        {
            // No torque or forces change while paused, so wheel torque keeps its last value.
            if (PauseGame.IsGamePaused)
            {
                return;
            }

            // laDx is the speed from which the backward limiting force is applied below; it starts
            // at the current gear's limit and is adjusted by enhancements and rubber banding.
            float laDx = MaxSpeedAcceleration;

            var acceleration = Acceleration;
            float boostForce = BOOSTING_FORCE;

            // Speed enhancement raises both the turbo push and the speed limit.
            if (SpeedEnhacementActive)
            {
                boostForce *= SPEED_ENHANCEMENT_BOOST_MOD;
                laDx *= SPEED_ENHANCEMENT_MAX_SPEED_MOD;
            }

            // AI bikes scale both values by ParamModifier, so it must be set for them; at its
            // default of 0 the turbo push and the limit both become 0.
            if (!IsPlayer)
            {
                boostForce *= ParamModifier;
                laDx *= ParamModifier;
            }

            // FORCE MULTIPLIER:
            float finalTorqueMult = 1f;

            //Check Rubberbanding
            bool isOnline = true;
            // Any touch or key press counts as activity. If none arrives for more than 15 seconds,
            // isOnline turns false and AI bikes receive the idle bonus below.
            if (Input.touchCount > 0 || Input.anyKey)
            {
                lastTouchTime = Time.time;
            }

            if (Time.time > (lastTouchTime + 15))
            {
                isOnline = false;
            }

            // Rubber banding only adjusts AI bikes; the player keeps torque factor 1 and the
            // unadjusted limit.
            if (!IsPlayer)
            {
                //If the player is getting skipped by the character, raise his stats
                var playerOvertake = Mathf.Abs(DistanceToPlayer);
                // Defaults for AI types the switch doesn't list: no change when ahead, +2 when
                // behind and +2 more when far behind.
                float beingOvertakenModifier = 0;
                float rubberBandingBackModifier = 2;
                float beingOvertakenHardModifier = 2;

                // Lower difficulties slow down more when ahead of the player (Easy -10) and catch
                // up less; Rival keeps full speed when ahead and catches up hardest.
                switch (CharacterDefinition.CharacterAIProfile.AIType)
                {
                    case AIType.SuperEasy:
                        beingOvertakenModifier = -15f;
                        rubberBandingBackModifier = 4;
                        beingOvertakenHardModifier = 3f;
                        break;

                    case AIType.Easy:
                        beingOvertakenModifier = -10f;
                        rubberBandingBackModifier = 4;
                        beingOvertakenHardModifier = 3f;
                        break;

                    case AIType.Medium:
                        beingOvertakenModifier = -5f;
                        rubberBandingBackModifier = 5;
                        beingOvertakenHardModifier = 5f;
                        break;

                    case AIType.Rival:
                        beingOvertakenModifier = 0f;
                        rubberBandingBackModifier = 10;
                        beingOvertakenHardModifier = 15f;
                        break;
                }

                // Ahead of the player: the modifier is 0 or negative, lowering the limit so the
                // player can pass.
                if (RubberBandingFront)
                {
                    laDx += beingOvertakenModifier;
                }
                else if (RubberBandingBack)
                {
                    // Behind the player: the limit rises and torque doubles. For Medium the limit
                    // rises by 5.
                    laDx += rubberBandingBackModifier;
                    finalTorqueMult = 2;

                    // More than 60 units behind, the hard bonus is added too and torque goes to
                    // 4x. For Medium that is +5 +5 = +10 with torque factor 4.
                    if (playerOvertake > 60)
                    {
                        laDx += beingOvertakenHardModifier;
                        finalTorqueMult = 4;
                    }
                }

                // With no input for 15 seconds the AI gets another +12 and double torque; a
                // far-behind idle Rival ends at +10 +15 +12 = +37 with factor 8.
                if (!isOnline)
                {
                    laDx += 12;
                    finalTorqueMult *= 2;
                }
            }

            // Turbo or chilli turbo: a boosted drive plus a continuous forward push; otherwise the
            // plain acceleration torque is used.
            if (IsTurboOn || IsChilliTurboOn)
            {
                // Force mode keeps normal torque and instead sends a yaw-only forward impulse
                // through ApplyBoostForce on every call, scaled by forceMultiplier.
                if (UseForce)
                {
                    VehicleConfig.BackWheels[0].motorTorque = acceleration;

                    var boostArgs = new CrossGroundBoostArgument();
                    boostArgs.Force = forceMultiplier;
                    // Using only the y angle keeps the push horizontal when the bike is pitched.
                    boostArgs.ForceVector = Quaternion.Euler(0, MyTransform.eulerAngles.y, 0) * Vector3.forward;

                    ApplyBoostForce(boostArgs);
                }
                else
                {
                    // Torque mode: for example acceleration 200 with boostMult 2 gives 600 before
                    // the mass factor below.
                    VehicleConfig.BackWheels[0].motorTorque = acceleration * (1 + boostMult);
                }

                // The push direction follows the bike's full forward, including pitch, unlike the
                // flattened vector above.
                var boostForceDirection = MyTransform.forward;
                if (IsSuperChillOn)
                {
                    boostForce *= 2;
                }

                // Per-frame force is scaled by frame time; 500 at 0.02 s adds 10 units this frame.
                boostForceDirection *= boostForce * Time.deltaTime;
                // The push is skipped in the air or on one wheel, so jumps and wheelies get no
                // extra thrust.
                if (BothWheelsGrounded)
                {
                    MyRigidbody.AddForce(boostForceDirection);
                }

                // Only the player shakes the camera, and only above quality level 3.
                if (IsPlayer && (QualitySettings.GetQualityLevel() > 3))
                {
                    this.gameCameraShakeArguments.EffectMagnitude = GameCameraShakeEvent.HARD_MAGNITUDE;
                    this.gameCameraShakeArguments.EffectTime = 0.2f;
                    if (cameraShakeEvent != null)
                    {
                        cameraShakeEvent.Publish(this.gameCameraShakeArguments);
                    }
                }
            }
            else
            {
                // Without turbo the rear wheel gets exactly the Acceleration value before scaling.
                VehicleConfig.BackWheels[0].motorTorque = acceleration;
            }

            // The public field becomes mass times the local factor; for example mass 150 and
            // factor 2 give 300. The final rear torque is therefore acceleration * mass * factor,
            // times any SROptions multiplier.
            this.finalTorqueMult = MyRigidbody.mass * finalTorqueMult;

            if (SROptions.Current != null)
            {
                this.finalTorqueMult *= SROptions.Current.TorqueMultiplier;
            }

            VehicleConfig.BackWheels[0].motorTorque *= this.finalTorqueMult;

            // The start boost is consumed only once the rigidbody is no longer kinematic, so calls
            // made while it is still kinematic leave the flag set for a later call.
            if (applyStartBoost)
            {
                var start = MaxSpeed * StartBoostPercent;
                if (!MyRigidbody.isKinematic)
                {
                    applyStartBoost = false;
                    if (CurrentSpeed < start)
                    {
                        CurrentSpeed = start;
                    }
                }
            }

            // Soft limiter: instead of clamping velocity, a backward force is added each frame
            // while speed is at or above laDx.
            var backDir = -MyTransform.forward;
            float slf = SPEED_LIMIT_FORCE;
            if (SROptions.Current != null)
            {
                slf = SROptions.Current.SpeedLimitForce;
            }

            // With the default 500 at 0.02 s this is a push of 10 units opposite the bike's
            // forward.
            backDir *= slf * Time.deltaTime;

            // Needs at least one wheel on the ground, so airborne bikes are not slowed by the
            // limiter.
            if (BackWheelGrounded || FrontWheelGrounded)
            {
                if (RealCurrentSpeed >= laDx)
                {
                    MyRigidbody.AddForce(backDir);
                }
            }

            // Editor-only graphs for the player bike.
            if (IsPlayer && Application.isEditor)
            {
                DebugGraph.Log("Distance to ground", DistanceToGround);
                DebugGraph.Log("angular drag", MyRigidbody.angularDrag);
            }
        }

        /// <summary>
        ///     Enables the boost.
        /// </summary>
        public void EnableBoost()
        {
            // Does nothing while boost is already enabled, so repeated presses fire only once per
            // activation.
            if (!EnableTurbo)
            {
                // Manual boost is refused during chilli turbo unless SROptions.Current enables the
                // turbo cheat.
                if (!IsChilliTurboOn || (SROptions.Current != null && SROptions.Current.EnableTurboCheat))
                    // Don't allow manual boosting during chilli mode... unless you're a cheater.
                {
                    EnableTurbo = true;

                    if (IsTurboOn)
                    {
                        // In alternate mode IsTurboOn is now true only if time is left on the
                        // timer, so an empty timer turns EnableTurbo on without this burst or the
                        // events.
                        ActionProcessor.ActionObjectEventAggregator.GetEvent<ManualBoostUsedEvent>().Publish();
                        Quavarel.EventAggregator.GetEvent<ManualBoostUsedEvent>().Publish();

                        // Manual boost impulse of 25; ApplyBoostForce multiplies it by its base of
                        // 25, giving 625 at normal speeds.
                        CrossGroundBoostArgument e = new CrossGroundBoostArgument();
                        e.Force = 25f;
                        e.ForceVector = Quaternion.Euler(0, this.MyTransform.eulerAngles.y, 0) * Vector3.forward;
                        e.IsManualBoost = true;
                        ActionProcessor.ActionObjectEventAggregator.GetEvent<CrossGroundBoostEvent>().Publish(e);
                    }
                }
            }
        }


        /// <summary>
        /// caps must be non-null. A cap of 0 clamps the value to 0. Example: handling total 12 with
        /// a cap of 10 gives 10. GetTotalAdds, which runs when parts finish loading, writes
        /// uncapped handling and grip, so the caps only hold if this runs after that.
        /// </summary>
        public void CalculateCaps(TrackParametersCap caps)
        {
            this.currentTrackCap = caps;

            HandlingAdd = Mathf.Clamp(MotoParts.TotalHandlingAdd, 0, currentTrackCap.HandlingCap);
            GripAdd = Mathf.Clamp(MotoParts.TotalGripAdd, 0, currentTrackCap.GripCap);
            // SpeedModifier is clamped in place, so a negative powerup modifier becomes 0.
            SpeedModifier = Mathf.Clamp(SpeedModifier, 0, currentTrackCap.SpeedModifierCap);
        }

        /// <summary>
        ///     Deaccelerate this instance.
        /// </summary>
        public void Deaccelerate()
        {
            // Brakes both wheels with a quarter of Acceleration, e.g. 200 gives 50, and removes
            // drive torque from both.
            this.ApplyBrake(this.Acceleration / 4);
            VehicleConfig.BackWheels[0].motorTorque = 0f;
            VehicleConfig.FrontWheels[0].motorTorque = 0f;
        }

        /// <summary>
        /// Only the first wheel collider of each axle receives the brake torque.
        /// </summary>
        public void ApplyBrake(float brakeTorque)
        {
            VehicleConfig.BackWheels[0].brakeTorque = brakeTorque;
            VehicleConfig.FrontWheels[0].brakeTorque = brakeTorque;
        }

        /// <summary>
        /// Registers each part with the parts manager, then loads its prefab or prefabs. A shared
        /// counter tracks outstanding loads; when it reaches 0, GetTotalAdds refreshes stats and
        /// gears and actionResult runs once. With a null or empty array no load starts, so neither
        /// runs.
        /// </summary>
        public void LoadVehiclePartsAsync(VehiclePart[] parts, bool useSpecialShader, Action actionResult)
        {
            if (parts != null)
            {
                // One pending load per part to begin with; part sets raise the count below before
                // starting their loads.
                int sumControlParts = parts.Length;

                for (int i = 0; i < parts.Length; i++)
                {
                    // Adding the part before its prefab loads lets the totals include it even if
                    // the visual load fails.
                    this.MotoParts.AddPart(parts[i]);

                    var partSet = parts[i] as IVehiclePartSet;
                    string partPrefabAbsolutePath = parts[i].PartPrefabAbsolutePath;

                    if (Application.isPlaying && this.AssetBundleManager != null)
                    {
                        if (!AssetBundleManager.UseBuildResources)
                        {
                            partPrefabAbsolutePath = parts[i].PartBundleAbsolutePath;
                            if ((string.IsNullOrEmpty(partPrefabAbsolutePath) &&
                                 !string.IsNullOrEmpty(parts[i].PartPrefabAbsolutePath)) ||
                                partPrefabAbsolutePath.IsNullOrEqualTo("bundle://"))
                            {
                                partPrefabAbsolutePath = parts[i].PartPrefabAbsolutePath;
                            }
                        }
                    }

                    // A single part uses its own reference point name and the path chosen above.
                    if (partSet == null)
                    {
                        this.AddPartFromReferenceAndPath(
                            parts[i].PartReferencePointName,
                            partPrefabAbsolutePath,
                            useSpecialShader,
                            () =>
                            {
                                // Failed loads also call back from AddPartFromReferenceAndPath, so
                                // the count still reaches 0 when parts are missing.
                                sumControlParts--;
                                if (sumControlParts == 0)
                                {
                                    this.GetTotalAdds();
                                    if (actionResult != null)
                                    {
                                        actionResult();
                                    }
                                }
                            });
                    }
                    else
                    {
                        // The set was already counted once, so only the extra paths are added: a
                        // set of 4 paths adds 3.
                        if (partSet.PartsPrefabsAbsolutePaths.Length > 1)
                        {
                            sumControlParts += partSet.PartsPrefabsAbsolutePaths.Length - 1;
                        }

                        // Set members use their own paths directly, without the bundle path
                        // selection above.
                        for (int j = 0; j < partSet.PartsPrefabsAbsolutePaths.Length; j++)
                        {
                            this.AddPartFromReferenceAndPath(
                                partSet.PartsReferencePointNames[j],
                                partSet.PartsPrefabsAbsolutePaths[j],
                                useSpecialShader,
                                () =>
                                {
                                    sumControlParts--;
                                    if (sumControlParts == 0)
                                    {
                                        this.GetTotalAdds();
                                        if (actionResult != null)
                                        {
                                            actionResult();
                                        }
                                    }
                                });
                        }

                    }
                }
            }

            // Enhancement props are created only for the player; AI bikes leave both controllers
            // null, so their toggles do nothing.
            if (this.IsPlayer)
            {
                if (this.shieldEnhancementProp != null)
                {
                    this.shieldEnhancementProp.Init(true);
                    this.shieldEnhancement = this.shieldEnhancementProp.PropInstance.GetComponentInChildren<ShieldEnhancementController>();
                    if (this.shieldEnhancement != null)
                    {
                        this.shieldEnhancement.Init();
                    }
                }

                if (this.speedEnhancementProp != null)
                {
                    this.speedEnhancementProp.Init(true);
                    this.speedEnhancement = this.speedEnhancementProp.PropInstance.GetComponentInChildren<SpeedEnhancementController>();
                    if (this.speedEnhancement != null)
                    {
                        this.speedEnhancement.Init();
                    }
                }
            }

            // The cast uses Unity's object check, so a missing or destroyed prefab skips the
            // damage effects.
            if ((bool)this.motoDamageEffects.propPrefab)
            {
                this.motoDamageEffects.Init(true);
                // The controller is searched only when the prop actually produced an instance.
                if (this.motoDamageEffects.PropInstance)
                {
                    this.motoDamageFX = this.motoDamageEffects.PropInstance.GetComponentInChildren<MotorcycleDamageFXController>();
                }
            }
        }

        public void ResetVehicle()
        {
        }

        /// <summary>
        /// Puts the bike back in a drivable state after a crash: no brake or drive torque, no speed
        /// modifier or damage, zero velocity, upright local rotation and an enabled collider. It
        /// then announces the restore and clears rubber banding.
        /// </summary>
        public void RestoreVehicle()
        {
            Quavarel.Log(String.Format("Vehicle reset ID: {0}", GetInstanceID()));

            VehicleConfig.BackWheels[0].brakeTorque = 0f;
            VehicleConfig.FrontWheels[0].brakeTorque = 0f;

            VehicleConfig.BackWheels[0].motorTorque = 0f;
            VehicleConfig.FrontWheels[0].motorTorque = 0f;

            SpeedModifier = 0f;
            BumpWeakness = 0f;

            MyRigidbody.isKinematic = false;
            MyRigidbody.velocity = Vector3.zero;

            IsFalling = false;
            EnableTurbo = false;

            // In alternate mode the stored turbo survives a restore; in the default mode it is
            // emptied.
            if (!AlternateBoost)
            {
                TurboTimer = 0f;
            }

            // Re-arms the start boost so Accelerate brings the bike back up to StartBoostPercent
            // of MaxSpeed.
            if (IsRacing)
            {
                applyStartBoost = true;
            }

            // Only local rotation is reset; position is left to the caller.
            MyTransform.localRotation = Quaternion.identity;

            if (vehicleCollider != null)
            {
                vehicleCollider.enabled = true;
            }

            // The local event always fires; the global copy only for the player.
            ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent>().Publish(IsRacing);
            if (IsPlayer)
            {
                Quavarel.EventAggregator.GetEvent<VehicleRestoreCrashEvent>().Publish(IsRacing);
            }

            RubberBandingBack = false;
            RubberBandingFront = false;
        }


        /// <summary>
        ///     Adds the respawn force.
        /// </summary>
        /// <param name="time">The time.</param>
        public void AddRespawnForce(float time)
        {
            // Invoke calls AddRespawnForceDelayed by name after the delay, and that method adds an
            // instant 25-unit forward velocity change.
            Invoke("AddRespawnForceDelayed", time);
        }

        /// <summary>
        ///     Awake is called when the script instance is being loaded.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // Seeds the flattened direction so it is valid before the first CalculateCurrentSpeed.
            flattenedMovementDirection = MyTransform.forward;
            vehicleCollider = GetComponent<Collider>();

            //Divide the outter array between reference points
            foreach (ActionObjectReferencePoint aorp in ReferencePoints)
            {
                // The first "PivotPoint" wins. Its parent becomes the mesh that Wheelie rotates,
                // and a point without a parent leaves motoMesh null.
                if (string.Compare(aorp.Id, "PivotPoint") == 0)
                {
                    motoMesh = aorp.PointTransform.parent;
                    pivotPointTrans = aorp.PointTransform;
                    break;
                }
            }

            // Runs after the pivot search so the missile point can be parented under the pivot.
            // Every matching entry is processed, so the last "MissilePosition" is the one kept.
            foreach (ActionObjectReferencePoint aorp in ReferencePoints)
            {
                if (string.Compare(aorp.Id, "MissilePosition") == 0)
                {
                    missilePositionTrans = aorp.PointTransform;

                    if (pivotPointTrans != null)
                    {
                        missilePositionTrans.SetParent(pivotPointTrans);
                    }
                }
            }

            // Created here before Start subscribes to its aggregator; FixedUpdate, Update and
            // every handler rely on it.
            ActionProcessor = new ActionProcessingEntityBase(this);

            if (ActionProcessor == null)
            {
                Quavarel.Log("[DebugCheck]Motorcycle.Awake(): ActionProcessor is null.");
            }
            else if (ActionProcessor.ActionObject == null)
            {
                Quavarel.Log("[DebugCheck]Motorcycle.Awake(): ActionProcessor is not null, but ActionProcessor.ActionObject is null.");
            }
            else
            {
                Quavarel.Log("[DebugCheck]Motorcycle.Awake(): ActionProcessor is not null.");
            }

            // Captured before the config offset so ApplyCenterOfMass always starts from the
            // rigidbody's own centre. The offset goes into the serialized field only, not into the
            // rigidbody.
            this.centerOfMassOriginal = MyRigidbody.centerOfMass;
            this.CenterOfMass += this.VehicleConfig.CenterOfMassOffset;

            // Gives the vehicle config the race-only object.
            this.VehicleConfig.RaceObject = this.raceParts;
        }

        protected void FixedUpdate()
        {
            // Actions run their physics step first, then the centre of mass is chosen from the
            // latest ground distance.
            ActionProcessor.FixedUpdate();
            ApplyCenterOfMass();
        }

        protected override void OnDestroy()
        {
            // Teardown runs only once; after disposal only the level cache is cleared and the base
            // runs.
            if (!IsDisposed)
            {
                IsRacing = false;
                assetBundleManager = null;
                Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(OnRaceStart);
                Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(OnRaceRestart);

                if (ActionProcessor != null)
                {
                    ActionProcessor.ActionObjectEventAggregator.GetEvent<CrossGroundBoostEvent>()
                        .Unsubscribe(ApplyBoostForce);
                    ActionProcessor.ActionObjectEventAggregator.GetEvent<LaneSwitchEvent>().Unsubscribe(LaneChanged);

                    ActionProcessor.ActionObjectEventAggregator.GetEvent<CoinPickupEvent>().Unsubscribe(OnCoinPickup);
                    ActionProcessor.ActionObjectEventAggregator.GetEvent<SurpriseBoxPickedEvent>()
                        .Unsubscribe(OnSurpriseBoxPickup);
                    ActionProcessor.ActionObjectEventAggregator.GetEvent<BoostPickupEvent>()
                        .Unsubscribe(OnBoostPickedUp);
                    ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleCrashedEvent>().Unsubscribe(OnMotoCrashed);

                    // Disposing after unsubscribing means the processor's aggregator no longer
                    // calls into this destroyed object.
                    ActionProcessor.Dispose();
                }

                if (partMaterialCache != null)
                {
                    // The shared material belongs to this bike, so it is destroyed here.
                    Destroy(partMaterialCache);
                }
            }

            this.levelCache = null;
            base.OnDestroy();
        }

        protected override void Start()
        {
            // Subscriptions depend on the ActionProcessor made in Awake, which is why they happen
            // in Start.
            base.Start();

            ActionProcessor.ActionObjectEventAggregator.GetEvent<CrossGroundBoostEvent>().Subscribe(ApplyBoostForce);
            ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleBumpedEvent>().Subscribe(VehicleBumped);
            ActionProcessor.ActionObjectEventAggregator.GetEvent<LaneSwitchEvent>().Subscribe(LaneChanged);

            ActionProcessor.ActionObjectEventAggregator.GetEvent<CoinPickupEvent>().Subscribe(OnCoinPickup);
            ActionProcessor.ActionObjectEventAggregator.GetEvent<SurpriseBoxPickedEvent>()
                .Subscribe(OnSurpriseBoxPickup);
            ActionProcessor.ActionObjectEventAggregator.GetEvent<BoostPickupEvent>().Subscribe(OnBoostPickedUp);

            ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleCrashedEvent>().Subscribe(OnMotoCrashed);

            // Cached once so Accelerate does not look the event up every frame.
            this.cameraShakeEvent =
                Quavarel.EventAggregator.GetEvent<GameCameraShakeEvent>();

            Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Subscribe(OnRaceStart);
            Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(OnRaceRestart);

            // Cached along with one reusable argument object for UpdateGutterLanes.
            switchSurfaceEvent =
                ActionProcessor.ActionObjectEventAggregator.GetEvent<SwitchSurface>();

            switchSurfaceEventArgs = new SwitchSurfaceArguments();

            // Hand handle objects start hidden.
            if (this.MotoIKtargets.leftHandHandle != null)
            {
                this.MotoIKtargets.leftHandHandle.gameObject.SetActive(false);
            }

            if (this.MotoIKtargets.rightHandHandle != null)
            {
                this.MotoIKtargets.rightHandHandle.gameObject.SetActive(false);
            }

            // Null when no "CharacterPosition" reference point exists, which turns off the smooth
            // rotation block in Update.
            this.CharacterPosition = GetReferencePointTransform("CharacterPosition");

            // The player, or any bike with no track controller, gets continuous collision
            // detection against fast hits; AI bikes use cheaper discrete detection.
            if (IsPlayer || TrackController == null)
            {
                MyRigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
            }
            else
            {
                MyRigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
            }

            // Lowers the rigidbody's centre by 0.1 once. ApplyCenterOfMass, run from FixedUpdate,
            // assigns the centre again from centerOfMassOriginal on every physics step.
            this.bikeCenterOfMass = this.MyRigidbody.centerOfMass;
            this.bikeCenterOfMass.y -= 0.1f;
            this.MyRigidbody.centerOfMass = this.bikeCenterOfMass;
        }

        protected void Update()
        {
            // Drag is forced to 0 every frame, so speed is shaped only by torque, brakes and the
            // explicit forces in this class.
            MyRigidbody.drag = 0;

            if (EnableBikeUpdate)
            {
                // Turns the rider's anchor: towards CharacterTarget, or backwards when the target
                // is this bike, and otherwise eases back to straight until a one-second grace
                // period after the last target.
                if (CharacterPosition != null)
                {
                    if (SmoothRotation)
                    {
                        if (CharacterTarget != null)
                        {
                            if (this == CharacterTarget)
                            {
                                // A point one unit behind at the same height gives a level look
                                // direction facing backwards.
                                var backDir = MyTransform.position + MyTransform.forward * -1f;
                                backDir.y = MyTransform.position.y;
                                var lookRot = Quaternion.LookRotation(backDir - MyTransform.position);

                                // Turning back to face itself uses rate 9; turning towards another
                                // target uses 6.
                                CharacterPosition.rotation =
                                    Quaternion.Slerp(CharacterPosition.rotation, lookRot, Time.deltaTime * 9f);
                                smoothRotationTime = Time.time + 1f;
                            }
                            else
                            {
                                // The target is flattened to this bike's height so the rider only
                                // turns on the horizontal plane.
                                var targetPosition = CharacterTarget.MyTransform.position;
                                targetPosition.y = MyTransform.position.y;
                                var lookRot = Quaternion.LookRotation(targetPosition - MyTransform.position);

                                CharacterPosition.rotation =
                                    Quaternion.Slerp(CharacterPosition.rotation, lookRot, Time.deltaTime * 6f);
                                smoothRotationTime = Time.time + 1f;
                            }
                        }
                        else
                        {
                            // With no target the anchor eases back to its straight local rotation,
                            // and SmoothRotation switches off once the deadline has passed.
                            CharacterPosition.localRotation = Quaternion.Slerp(CharacterPosition.localRotation,
                                Quaternion.identity, Time.deltaTime * 6f);
                            if (Time.time > smoothRotationTime)
                            {
                                SmoothRotation = false;
                            }
                        }
                    }
                }

                // Missile aim follows the pivot. During a wheelie near the ground the pivot's
                // pitch is dropped so missiles stay level.
                if (missilePositionTrans != null && pivotPointTrans != null)
                {
                    if (IsDoingWheelie && DistanceToGround < 2)
                    {
                        // The interpolation factor is Time.time * 0.1, which reaches 1 after 10
                        // seconds of game time; Slerp clamps it, so from then on the target
                        // rotation is applied directly.
                        missilePositionTrans.rotation = Quaternion.Slerp(missilePositionTrans.rotation,
                            Quaternion.Euler(0, pivotPointTrans.rotation.eulerAngles.y,
                                pivotPointTrans.rotation.eulerAngles.z), Time.time * 0.1f);
                    }
                    else
                    {
                        missilePositionTrans.rotation = Quaternion.Slerp(missilePositionTrans.rotation,
                            pivotPointTrans.rotation, Time.time * 0.1f);
                    }
                }

                // Speed is refreshed before the MaxSpeed comparison and before the action
                // processor reads it below.
                CalculateFlattenedMovementDirection();
                CalculateCurrentSpeed();

                // Counts the time spent at or above top speed; race restart resets it.
                if (CurrentSpeed >= MaxSpeed)
                {
                    MaxSpeedTimer += Time.deltaTime;
                }
            }

            // Actions run between the two bike blocks, so they see this frame's speed and
            // direction, and the wheelie, timers and ground tracking run after them.
            if (EnableBikeActionsUpdate)
            {
                ActionProcessor.Update();
            }

            if (EnableBikeUpdate)
            {
                Wheelie();

                // && binds tighter than ||. Default mode drains unless chilli turbo is running;
                // alternate mode drains only while the player has boost enabled.
                if (!AlternateBoost && !IsChilliTurboOn || AlternateBoost && EnableTurbo)
                {
                    UpdateTurboTimer();
                }

                // The chilli countdown runs every enabled frame, whatever the boost mode.
                UpdateChilliTurboTimer();

                if (DriverCharacter != null)
                {
                    // IK targets are copied every frame so the rider's hands follow this bike.
                    DriverCharacter.IkTargets = MotoIKtargets;
                }

                // Delta uses the previous Update's position; frames with EnableBikeUpdate off are
                // skipped, so the next delta covers them too.
                movementDelta = MyTransform.position - prevPosition;
                prevPosition = MyTransform.position;

                if (GroundDetected)
                {
                    if (FrontWheelGrounded || BackWheelGrounded)
                    {
                        LastGroundedPosition = MyTransform.position;
                    }
                }
                else
                {
                    // While racing and non-kinematic with no ground detected, a bike that is not
                    // on both wheels, is moving down and is under 10 units from the ground is
                    // crashed against the wall.
                    if (this.IsRacing && !MyRigidbody.isKinematic)
                    {
                        if (!FrontWheelGrounded || !BackWheelGrounded)
                        {
                            if (MyRigidbody.velocity.y < 0 && DistanceToGround < 10)
                            {
                                CrashTrigger.SendCrashMessage(this, null, CrashResponsible.Wall, null);
                            }
                        }
                    }
                }

                // Ends the bump cooldown once more than BUMP_COOLDOWN (0.1 s) has passed since
                // VehicleBumped.
                if (onBumpCooldown)
                {
                    if ((Time.time - lastBumpTime) > BUMP_COOLDOWN)
                    {
                        onBumpCooldown = false;
                    }
                }
            }

            // Damage effects update every frame, even when EnableBikeUpdate is off.
            if (this.motoDamageFX != null)
            {
                this.motoDamageFX.UpdateDamageEffect(BumpWeakness);
            }
        }

        /// <summary>
        /// Puts the bike on mud while its lane offset sits on a gutter edge, and otherwise on the
        /// track controller's surface. SwitchSurface is published only when the surface changes,
        /// using the shared argument object.
        /// </summary>
        private void UpdateGutterLanes()
        {
            if (CurrentLane != null)
            {
                if (IsOnGutterLaneLeft || IsOnGutterLaneRight)
                {
                    if (CurrentSurface != SurfaceType.Mud)
                    {
                        switchSurfaceEventArgs.Surface = SurfaceType.Mud;
                        switchSurfaceEvent.Publish(switchSurfaceEventArgs);
                    }

                    CurrentSurface = SurfaceType.Mud;
                }
                else
                {
                    if (CurrentSurface != TrackController.CurrentSurface)
                    {
                        switchSurfaceEventArgs.Surface = TrackController.CurrentSurface;
                        switchSurfaceEvent.Publish(switchSurfaceEventArgs);
                    }

                    CurrentSurface = TrackController.CurrentSurface;
                }
            }
        }

        protected void AddRespawnForceDelayed()
        {
            // VelocityChange ignores mass, so every bike gains the same 25 units of forward speed
            // at once.
            MyRigidbody.AddForce(MyTransform.forward * 25, ForceMode.VelocityChange);
        }

        /// <summary>
        ///     Calculates the flattened movement direction.
        /// </summary>
        private void CalculateFlattenedMovementDirection()
        {
        }

        /// <summary>
        ///     Calculates the current speed.
        /// </summary>
        private void CalculateCurrentSpeed()
        {
            // calculate the flat direction
            Vector3 rot = UtilityFunctions.GetPitchYawRollDeg(MyTransform.rotation);
            // Keeps only the yaw angle, so pitch and roll do not shorten the forward direction on
            // slopes or wheelies.
            Quaternion onlyY = Quaternion.AngleAxis(rot.y, Vector3.up);
            flattenedMovementDirection = onlyY * Vector3.forward;

            // Vertical motion is dropped before projecting, so falling does not count as speed.
            Vector3 velocity = MyRigidbody.velocity;
            velocity.y = 0f;
            // Rotating the flat velocity into the heading's frame makes z the forward speed.
            // Example: heading 90 degrees and velocity (10, -3, 2) give local (-2, 0, 10), so
            // speed is 10.
            Quaternion flattenedMovementDirectionInverse = Quaternion.Inverse(onlyY);
            Vector3 localVelocity = flattenedMovementDirectionInverse * velocity;
            currentSpeed = localVelocity.z;
        }

        /// <summary>
        /// Loads one prefab under a named reference point and files it in the vehicle config,
        /// either as a renderable part or under the first effect interface it implements.
        /// actionResult is called on every path so LoadVehiclePartsAsync's counter can finish,
        /// except when this bike is disposed by the time the load completes.
        /// </summary>
        private void AddPartFromReferenceAndPath(string partReferencePointName, string partPrefabAbsolutePath,
            bool useSpecialShader,
            Action actionResult)
        {
            Transform partPoint = null;
            VehiclePartCache partCache = null;
            IVehiclePartAccelerationEffect vehicleAccelerationeffect = null;
            IVehiclePartEffectBoost vehicleBoostEffect = null;
            IVehicleChilliEffect vehicleChilliEffect = null;
            IVehicleSuperChilliEffect vehicleSuperChilliEffect = null;
            IVehiclePickupEffect pickuptEffect = null;
            IVehiclePartLandingEffect landingEffect = null;
            IVehiclePartJumpEffect jumpEffect = null;
            IVehiclePartCrashEffect crashEffect = null;
            VehicleSoundController soundEffect = null;
            IVehicleEngineSoundEffect engineSound = null;
            IVehiclePartOvertakeEffect overtakeEffect = null;
            IVehiclePartChangeLaneEffect changeLaneEffect = null;
            IVehiclePartTurningEffect turningEffect = null;
            IVehiclePartOilEffect oilEffects = null;

            // A missing name or path still calls back, so the part counts as finished without a
            // mesh.
            if (string.IsNullOrEmpty(partReferencePointName) || string.IsNullOrEmpty(partPrefabAbsolutePath))
            {
                if (Application.isPlaying)
                {
                    Quavarel.LogWarning("Part added without mesh");
                }

                if (actionResult != null)
                {
                    actionResult();
                }

                return;
            }

            // Extension lookup on the reference point array; null when no point has that name.
            partPoint = ReferencePoints.GetTransform(partReferencePointName);

            if (partPoint == null)
            {
                if (Application.isPlaying)
                {
                    Quavarel.LogError(String.Format("Reference point with name {0} not found", partReferencePointName));
                }

                if (actionResult != null)
                {
                    actionResult();
                }

                return;
            }

            // The bundle manager receives partPoint and does the instantiation itself; this branch
            // does not reparent or reposition the result.
            if (Application.isPlaying && this.AssetBundleManager != null)
            {
                AssetBundleManager.LoadFromResourcePathAsync(partPrefabAbsolutePath.GetResourcesRelativePath(),
                    partPoint, null,
                    (partPrefab, data) =>
                    {
                        if (partPrefab != null)
                        {
                            GameObject partPrefabInstance = (GameObject)partPrefab;
                            // A load that finishes after disposal is hidden and not registered.
                            if (IsDisposed)
                            {
                                partPrefabInstance.SetActive(false);
                            }
                            else
                            {
                                partCache = partPrefabInstance.GetComponent<VehiclePartCache>();

                                //Required component VehiclePartCache
                                if (partCache != null)
                                {
                                    // Only the first part with a renderer sets the shared material
                                    // and gets its shader chosen; later parts just receive that
                                    // material.
                                    if (partMaterialCache == null && partCache.HasRenderer)
                                    {
                                        partMaterialCache = partCache.MaterialCache;
                                        if (useSpecialShader)
                                        {
                                            partCache.UseSpecialShader();
                                        }
                                        else
                                        {
                                            partCache.ReloadShader();
                                        }
                                    }

                                    // Every part, including the first, is given the shared
                                    // material so all parts match.
                                    if (partMaterialCache != null)
                                    {
                                        partCache.UpdateCacheMaterial(partMaterialCache);
                                    }

                                    // A part with VehiclePartCache is treated purely as a part;
                                    // none of the effect interfaces below are checked for it.
                                    VehicleConfig.VehicleParts.Add(partCache);
                                }
                                else
                                {
                                    // Effects are checked in a fixed order (acceleration, boost,
                                    // chilli, super chilli, pickup, jump, landing, crash, sound
                                    // controller, engine sound, overtake, lane change, turning,
                                    // oil). A component implementing several interfaces is added
                                    // only to the first matching list.
                                    vehicleAccelerationeffect =
                                        partPrefabInstance.GetComponent(typeof(IVehiclePartAccelerationEffect)) as
                                            IVehiclePartAccelerationEffect;
                                    if (vehicleAccelerationeffect != null)
                                    {
                                        VehicleConfig.VehicleAccelerationEffects.Add(vehicleAccelerationeffect);
                                    }
                                    else
                                    {
                                        vehicleBoostEffect =
                                            partPrefabInstance.GetComponent(typeof(IVehiclePartEffectBoost)) as
                                                IVehiclePartEffectBoost;
                                        if (vehicleBoostEffect != null)
                                        {
                                            VehicleConfig.VehicleBoostEffects.Add(vehicleBoostEffect);
                                        }
                                        else
                                        {
                                            vehicleChilliEffect =
                                                partPrefabInstance.GetComponent(typeof(IVehicleChilliEffect)) as
                                                    IVehicleChilliEffect;
                                            if (vehicleChilliEffect != null)
                                            {
                                                VehicleConfig.VehicleChilliEffects.Add(vehicleChilliEffect);
                                            }
                                            else
                                            {
                                                vehicleSuperChilliEffect =
                                                    partPrefabInstance.GetComponent(typeof(IVehicleSuperChilliEffect))
                                                        as IVehicleSuperChilliEffect;
                                                if (vehicleSuperChilliEffect != null)
                                                {
                                                    VehicleConfig.VehicleSuperChilliEffects.Add(vehicleSuperChilliEffect);
                                                }
                                                else
                                                {
                                                    pickuptEffect =
                                                        partPrefabInstance.GetComponent(typeof(IVehiclePickupEffect)) as
                                                            IVehiclePickupEffect;
                                                    if (pickuptEffect != null)
                                                    {
                                                        VehicleConfig.VehiclePickupEffects.Add(pickuptEffect);
                                                    }
                                                    else
                                                    {
                                                        jumpEffect =
                                                            partPrefabInstance.GetComponent(
                                                                    typeof(IVehiclePartJumpEffect)) as
                                                                IVehiclePartJumpEffect;
                                                        if (jumpEffect != null)
                                                        {
                                                            VehicleConfig.VehicleJumpEffects.Add(jumpEffect);
                                                        }
                                                        else
                                                        {
                                                            landingEffect =
                                                                partPrefabInstance.GetComponent(
                                                                        typeof(IVehiclePartLandingEffect)) as
                                                                    IVehiclePartLandingEffect;
                                                            if (landingEffect != null)
                                                            {
                                                                VehicleConfig.VehicleLandingEffects.Add(landingEffect);
                                                            }
                                                            else
                                                            {
                                                                crashEffect =
                                                                    partPrefabInstance.GetComponent(
                                                                            typeof(IVehiclePartCrashEffect)) as
                                                                        IVehiclePartCrashEffect;
                                                                if (crashEffect != null)
                                                                {
                                                                    VehicleConfig.VehicleCrashEffects.Add(crashEffect);
                                                                }
                                                                else
                                                                {
                                                                    soundEffect =
                                                                        partPrefabInstance.GetComponent(
                                                                                typeof(VehicleSoundController)) as
                                                                            VehicleSoundController;
                                                                    if (soundEffect != null)
                                                                    {
                                                                        VehicleConfig.VehicleSounds.Add(soundEffect);
                                                                    }
                                                                    else
                                                                    {
                                                                        engineSound =
                                                                            partPrefabInstance.GetComponent(
                                                                                typeof(IVehicleEngineSoundEffect)) as
                                                                                IVehicleEngineSoundEffect;
                                                                        if (engineSound != null)
                                                                        {
                                                                            VehicleConfig.VehicleEngineSounds
                                                                                .Add(engineSound);
                                                                        }
                                                                        else
                                                                        {
                                                                            overtakeEffect =
                                                                                partPrefabInstance.GetComponent(
                                                                                        typeof(
                                                                                            IVehiclePartOvertakeEffect)) as
                                                                                    IVehiclePartOvertakeEffect;
                                                                            if (overtakeEffect != null)
                                                                            {
                                                                                VehicleConfig.VehicleOvertakeEffects.Add(
                                                                                    overtakeEffect);
                                                                            }
                                                                            else
                                                                            {
                                                                                changeLaneEffect =
                                                                                    partPrefabInstance.GetComponent(
                                                                                            typeof(
                                                                                                IVehiclePartChangeLaneEffect)) as
                                                                                        IVehiclePartChangeLaneEffect;
                                                                                if (changeLaneEffect != null)
                                                                                {
                                                                                    VehicleConfig.VehicleChangeLaneEffects
                                                                                        .Add(changeLaneEffect);
                                                                                }
                                                                                else
                                                                                {
                                                                                    turningEffect =
                                                                                        partPrefabInstance.GetComponent(
                                                                                                typeof(
                                                                                                    IVehiclePartTurningEffect)) as
                                                                                            IVehiclePartTurningEffect;
                                                                                    if (turningEffect != null)
                                                                                    {
                                                                                        VehicleConfig.VehicleTurningEffects
                                                                                            .Add(turningEffect);
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        oilEffects = partPrefabInstance.GetComponent(typeof(IVehiclePartOilEffect)) as IVehiclePartOilEffect;

                                                                                        if (oilEffects != null)
                                                                                        {
                                                                                            VehicleConfig.VehicleOilEffects.Add(oilEffects);

                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Completion is reported only while this bike is alive, so a disposed
                        // bike's counter never reaches zero.
                        if (!IsDisposed && actionResult != null)
                        {
                            actionResult();
                        }
                    });
            }
            else
            {
                // Resources branch: the prefab is instantiated here, parented under the point and
                // given the prefab's own local pose.
                partPrefabAbsolutePath.GetResourcesRelativePath().LoadFromResourcePathAsync(
                    partPrefab =>
                    {
                        if (partPrefab != null)
                        {
                            GameObject partPrefabObject = partPrefab as GameObject;

                            // The loaded asset stays unchanged; only the instance is parented.
                            var partPrefabInstance = Instantiate(partPrefab) as GameObject;
                            var partPrefabObjectTransform = partPrefabObject.GetComponent<Transform>();
                            var partPrefabInstanceTransform = partPrefabInstance.GetComponent<Transform>();
                            var partPrefabObjectTransformLocalPosition = partPrefabObjectTransform.localPosition;
                            var partPrefabObjectTransformLocalRotation = partPrefabObjectTransform.localRotation;

                            // Parent first, then the local pose, so the prefab's stored offsets
                            // are applied relative to the reference point.
                            partPrefabInstanceTransform.parent = partPoint;
                            partPrefabInstanceTransform.localPosition = partPrefabObjectTransformLocalPosition;
                            partPrefabInstanceTransform.localRotation = partPrefabObjectTransformLocalRotation;

                            if (IsDisposed)
                            {
                                partPrefabInstance.SetActive(false);
                            }
                            else
                            {
                                partCache = partPrefabInstance.GetComponent<VehiclePartCache>();

                                //Required component VehiclePartCache
                                if (partCache != null)
                                {
                                    if (partMaterialCache == null && partCache.HasRenderer)
                                    {
                                        partMaterialCache = partCache.MaterialCache;
                                        if (useSpecialShader)
                                        {
                                            partCache.UseSpecialShader();
                                        }
                                        else
                                        {
                                            partCache.ReloadShader();
                                        }
                                    }

                                    if (this.partMaterialCache != null)
                                    {
                                        partCache.UpdateCacheMaterial(partMaterialCache);
                                    }

                                    VehicleConfig.VehicleParts.Add(partCache);

                                    // Only in this branch, crash-only parts not meant to show
                                    // while racing have their renderer hidden.
                                    if (partCache.CrashPart && partCache.EnabledWhileRacing == false)
                                    {
                                        partCache.MyRenderer.enabled = false;
                                    }
                                }
                                else
                                {
                                    vehicleAccelerationeffect =
                                        partPrefabInstance.GetComponent(typeof(IVehiclePartAccelerationEffect)) as
                                            IVehiclePartAccelerationEffect;
                                    if (vehicleAccelerationeffect != null)
                                    {
                                        VehicleConfig.VehicleAccelerationEffects.Add(vehicleAccelerationeffect);
                                    }
                                    else
                                    {
                                        vehicleBoostEffect =
                                            partPrefabInstance.GetComponent(typeof(IVehiclePartEffectBoost)) as
                                                IVehiclePartEffectBoost;
                                        if (vehicleBoostEffect != null)
                                        {
                                            VehicleConfig.VehicleBoostEffects.Add(vehicleBoostEffect);
                                        }
                                        else
                                        {
                                            vehicleChilliEffect =
                                                partPrefabInstance.GetComponent(typeof(IVehicleChilliEffect)) as
                                                    IVehicleChilliEffect;
                                            if (vehicleChilliEffect != null)
                                            {
                                                VehicleConfig.VehicleChilliEffects.Add(vehicleChilliEffect);
                                            }
                                            else
                                            {
                                                vehicleSuperChilliEffect =
                                                    partPrefabInstance.GetComponent(typeof(IVehicleSuperChilliEffect))
                                                        as IVehicleSuperChilliEffect;
                                                if (vehicleSuperChilliEffect != null)
                                                {
                                                    VehicleConfig.VehicleSuperChilliEffects.Add(vehicleSuperChilliEffect);
                                                }
                                                else
                                                {
                                                    pickuptEffect =
                                                        partPrefabInstance.GetComponent(typeof(IVehiclePickupEffect)) as
                                                            IVehiclePickupEffect;
                                                    if (pickuptEffect != null)
                                                    {
                                                        VehicleConfig.VehiclePickupEffects.Add(pickuptEffect);
                                                    }
                                                    else
                                                    {
                                                        jumpEffect =
                                                            partPrefabInstance.GetComponent(
                                                                    typeof(IVehiclePartJumpEffect)) as
                                                                IVehiclePartJumpEffect;
                                                        if (jumpEffect != null)
                                                        {
                                                            VehicleConfig.VehicleJumpEffects.Add(jumpEffect);
                                                        }
                                                        else
                                                        {
                                                            landingEffect =
                                                                partPrefabInstance.GetComponent(
                                                                        typeof(IVehiclePartLandingEffect)) as
                                                                    IVehiclePartLandingEffect;
                                                            if (landingEffect != null)
                                                            {
                                                                VehicleConfig.VehicleLandingEffects.Add(landingEffect);
                                                            }
                                                            else
                                                            {
                                                                crashEffect =
                                                                    partPrefabInstance.GetComponent(
                                                                            typeof(IVehiclePartCrashEffect)) as
                                                                        IVehiclePartCrashEffect;
                                                                if (crashEffect != null)
                                                                {
                                                                    VehicleConfig.VehicleCrashEffects.Add(crashEffect);
                                                                }
                                                                else
                                                                {
                                                                    soundEffect =
                                                                        partPrefabInstance.GetComponent(
                                                                                typeof(VehicleSoundController)) as
                                                                            VehicleSoundController;
                                                                    if (soundEffect != null)
                                                                    {
                                                                        VehicleConfig.VehicleSounds.Add(soundEffect);
                                                                    }
                                                                    else
                                                                    {
                                                                        engineSound =
                                                                            partPrefabInstance.GetComponent(
                                                                                typeof(IVehicleEngineSoundEffect)) as
                                                                                IVehicleEngineSoundEffect;
                                                                        if (engineSound != null)
                                                                        {
                                                                            VehicleConfig.VehicleEngineSounds
                                                                                .Add(engineSound);
                                                                        }
                                                                        else
                                                                        {
                                                                            overtakeEffect =
                                                                                partPrefabInstance.GetComponent(
                                                                                        typeof(
                                                                                            IVehiclePartOvertakeEffect)) as
                                                                                    IVehiclePartOvertakeEffect;
                                                                            if (overtakeEffect != null)
                                                                            {
                                                                                VehicleConfig.VehicleOvertakeEffects.Add(
                                                                                    overtakeEffect);
                                                                            }
                                                                            else
                                                                            {
                                                                                changeLaneEffect =
                                                                                    partPrefabInstance.GetComponent(
                                                                                            typeof(
                                                                                                IVehiclePartChangeLaneEffect)) as
                                                                                        IVehiclePartChangeLaneEffect;
                                                                                if (changeLaneEffect != null)
                                                                                {
                                                                                    VehicleConfig.VehicleChangeLaneEffects
                                                                                        .Add(changeLaneEffect);
                                                                                }
                                                                                else
                                                                                {
                                                                                    turningEffect =
                                                                                        partPrefabInstance.GetComponent(
                                                                                                typeof(
                                                                                                    IVehiclePartTurningEffect)) as
                                                                                            IVehiclePartTurningEffect;
                                                                                    if (turningEffect != null)
                                                                                    {
                                                                                        VehicleConfig.VehicleTurningEffects
                                                                                            .Add(turningEffect);
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        oilEffects = partPrefabInstance.GetComponent(typeof(IVehiclePartOilEffect)) as IVehiclePartOilEffect;

                                                                                        if (oilEffects != null)
                                                                                        {
                                                                                            VehicleConfig.VehicleOilEffects.Add(oilEffects);

                                                                                        }
                                                                                    }

                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // As in the bundle branch, disposal stops the callback.
                        if (!IsDisposed && actionResult != null)
                        {
                            actionResult();
                        }
                    });
            }
        }

        /// <summary>
        ///     Applies the boost force.
        /// </summary>
        /// <param name="boostArgs">The boost arguments.</param>
        private void ApplyBoostForce(CrossGroundBoostArgument boostArgs)
        {
            // Normalises a copy so the force size comes only from Force and the base below.
            var force = boostArgs.ForceVector;
            force.Normalize();

            // The original vector is tested, so a zero ForceVector falls back to
            // SteeringDirection, which is used at its own length.
            if (boostArgs.ForceVector == Vector3.zero)
            {
                // Force in direction of motoDirection.
                force = SteeringDirection;
            }

            // Base of 25, halved above MaxSpeed + 30 and cut to 1 at 110 or more. Example: the
            // race start Force of 130 at rest gives 3250; at speed 120 it gives 130.
            var baseForce = 25f;
            var speed = CurrentSpeed;

            if (speed > MaxSpeed + 30)
            {
                baseForce *= 0.5f;
            }

            // Checked after the halving, so at 110 and above the base is 1 either way.
            if (speed >= 110)
            {
                Quavarel.Log("-->> set force to 1");
                baseForce = 1;
            }

            var totalForce = boostArgs.Force * baseForce;

            Quavarel.Log("-->> speed at the moment of the boost = " + speed);

            // Default force mode, applied once per event; the rigidbody mass still divides the
            // effect.
            MyRigidbody.AddForce(force * totalForce);
        }

        /// <summary>
        ///     Wheelies this instance.
        /// </summary>
        private void Wheelie()
        {
            // Rotation centre 1.55 units behind and 1.13 below the transform, near the rear
            // wheel's contact, so the mesh pivots about that point.
            var piv = MyTransform.position + MyTransform.forward * -1.55f + MyTransform.up * -1.13f;

            // Requires motoMesh from Awake; without a pivot point parent this method cannot run.
            if (IsDoingWheelie)
            {
                wheelieResetRotation = true;

                // Near the ground the nose is raised at 160 degrees per second, only with the back
                // wheel down, ground angle under 30 and mesh tilt under 60 degrees, which limits
                // how high it goes.
                if (DistanceToGround < 2)
                {
                    AngleMotoMesh = Vector3.Angle(MyTransform.forward, motoMesh.forward);

                    if (BackWheelGrounded && Mathf.Abs(AngleGround) < 30 && AngleMotoMesh < 60)
                    {
                        motoMesh.RotateAround(piv, -MyTransform.right, 160 * Time.deltaTime);
                    }
                }
                else
                {
                    // In the air the mesh rotates back down while its forward still has more than
                    // 0.1 along the bike's up, about a 6-degree tilt.
                    var dot = Vector3.Dot(MyTransform.up, motoMesh.forward);
                    if (dot > 0.1f)
                    {
                        motoMesh.RotateAround(piv, MyTransform.right, 160 * Time.deltaTime);
                    }
                }
            }
            else
            {
                // After the wheelie ends, the mesh keeps levelling at the same rate and the flag
                // clears once the tilt falls under about 6 degrees.
                if (wheelieResetRotation)
                {
                    var dot = Vector3.Dot(MyTransform.up, motoMesh.forward);
                    if (dot > 0.1f)
                    {
                        motoMesh.RotateAround(piv, MyTransform.right, 160 * Time.deltaTime);
                    }
                    else
                    {
                        wheelieResetRotation = false;
                    }
                }
            }
        }

        /// <summary>
        /// Inspector flag for the reference point handles.
        /// </summary>
        [SerializeField]
        private bool showReferencePointsHandles = true;

        /// <summary>
        /// Each physics step starts from the original centre. Near the ground (under 2) it is
        /// lowered by 2.7 to resist flipping, and a steep body angle over 45 degrees adds a
        /// levelling spin; in the air the original centre is used.
        /// </summary>
        private void ApplyCenterOfMass()
        {
            var com = centerOfMassOriginal;

            if (DistanceToGround < 2)
            {
                if (AngleVehicle > 45)
                {
                    // The wheel heights decide the direction: a back wheel lower than the front
                    // spins one way about the bike's right axis, a higher one the other way; equal
                    // heights add nothing.
                    var bwPos = VehicleConfig.BackWheels[0]
                        .transform.position;
                    if (bwPos.y < VehicleConfig.FrontWheels[0].transform.position.y)
                    {
                        MyRigidbody.angularDrag = 3;
                        // A VelocityChange of 10 * fixedDeltaTime, e.g. 0.2 rad/s at a 0.02 s
                        // step, added every step while tilted. Angular drag is raised to 3 and
                        // isn't lowered here.
                        MyRigidbody.AddTorque(transform.right * (10) * Time.fixedDeltaTime, ForceMode.VelocityChange);
                    }
                    else if (bwPos.y > VehicleConfig.FrontWheels[0].transform.position.y)
                    {
                        MyRigidbody.angularDrag = 3;
                        MyRigidbody.AddTorque(transform.right * -(10) * Time.fixedDeltaTime, ForceMode.VelocityChange);
                    }
                }

                com = centerOfMassOriginal + new Vector3(0, -2.7f, 0);
            }

            MyRigidbody.centerOfMass = com;
        }

        /// <summary>
        ///     Gets the total adds.
        /// </summary>
        private void GetTotalAdds()
        {
            // Writes the uncapped part totals, then rebuilds gears. CalculateCaps has to run
            // afterwards to clamp these.
            HandlingAdd = MotoParts.TotalHandlingAdd;
            GripAdd = MotoParts.TotalGripAdd;
            GetTotalAddsForGears();
        }


        /// <summary>
        /// Builds the final gear table. It starts from BikeParams.Gears, swaps in an engine asset's
        /// gears unless a custom config is used, then copies them into fresh VehicleGear objects in
        /// BikeParams.Gears. At least one gear is needed for the turbo step at the end.
        /// </summary>
        private void GetTotalAddsForGears()
        {
            RefreshGears();

            VehicleEnginesAsset enginesAsset = null;

            if (!UseCustomEngineConfig)
            {
                // Resources.Load returns null when nothing is at the path, which leaves the
                // BikeParams gears in place.
                enginesAsset = Resources.Load<VehicleEnginesAsset>(BikeEnginesCollectionPath);
            }

            if (enginesAsset && !UseCustomEngineConfig)
            {
                var cylindersCategory = VehicleCylindersCategory;

                // The event's CcCap lowers the engine category when positive and smaller, e.g.
                // category 4 with cap 3 loads engine 3.
                if (LevelManagerSingleton != null &&
                    LevelManagerSingleton.CurrentEvent != null &&
                    LevelManagerSingleton.CurrentEvent.EventParameterCap != null)
                {
                    var ccCap = LevelManagerSingleton.CurrentEvent.EventParameterCap.CcCap;
                    if (ccCap > 0 &&
                        cylindersCategory > ccCap)
                    {
                        cylindersCategory = ccCap;
                    }
                }

                var engine = enginesAsset.GetEngineInfo(cylindersCategory);
                motoGears = engine.engineSettings.gears;
            }

            // A new array replaces BikeParams.Gears. When motoGears came from RefreshGears it
            // still points at the old array, so values are copied from old to new.
            BikeParams.Gears = new VehicleGear[motoGears.Length];

            for (var gearIndex = 0; gearIndex < BikeParams.Gears.Length; gearIndex++)
            {
                if (motoGears != null && motoGears.Length > 0 && gearIndex < motoGears.Length)
                {
                    if (BikeParams.Gears[gearIndex] == null)
                    {
                        // The array is always new, so every entry starts null and gets a fresh
                        // VehicleGear.
                        BikeParams.Gears[gearIndex] = new VehicleGear();
                    }

                    BikeParams.Gears[gearIndex].MinSpeed = motoGears[gearIndex].MinSpeed;
                    BikeParams.Gears[gearIndex].MaxSpeed = motoGears[gearIndex].MaxSpeed;
                    BikeParams.Gears[gearIndex].Torque = motoGears[gearIndex].Torque;
                    BikeParams.Gears[gearIndex].UpShiftRPM = motoGears[gearIndex].UpShiftRPM;
                    BikeParams.Gears[gearIndex].DownShiftRPM = motoGears[gearIndex].DownShiftRPM;
                    BikeParams.Gears[gearIndex].RpmTime = motoGears[gearIndex].RpmTime;
                    BikeParams.Gears[gearIndex].ClutchDelay = motoGears[gearIndex].ClutchDelay;
                    BikeParams.Gears[gearIndex].DecelerationRPMDamp = motoGears[gearIndex].DecelerationRPMDamp;
                }
            }

            // Top gear max speed times TOP_SPEED_TURBO_ADD_PERCENT, which is 0, so turbo does not
            // raise the max speed or MaxTurboTimer. An empty gear table makes the index -1.
            BoostSpeedIncreaseAdd = BikeParams.Gears[BikeParams.Gears.Length - 1].MaxSpeed * TOP_SPEED_TURBO_ADD_PERCENT;
        }

        /// <summary>
        ///     Called when [race restart].
        /// </summary>
        private void OnRaceRestart()
        {
            // Returns the bike to a held pre-race state: racing and bumps off, timers, damage and
            // coins cleared, wheels locked and the body asleep.
            IsRacing = false;
            bumpEnabled = false;

            // Uses the setter, so alternate mode clamps it; the change is not positive, so no
            // boost event is published.
            TurboTimer = 0f;
            BoostingTime = 0f;
            MaxSpeedTimer = 0f;
            BumpWeakness = 0;

            this.PickedUpCoins = 0;
            this.PickedUpCoinMultiplier = 1;

            CurrentRPM = 0;

            VehicleConfig.FrontWheels[0].motorTorque = 0.0f;
            // Infinite brake torque holds the wheels still until driving sets new values.
            VehicleConfig.FrontWheels[0].brakeTorque = Mathf.Infinity;
            VehicleConfig.BackWheels[0].motorTorque = 0.0f;
            VehicleConfig.BackWheels[0].brakeTorque = Mathf.Infinity;
            MyRigidbody.Sleep();

            // Enhancements are switched off only for the player, the only bike that has their
            // controllers.
            if (this.IsPlayer)
            {
                this.ToggleShieldEnhancement(false);
                this.ToggleSpeedEnhancement(false);
            }

            if (this.motoDamageFX != null)
            {
                this.motoDamageFX.ToggleDamageEffect(false);
                this.motoDamageFX.Clear();
            }

            // Stops any pending healing, since damage was just cleared.
            CancelInvoke("ApplyHealOverTimeTic");
        }

        private void OnRaceStart()
        {
            // Resets the bump timer, makes the body dynamic and clears damage and coins. It starts
            // the race boost coroutine, enables bumps after 3 seconds and lights the speed
            // enhancement thrusters if active.
            lastBumpTime = Time.time;
            IsRacing = true;
            MyRigidbody.isKinematic = false;
            BumpWeakness = 0;

            this.PickedUpCoins = 0;
            this.PickedUpCoinMultiplier = 1;

            StartCoroutine(this.ExecuteStartRaceBoost());

            // Bumps stay disabled during the first RACE_START_BUMP_COOLDOWN seconds of the race.
            Invoke("EnabledBump", RACE_START_BUMP_COOLDOWN);

            if (this.speedEnhancement != null && this.SpeedEnhacementActive)
            {
                this.speedEnhancement.ToggleThrusters(true);
            }
        }

        private IEnumerator ExecuteStartRaceBoost()
        {
            // Waits two frames after race start before boosting.
            yield return null;
            yield return null;

            if (!this.IsPlayer)
            {
                // Publishes a 130 forward impulse, which ApplyBoostForce turns into 3250 at low
                // speed, and starts a 3-second chilli turbo that blocks manual boost. The player
                // and AI branches do the same thing.
                this.ActionProcessor.ActionObjectEventAggregator.GetEvent<CrossGroundBoostEvent>().Publish(
                    new CrossGroundBoostArgument()
                    {
                        Force = 130,
                        ForceVector = this.MyTransform.forward,
                    });
                this.ChilliTurboTimer = 3;
            }
            else
            {
                this.ActionProcessor.ActionObjectEventAggregator.GetEvent<CrossGroundBoostEvent>().Publish(
                    new CrossGroundBoostArgument()
                    {
                        Force = 130,
                        ForceVector = this.MyTransform.forward,
                    });
                this.ChilliTurboTimer = 3;
            }
        }

        private void EnabledBump()
        {
            // Called by name from Invoke in OnRaceStart.
            bumpEnabled = true;
        }

        private void Reset()
        {
            // Unity calls Reset when the component is added or reset in the editor, so new bikes
            // get the vehicle layer.
            MyGameObject.layer = Layers.Vehicle;
        }

        /// <summary>
        ///     Updates the turbo timer.
        /// </summary>
        private void UpdateTurboTimer()
        {
            // An empty or negative timer is pinned to 0 and boost is switched off, ending an
            // alternate-mode boost automatically.
            if (TurboTimer <= 0)
            {
                TurboTimer = 0f;
                if (EnableTurbo)
                {
                    EnableTurbo = false;
                }
            }
            else if (TurboTimer > 0 && !IsFalling)
            {
                // Timed the boost used
                BoostingTime += Time.deltaTime;

                // Example: at 0.5 and a 0.02 s frame the timer drops by 0.01, so 3 seconds of
                // turbo lasts 6 seconds. Falling pauses both the drain and BoostingTime.
                float turboTimerDrainMult = TURBO_TIMER_DRAIN_MULTIPLIER;
                if (SROptions.Current != null)
                {
                    // A non-null SROptions.Current replaces the drain rate.
                    turboTimerDrainMult = SROptions.Current.BoostDrainMultiplier;
                }

                TurboTimer -= Time.deltaTime * turboTimerDrainMult;
            }
        }

        /// <summary>
        ///     Method <c>UpdateChilliTurboTimer</c> counts down the chilli turbo timer.
        /// </summary>
        private void UpdateChilliTurboTimer()
        {
            // Counts down at full real-time rate and keeps manual boost off while running. A final
            // step that goes below 0 is set back to 0 on the next frame.
            if (ChilliTurboTimer < 0)
            {
                ChilliTurboTimer = 0f;
            }
            else if (ChilliTurboTimer > 0)
            {
                if (EnableTurbo)
                {
                    EnableTurbo = false;
                }

                ChilliTurboTimer -= Time.deltaTime;
            }
        }

        private void OnTriggerEnter(Collider triggerCollider)
        {
            GameObject myGameObject = null;

            // Only racing bikes on the vehicle layer react, and only to colliders also on that
            // layer.
            if (IsRacing && MyGameObject.layer == Layers.Vehicle && triggerCollider.gameObject.layer == Layers.Vehicle)
            {
                // A wheel collider's own object may not carry the vehicle component, so the owner
                // is found through its attached rigidbody.
                if (triggerCollider is WheelCollider)
                {
                    myGameObject = triggerCollider.attachedRigidbody.gameObject;
                }
                else
                {
                    myGameObject = triggerCollider.gameObject;
                }

                // A collider without an IVehicleActionObject on its object is ignored.
                var vehicleHit = myGameObject.GetComponent(typeof(IVehicleActionObject)) as IVehicleActionObject;
                var playerVehicle = this;

                if (vehicleHit != null)
                {
                    // A shielded bike bumps an unshielded one, with the shielded bike as the
                    // source; two shielded bikes do nothing.
                    if (vehicleHit.IsShielded)
                    {
                        if (!playerVehicle.IsShielded)
                        {
                            CrashTrigger.SendBumpMessage(vehicleHit.MyTransform, vehicleHit, playerVehicle,
                                vehicleHit.GetInstanceID(), false, IsPlayer);
                        }
                    }
                    else
                    {
                        // Invulnerable bikes can be neither bumped nor stomped.
                        if (!vehicleHit.IsInvulnerable)
                        {
                            // The other bike's position in this bike's local space, so y is height
                            // along this bike's up.
                            var localPos = MyTransform.InverseTransformPoint(vehicleHit.MyTransform.position);

                            // Stomp case: this bike is falling hard, the other is more than 0.75
                            // up in local space, not falling and on its back wheel; the other bike
                            // crashes.
                            if (IsFallingHard && localPos.y > 0.75f && !vehicleHit.IsFalling && vehicleHit.BackWheelGrounded)
                            {
                                if (playerVehicle != null)
                                {
                                    // The stomping bike is named in the crash only when the player
                                    // is involved.
                                    if (playerVehicle.IsPlayer || vehicleHit.IsPlayer)
                                    {
                                        CrashTrigger.SendCrashMessage(vehicleHit, CrashResponsible.EnemyStomp,
                                            playerVehicle);
                                    }
                                    else
                                    {
                                        CrashTrigger.SendCrashMessage(vehicleHit, CrashResponsible.EnemyStomp);
                                    }
                                }
                                else
                                {
                                    CrashTrigger.SendCrashMessage(vehicleHit, CrashResponsible.EnemyStomp);
                                }
                            }
                            else
                            {
                                // Otherwise a normal bump, once bumps are enabled after race start
                                // and outside the 0.1-second cooldown.
                                if (bumpEnabled && !onBumpCooldown)
                                {
                                    var dir = vehicleHit.MyTransform.position - MyTransform.position;
                                    dir.Normalize();

                                    var localDir = MyTransform.InverseTransformDirection(dir);

                                    var localV1 = MyTransform.InverseTransformDirection(this.MovementDelta);
                                    var localV2 =
                                        vehicleHit.MyTransform.InverseTransformDirection(vehicleHit.MovementDelta);

                                    // This bike wins when the other is mostly ahead (local z of
                                    // the direction at least 0.6, about 53 degrees) or when it is
                                    // moving sideways at least as much. Example: a bike 45 degrees
                                    // ahead gives z of about 0.707, a win. Both bikes run this
                                    // test independently.
                                    if (localDir.z >= 0.6f || Mathf.Abs(localV1.x) >= Mathf.Abs(localV2.x))
                                    {
                                        // A player win sets the shared flag for 0.5 seconds and
                                        // reports the bump to analytics.
                                        if (IsPlayer)
                                        {
                                            playerWinBump = true;
                                            StartCoroutine(ResetPlayerWinBump());

                                            ReportRaceAnalyticsAction.ReportCompleteBump(true);
                                        }

                                        CrashTrigger.SendBumpMessage(MyTransform, this, vehicleHit,
                                            GetInstanceID(), false, IsPlayer);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void OnCollisionEnter(Collision collision)
        {
            // Side hits with objects on layer 15 or 8 push the bike away and switch lanes, unless
            // a bump cooldown is running.
            if (!OnBumpCooldown)
            {
                if (collision.gameObject.layer == 15 || collision.gameObject.layer == 8)
                {
                    // The impulse must be more sideways (world x) than vertical, so landing on
                    // such objects doesn't trigger a push.
                    if (Mathf.Abs(collision.impulse.y) < Mathf.Abs(collision.impulse.x))
                    {
                        // planeNotation is the contact point's signed distance along the bike's
                        // right axis; negative means the contact is on the left.
                        var planeValue = -Vector3.Dot(MyTransform.right, MyTransform.position);
                        var planeNotation = Vector3.Dot(collision.contacts[0].point, MyTransform.right) + planeValue;

                        var dir = Vector3.zero;
                        // Example: a contact 0.5 to the left gives -0.5, so the bike is pushed
                        // right and LaneDown is set; a right-side contact pushes left with LaneUp.
                        if (planeNotation < 0)
                        {
                            dir = MyTransform.right;
                            ChangeLaneComponent.LaneSwitch = LaneSwitch.LaneDown;
                        }
                        else
                        {
                            dir = -MyTransform.right;
                            ChangeLaneComponent.LaneSwitch = LaneSwitch.LaneUp;
                        }

                        // The push vector has a fixed length of 1200 and is sent as a bump on this
                        // bike.
                        var vehicleHit = dir.normalized * 1200;
                        CrashTrigger.SendBumpMessage(vehicleHit, this, true);
                    }
                }
            }


            // While shielded, the first contact on the hamster sphere counts as one hit on the
            // shield, however many contacts there are.
            if (IsShielded)
            {
                if (hamsterCollider != null)
                {
                    if (collision.contacts.Length > 0)
                    {
                        for (int i = 0; i < collision.contacts.Length; i++)
                        {
                            if (collision.contacts[i].thisCollider == hamsterCollider)
                            {
                                ShieldComponent.HitHamsterBall();
                                break;
                            }
                        }
                    }
                }
            }
        }

        private void VehicleBumped()
        {
            // Starts the 0.1-second bump cooldown that Update ends.
            lastBumpTime = Time.time;
            onBumpCooldown = true;

            // An active shield enhancement plays its defend response on each bump.
            if (shieldEnhancement && ShieldEnhancementActive)
            {
                shieldEnhancement.Defend();
            }

            // Each bump restarts healing: the first tick after AUTO_HEAL_START_TIME (5 s), then
            // one every 2 seconds.
            CancelInvoke("ApplyHealOverTimeTic");

            InvokeRepeating("ApplyHealOverTimeTic", AUTO_HEAL_START_TIME, 2f);
        }

        private IEnumerator ResetPlayerWinBump()
        {
            // Keeps the static win flag up for half a second after a player bump win.
            yield return new WaitForSeconds(0.5f);
            playerWinBump = false;
        }

        private void LaneChanged(int laneChangeDir)
        {
            // The lane change direction stays set for 0.2 seconds; a new change restarts that
            // window.
            LaneChangeDirection = laneChangeDir;
            CancelInvoke("ResetLaneChangeAnim");
            Invoke("ResetLaneChangeAnim", 0.2f);
        }

        private void ResetLaneChangeAnim()
        {
            LaneChangeDirection = 0;
        }

        private void OnCoinPickup(CoinPickupEventArguments args)
        {
            // Adds the coins and turbo time (base coin boost plus any extra), then updates the
            // multiplier. The turbo gain goes through the setter, so the player's HUD is told the
            // delta.
            this.PickedUpCoins += args.CoinsAwarded;
            this.TurboTimer += RaceActionRewards.CoinPickupBoost + args.BoostToAward;
            this.UpdateCoinBoostMultiplier();

            // Forwards the pickup to the driver character's aggregator without the extra boost
            // amount; DriverCharacter must not be null.
            this.DriverCharacter.ActionProcessor.ActionObjectEventAggregator.GetEvent<CoinPickupEvent>()
                .Publish(new CoinPickupEventArguments()
                {
                    CoinsAwarded = args.CoinsAwarded,
                    IsPlayer = args.IsPlayer,
                    PickupPosition = args.PickupPosition,
                });
        }

        private void OnSurpriseBoxPickup(PickupDetailArguments args)
        {
            // Only a new empty argument object is forwarded; the pickup details are not passed on.
            this.DriverCharacter.ActionProcessor.ActionObjectEventAggregator.GetEvent<SurpriseBoxPickedEvent>()
                .Publish(new PickupDetailArguments());
        }

        private void OnBoostPickedUp(BoostPickedUpEventArguments args)
        {
            // Same as above: a bare notification to the driver.
            this.DriverCharacter.ActionProcessor.ActionObjectEventAggregator.GetEvent<BoostPickupEvent>()
                .Publish(new BoostPickedUpEventArguments());
        }

        private void UpdateCoinBoostMultiplier()
        {
            // Thresholds: 9 coins keep the previous value, 10 give 1.5, 20 or more give 2. The
            // multiplier is never lowered here, only by race start and restart.
            if (this.PickedUpCoins >= 10)
            {
                this.PickedUpCoinMultiplier = SHIELD_ENHANCEMENT_ATTACK_MOD;

                if (this.PickedUpCoins >= 20)
                {
                    this.PickedUpCoinMultiplier = 2f;
                }
            }
        }

        /// <summary>
        /// Linear search by exact Id; the first match wins and null is returned when none matches.
        /// </summary>
        public Transform GetReferencePointTransform(string id)
        {
            for (int i = 0; i < ReferencePoints.Length; i++)
            {
                if (ReferencePoints[i].Id == id)
                    return ReferencePoints[i].PointTransform;
            }

            return null;
        }

        private void OnMotoCrashed(CrashDetail detail)
        {
            // A crash ends any manual boost and hides the damage effect.
            EnableTurbo = false;
            if (this.motoDamageFX != null)
            {
                this.motoDamageFX.ToggleDamageEffect(false);
            }
        }

        /// <summary>
        /// Turns a boost trigger into a boost event for ApplyBoostForce. AI bikes that are
        /// rubber-banding behind get 75% strength, and unless the trigger ignores rubber banding,
        /// SuperEasy halves and Easy takes 75%. Example: strength 40, SuperEasy behind gives 40 *
        /// 0.75 * 0.5 = 15, then 375 after the base of 25.
        /// </summary>
        public void SetBoost(BoostTrigger.BoostTriggerParams boostParams)
        {
            float localForceMultiplier = 1f;

            if (!IsPlayer)
            {
                if (RubberBandingBack)
                {
                    localForceMultiplier = 0.75f;
                }
            }

            float force = boostParams.strength * localForceMultiplier;

            if (!IsPlayer && !boostParams.ignoreRubberbanding)
            {
                if (this.CharacterDefinition.CharacterAIProfile.aIType == AIType.SuperEasy)
                {
                    force *= 0.5f;
                }
                else if (this.CharacterDefinition.CharacterAIProfile.aIType == AIType.Easy)
                {
                    force *= 0.75f;
                }
            }

            CrossGroundBoostEvent evt = ActionProcessor.ActionObjectEventAggregator.GetEvent<CrossGroundBoostEvent>();
            CrossGroundBoostArgument cgba = new CrossGroundBoostArgument();
            cgba.Force = force;
            cgba.ForceVector = boostParams.boostDirection;
            evt.Publish(cgba);
        }

        #endregion

        /// <summary>
        ///     Refreshes the gears.
        /// </summary>
        public void RefreshGears()
        {
            // Shares the BikeParams array rather than copying it, so edits to BikeParams.Gears
            // entries show up in MaxSpeed at once.
            motoGears = BikeParams.Gears;
        }


        /// <summary>
        ///     Toggles the shield enhancement.
        /// </summary>
        /// <param name="value">
        ///     if set to <c>true</c> [value].
        /// </param>
        public void ToggleShieldEnhancement(bool value)
        {
            // Stores the flag, toggles the visual controller if the player has one, and sets the
            // driver's CharacterStrengthMod, which ends at SHIELD_ENHANCEMENT_DEFENCE_MOD (2) when
            // on and 1 when off. DriverCharacter must not be null.
            this.shieldEnhancementActive = value;
            if (this.shieldEnhancement != null)
            {
                this.shieldEnhancement.Toggle(value);
            }

            if (value)
            {
                this.DriverCharacter.CharacterStrengthMod = SHIELD_ENHANCEMENT_ATTACK_MOD;
                this.DriverCharacter.CharacterStrengthMod = SHIELD_ENHANCEMENT_DEFENCE_MOD;
            }
            else
            {
                this.DriverCharacter.CharacterStrengthMod = 1f;
                this.DriverCharacter.CharacterStrengthMod = 1f;
            }
        }

        /// <summary>
        ///     Toggles the speed enhancement.
        /// </summary>
        /// <param name="value">
        ///     if set to <c>true</c> [value].
        /// </param>
        public void ToggleSpeedEnhancement(bool value)
        {
            // The flag is what Accelerate reads; the controller only handles visuals and is null
            // for AI bikes.
            this.speedEnhancementActive = value;
            if (this.speedEnhancement != null)
            {
                this.speedEnhancement.Toggle(value);
            }
        }

        /// <summary>
        ///     Applies the heal over time tic.
        /// </summary>
        private void ApplyHealOverTimeTic()
        {
            // Example: 0.05 drops to 0.03, then 0.01, then slightly below 0, which is set to 0 and
            // stops the repeat.
            if (BumpWeakness > 0f)
            {
                BumpWeakness -= WEAKNESS_HEAL_TIC;
            }

            if (BumpWeakness < 0f)
            {
                BumpWeakness = 0f;
                CancelInvoke("ApplyHealOverTimeTic");
            }
        }

        /// <summary>
        ///     Surprises the box picked up.
        /// </summary>
        /// <param name="pickedBox">
        ///     The picked box.
        /// </param>
        private void SurpriseBoxPickedUp(SurpriseBoxTrigger pickedBox)
        {
            // The player gets HUD points at its screen position; every bike gets local points and
            // ItemBoxPickupBoost turbo time. Random boxes then pick an effect, and a chosen effect
            // fires a sub-action with the box's time and id.
            if (IsPlayer)
            {
                Vector3 v3 = Camera.main.WorldToViewportPoint(transform.position);
                Quavarel.EventAggregator.GetEvent<PointsAwardedEvent>()
                    .Publish(new PointsAwardedEventArguments(v3, RaceActionRewards.ItemBoxPickupPoints, -1, true));
            }

            ActionProcessor.ActionObjectEventAggregator
                .GetEvent<PointsAwardedEvent>()
                .Publish(new PointsAwardedEventArguments(Vector3.zero, RaceActionRewards.HittablePropPoints, 0, false));

            TurboTimer += RaceActionRewards.ItemBoxPickupBoost;

            // Random selection needs a current track and is skipped only in the Items stage of a
            // tutorial track, where the box keeps its preset effect.
            if (pickedBox.IsRandom && this.LevelCache != null && this.LevelCache.CurrentTrack != null)
            {
                if (this.LevelCache.CurrentTrack.EventType != TrackEventType.Tutorial ||
                    this.LevelCache.CurrentTrack.TutorialStage != TutorialStageType.Items)
                {
                    // With no pickup types configured the box gives no effect.
                    if (pickedBox.PickupTypes.Count == 0)
                    {
                        pickedBox.PickupEffectType = PickupEffectType.None;
                    }
                    else
                    {
                        pickedBox.SelectPickupBasedTrackPosition(this.TrackVehicle);
                    }

                    Quavarel.Log(String.Format("<color=orange>Omega: {0} effect is selected from box</color>",
                        pickedBox.PickupEffectType));
                }
            }

            // Only the player with a track controller shows the roulette, on both the global and
            // the local aggregator.
            if (pickedBox.PickupEffectType != PickupEffectType.None)
            {
                if (TrackController != null && IsPlayer)
                {
                    var pickupEvtArgs = new PickupDetailArguments()
                    {
                        ItemIndex = (int) pickedBox.PickupEffectType,
                        ShowRoullette = true,
                    };
                    Quavarel.EventAggregator.GetEvent<SurpriseBoxPickedEvent>().Publish(pickupEvtArgs);
                    ActionProcessor.ActionObjectEventAggregator.GetEvent<SurpriseBoxPickedEvent>()
                        .Publish(pickupEvtArgs);
                }

                // The effect enum value doubles as the sub-action id.
                var args = new SubActionFiredArgument()
                {
                    SubActionTime = pickedBox.EffectTime,
                    SubActionId = (int)pickedBox.PickupEffectType,
                    AutoActivate = pickedBox.AutoActivate,
                };
                this.ActionProcessor.ActionObjectEventAggregator.GetEvent<SubActionFiredEvent>().Publish(args);
            }
        }

        /// <summary>
        ///     Boosts the item picked up.
        /// </summary>
        /// <param name="boostItem">
        ///     The boost item.
        /// </param>
        private void BoostItemPickedUp(BoostPickupTrigger boostItem)
        {
            // Points equal turbo time times 10, rounded up: 0.25 gives 3 and 1.5 gives 15. Below 1
            // second the fixed BoostPickupPoints is shown; from 1 second up it is ceil(amount *
            // PointsMultiplier).
            var boostAmt = boostItem.TurboTimeAdd;

            var pointsToAward = Mathf.CeilToInt(boostAmt * 10);

            if (IsPlayer)
            {
                var ptViewpart = Vector3.zero;
                if (IsPlayer)
                {
                    // Get X Y position of pickup on screen.
                    ptViewpart = Camera.main.WorldToViewportPoint(transform.position);
                }


                if (boostAmt < 1f)
                {
                    Quavarel.EventAggregator.GetEvent<PointsAwardedEvent>()
                        .Publish(new PointsAwardedEventArguments(ptViewpart, RaceActionRewards.BoostPickupPoints,
                            pointsToAward));
                }
                else
                {
                    Quavarel.EventAggregator.GetEvent<PointsAwardedEvent>()
                        .Publish(new PointsAwardedEventArguments(ptViewpart,
                            Mathf.CeilToInt(boostAmt * RaceActionRewards.PointsMultiplier), pointsToAward, true));
                }
            }

            if (boostAmt < 1f)
            {
                ActionProcessor.ActionObjectEventAggregator.GetEvent<PointsAwardedEvent>()
                    .Publish(new PointsAwardedEventArguments(Vector3.zero, RaceActionRewards.BoostPickupPoints,
                        pointsToAward));
            }
            else
            {
                ActionProcessor.ActionObjectEventAggregator.GetEvent<PointsAwardedEvent>()
                    .Publish(new PointsAwardedEventArguments(Vector3.zero,
                        Mathf.CeilToInt(boostAmt * RaceActionRewards.PointsMultiplier), pointsToAward, true));
            }

            // The turbo time goes through the setter, so alternate mode clamps it and the player's
            // HUD is told the gain.
            TurboTimer += boostAmt;

            var boostEvtArgs = new BoostPickedUpEventArguments()
            {
                BoostAwarded = boostAmt,
                IsPlayer = IsPlayer,
            };

            // The same argument object is published locally and globally.
            ActionProcessor.ActionObjectEventAggregator.GetEvent<BoostPickupEvent>()
                .Publish(boostEvtArgs);

            Quavarel.EventAggregator.GetEvent<BoostPickupEvent>()
                .Publish(boostEvtArgs);
        }

        /// <summary>
        ///     Coins the item picked up.
        /// </summary>
        /// <param name="coin">
        ///     The coin.
        /// </param>
        private void CoinItemPickedUp(CoinPickupTrigger coin)
        {
            // Shows the player's points at its screen position, then publishes the pickup locally,
            // which reaches OnCoinPickup through the Start subscription, then globally.
            Vector3 ptViewportCoin;
            if (IsPlayer)
            {
                // Get X Y position of pickup on screen.
                ptViewportCoin = Camera.main.WorldToViewportPoint(transform.position);
                Quavarel.EventAggregator.GetEvent<PointsAwardedEvent>().Publish(
                    new PointsAwardedEventArguments(ptViewportCoin, RaceActionRewards.CoinPickupPoints,
                        coin.CoinsToAward));
            }

            ActionProcessor.ActionObjectEventAggregator.GetEvent<PointsAwardedEvent>().Publish(
                new PointsAwardedEventArguments(Vector3.zero, RaceActionRewards.BoostPickupPoints,
                    RaceActionRewards.CoinPickupPoints));

            // The local event carries this pickup's coin count and extra boost, which OnCoinPickup
            // adds to the totals.
            var coinEvtArgs = new CoinPickupEventArguments();
            coinEvtArgs.PickupPosition = MyTransform.position;
            coinEvtArgs.CoinsAwarded = coin.CoinsToAward;
            coinEvtArgs.IsPlayer = IsPlayer;
            coinEvtArgs.BoostToAward = coin.ExtraBoostToAward;
            ActionProcessor.ActionObjectEventAggregator.GetEvent<CoinPickupEvent>().Publish(coinEvtArgs);

            // The global event carries the running PickedUpCoins total rather than this pickup's
            // count.
            var coinEvtArgs2 = new CoinPickupEventArguments();
            coinEvtArgs2.CoinsAwarded = this.PickedUpCoins;
            coinEvtArgs2.IsPlayer = IsPlayer;
            Quavarel.EventAggregator.GetEvent<CoinPickupEvent>().Publish(coinEvtArgs2);
        }

        /// <summary>
        ///     Hamsters the ball.
        /// </summary>
        /// <param name="enable">
        ///     if set to <c>true</c> [enable].
        /// </param>
        public void HamsterBall(bool enable)
        {
            // Reuses any SphereCollider already on this object or adds one, then makes it a small
            // sphere of radius 0.2, 3 units up. Disabling leaves the component in place for reuse.
            if (enable)
            {
                if (hamsterCollider == null)
                {
                    hamsterCollider = MyTransform.GetComponent<SphereCollider>();
                    if (hamsterCollider == null)
                    {
                        hamsterCollider = MyGameObject.AddComponent<SphereCollider>();
                    }
                }

                hamsterCollider.enabled = true;
                hamsterCollider.radius = 0.2f;
                hamsterCollider.center = new Vector3(0, 3, 0);
            }
            else
            {
                if (hamsterCollider != null)
                {
                    hamsterCollider.enabled = false;
                }
            }
        }

        /// <summary>
        /// Explicit interface member that returns Unity's instance ID; TrackVehicle uses the same
        /// ID as its lookup key.
        /// </summary>
        int IVehicleActionObject.GetInstanceID()
        {
            return base.GetInstanceID();
        }
    }
}
