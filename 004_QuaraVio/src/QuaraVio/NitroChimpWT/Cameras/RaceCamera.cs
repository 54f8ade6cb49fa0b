/*
 * Drives the race chase camera's offset, field of view, vignette blur and the game's time scale.
 * Each frame, Update picks one of three modes: crashed, racing or not racing. While racing, it
 * blends offset and FoV by the player vehicle's speed ratio. Global race, pause and vehicle-loaded
 * events switch modes, and per-vehicle crash, restore and ground-boost events are subscribed one
 * frame after the player vehicle loads. iTween value tweens animate Time.timeScale for crash
 * bullet time and the chase offset for overboost. Their callbacks are found by method name, so
 * those names must match the strings.
 */
using QuaraVio.NitroChimpWTCore.Interfaces;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using System.Collections;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.Core.EventAggregator.Events;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.Core.Util;
using QuaraVio.Core.Camera;

namespace QuaraVio.NitroChimpWT.Cameras
{
    [AddComponentMenu("NitroChimpWT/Camera/Race Camera")]
    public class RaceCamera : MonoBehaviour
    {
        /// <summary>
        /// Used as the delay before EndBulletTime starts ramping the time scale back up, so it sets
        /// how long time stays near 0.05.
        /// </summary>
        [Header("Crash")]
        [SerializeField]
        private float slowDownTime = 0.02f;

        [SerializeField]
        private Vector3 crashOffset;

        /// <summary>
        /// Replaces the chase camera's RotationDamping while crashed. ResetCamera restores the
        /// cached original.
        /// </summary>
        [SerializeField]
        private float crashRotationDamping = 180.0f;

        [Header("Boost")]
        [SerializeField]
        private bool enableOverboostEffects = true;

        [Header("Fov")]
        [SerializeField]
        private bool changeFoV = true;

        /// <summary>
        /// minFoV and maxFoV are the active limits. Start, RaceStart and orientation changes
        /// overwrite them from the portrait or landscape pairs below.
        /// </summary>
        [SerializeField]
        private float minFoV = 60.0f;

        [SerializeField]
        private float maxFoV = 90.0f;

        [SerializeField]
        private float portraitMinFoV = 110.0f;

        [SerializeField]
        private float portraitMaxFoV = 150.0f;

        [SerializeField]
        private float landscapeMinFoV = 60.0f;

        [SerializeField]
        private float landscapeMaxFoV = 90.0f;

        private bool applyBlur;

        /// <summary>
        /// Forced to false in Update whenever the quality level is 3 or lower.
        /// </summary>
        public bool blurCornersOnBoost;

        public float targetBlur = 0.8f;

        /// <summary>
        /// Multiplied by Time.deltaTime to form the per-frame lerp factor for the vignette blur.
        /// </summary>
        public float blurTransitionSpeed = 0.5f;

        /// <summary>
        /// Set by OnVehicleCrashed and cleared by ResetCamera. When true, Update uses the crash
        /// branch, which takes priority over raceMode.
        /// </summary>
        private bool crashMode;

        private float FoVSmoothVelocity;

        /// <summary>
        /// One shared soft-shake argument object, published every time an overboost fires.
        /// </summary>
        private NitroChimpWTCore.Events.GameCameraShakeArguments gameCameraShakeArguments = new NitroChimpWTCore.Events.GameCameraShakeArguments()
                                                            {
                                                                EffectMagnitude = GameCameraShakeEvent.SOFT_MAGNITUDE,
                                                                EffectTime = GameCameraShakeEvent.SOFT_SHAKE_TIME
                                                            };

        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so it refers to the most recently awakened
        /// camera.
        /// </summary>
        private static RaceCamera instance;

        /// <summary>
        /// Used instead of MaxFoV as the upper FoV limit while either turbo is on.
        /// </summary>
        public float boostingFOV = 120;

        [SerializeField]
        private Vector3 raceLineOffset;

        [SerializeField]
        private Vector3 hiSpeedOffset;

        [SerializeField]
        private Vector3 lowSpeedOffset;

        [SerializeField]
        private Camera mainCamera;

        private GameObject myGameObject;

        [SerializeField]
        private Vector3 overBoostOffset;

        private bool raceMode;

        /// <summary>
        /// rotationDampingCache and transformFollowerCache are captured only on a crash that
        /// happens while the target cache is still null, and ResetCamera restores them. Since the
        /// cache is never cleared, the first captured values are the ones restored on every later
        /// reset.
        /// </summary>
        private float rotationDampingCache;

        /// <summary>
        /// Smoothing time for t, the damped speed ratio.
        /// </summary>
        [SerializeField]
        private float smoothTime;

        private float smoothVelocity;

        /// <summary>
        /// SmoothDamp velocity shared by the racing, not-racing and crash offset branches.
        /// </summary>
        private Vector3 smoothVelOffset;

        /// <summary>
        /// Smoothed speed ratio that drives both the offset blend and the FoV blend in Update.
        /// </summary>
        private float t;

        private ITrackController trackController;

        [SerializeField]
        private C2FollowTransform transformFollower;

        [SerializeField]
        private ChaseCamera chaseCamera;

        public float fovChangeVelocity;

        private Transform transformFollowerCache;

        /// <summary>
        /// True while the overboost offset tween runs. It stops Update from writing TargetOffset
        /// and stops a second tween from starting. OverboostTransitionComplete, OnVehicleCrashed
        /// and ResetCamera clear it.
        /// </summary>
        private bool transitioningToOverboost;

        public VignetteAndChromaticAberration vignetEffect;

        /// <summary>
        /// The three per-vehicle events are looked up only while still null, so once found, later
        /// vehicle loads reuse them.
        /// </summary>
        private VehicleCrashedEvent vehicleCrashedEvent;
        private VehicleRestoreCrashEvent vehicleRestoreCrashEvent;
        private CrossGroundBoostEvent crossGroundBoostEvent;

        public static RaceCamera Instance
        {
            get { return instance; }
        }

        public Camera MainCamera
        {
            get { return mainCamera; }
        }

        public Vector3 CrashOffset
        {
            get { return crashOffset; }
            set { crashOffset = value; }
        }

        public bool EnableOverboostEffects
        {
            get { return this.enableOverboostEffects; }
            set { this.enableOverboostEffects = value; }
        }

        public Vector3 RaceLineOffset
        {
            get { return raceLineOffset; }
            set { raceLineOffset = value; }
        }

        public Vector3 HiSpeedOffset
        {
            get { return hiSpeedOffset; }
            set { hiSpeedOffset = value; }
        }

        public Vector3 LowSpeedOffset
        {
            get { return lowSpeedOffset; }
            set { lowSpeedOffset = value; }
        }

        /// <summary>
        /// Caches gameObject on first access.
        /// </summary>
        public GameObject MyGameObject
        {
            get
            {
                if (myGameObject == null)
                { myGameObject = gameObject; }
                return myGameObject;
            }
        }

        public Vector3 OverBoostOffset
        {
            get { return overBoostOffset; }
            set { overBoostOffset = value; }
        }

        public bool ChangeFoV
        {
            get { return this.changeFoV; }
            set { this.changeFoV = value; }
        }

        public float MinFoV
        {
            get { return this.minFoV; }
            set { this.minFoV = value; }
        }

        public float MaxFoV
        {
            get { return this.maxFoV; }
            set { this.maxFoV = value; }
        }

        public float PortraitMinFoV
        {
            get { return this.portraitMinFoV; }
            set { this.portraitMinFoV = value; }
        }

        public float PortraitMaxFoV
        {
            get { return this.portraitMaxFoV; }
            set { this.portraitMaxFoV = value; }
        }

        public float LandscapeMinFoV
        {
            get { return this.landscapeMinFoV; }
            set { this.landscapeMinFoV = value; }
        }

        public float LandscapeMaxFoV
        {
            get { return this.landscapeMaxFoV; }
            set { this.landscapeMaxFoV = value; }
        }

        /// <summary>
        /// Null whenever no track controller can be resolved. Update does nothing in that case.
        /// </summary>
        public IVehicleActionObject TargetBike
        {
            get
            {
                IVehicleActionObject retVal = null;
                if (TrackController != null)
                {
                    retVal = TrackController.PlayerVehicle;
                }
                return retVal;
            }
        }

        /// <summary>
        /// Resolves again when the cached controller is null or disposed. A disposed result is
        /// replaced by null.
        /// </summary>
        public ITrackController TrackController
        {
            get
            {
                if (trackController == null || trackController != null && trackController.IsDisposed)
                {
                    if (Quavarel.CanResolve<ITrackController>())
                    {
                        trackController = Quavarel.Resolve<ITrackController>();
                        if (trackController != null && trackController.IsDisposed)
                        {
                            trackController = null;
                        }
                    }
                    else
                    { trackController = null; }
                }
                return trackController;
            }
        }

        /// <summary>
        /// Subscribes to global race, pause and vehicle-loaded events plus orientation changes.
        /// OnDestroy removes all of these.
        /// </summary>
        private void Awake()
        {
            instance = this;
            Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Subscribe(RaceFinished);
            Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Subscribe(RaceStart);
            Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(RaceRestart);
            Quavarel.EventAggregator.GetEvent<PauseGameEvent>().Subscribe(PausedGame);
            Quavarel.EventAggregator.GetEvent<PlayerVehicleLoaded>().Subscribe(PlayerMotorcycleLoaded);
            OrientationCheck.OnOrientationChange += SetCameraPortraitOffset;
        }

        private void BulletTimeTransitionComplete()
        {
            // After the transition to bullet time (which causes the time scale to change over .2 seconds)
            // Immediately transition back
            EndBulletTime();
        }

        /// <summary>
        /// Tweens the time scale from 0.05 back to 1 over one second after slowDownTime, then
        /// ResetBulletTime sets exactly 1. Because the tween runs on scaled time, the 0.02 delay at
        /// scale 0.05 lasts about 0.4 seconds of real time.
        /// </summary>
        private void EndBulletTime()
        {
            iTween.ValueTo(gameObject, iTween.Hash(
                "name", "bulletTimeTransitionFrom",
                "from", 0.05,
                "to", 1.0f,
                "time", 1.0f,
                "easetype", iTween.EaseType.easeInQuad,
                "delay", slowDownTime,
                "onupdate", "UpdateTimescale",
                "ignoretimescale", false,
                "oncomplete", "ResetBulletTime")
                );
        }

        /// <summary>
        /// Restores Time.timeScale to 1, so destroying the camera during bullet time does not leave
        /// the game slowed, and removes the per-vehicle subscriptions.
        /// </summary>
        private void OnDestroy()
        {
            Quavarel.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(RaceStart);
            Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(RaceRestart);
            Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe(RaceFinished);
            Quavarel.EventAggregator.GetEvent<PauseGameEvent>().Unsubscribe(PausedGame);
            Quavarel.EventAggregator.GetEvent<PlayerVehicleLoaded>().Unsubscribe(PlayerMotorcycleLoaded);
            OrientationCheck.OnOrientationChange -= SetCameraPortraitOffset;
            Time.timeScale = 1.0f;
            UnSubscribeToRaceEvents();
            instance = null;
        }

        /// <summary>
        /// Always publishes a shake. The offset tween from the current TargetOffset to
        /// OverBoostOffset starts only when effects are enabled and no tween is already running.
        /// </summary>
        private void OnOverboostActivated(CrossGroundBoostArgument arg)
        {
            ShakeCamera();
            if (EnableOverboostEffects && !transitioningToOverboost)
            {
                iTween.ValueTo(MyGameObject, iTween.Hash("name", "overboostTween",
                                                            "from", chaseCamera.TargetOffset,
                                                            "to", OverBoostOffset,
                                                            "time", 1f,
                                                            "onupdate", "OnOverboostTransitionUpdate",
                                                            "oncomplete", "OverboostTransitionComplete"));

                transitioningToOverboost = true;
            }
        }

        /// <summary>
        /// iTween onupdate target for the overboost tween, called by name with each interpolated
        /// offset.
        /// </summary>
        private void OnOverboostTransitionUpdate(Vector3 retVal)
        {
            chaseCamera.TargetOffset = retVal;
        }

        /// <summary>
        /// Sets the field of view directly from a tweened value.
        /// </summary>
        private void OnOverboostCameraFoVTransitionUpdate(float retVal)
        {
            mainCamera.fieldOfView = retVal;
        }

        /// <summary>
        /// iTween oncomplete target. It lets Update resume offset smoothing.
        /// </summary>
        private void OverboostTransitionComplete()
        {
            transitioningToOverboost = false;
        }

        private void PlayerMotorcycleLoaded()
        {
            StartCoroutine(GetEventsCR());
        }

        /// <summary>
        /// Waits one frame, then looks up the player vehicle and subscribes to its events. Nothing
        /// is subscribed if no vehicle is found then.
        /// </summary>
        private IEnumerator GetEventsCR()
        {
            yield return null;
            if (TargetBike != null)
            {
                if (vehicleCrashedEvent == null)
                {
                    vehicleCrashedEvent = TargetBike.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleCrashedEvent>();
                }
                if (vehicleRestoreCrashEvent == null)
                {
                    vehicleRestoreCrashEvent = TargetBike.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent>();
                }
                if (crossGroundBoostEvent == null)
                {
                    crossGroundBoostEvent = TargetBike.ActionProcessor.ActionObjectEventAggregator.GetEvent<CrossGroundBoostEvent>();
                }
                SubscribeToRaceEvents();
            }
        }
        
        /// <summary>
        /// Saves the normal target and damping, then follows the first ragdoll rigidbody with crash
        /// damping and starts bullet time. Clearing transitioningToOverboost lets a later boost
        /// start a fresh tween.
        /// </summary>
        private void OnVehicleCrashed(NitroChimpWTCore.Model.CrashDetail crashDetail)
        {
            if (transformFollowerCache == null)
            {
                transformFollowerCache = chaseCamera.Target;
                rotationDampingCache = chaseCamera.RotationDamping;
            }

            chaseCamera.Target = TargetBike.Character.Ragdoll.RagdollRigidbodies[0].transform;
            chaseCamera.RotationDamping = crashRotationDamping;

            StartBulletTime();
            crashMode = true;
            transitioningToOverboost = false;
        }

        /// <summary>
        /// iTween.Stop cancels every tween on this object, including any bullet-time ramp. When
        /// racing, the time scale is set to 1 again half a second later.
        /// </summary>
        private void OnVehicleRespawn(bool isRacing)
        {
            ResetCamera();
            iTween.Stop(gameObject);

            Debug.Log("**********************************************OnVehicleRespawn***************************************");
            Debug.Log("is racing = "+ isRacing);
            if (isRacing)
            {
                Quavarel.Timer.ScheduleTimeEvent(ResetBulletTime, 0.5f);
            }
        }

        /// <summary>
        /// Also the oncomplete target of EndBulletTime. It leaves the time scale alone while the
        /// game is paused.
        /// </summary>
        private void ResetBulletTime()
        {
            if (!PauseGame.IsGamePaused)
            {
                Debug.Log("**********************************************ResetBulletTime***************************************");
                Time.timeScale = 1;
            }
        }

        /// <summary>
        /// Pauses or resumes every iTween on this object, so bullet time and overboost tweens
        /// freeze with the game.
        /// </summary>
        private void PausedGame(bool ispaused)
        {
            if (ispaused)
            {
                Quavarel.Log("Camera pause");
                iTween.Pause(gameObject);
            }
            else
            {
                Quavarel.Log("Camera unpause");
                iTween.Resume(gameObject);
            }
        }

        /// <summary>
        /// With raceMode false, Update eases the offset toward raceLineOffset and turns the
        /// vignette off.
        /// </summary>
        private void RaceFinished(RaceFinishedEventArguments args)
        {
            Quavarel.Log("RaceFinished");
            raceMode = false;
            ResetCamera();
            iTween.Stop(gameObject);
        }

        /// <summary>
        /// Portrait limits apply only when portrait is enabled and the device is upright. Every
        /// other orientation, including face up, falls back to landscape.
        /// </summary>
        private void RaceStart()
        {
            if (OrientationCheck.IsPortraitEnabled && Input.deviceOrientation == DeviceOrientation.Portrait)
            {
                MinFoV = PortraitMinFoV;
                MaxFoV = PortraitMaxFoV;
            }
            else
            {
                MinFoV = LandscapeMinFoV;
                MaxFoV = LandscapeMaxFoV;
            }

            raceMode = true;
            ResetCamera();
        }

        /// <summary>
        /// Each event is subscribed only if it was found. A null event is skipped rather than
        /// failing.
        /// </summary>
        private void SubscribeToRaceEvents()
        {
            if (vehicleCrashedEvent != null)
            {
                vehicleCrashedEvent.Subscribe(OnVehicleCrashed);
            }
            if (vehicleRestoreCrashEvent != null)
            {
                vehicleRestoreCrashEvent.Subscribe(OnVehicleRespawn);
            }
            if (crossGroundBoostEvent != null)
            {
                crossGroundBoostEvent.Subscribe(OnOverboostActivated);
            }
        }

        private void UnSubscribeToRaceEvents()
        {
            if (vehicleCrashedEvent != null)
            {
                vehicleCrashedEvent.Unsubscribe(OnVehicleCrashed);
            }
            if (vehicleRestoreCrashEvent != null)
            {
                vehicleRestoreCrashEvent.Unsubscribe(OnVehicleRespawn);
            }
            if (crossGroundBoostEvent != null)
            {
                crossGroundBoostEvent.Unsubscribe(OnOverboostActivated);
            }
        }

        /// <summary>
        /// Stops all tweens and snaps the FoV to the current minimum.
        /// </summary>
        private void RaceRestart()
        {
            raceMode = false;
            iTween.Stop(gameObject);
            mainCamera.fieldOfView = MinFoV;
        }

        /// <summary>
        /// Restores the cached target and damping if a crash stored them, clears crash and
        /// overboost state, and snaps the offset to LowSpeedOffset.
        /// </summary>
        private void ResetCamera()
        {
            if (transformFollowerCache != null)
            {
                chaseCamera.Target = transformFollowerCache;
                chaseCamera.RotationDamping = rotationDampingCache;
            }
            crashMode = false;
            transitioningToOverboost = false;

            chaseCamera.TargetOffset = LowSpeedOffset;

            // Skipped while paused, so a reset cannot unpause time.
            if (!PauseGame.IsGamePaused)
            {
                Time.timeScale = 1;
            }
        }

        /// <summary>
        /// Publishes on the global aggregator, so any CameraShakeController listening will react.
        /// </summary>
        private void ShakeCamera()
        {
            Quavarel.EventAggregator.GetEvent<GameCameraShakeEvent>().Publish(gameCameraShakeArguments);
        }

        /// <summary>
        /// iTween.Init prepares the object for tweens. Orientations other than portrait or the two
        /// landscapes keep the serialized limits.
        /// </summary>
        private void Start()
        {
            iTween.Init(gameObject);

            if (OrientationCheck.IsPortraitEnabled && Input.deviceOrientation == DeviceOrientation.Portrait)
            {
                MinFoV = PortraitMinFoV;
                MaxFoV = PortraitMaxFoV;
            }
            else if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft || Input.deviceOrientation == DeviceOrientation.LandscapeRight)
            {
                MinFoV = LandscapeMinFoV;
                MaxFoV = LandscapeMaxFoV;
            }

         }

        /// <summary>
        /// Drops the time scale from 1 to 0.05 over 0.2 seconds. On completion,
        /// BulletTimeTransitionComplete immediately begins the ramp back.
        /// </summary>
        private void StartBulletTime()
        {
            iTween.ValueTo(gameObject, iTween.Hash(
                "name", "bulletTimeTransitionTo",
                "from", 1,
                "to", 0.05f,
                "time", 0.2f,
                "easetype", iTween.EaseType.easeOutQuad,
                "onupdate", "UpdateTimescale",
                "oncomplete", "BulletTimeTransitionComplete",
                "ignoretimescale", false)
                );
        }

        private void Update()
        {
            // Runs every frame, so the blur and vignette stay off at low quality even if something
            // enables them.
            if (QualitySettings.GetQualityLevel() <= 3)
            {
                blurCornersOnBoost = false;
                vignetEffect.enabled = false;
            }
            
            if (TargetBike != null)
            {
                if (!crashMode)
                {
                    if (raceMode)
                    {
                        // For example, speed 30 with MaxSpeed 60 gives 0.5. As t approaches that
                        // value, the landscape FoV heads to Lerp(60, 90, 0.5) = 75. Ratios above 1
                        // are clamped by both Lerps.
                        var blendAmount = TargetBike.CurrentSpeed / TargetBike.MaxSpeed;
                        t = Mathf.SmoothDamp(t, blendAmount, ref smoothVelocity, smoothTime);
                        var targetOffset = Vector3.Lerp(LowSpeedOffset, HiSpeedOffset, t);
                        float targetMaxFoV = MaxFoV;
                        
                        if (ChangeFoV)
                        {
                            // With turbo, the upper limit becomes boostingFOV. At t = 0.5 in
                            // landscape, the FoV heads to Lerp(60, 120, 0.5) = 90.
                            if (TargetBike.IsTurboOn || TargetBike.IsChilliTurboOn)
                                { targetMaxFoV = boostingFOV; }
                            
                            mainCamera.fieldOfView = Mathf.SmoothDamp(mainCamera.fieldOfView,
                                Mathf.Lerp(MinFoV, targetMaxFoV, t), ref fovChangeVelocity, 1);
                        }

                        // Above MaxSpeed the offset is not updated, so the last value stays in
                        // place.
                        if (TargetBike.CurrentSpeed <= TargetBike.MaxSpeed)
                        {
                            var movement = targetOffset;
                            // Skipped while the overboost tween owns TargetOffset, so the two
                            // don't fight.
                            if (!transitioningToOverboost)
                            {
                                movement.x = Mathf.SmoothDamp(chaseCamera.TargetOffset.x, targetOffset.x, ref smoothVelOffset.x, 1f);
                                movement.y = Mathf.SmoothDamp(chaseCamera.TargetOffset.y, targetOffset.y, ref smoothVelOffset.y, 1f);
                                movement.z = Mathf.SmoothDamp(chaseCamera.TargetOffset.z, targetOffset.z, ref smoothVelOffset.z, 1f);

                                chaseCamera.TargetOffset = movement;
                            }
                        }

                        if (vignetEffect != null && blurCornersOnBoost)
                        {
                            if (TargetBike.IsTurboOn || TargetBike.IsChilliTurboOn)
                            {
                                vignetEffect.enabled = true;
                                // Moves a fraction of the remaining distance each frame. At 60 fps
                                // and speed 0.5, that is about 0.008 per frame.
                                vignetEffect.blur = Mathf.Lerp(vignetEffect.blur, targetBlur,
                                                                    blurTransitionSpeed * Time.deltaTime);
                                vignetEffect.blurSpread = 0;
                            }
                            else
                            {
                                vignetEffect.blur = Mathf.Lerp(vignetEffect.blur, 0,
                                                    blurTransitionSpeed * Time.deltaTime);
                                if (vignetEffect.blur == 0)
                                {
                                    vignetEffect.enabled = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Not racing: eases toward raceLineOffset over about one second and turns
                        // the vignette fully off.
                        var movement = chaseCamera.TargetOffset;
                        movement.x = Mathf.SmoothDamp(chaseCamera.TargetOffset.x, raceLineOffset.x, ref smoothVelOffset.x, 1f);
                        movement.y = Mathf.SmoothDamp(chaseCamera.TargetOffset.y, raceLineOffset.y, ref smoothVelOffset.y, 1f);
                        movement.z = Mathf.SmoothDamp(chaseCamera.TargetOffset.z, raceLineOffset.z, ref smoothVelOffset.z, 1f);

                        chaseCamera.TargetOffset = movement;

                        vignetEffect.enabled = false;
                        vignetEffect.blur = 0;
                        vignetEffect.blurDistance = 0;
                    }
                }
                else
                {
                    // Crashed: uses a shorter 0.2 smoothing time toward CrashOffset, so the camera
                    // pulls out faster than during the race.
                    var movement = CrashOffset;
                    movement.x = Mathf.SmoothDamp(chaseCamera.TargetOffset.x, CrashOffset.x, ref smoothVelOffset.x, 0.2f);
                    movement.y = Mathf.SmoothDamp(chaseCamera.TargetOffset.y, CrashOffset.y, ref smoothVelOffset.y, 0.2f);
                    movement.z = Mathf.SmoothDamp(chaseCamera.TargetOffset.z, CrashOffset.z, ref smoothVelOffset.z, 0.2f);

                    chaseCamera.TargetOffset = movement;
                    if (ChangeFoV)
                    {
                        // Drifts the FoV back toward the minimum at a rate of 0.5 per second of
                        // scaled time, which is slow while bullet time is active.
                        mainCamera.fieldOfView = Mathf.Lerp(mainCamera.fieldOfView, minFoV, 0.5f * Time.deltaTime);
                    }

                    vignetEffect.enabled = false;
                    vignetEffect.blur = 0;
                    vignetEffect.blurDistance = 0;
                }
            }
        }

        /// <summary>
        /// iTween onupdate target for both bullet-time tweens.
        /// </summary>
        private void UpdateTimescale(float scale)
        {
            Time.timeScale = scale;
        }
        
        private void SetCameraPortraitOffset(DeviceOrientation deviceOrientation)
        {
            // When portrait is disabled, orientation changes are ignored here and the limits are
            // chosen at race start instead.
            if (!OrientationCheck.IsPortraitEnabled)
                return;

            // Face-up, face-down and unknown orientations leave the current limits unchanged.
            if (deviceOrientation == DeviceOrientation.Portrait)
            {
                minFoV = PortraitMinFoV;
                MaxFoV = PortraitMaxFoV;
            }
            else if (deviceOrientation == DeviceOrientation.LandscapeLeft ||
                     deviceOrientation == DeviceOrientation.LandscapeRight)
            {
                MinFoV = LandscapeMinFoV;
                MaxFoV = LandscapeMaxFoV;
            }
        }

    
    }
}
