/*
 * Runs the computer-controlled driver for one racing vehicle by scoring choices in an integer
 * decision matrix and turning the winning scores into lane changes, wheelies, item activation and
 * turbo. LoadElements must run first: it checks that all six helper components are set, creates
 * the matrix and subscribes the race and trick handlers. Dispose removes those same subscriptions.
 * Each call to Execute starts a loop that reschedules itself every 0.4 seconds and runs UpdateAI.
 * UpdateAI first decays the matrix, then lets each Evaluate method add weighted random votes from
 * the AIProfile affinities, and finally applies the result. Per-frame updates measure ramps so a
 * stunt can be chosen on landing, and trick-completed events chain further flips or stunts while
 * airborne. RaceStart holds evaluation back for a random 4 to 6 seconds.
 */
#region

using System;
using System.Collections.Generic;
using System.Text;
using QuaraVio.ActionProcessing;
using QuaraVio.Contracts;
using QuaraVio.Contracts.Trace;
using QuaraVio.Core;
using QuaraVio.Core.SubActions;
using QuaraVio.NitroChimpWTCore.ComponentAction.Movement;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Controllers.Analytics;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;
#endregion

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Vehicle
{
    /// <summary>
    /// Controls the vehicle exposed as EntityTarget; every matrix vote, stunt choice and speed
    /// change in this class acts on that one vehicle.
    /// </summary>
    public class AIInputAction2 : EntityActionSecondsTimeAction<IVehicleActionObject>
    {
        #region Constructors and Destructors

        #endregion

        #region Public Properties

        /// <summary>
        /// ChangeGearComponent and the other five component properties below must all be assigned
        /// before LoadElements; if any is null, LoadElements logs a warning and returns false.
        /// </summary>
        public ChangeGearAction ChangeGearComponent { get; set; }

        public ChangeLaneAction ChangeLaneComponent { get; set; }

        /// <summary>
        /// Written only in debug builds by LogDecisionMatrix, as the matrix values joined with
        /// underscores, for example "0_1_0_2_0_0_0_1".
        /// </summary>
        public string DecisionMatrixLog { get; set; }

        public DetectEnviromentAction DetectEnviromentComponent { get; set; }

        public FlipAction FlipActionComponent { get; set; }

        public override bool IsDisposable
        {
            get { return true; }
        }

        /// <summary>
        /// True only when LoadElements found a part renderer and Unity reports that renderer as
        /// visible to some camera. Assigned values are ignored. Stunts, the chilli pickup and speed
        /// regulation all depend on this flag.
        /// </summary>
        public bool IsVisible
        {
            get { return visibleRenderer != null && visibleRenderer.isVisible; }
            set { }
        }

        public OvertakeAction OvertakeComponent { get; set; }

        /// <summary>
        /// The affinity fields are compared with Random.Range(0f, 1f), so they act as
        /// probabilities. If the profile is still null when LoadElements runs, it comes from the
        /// character definition, or a new AIProfile is used when the definition has none.
        /// </summary>
        public AIProfile PlayerProfile { get; set; }

        public float RunningDistance
        {
            get { return TrackVehicle.RunningDistance; }
            set { }
        }

        /// <summary>
        /// Positive when this vehicle is ahead of the player. For example, AI at 500 and player at
        /// 540 gives -40. This requires TrackController and its PlayerTrackVehicle to be present.
        /// </summary>
        public float RunningDistanceDifference
        {
            get { return TrackVehicle.RunningDistance - TrackController.PlayerTrackVehicle.RunningDistance; }
            set { }
        }

        public float SpeedModifierLog
        {
            get { return EntityTarget.SpeedModifier; }
            set { }
        }

        public WheelieAction WheelieActionComponent { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// The level manager is cached, then resolved again when the cached one is missing or
        /// reports IsDisposed.
        /// </summary>
        protected LevelManager LevelManager
        {
            get
            {
                if (levelManager == null || (levelManager != null && levelManager.IsDisposed))
                {
                    levelManager = Quavarel.Resolve<LevelManager>();
                }
                return levelManager;
            }
        }

        /// <summary>
        /// A point 7.5 units ahead, built only from the yaw angle so that pitch and roll don't tilt
        /// it. For example, a yaw of 90 degrees turns forward into (1,0,0), which gives position +
        /// (7.5, 0, 0). In local space its x is close to zero, so the hazard checks treat it as a
        /// band centred on the vehicle's heading.
        /// </summary>
        protected Vector3 SphereOrigin
        {
            get
            {
                var orientWhereToLook = Quaternion.Euler(0f, EntityTarget.MyTransform.eulerAngles.y, 0f)*Vector3.forward;
                return EntityTarget.MyTransform.position + orientWhereToLook.normalized*7.5f;
            }
        }

        /// <summary>
        /// Holds one slot per DecisionIndex value, eight in all. The first three slots are lane
        /// scores that carry over between evaluations; RefreshDecisionMatrix zeroes the rest before
        /// each evaluation.
        /// </summary>
        private int[] DecisionMatrix { get; set; }

        private bool DoingFlips
        {
            get { return FlipActionComponent.DoingBackFlip || FlipActionComponent.DoingFrontFlip; }
        }

        /// <summary>
        /// These four lists are null when no detection component is set. The evaluators read Count
        /// without a null check, so the component must be present while UpdateAI runs.
        /// </summary>
        private List<Collider> FoundBoosters
        {
            get { return DetectEnviromentComponent != null ? DetectEnviromentComponent.FoundBoosters : null; }
        }

        private List<Collider> FoundHazards
        {
            get { return DetectEnviromentComponent != null ? DetectEnviromentComponent.FoundHazards : null; }
        }

        private List<Collider> FoundPickups
        {
            get { return DetectEnviromentComponent != null ? DetectEnviromentComponent.FoundPickups : null; }
        }

        private List<Collider> FoundRacers
        {
            get { return DetectEnviromentComponent != null ? DetectEnviromentComponent.FoundRacers : null; }
        }

        /// <summary>
        /// Treated as protected when the vehicle reports IsInvulnerable or sits on layer 14.
        /// CorrectLane and the hazard scoring then favour the center lane and hazards.
        /// </summary>
        private bool IsInvulnerableOrShield
        {
            get { return EntityTarget.IsInvulnerable || EntityTarget.Layer == 14; }
        }

        /// <summary>
        /// Converting the transform's own position into its own local space gives the origin, up to
        /// float error. Comparisons against this value therefore test the sign of a local x
        /// relative to the vehicle itself.
        /// </summary>
        private Vector3 MyTransformRelativePosition
        {
            get { return EntityTarget.MyTransform.InverseTransformPoint(EntityTarget.MyTransform.position); }
        }

        /// <summary>
        /// Resolved from the container on every access, not cached.
        /// </summary>
        private PickupTransformCollector PickupCollector
        {
            get { return Quavarel.Resolve<PickupTransformCollector>(); }
        }

        /// <summary>
        /// Resolved only when the container can supply one, so this can return null. A disposed
        /// instance is replaced on the next access.
        /// </summary>
        private TrackController TrackController
        {
            get
            {
                if (trackController == null || (trackController != null && trackController.IsDisposed))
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
        /// Looked up by the vehicle's instance id on first use and cached. RaceStart clears the
        /// cache so the next race looks it up again. The lookup requires TrackController to be
        /// non-null.
        /// </summary>
        private TrackVehicle TrackVehicle
        {
            get
            {
                if (trackVehicle == null)
                {
                    trackVehicle = TrackController.GetVehicleByID(EntityTarget.GetInstanceID());
                }
                return trackVehicle;
            }
        }

        /// <summary>
        /// Share of the race time spent on screen, in percent. For example, 30 visible seconds in a
        /// 120-second race gives 25. With zero race time the float division yields infinity or NaN.
        /// </summary>
        private float VisiblePercent
        {
            get { return visibleCounter*100f/(float) TrackController.RaceTimeTimeSpan.TotalSeconds; }
            set { }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// The six unsubscriptions mirror the subscriptions in LoadElements. The Disposed guard
        /// keeps a second call from repeating them, while base.Dispose runs every time. Stopping
        /// evaluateTimeEvent keeps a pending CanEvaluate callback from firing after disposal. The
        /// 0.4-second loop stops on its own once Disposed reads true.
        /// </summary>
        public override void Dispose()
        {
            if (!Disposed)
            {
                Quavarel.Log(string.Format("AI Input disposed: {0}", EntityTarget.GetInstanceID()));

                EventAgregatorExtensions.GetEvent<RaceStartEvent>(Quavarel.EventAggregator)
                    .Unsubscribe(RaceStart);

                EventAgregatorExtensions.GetEvent<RaceFinishedEvent>(Quavarel.EventAggregator)
                    .Unsubscribe(AIRaceFinished);

                EventAgregatorExtensions.GetEvent<RaceRestartEvent>(Quavarel.EventAggregator)
                    .Unsubscribe(ResetAction);

                EventAgregatorExtensions.GetEvent<RaceFinishedEvent>(EntityCache.ActionObjectEventAggregator)
                    .Unsubscribe(RaceFinished);

                EventAgregatorExtensions.GetEvent<TrickCompletedEvent>(EntityCache.ActionObjectEventAggregator)
                    .Unsubscribe(TrickCompleted);

                EventAgregatorExtensions.GetEvent<VehicleCrashedEvent>(EntityCache.ActionObjectEventAggregator)
                    .Unsubscribe(TrickCanceled);

                trackController = null;
                trackVehicle = null;
                ChangeGearComponent = null;
                ChangeLaneComponent = null;
                OvertakeComponent = null;
                FlipActionComponent = null;
                WheelieActionComponent = null;
                DetectEnviromentComponent = null;

                if (evaluateTimeEvent != null)
                {
                    Quavarel.Timer.StopTimeEvent(evaluateTimeEvent);
                    evaluateTimeEvent = null;
                }
            }
            base.Dispose();
        }

        

        /// <summary>
        /// Every call starts another self-rescheduling evaluation chain before the base timing
        /// logic runs.
        /// </summary>
        public override void Execute()
        {

            FrecuencyExecuteAI();
            if (optimization)
            {
            }
            base.Execute();
        }

        /// <summary>
        /// Runs one evaluation, then schedules itself again 0.4 seconds later. It stops only when
        /// Disposed is true at the time it fires.
        /// </summary>
        void FrecuencyExecuteAI()
        {
            if (!Disposed) {
                UpdateAI();

                Quavarel.Timer.ScheduleTimeEvent(() => {
                    FrecuencyExecuteAI();
                }, 0.4f);
            }
        }

        /// <summary>
        /// Runs every frame while racing. It accumulates on-screen time, keeps the throttle on, and
        /// after the start delay measures ramps and drives airborne tricks.
        /// </summary>
        public override void ExecuteFrameUpdate()
        {
            if (EntityTarget.IsRacing)
            {
                CountVisibleCharacter();

                EntityTarget.Accelerate();

                if (canEvaluate)
                {
                    // While a wheel is down, each frame with a ground angle of 45 degrees or more
                    // extends the ramp run. The first frame under 45 degrees copies the run length
                    // into rampRaiting and evaluates a stunt. EvaluateStunt must run before
                    // rampAngle is reset, because it reads the last steep angle. The run is
                    // counted in frames, not seconds, so a ramp of 20 frames at 50 degrees gives
                    // rampRaiting 20 and rampAngle 50.
                    if (EntityTarget.BackWheelGrounded || EntityTarget.FrontWheelGrounded)
                    {
                        if (EntityTarget.AngleGround < 45f)
                        {
                            rampRaiting = rampSizeCounter;

                            if (rampSizeCounter > 0)
                            {
                                EvaluateStunt();
                            }

                            rampSizeCounter = 0;
                            rampAngle = 0f;
                        }
                        else
                        {
                            rampSizeCounter++;
                            rampAngle = EntityTarget.AngleGround;
                        }
                    }

                    // Flip tricks renew the flip type on every falling frame. Any other chosen
                    // trick is announced only once, guarded by trickStarted, and only after the
                    // vehicle is more than 4.5 units above the ground.
                    if (EntityTarget.IsFalling)
                    {
                        if (currentTrick == TrickType.BackFlip)
                        {
                            FlipActionComponent.FlipType = FlipType.Back;
                        }
                        else if (currentTrick == TrickType.FrontFlip)
                        {
                            FlipActionComponent.FlipType = FlipType.Front;
                        }
                        else if (currentTrick != TrickType.None && !trickStarted && EntityTarget.DistanceToGround > 4.5f)
                        {
                            trickStarted = true;

                            EventAgregatorExtensions.GetEvent<TrickMessageEvent>(EntityCache.ActionObjectEventAggregator).Publish(currentTrick);
                        }
                    }
                }
            }
            base.ExecuteFrameUpdate();
        }

        /// <summary>
        /// Sets the base action's wait time, then fails early, with a logged warning, unless all
        /// six components are set. The result is true only when both this setup and the base
        /// LoadElements succeed.
        /// </summary>
        public override bool LoadElements()
        {
            WaitTime = 0.25f;

            var initSuccessfull = ChangeGearComponent != null && ChangeLaneComponent != null &&
                                  FlipActionComponent != null && WheelieActionComponent != null &&
                                  DetectEnviromentComponent != null && OvertakeComponent != null;

            if (initSuccessfull)
            {
                if (PlayerProfile == null)
                {
                    if (EntityTarget.CharacterDefinition.CharacterAIProfile != null)
                    {
                        PlayerProfile = EntityTarget.CharacterDefinition.CharacterAIProfile;
                    }
                    else
                    {
                        PlayerProfile = new AIProfile();
                    }
                }
                // The profile's OffRoader value is overwritten with 0.05 here, so CorrectLane and
                // CalculateHazardAffinity roll against 5% whatever the profile held.
                PlayerProfile.OffRoader = 0.05f;
                DecisionMatrix = new int[Enum.GetValues(typeof (DecisionIndex)).Length];
                ChangeLaneComponent.Sensitivity = 1f;

                // Race lifecycle events come from the global aggregator, while finish, trick and
                // crash events come from this entity's own aggregator. RaceFinishedEvent is
                // subscribed on both, and reportedVisibleAnalytic keeps the analytic from being
                // reported twice.
                EventAgregatorExtensions.GetEvent<RaceStartEvent>(Quavarel.EventAggregator)
                    .Subscribe(RaceStart);

                EventAgregatorExtensions.GetEvent<RaceFinishedEvent>(Quavarel.EventAggregator)
                    .Subscribe(AIRaceFinished);

                EventAgregatorExtensions.GetEvent<RaceRestartEvent>(Quavarel.EventAggregator)
                    .Subscribe(ResetAction);
              
                EventAgregatorExtensions.GetEvent<RaceFinishedEvent>(EntityCache.ActionObjectEventAggregator)
                    .Subscribe(RaceFinished);

                EventAgregatorExtensions.GetEvent<TrickCompletedEvent>(EntityCache.ActionObjectEventAggregator)
                    .Subscribe(TrickCompleted);

                EventAgregatorExtensions.GetEvent<VehicleCrashedEvent>(EntityCache.ActionObjectEventAggregator)
                    .Subscribe(TrickCanceled);

                startBoostEvent = EventAgregatorExtensions.GetEvent<CrossGroundBoostEvent>(EntityCache.ActionObjectEventAggregator);
                startBoostArgs = new CrossGroundBoostArgument {
                    Force = 50f
                };

                // Only the first vehicle part that has a renderer is kept. If none has one,
                // visibleRenderer stays null and IsVisible is always false.
                if (EntityTarget.VehicleConfig.VehicleParts != null)
                {
                    for (int i = 0; i < EntityTarget.VehicleConfig.VehicleParts.Count; i++)
                    {
                        if (EntityTarget.VehicleConfig.VehicleParts[i].HasRenderer)
                        {
                            visibleRenderer = EntityTarget.VehicleConfig.VehicleParts[i].MyRenderer;
                            break;
                        }
                    }
                }
            }
            else
            {
                Quavarel.LogWarning("AI Input components are null");
            }

            return initSuccessfull && base.LoadElements();
        }

        /// <summary>
        /// Skipped while bumped, oiled, not racing or still inside the start delay. The order
        /// matters: the matrix is decayed first, every evaluator then adds votes, and only
        /// afterwards are the lane, item, wheelie and turbo decisions applied from the totals.
        /// </summary>
        public void UpdateAI()
        {
            if (!EntityTarget.OnBumpCooldown && !EntityTarget.IsOiled && EntityTarget.IsRacing && canEvaluate)
            {
                RefreshDecisionMatrix();
                CorrectLane();
                EvaluateItems();
                EvaluateHazards();
                EvaluateRacers();
                EvaluateBoosters();
                EvaluateWheelie();
                EvaluateBoostOverPercentage();
                UpdateChangeLaneComponent(DecisionMatrix, ChangeLaneComponent);
                // An item is activated whenever its vote is positive, but only while the vehicle
                // angle is between 0 and 45 degrees.
                if (DecisionMatrix[(int) DecisionIndex.Item] > 0 &&
                    EntityTarget.AngleVehicle >= 0 && EntityTarget.AngleVehicle < 45)
                {
                    EventAgregatorExtensions.GetEvent<SubActionActivatedEvent>(EntityTarget.ActionProcessor.ActionObjectEventAggregator).Publish();
                }
                UpdateStuntsWheelieComponent(DecisionMatrix, WheelieActionComponent);

                if (Debug.isDebugBuild)
                {
                    LogDecisionMatrix();
                }
                previousPositionZ = EntityTarget.MyTransform.position.z;
                ActiveTurbo();
            }
        }

        protected override void ExecuteSecondUpdate()
        {
        }

        /// <summary>
        /// Moves the world-space bounds centre into the vehicle's local space, so x gives the
        /// sideways offset.
        /// </summary>
        protected Vector3 GetRelativeColliderBoundsCenter(Bounds bounds)
        {
            return EntityTarget.MyTransform.InverseTransformPoint(bounds.center);
        }

        /// <summary>
        /// Transforms the extents as a vector, so the vehicle's rotation and scale apply but its
        /// position does not.
        /// </summary>
        protected Vector3 GetRelativeColliderBoundsExtent(Bounds bounds)
        {
            return EntityTarget.MyTransform.InverseTransformVector(bounds.extents);
        }

        #endregion
        #region Decision matrix logic

        /// <summary>
        /// Returns 2 when a uniform roll lands at or below the affinity, and 1 otherwise. An
        /// affinity of 0.3 gives 2 about 30% of the time, and an affinity of 1 always gives 2.
        /// </summary>
        private static int CalculateDecisionValue(float profileAffinity)
        {
            int value = 1;
            if (UnityEngine.Random.Range(0f, 1f) <= profileAffinity)
            {
                value = 2;
            }
            return value;
        }

        /// <summary>
        /// Picks a lane from the first three slots. Center wins outright only when it is strictly
        /// higher than both sides. If all three tie at zero, Center is kept. If all three tie above
        /// zero, the roll gives Right under 0.15, Left over 0.85, and Center otherwise. A tie
        /// between Center and one higher side is a coin flip between them. Otherwise the higher
        /// side wins, and two equal sides are a coin flip. Left maps to LaneUp and Right to
        /// LaneDown. For example, Left 2, Center 1, Right 0 gives LaneUp.
        /// </summary>
        private static void UpdateChangeLaneComponent(int[] localDecisionMatrix, ChangeLaneAction changeLaneComponent)
        {
            if (changeLaneComponent != null && localDecisionMatrix != null && localDecisionMatrix.Length > 3)
            {
                DecisionIndex selectedDecision = DecisionIndex.Center;

                if (localDecisionMatrix[(int)DecisionIndex.Center] > localDecisionMatrix[(int)DecisionIndex.Left] &&
                    localDecisionMatrix[(int)DecisionIndex.Center] > localDecisionMatrix[(int)DecisionIndex.Right])
                {
                    selectedDecision = DecisionIndex.Center;
                }
                else if (localDecisionMatrix[(int)DecisionIndex.Center] == localDecisionMatrix[(int)DecisionIndex.Left] &&
                         localDecisionMatrix[(int)DecisionIndex.Center] == localDecisionMatrix[(int)DecisionIndex.Right])
                {
                    float randomThreshold = UnityEngine.Random.Range(0f, 1f);
                    if (localDecisionMatrix[(int)DecisionIndex.Center] == 0)
                    {
                        selectedDecision = DecisionIndex.Center;
                    }
                    else if (randomThreshold < 0.15)
                    {
                        selectedDecision = DecisionIndex.Right;
                    }
                    else if (randomThreshold > 0.85)
                    {
                        selectedDecision = DecisionIndex.Left;
                    }                        
                    else
                    {
                        selectedDecision = DecisionIndex.Center;
                    }
                }
                else if (localDecisionMatrix[(int)DecisionIndex.Center] == localDecisionMatrix[(int)DecisionIndex.Left] &&
                         localDecisionMatrix[(int)DecisionIndex.Left] > localDecisionMatrix[(int)DecisionIndex.Right])
                {
                    if (UnityEngine.Random.Range(0f, 1f) < 0.5)
                    {
                        selectedDecision = DecisionIndex.Center;
                    }
                    else
                    {
                        selectedDecision = DecisionIndex.Left;
                    }
                }
                else if (localDecisionMatrix[(int)DecisionIndex.Center] == localDecisionMatrix[(int)DecisionIndex.Right] &&
                        localDecisionMatrix[(int)DecisionIndex.Right] > localDecisionMatrix[(int)DecisionIndex.Left])
                {
                    if (UnityEngine.Random.Range(0f, 1f) < 0.5)
                    {
                        selectedDecision = DecisionIndex.Center;
                    }
                    else
                    {
                        selectedDecision = DecisionIndex.Right;
                    }
                }
                else if (localDecisionMatrix[(int)DecisionIndex.Left] > localDecisionMatrix[(int)DecisionIndex.Right])
                {
                    selectedDecision = DecisionIndex.Left;
                }
                else if (localDecisionMatrix[(int)DecisionIndex.Right] > localDecisionMatrix[(int)DecisionIndex.Left])
                {
                    selectedDecision = DecisionIndex.Right;
                }
                else if (localDecisionMatrix[(int)DecisionIndex.Right] == localDecisionMatrix[(int)DecisionIndex.Left])
                {
                    if (UnityEngine.Random.Range(0f, 1f) < 0.5)
                    {
                        selectedDecision = DecisionIndex.Right;
                    }
                    else
                    {
                        selectedDecision = DecisionIndex.Left;
                    }
                }

                switch (selectedDecision)
                {
                    case DecisionIndex.Left:
                        changeLaneComponent.LaneSwitch = LaneSwitch.LaneUp;
                        break;
                    case DecisionIndex.Right:
                        changeLaneComponent.LaneSwitch = LaneSwitch.LaneDown;
                        break;
                    default:
                        changeLaneComponent.LaneSwitch = LaneSwitch.None;
                        break;
                }
            }
        }

        /// <summary>
        /// Requests a wheelie whenever the Wheelie slot holds any positive vote, and cancels the
        /// request when it is zero.
        /// </summary>
        private static void UpdateStuntsWheelieComponent(int[] localDecisionMatrix, WheelieAction wheelieComponent)
        {
            if (wheelieComponent != null && localDecisionMatrix != null && localDecisionMatrix.Length > (int)DecisionIndex.Wheelie)
            {
                wheelieComponent.DoWheelie = localDecisionMatrix[(int)DecisionIndex.Wheelie] > 0;
            }
        }

        /// <summary>
        /// Fires an auto-activating chilli pickup lasting 2 seconds, but only while racing, off
        /// screen and more than 35 units behind the player.
        /// </summary>
        private void GiveCheatChilli() 
        {
            if (EntityTarget.IsRacing && !IsVisible && RunningDistanceDifference < -35)
            {
                PickupEffectType selectedItem = PickupEffectType.Chilli;
                SubActionFiredArgument itemFiredArguments = new SubActionFiredArgument 
                { 
                    SubActionTime = 2f, 
                    SubActionId = (int)selectedItem, 
                    AutoActivate = true 
                };
                EventAgregatorExtensions.GetEvent<SubActionFiredEvent>(EntityTarget.ActionProcessor.ActionObjectEventAggregator).Publish(itemFiredArguments);
            }
        }

        #endregion

        #region Evaluates

        /// <summary>
        /// Requires at least two turbo votes, so a single vote from EvaluateBoostOverPercentage is
        /// not enough. The turbo charge must also still be above the profile threshold. This method
        /// only turns EnableTurbo on and never turns it off.
        /// </summary>
        void ActiveTurbo() {
            if (!EntityTarget.IsLinked && DecisionMatrix[(int) DecisionIndex.ActivateTurbo] > 1f && 
                EntityTarget.TurboTimerPercentage > PlayerProfile.BoostOverPercentage) {
                EntityTarget.EnableTurbo = true;
            }
        }

        /// <summary>
        /// Handles the global finish event; RaceFinished below handles the same event from the
        /// entity's own aggregator.
        /// </summary>
        private void AIRaceFinished(RaceFinishedEventArguments args)
        {
            Quavarel.Log(string.Format("AI Input race finished ID: {0}", EntityTarget.GetInstanceID()));
            ReportAIAnalytic();
        }

        /// <summary>
        /// Scores how willing the driver is to hit a hazard. A slow-down hazard scores 1 when the
        /// OffRoader roll passes, or 2 for Oil. A destructable hazard adds 1 when Item already
        /// holds more than 1 and the PickupStealer roll succeeds, and it also raises the Item vote.
        /// Either hazard kind adds 2 while invulnerable. For example, a destructable hazard with
        /// Item at 2, a successful roll and a shield scores 3 and leaves Item at 3.
        /// </summary>
        private int CalculateHazardAffinity(HazardType hazardType)
        {
            int hazardChanceValue = 0;
            if ((hazardType & HazardType.SlowDown) == HazardType.SlowDown &&
                UnityEngine.Random.Range(0f, 1f) <= PlayerProfile.OffRoader)
            {
                hazardChanceValue = 1;
                if (hazardType == HazardType.Oil)
                {
                    hazardChanceValue++;
                }
            }

            if (DecisionMatrix[(int) DecisionIndex.Item] > 1)
            {
                // CalculateDecisionValue returns 1 or 2, so after subtracting 1 this is 1 only
                // when the PickupStealer roll succeeded.
                var pickupChanceValue = CalculateDecisionValue(PlayerProfile.PickupStealer) - 1;
                if (pickupChanceValue > 0)
                {
                    if ((hazardType & HazardType.Destructable) == HazardType.Destructable)
                    {
                        hazardChanceValue += 1;
                        DecisionMatrix[(int) DecisionIndex.Item] += 1;
                    }
                }
            }

            if ((hazardType & HazardType.SlowDown) == HazardType.SlowDown ||
                (hazardType & HazardType.Destructable) == HazardType.Destructable)
            {
                if (IsInvulnerableOrShield)
                {
                    hazardChanceValue += 2;
                }
            }

            return hazardChanceValue;
        }

        /// <summary>
        /// Chooses the next trick after one completes in the air. The first block keeps or clears
        /// the flip sequence depending on whether flips remain, the vehicle is above 9.5 and it is
        /// on screen. currentTrick is then reassigned in every path: above 4.5 it gets a random
        /// trick from the first four directions, or the profile's scripted stunt for this chain
        /// step. Exceeding the flip target or ending on None resets the counters and auto-corrects
        /// the vehicle.
        /// </summary>
        void ChainStunt(TrickType completeTrickType) {
            if (flipTargetCount > 0 && EntityTarget.DistanceToGround > 9.5f && IsVisible) {
                currentTrick = completeTrickType;
            }
            else
            {
                currentTrick = TrickType.None;
                flipCount = 0;
                flipTargetCount = 0;

                DecisionMatrix[(int)DecisionIndex.Flip] = 0;
                FlipActionComponent.FlipType = FlipType.None;
                FlipActionComponent.AutoCorrect(float.PositiveInfinity);
            }

            if (EntityTarget.DistanceToGround > 4.5f) {
                // The integer Random.Range excludes its upper bound, so only direction values 0 to
                // 3 are drawn.
                currentTrick = ResolveStuntFromDirection((StuntDirection) UnityEngine.Random.Range(0, 4));
                if (PlayerProfile.Stunts != null && stuntChainCount < PlayerProfile.Stunts.ChainTotal) {
                    Quavarel.Log(string.Format("Stunt stat trick {0} index {1}", currentTrick, stuntChainCount));
                    currentTrick = PlayerProfile.Stunts.SelectStunt(stuntChainCount);
                }
            }
            else {
                currentTrick = TrickType.None;
            }

            if (flipCount > flipTargetCount) {
                flipCount = 0;
                flipTargetCount = 0;
                DecisionMatrix[(int) DecisionIndex.Wheelie] = 0;
                FlipActionComponent.FlipType = FlipType.None;
                FlipActionComponent.AutoCorrect(float.PositiveInfinity);
            }

            if (currentTrick == TrickType.None) {
                stuntChainCount = 0;
				flipCount = 0;
				flipTargetCount = 0;
                DecisionMatrix[(int) DecisionIndex.Flip] = 0;
                FlipActionComponent.FlipType = FlipType.None;
                FlipActionComponent.AutoCorrect(float.PositiveInfinity);
            }
        }

        /// <summary>
        /// On the road, Center gains 1, plus 1 more while protected, and the gutter counter
        /// restarts. In a gutter and not falling, Center gains 1, then either loses 1 on a passed
        /// OffRoader roll or gains 1 more. After more than four consecutive gutter evaluations it
        /// gains another 2. offRoadTimer counts evaluations, roughly 0.4 seconds each, not seconds.
        /// For example, the sixth gutter pass with a failed roll adds 4.
        /// </summary>
        void CorrectLane()
        {
            if (!EntityTarget.IsOnGutterLaneLeft && !EntityTarget.IsOnGutterLaneRight)
            {
                offRoadTimer = 0;
                DecisionMatrix[(int)DecisionIndex.Center]++;
                if(IsInvulnerableOrShield)
                {
                    DecisionMatrix[(int)DecisionIndex.Center]++;
                }
            }
            else
            {
                if (!EntityTarget.IsFalling)
                {
                    int laneIndex = (int)DecisionIndex.Center;
                    DecisionMatrix[laneIndex]++;
                    if(UnityEngine.Random.Range(0f, 1f) <= PlayerProfile.OffRoader)
                    {
                        DecisionMatrix[laneIndex]--;
                    }
                    else
                    {
                        DecisionMatrix[laneIndex]++;
                    }
                    if(offRoadTimer > 4f)
                    {
                        DecisionMatrix[laneIndex]+=2;
                    }

                    if (EntityTarget.IsOnGutterLaneLeft || EntityTarget.IsOnGutterLaneRight)
                    {
                        offRoadTimer++;
                    }
                }
            }
        }

        /// <summary>
        /// Adds frame time, so visibleCounter holds seconds on screen.
        /// </summary>
        private void CountVisibleCharacter()
        {
            if (EntityTarget.IsRacing && IsVisible)
            {
                visibleCounter += Time.deltaTime;
            }
        }

        /// <summary>
        /// Votes toward each detected booster with ObsticleDodger weight. If the vehicle's local x
        /// is below the booster's lower edge, the booster lies at higher x and Right gets the vote.
        /// If it is above the upper edge, Left gets it. A booster straddling the vehicle adds
        /// nothing.
        /// </summary>
        private void EvaluateBoosters()
        {
            if (FoundBoosters.Count > 0)
            {
                for (int i = 0; i < FoundBoosters.Count; i++)
                {
                    var bounds = FoundBoosters[i].bounds;
                    var center = GetRelativeColliderBoundsCenter(bounds);
                    var extent = GetRelativeColliderBoundsExtent(bounds);

                    var leftSide = center + extent;
                    var rightSide = center - extent;

                    if (MyTransformRelativePosition.x < rightSide.x)
                    {
                        DecisionMatrix[(int) DecisionIndex.Right] += CalculateDecisionValue(PlayerProfile.ObsticleDodger);
                    }
                    else if (MyTransformRelativePosition.x > leftSide.x)
                    {
                        DecisionMatrix[(int) DecisionIndex.Left] += CalculateDecisionValue(PlayerProfile.ObsticleDodger);
                    }
                }
            }
        }

        /// <summary>
        /// Adds turbo votes when not linked. Being above the profile threshold adds 1, plus 1 on a
        /// coin flip, and being above 0.9 adds another 1. For example, 0.95 against a threshold of
        /// 0.5 yields 2 or 3 votes.
        /// </summary>
        private void EvaluateBoostOverPercentage()
        {
            if (!EntityTarget.IsLinked)
            {
                if (EntityTarget.TurboTimerPercentage > PlayerProfile.BoostOverPercentage)
                {
                    DecisionMatrix[(int) DecisionIndex.ActivateTurbo]++;

                    if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
                    {
                        DecisionMatrix[(int) DecisionIndex.ActivateTurbo] += 1;
                    }
                }
                if (EntityTarget.TurboTimerPercentage > 0.9f)
                {
                    DecisionMatrix[(int) DecisionIndex.ActivateTurbo] += 1;
                }
            }
        }

        /// <summary>
        /// Runs only when the ObsticleDodger roll passes, and then reacts to the nearest detected
        /// hazard. Squared distance is used because it orders distances the same way without a
        /// square root. If the vehicle is already more than 0.35 beyond either hazard edge, Center
        /// gets a vote. Otherwise the vehicle is pushed toward the side of the hazard centre it
        /// already sits on.
        /// </summary>
        private void EvaluateHazards()
        {
            if (UnityEngine.Random.Range(0f, 1f) <= PlayerProfile.ObsticleDodger)
            {
                HazardCollisionTrigger currentFoundHazard = null;
                Bounds auxBounds = new Bounds();
                float auxMagnitude = float.MaxValue;

                for (int i = 0; i < FoundHazards.Count; i++)
                {
                    var foundHazard = (FoundHazards[i]).gameObject.GetComponent<HazardCollisionTrigger>();
                    if (foundHazard != null)
                    {
                        var distance = foundHazard.MyTransform.position - EntityTarget.MyTransform.position;
                        float distanceMagnitude = distance.sqrMagnitude;
                        if (distanceMagnitude < auxMagnitude)
                        {
                            auxMagnitude = distanceMagnitude;
                            currentFoundHazard = foundHazard;
                            auxBounds = FoundHazards[i].bounds;
                        }
                    }
                }

                if (currentFoundHazard != null)
                {
                    var center = GetRelativeColliderBoundsCenter(auxBounds);
                    var extent = GetRelativeColliderBoundsExtent(auxBounds);

                    var leftSide = center + extent;
                    var rightSide = center - extent;

                    // For example, a hazard centred at x 0.5 with extent 1 has edges at 1.5 and
                    // -0.5. The vehicle at 0 is not clear of either, and neither edge lies 10
                    // beyond the heading band, so the final branch finds 0 below 0.5 and votes
                    // Left.
                    if (MyTransformRelativePosition.x > leftSide.x + DISTANCE_TO_HAZARD_OFFSET || MyTransformRelativePosition.x < rightSide.x - DISTANCE_TO_HAZARD_OFFSET)
                    {
                        DecisionMatrix[(int)DecisionIndex.Center]++;
                        return;
                    }
                    if (leftSide.x > EntityTarget.MyTransform.InverseTransformPoint(SphereOrigin).x + DISTANCE_TO_PICKUP)
                    {
                        if (MyTransformRelativePosition.x < center.x)
                        {
                            DecisionMatrix[(int)DecisionIndex.Left] += CalculateDecisionValue(PlayerProfile.ObsticleDodger);
                        }
                        else
                        {
                            DecisionMatrix[(int)DecisionIndex.Right] += CalculateDecisionValue(PlayerProfile.ObsticleDodger);
                        }
                    }
                    else if (rightSide.x < EntityTarget.MyTransform.InverseTransformPoint(SphereOrigin).x - DISTANCE_TO_PICKUP)
                    {
                        if (MyTransformRelativePosition.x > center.x)
                        {
                            DecisionMatrix[(int)DecisionIndex.Right] += CalculateDecisionValue(PlayerProfile.ObsticleDodger);
                        }
                        else if (MyTransformRelativePosition.x < center.x)
                        {
                            DecisionMatrix[(int)DecisionIndex.Left] += CalculateDecisionValue(PlayerProfile.ObsticleDodger);
                        }
                    }
                    else
                    {
                        if (MyTransformRelativePosition.x > leftSide.x + DISTANCE_TO_HAZARD_OFFSET || MyTransformRelativePosition.x < rightSide.x - DISTANCE_TO_HAZARD_OFFSET)
                        {
                            DecisionMatrix[(int)DecisionIndex.Center]++;
                            return;
                        }
                        if (MyTransformRelativePosition.x > center.x && MyTransformRelativePosition.x <= leftSide.x)
                        {
                            DecisionMatrix[(int)DecisionIndex.Right] += CalculateDecisionValue(PlayerProfile.ObsticleDodger);
                        }
                        else if (MyTransformRelativePosition.x < center.x && MyTransformRelativePosition.x >= rightSide.x)
                        {
                            DecisionMatrix[(int)DecisionIndex.Left] += CalculateDecisionValue(PlayerProfile.ObsticleDodger);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks only at the front of the fired-item queue. Missiles with any hazard or racer
        /// detected, and punch or bat with a racer detected, add 2 or 3. Any other item adds 0 or
        /// 1, so with the Item &gt; 0 check in UpdateAI such items fire at roughly the ItemUser
        /// rate.
        /// </summary>
        private void EvaluateItems()
        {
            if (EntityTarget.SubActionManager.IsQueueWithActions)
            {
                switch ((PickupEffectType)EntityTarget.SubActionManager.ActionFiredQueue.Peek().SubActionId)
                {
                    case PickupEffectType.None:
                        break;
                    case PickupEffectType.Missiles:
                        if (FoundHazards.Count > 0 || FoundRacers.Count > 0)
                        {
                            DecisionMatrix[(int)DecisionIndex.Item] += CalculateDecisionValue(PlayerProfile.ItemUser) + 1;
                        }
                        break;
                    case PickupEffectType.Punch:
                    case PickupEffectType.Bat:
                        if (FoundRacers.Count > 0)
                        {
                            DecisionMatrix[(int)DecisionIndex.Item] += CalculateDecisionValue(PlayerProfile.ItemUser) + 1;
                        }
                        break;
                    default:
                        DecisionMatrix[(int)DecisionIndex.Item] += CalculateDecisionValue(PlayerProfile.ItemUser) - 1;
                        break;
                }
            }
        }

        /// <summary>
        /// Counts only vehicles more than 3.825 and less than 450 units ahead or behind. It votes
        /// into slot 0, 1 or 2, which are Left, Center and Right: Center for a vehicle in the same
        /// lane, otherwise the side where its local x lies. Being linked for more than 0.225
        /// seconds doubles the vote.
        /// </summary>
        private void EvaluateOvertake(IVehicleActionObject vehicle, Vector3 relativePoint) 
        {
            if (vehicle != null)
            {
                var distance = Mathf.Abs(relativePoint.z);
                if (distance < 450f && distance > 3.825f)
                {
                    var diagonal = 1;
                    if (vehicle.CurrentLane == EntityTarget.CurrentLane)
                    {
                        diagonal = 1;
                    }
                    else if (relativePoint.x > 0)
                    {
                        diagonal = 2;
                    }
                    else
                    {
                        diagonal = 0;
                    }
                    DecisionMatrix[diagonal]++;

					if (EntityTarget.IsLinked && Time.time - OvertakeComponent.LinkedStartTime > 0.75f * 0.3f) {
						DecisionMatrix[diagonal]++;
					}
                }
            }
        }

        /// <summary>
        /// Skipped when the item queue is full. Detected pickups pull the vote toward their side
        /// with PickupStealer weight, using the same edge test as boosters. With none detected, the
        /// collector's next pickup ahead is used, with Vector3.zero meaning none. It votes only
        /// once the vehicle is within 10 units of that pickup's z.
        /// </summary>
        private void EvaluatePickups()
        {
            if (!EntityTarget.SubActionManager.IsQueueFull)
            {
                if (FoundPickups.Count > 0)
                {
                    for (int i = 0; i < FoundPickups.Count; i++)
                    {
                        var bounds = FoundPickups[i].bounds;
                        var center = GetRelativeColliderBoundsCenter(bounds);
                        var extent = GetRelativeColliderBoundsExtent(bounds);

                        var leftSide = center + extent;
                        var rightSide = center - extent;

                        if (MyTransformRelativePosition.x < rightSide.x)
                        {
                            DecisionMatrix[(int)DecisionIndex.Right] += CalculateDecisionValue(PlayerProfile.PickupStealer);
                        }
                        else if (MyTransformRelativePosition.x > leftSide.x)
                        {
                            DecisionMatrix[(int)DecisionIndex.Left] += CalculateDecisionValue(PlayerProfile.PickupStealer);
                        }
                    }
                }
                else
                {
                    PickupCollector.SortList();
                    var nextPick = PickupCollector.SearchForNextPickup(EntityTarget.MyTransform.localPosition.z);

                    if (nextPick != Vector3.zero)
                    {
                        if (nextPick.x < EntityTarget.MyTransform.localPosition.x &&
                            EntityTarget.MyTransform.localPosition.z >= nextPick.z - DISTANCE_TO_PICKUP)
                        {
                            DecisionMatrix[(int)DecisionIndex.Left] += CalculateDecisionValue(PlayerProfile.PickupStealer);
                        }
                        else if (nextPick.x > EntityTarget.MyTransform.localPosition.x && 
                            EntityTarget.MyTransform.localPosition.z >= nextPick.z - DISTANCE_TO_PICKUP)
                        {
                            DecisionMatrix[(int)DecisionIndex.Right] += CalculateDecisionValue(PlayerProfile.PickupStealer);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When linked and the Overtaker roll passes, only the linked vehicle is considered.
        /// Otherwise each other racer is tested by reference against this vehicle. A passed
        /// VehicleCrasher roll adds side-bump and overtake votes toward that racer, and a failed
        /// roll falls back to turbo evasion.
        /// </summary>
        private void EvaluateRacers()
        {
            List<TrackVehicle> racerVehicles = TrackController.TrackVehiclesCache;

            bool decisionToOvertake = EntityTarget.IsLinked && UnityEngine.Random.Range(0f, 1f) < PlayerProfile.Overtaker;

            if (decisionToOvertake)
            {
                Vector3 relativePoint = MyTransformRelativePosition;
                EvaluateOvertake(OvertakeComponent.LinkedVehicle, relativePoint);
            }
            else
            {
                for (int i = 0; i < racerVehicles.Count; i++)
                {
                    if (EntityTarget != racerVehicles[i].Vehicle)
                    {
                        var relativePoint = EntityTarget.MyTransform.InverseTransformPoint(racerVehicles[i].Vehicle.MyTransform.position);
                        if (UnityEngine.Random.Range(0f, 1f) < PlayerProfile.VehicleCrasher)
                        {
                            EvaluateSideBump(racerVehicles[i].Vehicle, relativePoint);
                            EvaluateOvertake(racerVehicles[i].Vehicle, relativePoint);
                        }
                        else
                        {
                            EvaluateTurboEvasion(racerVehicles[i].Vehicle, relativePoint);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Votes toward a racer alongside, within 2 units forward or back. For example, a relative
        /// point of (1.2, 0, 0.5) adds 1 or 2 to Right.
        /// </summary>
        private void EvaluateSideBump(IVehicleActionObject vehicle, Vector3 relativePoint)
        {
            if (relativePoint.z > -2 && relativePoint.z < 2)
            {
                if (relativePoint.x > 0)
                {
                    DecisionMatrix[(int)DecisionIndex.Right] += CalculateDecisionValue(PlayerProfile.VehicleCrasher);
                }
                else
                {
                    DecisionMatrix[(int)DecisionIndex.Left] += CalculateDecisionValue(PlayerProfile.VehicleCrasher);
                }
            }
        }

        /// <summary>
        /// Called on landing from a measured ramp, and only acts while the vehicle is on screen. A
        /// scripted profile stunt takes priority: a scripted flip targets one flip, and any other
        /// trick clears trickStarted so it can be announced. Otherwise a passed StuntMaster roll
        /// picks a trick on long, steep, fast ramps and forces a flip on medium ones. Failing that,
        /// the FlipMaster roll alone can start a flip. For example, a ramp of 20 frames at 50
        /// degrees at speed 32, with a failed flip roll, picks a random direction trick.
        /// </summary>
        void EvaluateStunt() {
            bool wantToStunt = UnityEngine.Random.Range(0f, 1f) < PlayerProfile.StuntMaster;
            bool wantToDoFlip = UnityEngine.Random.Range(0f, 1f) < PlayerProfile.FlipMaster;
            bool wantToCompleteTrick = false;

            if (PlayerProfile.Stunts != null && IsVisible) {

                currentTrick = PlayerProfile.Stunts.SelectStunt(0);
                wantToDoFlip = currentTrick == TrickType.FrontFlip || currentTrick == TrickType.BackFlip;
                Quavarel.Log(string.Format("Stunt stat trick {0} index {1}", currentTrick, 0));

                if (wantToDoFlip) {
                    flipTargetCount = 1;
                    DecisionMatrix[(int) DecisionIndex.Flip] = flipTargetCount;
                }
                else {
                    trickStarted = false;
                }
            }
            else if (wantToStunt && IsVisible) {

                if (rampRaiting > 15f && rampAngle > 35f && EntityTarget.CurrentSpeed > 30f) {
                    wantToCompleteTrick = !wantToDoFlip;
                }
                else if (rampRaiting > 7f && rampAngle > 25f && EntityTarget.CurrentSpeed > 34f) {
                    wantToDoFlip = true;
                    wantToCompleteTrick = false;
                }

                if (wantToDoFlip) {
                    // The integer overload excludes 3, so the target is one or two flips.
                    flipTargetCount = UnityEngine.Random.Range(1, 3);
                    DecisionMatrix[(int) DecisionIndex.Flip] = flipTargetCount;
                    if (UnityEngine.Random.Range(0f, 1f) < 0.5f) {
                        currentTrick = TrickType.BackFlip;
                    }
                    else {
                        currentTrick = TrickType.FrontFlip;
                    }
                }
                else if (wantToCompleteTrick) {
                    trickStarted = false;
                    currentTrick = ResolveStuntFromDirection((StuntDirection) UnityEngine.Random.Range(0, 4));
                }
            }
            else if (wantToDoFlip && IsVisible && rampRaiting > 10f && rampAngle > 30f && EntityTarget.CurrentSpeed > 34f) {

                flipTargetCount = UnityEngine.Random.Range(1, 3);
                DecisionMatrix[(int) DecisionIndex.Flip] = flipTargetCount;
                if (UnityEngine.Random.Range(0f, 1f) < 0.5f) {
                    currentTrick = TrickType.BackFlip;
                }
                else {
                    currentTrick = TrickType.FrontFlip;
                }
            }
        }

        /// <summary>
        /// Acts only while linked and only when LinkedStartTime is not float.MaxValue. It then adds
        /// a turbo vote and lane votes for every open side. With both sides open, one side gets an
        /// extra random vote, so the totals end as 2 and 1 in either order.
        /// </summary>
        private void EvaluateTurboEvasion(IVehicleActionObject vehicle, Vector3 relativePoint)
        {
            if (EntityTarget.IsLinked)
            {
                DecisionMatrix[(int)DecisionIndex.Wheelie] += UnityEngine.Random.Range(0, 1);

                if (!Mathf.Approximately(OvertakeComponent.LinkedStartTime, float.MaxValue))
                {
                    DecisionMatrix[(int)DecisionIndex.ActivateTurbo]++;

                    if (ChangeLaneComponent.CanSwitchDown && ChangeLaneComponent.CanSwitchUp)
                    {
                        if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
                        {
                            DecisionMatrix[(int)DecisionIndex.Left] += 1;
                        }
                        else
                        {
                            DecisionMatrix[(int)DecisionIndex.Right] += 1;
                        }
                    }
                    if (ChangeLaneComponent.CanSwitchUp)
                    {
                        DecisionMatrix[(int)DecisionIndex.Left] += 1;
                    }
                    if (ChangeLaneComponent.CanSwitchDown)
                    {
                        DecisionMatrix[(int)DecisionIndex.Right] += 1;
                    }
                }
            }
        }

        /// <summary>
        /// Runs only when SpeedModifier is not negative and the StuntMaster roll passes. It adds 1
        /// or 2 wheelie votes on near-flat ground when not falling and not already doing a wheelie,
        /// or when the front wheel is down on a slope between 0 and -30 degrees.
        /// </summary>
        private void EvaluateWheelie()
        {
            if (EntityTarget.SpeedModifier >= 0f && UnityEngine.Random.Range(0f, 1f) < PlayerProfile.StuntMaster)
            {
                if ((EntityTarget.AngleGround < 30f && !EntityTarget.IsFalling && !WheelieActionComponent.DoingWheelie) ||
                    (EntityTarget.FrontWheelGrounded && EntityTarget.AngleGround < 0f && EntityTarget.AngleGround > -30f))
                {
                     DecisionMatrix[(int)DecisionIndex.Wheelie] += CalculateDecisionValue(PlayerProfile.StuntMaster);
                }
            }
        }

        private void LogDecisionMatrix()
        {
            // Resetting Length reuses one StringBuilder instead of allocating a new one on every
            // evaluation.
            textMatrix.Length = 0;
            for (int i = 0; i < DecisionMatrix.Length; i++)
            {
                textMatrix.Append(DecisionMatrix[i]);
                if (i < DecisionMatrix.Length - 1)
                {
                    textMatrix.Append("_");
                }
            }
            DecisionMatrixLog = textMatrix.ToString();
        }

        #endregion

        #region Event Handlers

        private void RaceFinished(RaceFinishedEventArguments args)
        {
            ReportAIAnalytic();
        }

        /// <summary>
        /// Evaluation stays off until CanEvaluate fires after a random 4, 5 or 6 seconds; the
        /// integer overload excludes 7. Any pending delay is stopped first so restarts don't leave
        /// two timers. The vehicle cache, visible time and report flag are reset for the new race.
        /// </summary>
        void RaceStart()
        {
            canEvaluate = false;
            if (evaluateTimeEvent != null) {
                Quavarel.Timer.StopTimeEvent(evaluateTimeEvent);
                evaluateTimeEvent = null;
            }
            evaluateTimeEvent = Quavarel.Timer.ScheduleTimeEvent(CanEvaluate, UnityEngine.Random.Range(4, 7));
			trackVehicle = null;
            reportedVisibleAnalytic = false;
            visibleCounter = 0;

            if (UnityEngine.Random.Range(0f, 1f) <= PlayerProfile.StartBoostAfinity) {
            }

            // Converts the silver and gold time caps to seconds, so 1 minute 45 seconds becomes
            // 105. RewardCaps must hold at least three entries.
            if (LevelManager.CurrentTrack != null) {
                capSilverSeconds = (LevelManager.CurrentTrack.RewardCaps[1].TimeCap.Minute * 60) +
                                   LevelManager.CurrentTrack.RewardCaps[1].TimeCap.Second;
                capGoldSeconds = (LevelManager.CurrentTrack.RewardCaps[2].TimeCap.Minute * 60) +
                                 LevelManager.CurrentTrack.RewardCaps[2].TimeCap.Second;
            }
        }

        void CanEvaluate()
        {
            canEvaluate = true;
        }

        #endregion

        #region Decision Methods

        /// <summary>
        /// Creates the matrix if it is missing, then subtracts 2 from each lane score and clamps
        /// it: sides to 0..2 and Center to 0..1. Strong preferences therefore carry over partly;
        /// Left at 5 becomes 2, and Center at 3 becomes 1. Every later slot starts each evaluation
        /// at zero.
        /// </summary>
        private void RefreshDecisionMatrix()
        {
            if (DecisionMatrix == null)
            {
                DecisionMatrix = new int[Enum.GetValues(typeof (DecisionIndex)).Length];
            }

            int value = 2;
            DecisionMatrix[(int)DecisionIndex.Left] = Mathf.Clamp(DecisionMatrix[(int)DecisionIndex.Left] - value, 0, 2);
            DecisionMatrix[(int)DecisionIndex.Center] = Mathf.Clamp(DecisionMatrix[(int)DecisionIndex.Center] - value, 0, 1);
            DecisionMatrix[(int)DecisionIndex.Right] = Mathf.Clamp(DecisionMatrix[(int)DecisionIndex.Right] - value, 0, 2);
            
            for (int i = 3; i < DecisionMatrix.Length; i++)
            {
                DecisionMatrix[i] = 0;
            }
        }

        /// <summary>
        /// When on screen, a previously applied modifier is cleared once. When off screen, the AI
        /// is slowed by 35 or 20 if it is more than 35 or 20 ahead of the player, and sped up by 35
        /// or 20 if it is more than 52.5 or 20 behind. Within 20 either way the modifier is left
        /// unchanged. For example, a difference of -30 gives +20.
        /// </summary>
        private void RegulateSpeed() {
            if (TrackController && TrackController.PlayerTrackVehicle != null && TrackVehicle != null) {
                if (IsVisible) {
                    if (speedModified) {
                        EntityTarget.SpeedModifier = 0f;
                        speedModified = false;
                    }
                }
                else if (RunningDistanceDifference > 35f) {
                    EntityTarget.SpeedModifier = -35f;
                    speedModified = true;
                }
                else if (RunningDistanceDifference > 20f) {
                    EntityTarget.SpeedModifier = -20f;
                    speedModified = true;
                }
                else if (RunningDistanceDifference < -52.5f) {
                    EntityTarget.SpeedModifier = 35f;
                    speedModified = true;
                }
                else if (RunningDistanceDifference < -20f) {
                    EntityTarget.SpeedModifier = 20f;
                    speedModified = true;
                }
            }
        }

        /// <summary>
        /// Estimates the player's race progress as completed laps plus the fraction of the current
        /// lap, divided by total laps. That progress scales the cap to a target time. For example,
        /// lap 2 of 3 at 0.5 gives 0.5, and a 120-second cap gives 60. Race time below the target
        /// slows the AI by 20; otherwise it gains 20.
        /// </summary>
        private void RegulateSpeedEventCap(float capSeconds) {
            if (TrackController && TrackController.PlayerTrackVehicle != null && TrackVehicle != null) {
                float capCheckPercent = (TrackController.PlayerTrackVehicle.LapCount - 1) /
                                        (float) LevelManager.CurrentTrack.TotalLaps +
                                        (TrackController.PlayerTrackVehicle.RunningPercentage / LevelManager.CurrentTrack.TotalLaps);
                float capCheckSeconds = capCheckPercent * capSeconds;
                if (TrackController.RaceTimeTimeSpan.TotalSeconds < capCheckSeconds) {
                    EntityTarget.SpeedModifier = -20f;
                    speedModified = true;
                }
                else {
                    EntityTarget.SpeedModifier = 20f;
                    speedModified = true;
                }
            }
        }

        /// <summary>
        /// Builds the on-screen percentage analytic at most once per race, truncating the
        /// percentage to an int. RaceStart re-arms the flag.
        /// </summary>
        void ReportAIAnalytic() {
            if (!reportedVisibleAnalytic)
            {
                reportedVisibleAnalytic = true;
                TraceContextParameterCollection context = new EventContextParameterCollection();
	            context.AddAnalytic("Onscreen percent", (int) VisiblePercent, true);
            }
        }

        /// <summary>
        /// Marks the analytic as already reported, so a finish after a restart reports nothing
        /// until RaceStart re-arms it. It also stops the vehicle and clears the wheelie and lane
        /// requests.
        /// </summary>
        private void ResetAction()
        {
            reportedVisibleAnalytic = true;
            EntityTarget.CurrentSpeed = 0;
            if (WheelieActionComponent != null)
            {
                WheelieActionComponent.DoWheelie = false;
            }
            if (ChangeLaneComponent != null)
            {
                ChangeLaneComponent.LaneSwitch = LaneSwitch.None;
            }
        }

        /// <summary>
        /// Maps each of the eight directions to a trick, and any other value to None.
        /// </summary>
        private TrickType ResolveStuntFromDirection(StuntDirection stuntDirection) {
            TrickType nextTrick = TrickType.None;

            switch (stuntDirection) {
                case StuntDirection.Up:
                    nextTrick = TrickType.HandStand;
                    break;
                case StuntDirection.Down:
                    nextTrick = TrickType.Surf;
                    break;
                case StuntDirection.Left:
                    nextTrick = TrickType.Superman;
                    break;
                case StuntDirection.Right:
                    nextTrick = TrickType.Split;
                    break;
                case StuntDirection.URight:
                    nextTrick = TrickType.CanCan;
                    break;
                case StuntDirection.DRight:
                    nextTrick = TrickType.Amazon;
                    break;
                case StuntDirection.ULeft:
                    nextTrick = TrickType.Christ;
                    break;
                case StuntDirection.DLeft:
                    nextTrick = TrickType.BreakDance;
                    break;
            }

            return nextTrick;
        }

        /// <summary>
        /// A crash clears the wheelie and flip counters, the flip type and the current trick, so no
        /// trick message remains pending.
        /// </summary>
        void TrickCanceled(CrashDetail crashDetail) {
            wheelieTargetCount = 0;
            DecisionMatrix[(int) DecisionIndex.Wheelie] = 0;
            wheelieCount = 0;

            flipCount = 0;
            FlipActionComponent.FlipType = FlipType.None;

            currentTrick = TrickType.None;
            trickStarted = false;
        }

        /// <summary>
        /// A completed wheelie writes its count into the Wheelie slot before the counters reset,
        /// which keeps the wheelie request active. Flips update the chain and flip counts before
        /// ChainStunt reads them. Other tricks clear trickStarted after chaining so the next trick
        /// can be announced. The wheelie request is refreshed last from the updated matrix.
        /// </summary>
        void TrickCompleted(TrickCompletedEventArguments args) {
            TrickType completeTrickType = args.CompletedTrick;
            switch (completeTrickType) {
                case TrickType.Wheelie:
                    wheelieCount++;
                    DecisionMatrix[(int) DecisionIndex.Wheelie] = wheelieCount;
                    wheelieCount = 0;
                    wheelieTargetCount = 0;
                    break;
                case TrickType.BackFlip:
                case TrickType.FrontFlip:
                    stuntChainCount++;
                    flipCount++;
                    DecisionMatrix[(int)DecisionIndex.Flip] = flipCount;
                    ChainStunt(completeTrickType);
                    break;
                default:
                    stuntChainCount++;
                    ChainStunt(completeTrickType);
                    trickStarted = false;
                    break;
            }
            UpdateStuntsWheelieComponent(DecisionMatrix, WheelieActionComponent);
        }//TrickCompleted

        /// <summary>
        /// Starts as true and becomes false when a missile, punch or bat activation is published.
        /// Missiles publish once for each detected racer in the same lane. Other items are always
        /// activated, and the result stays true for them and for an empty queue.
        /// </summary>
        private bool UseItem()
        {
            bool itemUsed = true;
            if (EntityTarget.SubActionManager.IsQueueWithActions)
            {
                switch ((PickupEffectType)EntityTarget.SubActionManager.ActionFiredQueue.Peek().SubActionId)
                {
                    case PickupEffectType.None:
                        break;
                    case PickupEffectType.Missiles:
                        if (FoundRacers.Count > 0)
                        {
                            for (int i = 0; i < FoundRacers.Count; i++)
                            {
                                 IVehicleActionObject racerVehicle = (FoundRacers[i]).gameObject.GetComponent(typeof(IVehicleActionObject)) as IVehicleActionObject;
                                if (racerVehicle.CurrentLane == EntityTarget.CurrentLane)
                                {
                                    EventAgregatorExtensions.GetEvent<SubActionActivatedEvent>(EntityTarget.ActionProcessor.ActionObjectEventAggregator).Publish();
                                    itemUsed = false;
                                }
                            }
                        }
                        break;
                    case PickupEffectType.Punch:
                    case PickupEffectType.Bat:
                        if (FoundHazards.Count > 0 || FoundRacers.Count > 0)
                        {
                            EventAgregatorExtensions.GetEvent<SubActionActivatedEvent>(EntityTarget.ActionProcessor.ActionObjectEventAggregator).Publish();
                            itemUsed = false;
                        }
                        break;
                    default:
                        EventAgregatorExtensions.GetEvent<SubActionActivatedEvent>(EntityTarget.ActionProcessor.ActionObjectEventAggregator).Publish();
                        break;
                }
            }

            return itemUsed;
        }
		#endregion

        #region Enums

        /// <summary>
        /// The values are array indices into DecisionMatrix. EvaluateOvertake relies on Left,
        /// Center and Right being 0, 1 and 2.
        /// </summary>
        private enum DecisionIndex
        {
            Left = 0,
            Center = 1,
            Right = 2,
            Item = 3,
            Wheelie = 4,
            Flip = 5,
            ComplexStunt = 6,
            ActivateTurbo = 7
        }

        #endregion

        #region Fields

        private const float AI_CHEAT_DISTANCE_MULTIPLIER = 1.75f;
        private const float DETECT_ELEMENTS_PROBABILITY = 0.8f;
        /// <summary>
        /// DISTANCE_TO_HAZARD_OFFSET is the sideways margin by which the vehicle must clear a
        /// hazard edge. DISTANCE_TO_PICKUP sets both the pickup approach distance and the
        /// half-width of the heading band in the hazard checks.
        /// </summary>
        private const float DISTANCE_TO_HAZARD_OFFSET = 0.35f;
        private const float DISTANCE_TO_PICKUP = 10f;
        private const float MAX_DISTANCE_TO_PLAYER = 20f;
        private const float MIN_SPEED_BIG_STUNT = 30f;
        private const float MIN_SPEED_SMALL_STUNT = 34f;
        private const float SPEED_ADD = 20f;
        private const float SPEED_SUBSTRACT = 20f;
        private const float TIME_EVASION = 1f;
        float capGoldSeconds;

        float capSilverSeconds;

        /// <summary>
        /// The trick currently chosen for the air. ExecuteFrameUpdate reads it while falling, and
        /// the trick handlers change it.
        /// </summary>
        TrickType currentTrick;

        int flipCount;

        int flipTargetCount;

        LevelManager levelManager;
        bool optimization = true;

        float distanceToLimits = 2f;

        float distanceToUpdateEvaluations = 3f;

        /// <summary>
        /// Counts consecutive gutter evaluations, not seconds.
        /// </summary>
        float offRoadTimer;

        float previousPositionZ;

        float rampAngle;

        /// <summary>
        /// Length, in frames, of the last steep ramp run, read by EvaluateStunt.
        /// </summary>
        float rampRaiting;

        int rampSizeCounter;

        /// <summary>
        /// Starts true, so nothing is reported before the first RaceStart arms the flag.
        /// </summary>
        bool reportedVisibleAnalytic = true;

        bool speedModified;

        /// <summary>
        /// False until the random start delay ends; it gates UpdateAI and the frame-level stunt
        /// logic.
        /// </summary>
        bool canEvaluate;
        Core.TimeEvent evaluateTimeEvent;
        int stuntChainCount;
        TrackController trackController;
        TrackVehicle trackVehicle;
        /// <summary>
        /// Set once a non-flip trick has been announced in the current jump, to stop the
        /// announcement repeating each frame.
        /// </summary>
        bool trickStarted;
        StringBuilder textMatrix = new StringBuilder();

        /// <summary>
        /// Seconds this vehicle has been on screen during the current race.
        /// </summary>
        float visibleCounter;

        Renderer visibleRenderer;

        int wheelieCount;

        int wheelieTargetCount;
        /// <summary>
        /// The crossing boost event and its argument, with force 50, are prepared once in
        /// LoadElements.
        /// </summary>
        CrossGroundBoostEvent startBoostEvent;
        CrossGroundBoostArgument startBoostArgs;

        #endregion
    }
}
