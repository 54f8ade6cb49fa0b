#region

using System;
using QuaraVio.Core;
using QuaraVio.Core.EventAggregator.Events;
using QuaraVio.Core.Interfaces;
using QuaraVio.NitroChimpWTCore.ComponentAction.Analytics;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

#endregion

namespace QuaraVio.NitroChimpWTCore.Controllers
{
    [AddComponentMenu("NitroChimpWT/Logic/Vehicle crash trigger")]
    public class CrashTrigger : BaseBehaviour
    {
        #region Private fields
        /// <summary>
        /// Maximum difference in X axis before the vehicle considered misaligned.
        /// </summary>
        private const float SUBLANE_ALIGNMENT_TOLERANCE = 2f;                        // Maximum difference in X axis before the vehicle considered misaligned.

        /// <summary>
        /// The threshold to apply the bump force.
        /// </summary>
        private const float APPLY_BUMP_FORCE_THRESHOLD = 0.25f;                       // The threshold to apply the bump force.

        /// <summary>
        /// The hittable layer.
        /// </summary>
        private int hittableLayer;

        /// <summary>
        /// The event used to shake the camera.
        /// </summary>
        private GameCameraShakeEvent cameraShakeEvent;                               // The event used to shake the camera.

        /// <summary>
        /// The player collider.
        /// </summary>
        private BoxCollider playerCollider;                                          // The player collider.

        #endregion

        #region Serialized fields

        /// <summary>
        /// Reference to the vehicle object
        /// </summary>
        [SerializeField]
        private Motorcycle vehicle;                                                  // Reference to the vehicle object
        #endregion

        #region Public properties

        /// <summary>
        /// Gets the trigger's parent vehicle
        /// </summary>
        public IVehicleActionObject Vehicle                                          // Gets the trigger's parent vehicle
        {
            get
            {
                return this.vehicle;
            }
        }

        /// <summary>
        /// Gets or sets the owner vehicle.
        /// </summary>
        public IVehicleActionObject OwnerVehicle { get; set; }

        #endregion

        #region Unity methods
        protected override void Awake()
        {
            // Set the main wall layer
            this.hittableLayer = LayerMask.NameToLayer("Hittable");
        }

        // Use this for initialization
        void Start()
        {
            this.vehicle = this.GetComponentInParent<Motorcycle>();
            this.cameraShakeEvent = Quavarel.EventAggregator.GetEvent<GameCameraShakeEvent>();
        }
        #endregion

        #region Helper methods

        /// <summary>
        /// Checks if two vehicles are aligned in the z axis
        /// </summary>
        /// <param name="me">Me.</param>
        /// <param name="target">Target.</param>
        private static bool VehiclesAligned(IVehicleActionObject me, IVehicleActionObject target)
        {
            if (me.CurrentLane == target.CurrentLane)
            {
                float xDifference = Mathf.Abs(me.CurrentLaneOffset.x - target.CurrentLaneOffset.x);
                if (xDifference <= SUBLANE_ALIGNMENT_TOLERANCE)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Performs the actual bumping (will not be used in the dart and bullet triggers since they do not have a main vehicle)
        /// </summary>
        /// <param name="force">The bump force</param>
        /// <param name="impactedVehicle">The impacted vehicle</param>
        /// <param name="useCameraShake">Whether or not a camera shake should be applied</param>
        public static void SendBumpMessage(Vector3 force, IVehicleActionObject impactedVehicle, bool useCameraShake)
        {
            PerformBump(impactedVehicle, force, true);
        }

        // This function sends the bump message, which effectively causes a vehicle to lose some of its speed.
        public static void SendBumpMessage(Transform objectTransform, IVehicleActionObject attackingVehicle, IVehicleActionObject impactedVehicle, int idVehicleActivatedEffect, bool ignoreWeakness, bool useCameraShake)
        {
            // D is the negative dot product of the pushing object's right axis with its own
            // position, so the plane passes through the object and is spanned by its up and
            // forward axes.
            float dotNormalToWheel = -objectTransform.right.x * objectTransform.position.x - objectTransform.right.y * objectTransform.position.y - objectTransform.right.z * objectTransform.position.z;

            // The plane equation is defined as Ax + By + Cz + D = 0.
            // Where A, B, C are the normal's X, Y, Z.
            // X, Y, Z can be defined as a given point in the plane, in this case we are going to use the wheel's position.
            // The D is defined as the negative dot product between the normal and the point we defined.
            float distWheelToPlane = objectTransform.right.x * impactedVehicle.MyTransform.position.x + objectTransform.right.y * impactedVehicle.MyTransform.position.y + objectTransform.right.z * impactedVehicle.MyTransform.position.z + dotNormalToWheel;

            // We can calculate normally the direction for the push force
            Vector3 normalDir = objectTransform.position - impactedVehicle.MyTransform.position;
            normalDir.Normalize ();
            // This local-space direction is not used below; the push direction comes only from the
            // side of the plane.
            normalDir = objectTransform.InverseTransformDirection (normalDir);
            // The push runs along the impacted vehicle's own right axis, flipped by the plane
            // side, so it is always sideways and never along the track. At a distance of exactly
            // zero, Mathf.Sign gives 1.
            Vector3 normal = impactedVehicle.MyTransform.right * Mathf.Sign (distWheelToPlane);

            // With no attacking vehicle, for example a hazard, the strength defaults to 1.
            float strength = 1f;
            if (attackingVehicle != null)
            {
                strength = attackingVehicle.DriverCharacter.CharacterStrength;
            }

            bool applyBumpForce = false;

            float bumpForceFloat = 100f;
            float hopeForce = 60f;

            // This check reads the weakness from before this hit adds to it, so a first hit from
            // zero weakness moves the vehicle only if ignoreWeakness is set or the attacker has
            // chilli turbo.
            if (impactedVehicle.BumpWeakness >= APPLY_BUMP_FORCE_THRESHOLD || ignoreWeakness)
            {
                applyBumpForce = true;
            }

            // Chilli turbo always forces the push and doubles the base force and the strength, so
            // the weakness gained below doubles too.
            if (attackingVehicle != null && attackingVehicle.IsChilliTurboOn)
            {
                bumpForceFloat = bumpForceFloat * 2f;
                hopeForce = hopeForce * 1.5f;
                strength = strength * 2f;
                applyBumpForce = true;
            }

            if (!impactedVehicle.IsInvulnerable)
            {
                // Example: strength 2 and defence 1 give 0.3; strength 1 and defence 2 give -0.3,
                // which is raised to 0.1, so every hit on a vulnerable vehicle adds at least 0.1
                // before any halving. The weakness is never reset here, so it grows across hits.
                float bumpWeaknessFinal = 0.3f * strength - 0.3f * impactedVehicle.DriverCharacter.CharacterDefence;

                if (bumpWeaknessFinal <= 0f)
                {
                    bumpWeaknessFinal = 0.1f;
                }
                // Halve the bump weakness when rubber banding is applied
                if (impactedVehicle.RubberBandingBack == true)
                {
                    bumpWeaknessFinal = bumpWeaknessFinal * 0.5f;
                }
                impactedVehicle.BumpWeakness = impactedVehicle.BumpWeakness + bumpWeaknessFinal;
            }

            // Once the total weakness reaches 1, both forces double again. With chilli turbo that
            // makes the bump 400 and the hop 180 before scaling.
            if (impactedVehicle.BumpWeakness >= 1f)
            {
                bumpForceFloat = bumpForceFloat * 2f;
                hopeForce = hopeForce * 2f;
            }

            // The names are crossed: finalHopeForce is built from the bump force and becomes the
            // sideways push, and finalForce is built from the hop force and becomes the upward
            // hop. Example: weakness 0.5 gives a push of 150 and a hop of 90.
            float finalHopeForce = (1f + impactedVehicle.BumpWeakness) * bumpForceFloat;
            float finalForce = (1f + impactedVehicle.BumpWeakness) * hopeForce;

            // A shield enhancement divides both forces by 1.5, so a push of 150 becomes 100.
            if (impactedVehicle.ShieldEnhancementActive)
            {
                finalHopeForce = finalHopeForce / 1.5f;
                finalForce = finalForce / 1.5f;
            }

            // The lane change follows the same plane side as the push, so the vehicle is moved and
            // switches lane in the same direction.
            if (distWheelToPlane >= 0)
            {
                impactedVehicle.ChangeLaneComponent.LaneSwitch = ComponentAction.Movement.LaneSwitch.LaneDown;
            }
            else
            {
                impactedVehicle.ChangeLaneComponent.LaneSwitch = ComponentAction.Movement.LaneSwitch.LaneUp;
            }

            // impactedVehicle has already been dereferenced above, so this null check and the one
            // below never change the result. A layer 14 object hitting a vehicle in chilli turbo
            // only sets its speed to 5; no force is applied and no VehicleBumpedEvent is
            // published.
            if (objectTransform.gameObject.layer == 14 && impactedVehicle != null && impactedVehicle.IsChilliTurboOn == true)
            {
                impactedVehicle.CurrentSpeed = 5f;
            }
            else
            {
                if (impactedVehicle.RubberBandingBack == true)
                {
                    // The constant 0.25 is reused here as a scale factor, so a rubber-banding
                    // vehicle gets a quarter of the sideways push on top of its halved weakness
                    // gain.
                    finalHopeForce = finalHopeForce * APPLY_BUMP_FORCE_THRESHOLD;
                }

                PerformBump(impactedVehicle, normal * finalHopeForce, finalForce, applyBumpForce);
            }


			BumpDetails vbEventData = new BumpDetails();

            if(impactedVehicle != null)
            {
				vbEventData.affectedVehicle = impactedVehicle;
				vbEventData.idVehicleDoingBump = idVehicleActivatedEffect;
            }

            if(objectTransform != null)
            {
                // vehicleDoingBump is filled only when the pushing object itself carries the
                // vehicle component; otherwise listeners have just the id.
                IVehicleActionObject bumpVehicle = objectTransform.GetComponent(typeof(IVehicleActionObject)) as IVehicleActionObject;

                if(bumpVehicle != null)
                {
                    vbEventData.vehicleDoingBump = bumpVehicle;
                }
                
            }

            Quavarel.EventAggregator.GetEvent<VehicleBumpedDetailsEvent> ().Publish (vbEventData);

            // These debug lines draw only in the editor and last 3 seconds.
            if (Application.isEditor)
            {
                Debug.DrawLine(objectTransform.position, objectTransform.position + normal * 4, Color.yellow, 3f);
                Debug.DrawLine(objectTransform.position, objectTransform.position + Vector3.up * 1, Color.yellow, 3f);
            }

            if (useCameraShake)
            {
                // One shared static arguments object is changed and published twice, so a listener
                // that keeps the reference afterwards sees the second vehicle's id.
                gameCameraShakeArguments.EffectMagnitude = GameCameraShakeEvent.SOFT_MAGNITUDE;
                gameCameraShakeArguments.EffectTime = GameCameraShakeEvent.SOFT_SHAKE_TIME;
                gameCameraShakeArguments.VehicleId = impactedVehicle.GetInstanceID();
                Quavarel.EventAggregator.GetEvent<GameCameraShakeEvent>().Publish(gameCameraShakeArguments);

                gameCameraShakeArguments.EffectMagnitude = GameCameraShakeEvent.SOFT_MAGNITUDE;      // Mini shake for other vehicles
                gameCameraShakeArguments.EffectTime = GameCameraShakeEvent.SOFT_SHAKE_TIME;
                gameCameraShakeArguments.VehicleId = idVehicleActivatedEffect;
                Quavarel.EventAggregator.GetEvent<GameCameraShakeEvent>().Publish(gameCameraShakeArguments);
            }
            
            return;
        }

        /// <summary>
        /// Perform the bump action
        /// </summary>
        /// <param name="impactedVehicle">The impacted vehicle</param>
        /// <param name="bumpForce">The bumb force</param>
        /// <param name="hopForce">The hop force</param>
        /// <param name="applyBumpForce">Whether or not the bump force should be applied</param>
        public static void PerformBump(IVehicleActionObject impactedVehicle, Vector3 bumpForce, float hopForce, bool applyBumpForce = true)
        {
            if(applyBumpForce == true)
            {
                // The hop is always added upward, whatever the sign of hopForce.
                bumpForce.y += Mathf.Abs(hopForce);
                impactedVehicle.MyRigidbody.AddForce(bumpForce);
            }

			// The bumped event is published even when no force is applied, so listeners react to
			// blocked bumps too.
			impactedVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleBumpedEvent> ().Publish ();
        }

        /// <summary>
        /// Perform the bump action
        /// </summary>
        /// <param name="impactedVehicle">The impacted vehicle</param>
        /// <param name="bumpForce">The bumb force</param>
        /// <param name="applyBumpForce">Whether or not the bump force should be applied</param>
        public static void PerformBump(IVehicleActionObject impactedVehicle, Vector3 bumpForce, bool applyBumpForce = true)
        {
            if(applyBumpForce == true)
            {
                impactedVehicle.MyRigidbody.AddForce(bumpForce);
            }

            impactedVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleBumpedEvent> ().Publish ();
        }

        /// <summary>
        /// Sends the bump message.
        /// </summary>
        /// <param name="objectTransform">Object transform.</param>
        /// <param name="attackingVehicle">Attacking vehicle.</param>
        /// <param name="impactedVehicle">Impacted vehicle.</param>
        /// <param name="idVehicleActivatedEffect">Id vehicle activated effect.</param>
        public static void SendBumpMessage(Transform objectTransform, IVehicleActionObject attackingVehicle, IVehicleActionObject impactedVehicle, int idVehicleActivatedEffect)
        {
            SendBumpMessage(objectTransform, attackingVehicle, impactedVehicle, idVehicleActivatedEffect, false, true);
        }

        /// <summary>
        /// Sends the bump message.
        /// </summary>
        /// <param name="objectTransform">Object transform.</param>
        /// <param name="attackingVehicle">Attacking vehicle.</param>
        /// <param name="impactedVehicle">Impacted vehicle.</param>
        /// <param name="idVehicleActivatedEffect">Id vehicle activated effect.</param>
        /// <param name="ownerActionVehicle">> Owner action vehicle.</param>
        public static void SendBumpMessage(Transform objectTransform, IVehicleActionObject attackingVehicle, IVehicleActionObject impactedVehicle, int idVehicleActivatedEffect, IVehicleActionObject ownerActionVehicle)
        {
            // ownerActionVehicle is not passed on.
            SendBumpMessage(objectTransform, attackingVehicle, impactedVehicle, idVehicleActivatedEffect);
        }

        /// <summary>
        /// Sends the crash message.
        /// </summary>
        /// <param name="crashVehicle">Crash vehicle.</param>
        /// <param name="crashResponsible">Crash responsible.</param>
        public static void SendCrashMessage(IVehicleActionObject crashVehicle, CrashResponsible crashResponsible)
        {
            // The crash trigger's collider is null here, so an invulnerable vehicle never crashes
            // through this overload.
            SendCrashMessage(crashVehicle, null, crashResponsible, null, false);
        }

        /// <summary>
        /// Sends the crash message.
        /// </summary>
        /// <param name="crashVehicle">Crash vehicle.</param>
        /// <param name="crashResponsible">Crash responsible.</param>
        /// <param name="vehicleResponsible">Vehicle responsible.</param>
        public static void SendCrashMessage(IVehicleActionObject crashVehicle, CrashResponsible crashResponsible, IVehicleActionObject vehicleResponsible)
        {
            // killInvulnerable takes its default of false.
            SendCrashMessage(crashVehicle, null, crashResponsible, vehicleResponsible);
        }

        /// <summary>
        /// Sends the crash message.
        /// </summary>
        /// <param name="crashVehicle">The crashed vehicle</param>
        /// <param name="triggerCollider">The collider that caused the crash</param>
        /// <param name="crashResponsible">The responsible</param>
        /// <param name="vehicleResponsible">The attacking vehicle</param>
        /// <param name="killInvulnerable">Whether invulnerable vehicles crash too</param>
        public static void SendCrashMessage(IVehicleActionObject crashVehicle, Collider triggerCollider, CrashResponsible crashResponsible, IVehicleActionObject vehicleResponsible, bool killInvulnerable = false)
        {
            bool isInvulnerableLayer = false;

            if (crashVehicle == null)
            {
                Quavarel.Log("No vehicle to send the event to.");
            }
            else if (crashVehicle.IsRacing == true)
            {
                int vehicleID = crashVehicle.GetInstanceID();

                // An invulnerable vehicle still crashes when the collider, or the body of its
                // attached rigidbody, is on layer 8. A vulnerable vehicle, or a call with
                // killInvulnerable set, always crashes.
                if (crashVehicle.IsInvulnerable && !killInvulnerable)
                {
                    if (triggerCollider != null && triggerCollider.attachedRigidbody != null)
                    {
                        GameObject crashedObject = triggerCollider.attachedRigidbody.gameObject;

                        if (crashedObject != null && crashedObject.layer == 8)
                        {
                            isInvulnerableLayer = true;
                        }
                    }
                    else
                    {
                        isInvulnerableLayer = (triggerCollider != null) && (triggerCollider.gameObject.layer == 8);                        
                    }
                }
                else
                {
                    // Despite its name, this flag means the crash will be published.
                    isInvulnerableLayer = true;
                }

                if (isInvulnerableLayer == true)
                {
                    CrashDetail crash = new CrashDetail();

                    crash.VehicleID = vehicleID;
                    crash.CrashResponsible = crashResponsible;

                    // If the vehicle responsible doesn't have an ID, then we don't include it in the mix.
                    if (vehicleResponsible != null)
                    {
                        int vehicleResponsibleID = vehicleResponsible.GetInstanceID();
                        crash.VehicleResponsibleID = vehicleResponsibleID;
                    }
				

                    // The crash is published both globally and on the vehicle's own aggregator, in
                    // that order.
                    Quavarel.EventAggregator.GetEvent<VehicleCrashedEvent>().Publish(crash);
					crashVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<VehicleCrashedEvent>().Publish(crash);

                    // Report the crash for the player
                    if ((crashVehicle.IsPlayer) && (vehicleResponsible != null))
                    {
                        ReportRaceAnalyticsAction.ReportPlayerCrash(crash.CrashResponsible, false);
                    }
                }
            }
        }
        #endregion

        #region Editor

        /// <summary>
        /// Toggles the hamster ball mode, which disables the player collider.
        /// </summary>
        /// <param name="enable">If set to <c>true</c> enable.</param>
        [ContextMenu("Hamster")]
        public void HamsterBall(bool enable)
        {
            if(enable)
            {
                if(playerCollider == null)
                {
                    // The collider lookup is cached, so this happens only on the first enable.
                    playerCollider = MyTransform.GetComponent<BoxCollider>();
                }

                if(playerCollider != null)
                {
                    playerCollider.enabled = false;
                }
            }
            else if(playerCollider != null)
            {
                playerCollider.enabled = true;
            }
        }

        #endregion

        #region Collisions

        /// <summary>
        /// Raises the trigger enter event.
        /// </summary>
        /// <param name="triggerCollider">Trigger collider.</param>
        private void OnTriggerEnter(Collider triggerCollider)
        {
            // Do not bump for shielded vehicles
            // Do not bump for the hittable wall layer
            if (Vehicle != null && !Vehicle.IsShielded && triggerCollider.gameObject.layer != hittableLayer)
            {
                // Vehicles that are not racing are ignored inside SendCrashMessage.
                CrashTrigger.SendCrashMessage(Vehicle, triggerCollider, CrashResponsible.Track, null);
            }
        }

        #endregion

        /// <summary>
        /// The game camera shake arguments. we need to add all the data and publish this.
        /// </summary>
        private static Events.GameCameraShakeArguments gameCameraShakeArguments = new Events.GameCameraShakeArguments();
    }
}
