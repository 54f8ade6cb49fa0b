/*
 * Scans a sphere ahead of a racing vehicle for hazards, other racers, surprise boxes and boosters,
 * and sets the vehicle's rubber-banding flags from its track distance relative to the player. Each
 * frame while the target is racing, ExecuteFrameUpdate runs a throttled overlap scan that refills
 * the four Found lists, then runs the rubber-banding check for non-player vehicles. Track
 * distances come from a TrackController resolved through Quavarel and a TrackVehicle looked up by
 * the target's instance ID, and both are cached. LoadElements must run first to create the lists
 * and subscribe to race restarts, which reset the counters, flags and cached TrackVehicle; Dispose
 * undoes both.
 */
using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.Core.Interfaces;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using System.Collections.Generic;
using QuaraVio.NitroChimpWTCore.Events;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Vehicle
{
    /// <summary>
    /// Detect enviroment action.
    /// </summary>
    public class DetectEnviromentAction : EntityActionSecondsTimeAction<IVehicleActionObject>
    {
        /// <summary>
        /// Radius, in world units, of the overlap sphere used by each scan.
        /// </summary>
        public const float SPHERE_RADIUS = 10f;
        
        /// <summary>
        /// The sphere centre is offset along the vehicle's heading (its transform forward).
        /// Example: a vehicle at z=0 facing world forward scans a 10-unit sphere around z=15.
        /// </summary>
        public const float SPHERE_FORWARE_DIRECTION = 15f;

        /// <summary>
        /// Distance to enable rubberBanding for the first vehicle.
        /// </summary>
        public const float RUBBERBANDING_START_FRONT = 20f;

        /// <summary>
        /// Distance to enable rubberBanding for the last vehicle.
        /// </summary>
        public const float RUBBERBANDING_START_BACK = 20f;

        /// <summary>
        /// Distance to reset rubberBanding for the first vehicle.
        /// </summary>
        public const float RESET_RUBBERBANDING_DISTANCE_FRONT = 20f;

        /// <summary>
        /// Distance to reset rubberBanding for the last vehicle.
        /// </summary>
        public const float RESET_RUBBERBANDING_DISTANCE_BACK = 5f;
        /// <summary>
        /// Minimum seconds between scans; frames in between leave the Found lists holding the
        /// previous scan's results.
        /// </summary>
        private const float DETECT_EVIROMENT_COOLDOWN = 0.3f;
        /// <summary>
        /// Time.time of the last scan; since it starts at zero, the first scan happens once
        /// Time.time passes the cooldown.
        /// </summary>
        private float lastDetectEnviromentTime;

        private TrackController trackController;
        private TrackVehicle trackVehicle;

        /// <summary>
        /// The scan returns only colliders on these three layers, and the switch in
        /// DetectEnviroment has one case for each of them.
        /// </summary>
        private static readonly LayerMask enviromentCollided = 1 << 16 | 1 << Layers.Hazard | 1 << Layers.Vehicle;

        public DetectEnviromentAction()
        {
        }

        public List<Collider> FoundBoosters { get; private set; }

        public bool IsPlayer { get; set; }

        public List<Collider> FoundHazards { get; private set; }

        public List<Collider> FoundPickups { get; private set; }

        /// <summary>
        /// Running totals across scans rather than per-scan counts; they are reset only by
        /// LoadElements and by a race restart.
        /// </summary>
        public int FoundHazardsCount { get; private set; }

        public int FoundPickupsCount { get; private set; }

        /// <summary>
        /// Recomputed at the start of each scan: true when the previous scan found none of that
        /// kind.
        /// </summary>
        public bool CountHazards { get; private set; }

        public bool CountPickups { get; private set; }

        /// <summary>
        /// Gets the founded racers.
        /// </summary>
        /// <value>The founded racers.</value>
        public List<Collider> FoundRacers { get; private set; }

        private TrackController TrackController
        {
            get
            {
                // Re-resolves when nothing is cached or the cached controller was disposed; it
                // stays null if Quavarel cannot resolve one.
                if (this.trackController == null || (this.trackController != null && this.trackController.IsDisposed))
                {
                    if (Quavarel.CanResolve<TrackController>())
                    {
                        this.trackController = Quavarel.Resolve<TrackController>();
                    }
                }

                return this.trackController;
            }
        }

        private TrackVehicle TrackVehicle
        {
            get
            {
                if (this.trackVehicle == null)
                {
                    // Looked up once by the target's instance ID and kept until a race restart
                    // clears the cache.
                    this.trackVehicle = this.TrackController.GetVehicleByID(this.EntityTarget.GetInstanceID());
                }

                return this.trackVehicle;
            }
        }

        /// <summary>
        /// The default distance the entity is from vehicle player.
        /// </summary>
        /// <value>The distance.</value>
        public float RunningDistance
        {
            get
            {
                return this.TrackVehicle.RunningDistance;
            }

            set { }
        }

        /// <summary>
        /// The distance the entity is from vehicle player.
        /// </summary>
        /// <value>The distance.</value>
        public float RunningDistanceDifference
        {
            get
            {
                // Reading this also stores the signed difference on the target as
                // DistanceToPlayer; positive means ahead of the player, e.g. 130 against 100 gives
                // 30.
                this.EntityTarget.DistanceToPlayer = this.TrackVehicle.RunningDistance - this.TrackController.PlayerTrackVehicle.RunningDistance;
                return this.TrackVehicle.RunningDistance - this.TrackController.PlayerTrackVehicle.RunningDistance;
            }

            set { }
        }
        
        /// <summary>
        /// Return if the instance should be disposed.
        /// </summary>
        /// <value><c>true</c> if is disposable; otherwise, <c>false</c>.</value>
        public override bool IsDisposable
        {
            get { return true; }
        }

        public Vector3 SphereOrigin
        {
            get
            {
                Vector3 forward = this.EntityTarget.MyTransform.forward;
                // Recomputed on every read from the current transform, so each scan follows the
                // vehicle's latest position and heading.
                return this.EntityTarget.MyTransform.position + forward * SPHERE_FORWARE_DIRECTION;
            }
        }

        public override void Dispose()
        {
            // Guarded by Disposed so the lists are released and the restart handler is removed
            // only once; after this the lists are null and scanning would fail.
            if (!this.Disposed)
            {
                this.FoundRacers = null;
                this.FoundHazards = null;
                this.FoundPickups = null;
                this.FoundBoosters = null;
                Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(this.OnRaceRestart);
            }

            base.Dispose();
        }

        public override bool LoadElements()
        {
            this.WaitTime = 0.25f;
            bool hasLoaded = true;
            if (hasLoaded)
            {
                // Create list for enviroment objects.
                
                this.FoundHazards = new List<Collider>();
                this.FoundRacers = new List<Collider>();
                this.FoundPickups = new List<Collider>();
                this.FoundBoosters = new List<Collider>();
                // Paired with the Unsubscribe in Dispose.
                Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(this.OnRaceRestart);

                this.FoundHazardsCount = 0;
                this.FoundPickupsCount = 0;
            }
            else
            {
                Quavarel.LogWarning("AI Input components are null");
            }

            return hasLoaded && base.LoadElements();
        }

        protected override void ExecuteSecondUpdate()
        {
        }

        public override void ExecuteFrameUpdate()
        {
            // While the target is not racing, neither step runs, so the lists and flags keep their
            // last values.
            if (this.EntityTarget.IsRacing)
            {
                this.DetectEnviroment();
                this.CalulateRubberBanding();
            }
        }

        private void OnRaceRestart()
        {
            this.FoundHazardsCount = 0;
            this.FoundPickupsCount = 0;

            this.EntityTarget.RubberBandingFront = false;
            this.EntityTarget.RubberBandingBack = false;
            // Clearing the cache forces TrackVehicle to look the vehicle up again after the
            // restart.
            this.trackVehicle = null;
        }

        /// <summary>
        /// Detects the enviroment.
        /// </summary>
        private void DetectEnviroment()
        {
            if (Time.time - this.lastDetectEnviromentTime > DETECT_EVIROMENT_COOLDOWN)
            {
                // Must run before the lists are cleared, or it would always be true. Example: scan
                // 1 finds no pickups; scan 2 counts the two it finds (total 2); scan 3 sees the
                // same two but adds nothing. Counting resumes only after a scan that finds none.
                this.CountPickups = this.FoundPickups.Count <= 0;
                this.CountHazards = this.FoundHazards.Count <= 0;

                this.FoundHazards.Clear();
                this.FoundRacers.Clear();
                this.FoundPickups.Clear();
                this.FoundBoosters.Clear();

                // Centred 15 units ahead along the heading with radius 10; the null check guards
                // the result before it is iterated.
                var objects = Physics.OverlapSphere(this.SphereOrigin, DetectEnviromentAction.SPHERE_RADIUS, enviromentCollided);

                if (objects != null)
                {
                    HazardCollisionTrigger hazard = null;
                    IVehicleActionObject racer = null;
                    SurpriseBoxTrigger surprise = null;
                    BoostTrigger booster = null;

                    for (int i = 0; i < objects.Length; i++)
                    {
                        switch (objects[i].gameObject.layer)
                        {
                            case Layers.Hazard:
                                hazard = objects[i].gameObject.GetComponent<HazardCollisionTrigger>();
                                if (hazard != null && !hazard.IgnoreHazardDetection)
                                {
                                    this.FoundHazards.Add(objects[i]);

                                    // Every non-ignored hazard goes into the list, but only
                                    // indestructible ones add to the count.
                                    if (this.CountHazards && hazard.IsIndestructible)
                                    {
                                        this.FoundHazardsCount++;
                                    }
                                }

                                break;
                            case Layers.Vehicle:
                                // Invulnerable racers are left out of FoundRacers.
                                racer = objects[i].GetComponent(typeof(IVehicleActionObject)) as IVehicleActionObject;
                                if (racer != null && !racer.IsInvulnerable)
                                {
                                    this.FoundRacers.Add(objects[i]);
                                }
                                break;
                                
                            case 16:
                                // We check for the surprise box (pickup) first because absence of a surprise box will trigger more code (boosters) retrieval
                                surprise = objects[i].GetComponent<SurpriseBoxTrigger>();
                                // A surprise box with a disabled collider, or an object without
                                // one, falls through to the booster check.
                                if (surprise != null && surprise.GetComponent<Collider>().enabled)
                                {
                                    this.FoundPickups.Add(objects[i]);
                                    
                                    if (this.CountPickups)
                                    {
                                        this.FoundPickupsCount++;
                                    }
                                }
                                else
                                {
                                    // This code executes only if this object is not a pickup (box with stuff)
                                    booster = objects[i].GetComponent<BoostTrigger>();
                                    if (booster != null)
                                    {
                                        FoundBoosters.Add(objects[i]);
                                    }
                                }

                                break;
                        }
                    }
                }

                this.lastDetectEnviromentTime = Time.time;
            }
        }

        private void CalulateRubberBanding()
        {
            if (!this.EntityTarget.IsPlayer && this.EntityTarget.IsRacing)
            {
                // The absolute gap is used for thresholds; the sign (ahead or behind) is tested
                // separately against the player's RunningDistance.
                float distance = Mathf.Abs(this.RunningDistanceDifference);

                if (this.EntityTarget.RubberBandingFront || this.EntityTarget.RubberBandingBack)
                {
                    // && binds tighter than ||, so the front flag is cleared either when it is set
                    // and the gap is under 20, or whenever the vehicle is behind the player.
                    // Example: front set at 130 against 100; at 115 against 100 the gap of 15
                    // clears it.
                    if (this.EntityTarget.RubberBandingFront && distance < DetectEnviromentAction.RESET_RUBBERBANDING_DISTANCE_FRONT
                        || this.RunningDistance < this.TrackController.PlayerTrackVehicle.RunningDistance)
                    {
                        this.EntityTarget.RubberBandingFront = false;
                    }

                    // The back flag clears only when the gap drops under 5 or the vehicle gets
                    // ahead, so it starts above 20 and ends below 5. Example: set at 70 against
                    // 100, cleared at 96.
                    if (this.EntityTarget.RubberBandingBack && distance < DetectEnviromentAction.RESET_RUBBERBANDING_DISTANCE_BACK
                        || this.RunningDistance > this.TrackController.PlayerTrackVehicle.RunningDistance)
                    {
                        this.EntityTarget.RubberBandingBack = false;
                    }
                }
                else
                {
                    // Only one flag is ever raised here and the other is cleared; equal distances
                    // take the back branch.
                    if (this.RunningDistance > this.TrackController.PlayerTrackVehicle.RunningDistance)
                    {
                        if (distance > DetectEnviromentAction.RUBBERBANDING_START_FRONT)
                        {
                            this.EntityTarget.RubberBandingFront = true;
                            this.EntityTarget.RubberBandingBack = false;
                        }
                    }
                    else
                    {
                        if (distance > DetectEnviromentAction.RUBBERBANDING_START_BACK)
                        {
                            this.EntityTarget.RubberBandingBack = true;
                            this.EntityTarget.RubberBandingFront = false;
                        }
                    }
                }
            }
        }
    }
}
