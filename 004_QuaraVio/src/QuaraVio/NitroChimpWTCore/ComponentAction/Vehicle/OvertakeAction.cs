/*
 * Runs the link-and-draft mechanic between a vehicle and the nearest aligned rival ahead of it.
 * ExecuteSecondUpdate picks a rival from the detector's found racers, and ExecuteFrameUpdate keeps
 * that link while both share lane and sub-lane, pushing this vehicle forward and, when a player is
 * involved, driving the overtake UI. A link ends in TriggerPower, which fires an attack or defence
 * power, or in UnlinkVehicle, which resets all link state. Timing fields hold float.MaxValue as
 * "not set", so elapsed-time checks against them stay negative. LoadElements subscribes the race
 * and vehicle events that Dispose removes.
 */
using System.Collections.Generic;
using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.Core.SubActions;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.ComponentAction.Analytics;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Vehicle {
	public class OvertakeAction : EntityActionSecondsTimeAction<IVehicleActionObject> {
		/// <summary>
		/// Upper bound on how far ahead, in running distance, a rival may be to be linked; the
		/// rival must also be ahead, with a gap above zero.
		/// </summary>
		public const float DISTANCE_LINK = 300.0f;
		/// <summary>
		/// Gap below which a player-involved link is announced to the UI and both vehicles are
		/// flagged IsLinked.
		/// </summary>
		public const float DISTANCE_LINK_NOTIFY = 7.0f;
		/// <summary>
		/// Seconds after that announcement before TriggerLinkPower runs; OvertakeTriggered waits
		/// the same time.
		/// </summary>
		public const float LINKED_TIME = 0.3f;
		/// <summary>
		/// Seconds the player has to respond after TriggerLinkPower before TriggerPower(false)
		/// fires on its own.
		/// </summary>
		public const float LINKED_USER_TIME = 1.5f;
		/// <summary>
		/// Gap at which drafting force reaches zero; at or below it no force is applied and
		/// IsDrafting is cleared.
		/// </summary>
		public const float MIN_DISTANCE_LINK = 4.5f;

		/// <summary>
		/// Seconds after a bump during which neither update does link work.
		/// </summary>
		private const float BUMP_COOLDOWN = 0.2f;
		/// <summary>
		/// Seconds an existing link may stay unaligned before the frame update drops it.
		/// </summary>
		private const float DIFFERENT_LANE_TOLERANCE = 1.0f;
		/// <summary>
		/// Seconds after any power before a new rival is searched for.
		/// </summary>
		private const float POWER_COOLDOWN = 0.5f;
		/// <summary>
		/// Seconds after a crash restore before the frame update resumes link work.
		/// </summary>
		private const float RESTORE_COOLDOWN = 0.5f;

		public const float DRAFTING_SPEED_ADDITION = 5.0f;

		/// <summary>
		/// Forward acceleration per unit of gap beyond MIN_DISTANCE_LINK; Easy and SuperEasy AI use
		/// three quarters of it.
		/// </summary>
		private const float DRAFTING_ACCELERATION = 20f;
		/// <summary>
		/// Largest difference in CurrentLaneOffset.x at which two vehicles in the same lane count
		/// as aligned.
		/// </summary>
		private const float SUBLANE_ALIGNMENT_TOLERANCE = 1.0f;

		/// <summary>
		/// Both vehicles must be on this layer: the search skips other racers and the frame update
		/// drops the link.
		/// </summary>
		private const int VEHICLE_LAYER = 9;

		private float lastActivation;
		private float lastBumpTime;
		/// <summary>
		/// Last time the linked pair was aligned, compared against DIFFERENT_LANE_TOLERANCE.
		/// </summary>
		private float lastSameLane;
		private float lastVehicleRestore;

		/// <summary>
		/// Time the link was announced; float.MaxValue until then.
		/// </summary>
		private float linkedStartTime;
		/// <summary>
		/// Time TriggerLinkPower opened the response window; float.MaxValue otherwise.
		/// </summary>
		private float linkedTriggeredTime;
		private IVehicleActionObject linkedVehicle;

		/// <summary>
		/// Overtake-capable acceleration effects from the vehicle config, filled in LoadElements
		/// and switched each frame by whether a link exists.
		/// </summary>
		private List<IVehiclePartAccelerationOvertakeEffect> effectsCache = new List<IVehiclePartAccelerationOvertakeEffect>();

		private Collider linkedVehicleCollider;

		/// <summary>
		/// Makes StartLink publish once per link.
		/// </summary>
		private bool linkNotified;

		/// <summary>
		/// Seconds spent drafting this race, reported by EndRace for the player and cleared on
		/// finish or restart.
		/// </summary>
		private float totalTimeDraft;

		private TrackController trackController;
		private TrackVehicle trackVehicle;

		public OvertakeAction() {

		}

		public bool EnableOvertakeAttack {
			get;
			set;
		}

		public bool EnableOvertakeDefence {
			get;
			set;
		}

		public DetectEnviromentAction DetectEnviromentComponent {
			get;
			set;
		}

		private TrackVehicle TrackVehicle {
			get {
				if ( trackVehicle == null ) {
					// Looked up once by the entity's instance ID and then cached.
					trackVehicle = TrackController.GetVehicleByID( EntityTarget.GetInstanceID() );
				}

				return trackVehicle;
			}
		}

		public List<IVehiclePartAccelerationOvertakeEffect> EffectsCache {
			get {
				return effectsCache;
			}
			set {
				effectsCache = value;
			}
		}

		public override bool IsDisposable {
			get {
				return true;
			}
		}

		public float LinkedStartTime {
			get {
				return linkedStartTime;
			}
		}

		public IVehicleActionObject LinkedVehicle {
			get {
				return linkedVehicle;
			}
			protected set {
				linkedVehicle = value;
			}
		}

		public TrackController TrackController {
			get {
				// Re-resolves through Quavarel when nothing is cached or the cached controller is
				// disposed; a disposed result is not kept.
				if ( ( trackController == null ) || ( ( trackController != null ) && ( trackController.IsDisposed ) ) ) {
					if ( Quavarel.CanResolve<TrackController>() ) {
						trackController = Quavarel.Resolve<TrackController>();

						if ( ( trackController != null ) && ( trackController.IsDisposed ) ) {
							trackController = null;
						}
					} else {
						trackController = null;
					}
				}

				return trackController;
			}
		}

		protected bool EntityCacheIsPlayer {
			get {
				return ( TrackController != null ) && ( TrackController.PlayerVehicle == EntityTarget );
			}
		}

		protected bool LinkedVehicleIsPlayer {
			get {
				return ( TrackController != null ) && ( TrackController.PlayerVehicle == linkedVehicle );
			}
		}

		/// <summary>
		/// Null when no detector is assigned, which makes EvaluateDetectedVehicles return early.
		/// </summary>
		private List<Collider> FoundRacers {
			get {
				if ( DetectEnviromentComponent != null ) {
					return DetectEnviromentComponent.FoundRacers;
				}

				return null;
			}
		}

		public override void Dispose() {
			if ( !Disposed ) {
				// Removes the handlers LoadElements subscribed; the Disposed check keeps a second
				// Dispose from unsubscribing again.
				Quavarel.EventAggregator.GetEvent<OvertakeEvent>().Unsubscribe( OvertakeTriggered );
				EntityCache.ActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent>().Unsubscribe( VehicleCrashReset );
				EntityCache.ActionObjectEventAggregator.GetEvent<VehicleBumpedEvent>().Unsubscribe( VehicleBumped );
				Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Unsubscribe( EndRace );
				Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe( RaceRestart );
			}

			base.Dispose();
		}

		public override void ExecuteFrameUpdate() {
			// Link work pauses while not racing, for 0.5 s after a crash restore and for 0.2 s
			// after a bump.
			if ( ( EntityTarget.IsRacing ) && ( Time.time - lastVehicleRestore > RESTORE_COOLDOWN ) && ( Time.time - lastBumpTime > BUMP_COOLDOWN ) ) {
				// Drops the link when either vehicle is invulnerable or off the vehicle layer, or
				// the pair has gone over a second without being aligned; UnlinkVehicle also runs
				// when there is no link.
				if ( ( EntityTarget.IsInvulnerable ) || (
					( linkedVehicle != null ) &&
					( linkedVehicle.IsInvulnerable ) ) ||
					EntityTarget.Layer != VEHICLE_LAYER ||
					( linkedVehicle != null ) && linkedVehicle.Layer != VEHICLE_LAYER || ( Time.time - lastSameLane > DIFFERENT_LANE_TOLERANCE )
				) {
					UnlinkVehicle();
				}

				if ( linkedVehicle != null ) {
					// The rival must still be on a lane and between 0 and 300 ahead, or the link
					// is dropped.
					if ( linkedVehicle.CurrentLane != null && VehicleAtLinkedDistance( linkedVehicle, linkedVehicleCollider ) ) {
						float linkDistance = DistanceToVehicle( linkedVehicle, linkedVehicleCollider );

						// Drafting counts only while aligned and neither vehicle is falling;
						// refreshing lastSameLane here keeps the one-second check above from
						// dropping the link.
						if ( VehiclesAligned( EntityTarget, linkedVehicle ) && !EntityTarget.IsFalling && !linkedVehicle.IsFalling ) {
							lastSameLane = Time.time;
							// Regular overtake behaviour - only happens when on the same sub lane

							RegulateSpeed();

							totalTimeDraft += Time.deltaTime;
						} else {
							EntityTarget.IsDrafting = false;
						}

						// The close-range announcement needs either power enabled and the player
						// as one of the pair; it sets the linkedStartTime the next check waits on.
						if ( EnableOvertakeAttack || EnableOvertakeDefence ) {
							if ( !linkNotified && linkDistance < DISTANCE_LINK_NOTIFY ) {
								if ( EntityCacheIsPlayer || LinkedVehicleIsPlayer ) {
									linkedStartTime = Time.time;
									linkNotified = true;

									linkedVehicle.IsLinked = true;
									EntityTarget.IsLinked = true;

									Quavarel.EventAggregator.GetEvent<OvertakeUIEvent>().Publish( OvertakeUIArgument.StartLink );
								}
							}
						}

						// Fires once per announcement: linkedStartTime is float.MaxValue until
						// announced, and linkedTriggeredTime leaves float.MaxValue once
						// TriggerLinkPower sets it.
						if ( Time.time - linkedStartTime > LINKED_TIME && linkedTriggeredTime == float.MaxValue ) {
							// We are linked to the vehicle - allow user action (AI will be triggered instantly)
							if ( VehiclesAligned( EntityTarget, linkedVehicle ) ) {
								TriggerLinkPower();
							} else {
								UnlinkVehicle();
							}
						}

						// Example: TriggerLinkPower at t=10 and no input by t=11.5 fires
						// TriggerPower(false), which resets linkedTriggeredTime so this runs once.
						if ( Time.time - linkedTriggeredTime > LINKED_USER_TIME && VehiclesAligned( EntityTarget, linkedVehicle ) ) {
							// User out of time - trigger power
							TriggerPower( false );

							if ( EntityCacheIsPlayer ) {
								ReportRaceAnalyticsAction.ReportOvertake( "Missed", 0f );
							}
						}
					} else {
						UnlinkVehicle();
					}
				}
			}

			// Runs even when the race checks above fail, so the effects follow whether a link
			// exists.
			for ( int i = 0; i < EffectsCache.Count; i++ ) {
				if ( LinkedVehicle == null ) {
					DeactivateEffect( EffectsCache[ i ] );
				} else {
					ActivateEffect( EffectsCache[ i ] );
				}
			}

			base.ExecuteFrameUpdate();
		}

		public override bool LoadElements() {
			WaitTime = 0.25f;

			// The subscriptions and effect setup below still happen without a detector; only the
			// return value reports it.
			bool loaded = ( DetectEnviromentComponent != null );

			if ( !loaded ) {
				Quavarel.LogWarning( "Enviroment components are null" );
			}

			Quavarel.EventAggregator.GetEvent<OvertakeEvent>().Subscribe( OvertakeTriggered );
			EntityCache.ActionObjectEventAggregator.GetEvent<VehicleRestoreCrashEvent>().Subscribe( VehicleCrashReset );
			EntityCache.ActionObjectEventAggregator.GetEvent<VehicleBumpedEvent>().Subscribe( VehicleBumped );
			Quavarel.EventAggregator.GetEvent<RaceFinishedEvent>().Subscribe( EndRace );
			Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe( RaceRestart );

			IVehiclePartAccelerationOvertakeEffect effectTemp = null;

			// Only effects that implement the overtake interface are cached, each stopped first so
			// none plays before a link.
			for ( int i = 0; i < EntityTarget.VehicleConfig.VehicleAccelerationEffects.Count; i++ ) {
				effectTemp = EntityTarget.VehicleConfig.VehicleAccelerationEffects[ i ] as IVehiclePartAccelerationOvertakeEffect;

				if ( effectTemp != null ) {
					DeactivateEffect( effectTemp );
					EffectsCache.Add( effectTemp );
				}

				effectTemp = null;
			}

			// float.MaxValue sentinels keep the timed checks in ExecuteFrameUpdate and
			// OvertakeTriggered from firing before a link is announced.
			linkedStartTime = float.MaxValue;
			linkedTriggeredTime = float.MaxValue;

			// When loaded is false, && short-circuits and base.LoadElements is not called.
			return loaded && base.LoadElements();
		}

		protected override void ExecuteSecondUpdate() {
			// The search also waits 0.5 s after the last power and 0.2 s after a bump.
			if ( ( EntityTarget.IsRacing ) && ( Time.time - lastActivation > POWER_COOLDOWN ) && ( Time.time - lastBumpTime > BUMP_COOLDOWN ) ) {
				EvaluateDetectedVehicles();
			}
		}

		private void ActivateEffect( IVehiclePartAccelerationEffect accelerationEffect ) {
			if ( accelerationEffect != null ) {
				if ( !accelerationEffect.Emiting ) {
					// Skips effects already emitting, and OnlyPlayer effects unless this vehicle
					// is the player.
					if ( !accelerationEffect.OnlyPlayer || ( accelerationEffect.OnlyPlayer && EntityTarget.IsPlayer ) ) {
						accelerationEffect.PlayEffect( EntityTarget );
					}
				}
			}
		}

		/// <summary>
		/// Gives this vehicle a two-second SuperChilli sub-action and sends the linked vehicle a
		/// crash message, naming this vehicle as responsible only when either side is the player.
		/// </summary>
		private void AttackPower() {
			if ( !EnableOvertakeAttack ) {
				return;
			}

			PickupEffectType pickupType = PickupEffectType.SuperChilli;

			SubActionFiredArgument subActionFiredArgument = new SubActionFiredArgument {
				SubActionTime = 2f,
				SubActionId = (int) pickupType,
				AutoActivate = true
			};

			EntityTarget.ActionProcessor.ActionObjectEventAggregator.GetEvent<SubActionFiredEvent>().Publish( subActionFiredArgument );

			if ( EntityTarget != null && ( EntityTarget.IsPlayer || linkedVehicle.IsPlayer ) ) {
				CrashTrigger.SendCrashMessage( linkedVehicle, CrashResponsible.Overtake, EntityTarget );
			} else {
				CrashTrigger.SendCrashMessage( linkedVehicle, CrashResponsible.Overtake );
			}
		}

		private void DeactivateEffect( IVehiclePartAccelerationEffect accelerationEffect ) {
			if ( accelerationEffect != null ) {
				accelerationEffect.StopEffect( true );
			}
		}

		/// <summary>
		/// Acts on the linked vehicle: a 0.25 s Shield sub-action and a push of force 10 along this
		/// vehicle's heading, taken from its yaw alone so the push stays horizontal.
		/// </summary>
		private void DefendPower() {
			if ( !EnableOvertakeDefence ) {
				return;
			}

			PickupEffectType pickupType = PickupEffectType.Shield;

			SubActionFiredArgument subActionFiredArgument = new SubActionFiredArgument {
				SubActionTime = 0.25f,
				SubActionId = (int) pickupType,
				AutoActivate = true
			};

			if ( linkedVehicle != null ) {
				float pushBackForce = 10f;
				linkedVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<CrossGroundBoostEvent>().Publish( new CrossGroundBoostArgument { Force = pushBackForce, ForceVector = Quaternion.Euler( 0, EntityTarget.MyTransform.eulerAngles.y, 0 ) * Vector3.forward } );

				linkedVehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<SubActionFiredEvent>().Publish( subActionFiredArgument );
			}
		}

		/// <summary>
		/// Gap is the other vehicle's RunningDistance minus this one's, e.g. 120 − 100 = 20 ahead;
		/// float.MaxValue when either vehicle is null, which VehicleAtLinkedDistance rejects.
		/// </summary>
		private float DistanceToVehicle( IVehicleActionObject vehicle, Collider vehicleCollider ) {
			float linkDistance = float.MaxValue;

			if ( ( vehicle != null ) && ( EntityTarget != null ) ) {
				linkDistance = vehicle.RunningDistance - EntityTarget.RunningDistance;
			}

			return linkDistance;
		}

		private void RaceRestart() {
			Quavarel.Log("Omega: Overtake restarted.");

			if (EntityTarget.VehicleConfig != null && EntityTarget.VehicleConfig.VehicleOvertakeEffects != null && EntityTarget.VehicleConfig.VehicleOvertakeEffects.Count > 0){
				for (int i = 0; i < EntityTarget.VehicleConfig.VehicleOvertakeEffects.Count; i++) {
					EntityTarget.VehicleConfig.VehicleOvertakeEffects[i].StopEffect( true );
				}
			}
			totalTimeDraft = 0.0f;
		}

		private void EndRace( RaceFinishedEventArguments args ) {
			if ( EntityCacheIsPlayer ) {
				ReportRaceAnalyticsAction.ReportOvertake( "Total Time Draft", totalTimeDraft );
			}

			totalTimeDraft = 0.0f;
		}

		/// <summary>
		/// Links to the nearest detected rival ahead that is aligned with this car and within link
		/// distance. A car keeps the link it has until it is dropped.
		/// </summary>
		private void EvaluateDetectedVehicles() {
			// A held link is not replaced here; only UnlinkVehicle frees the slot.
			if ( linkedVehicle != null || FoundRacers == null || EntityTarget.IsInvulnerable ) {
				return;
			}

			float nearestDistance = float.MaxValue;
			for ( int i = 0; i < FoundRacers.Count; i++ ) {
				Collider racerCollider = FoundRacers[ i ];
				IVehicleActionObject racer = racerCollider != null ? racerCollider.GetComponent( typeof( IVehicleActionObject ) ) as IVehicleActionObject : null;
				// Skips missing components, this vehicle itself, and racers that are invulnerable,
				// off the vehicle layer or not on a lane.
				if ( racer == null || racer == EntityTarget || racer.IsInvulnerable || racer.Layer != VEHICLE_LAYER || racer.CurrentLane == null ) {
					continue;
				}

				float distance = DistanceToVehicle( racer, racerCollider );
				// The smallest qualifying gap wins: aligned rivals 40 and 15 ahead give 15.
				if ( distance < nearestDistance && VehicleAtLinkedDistance( racer, racerCollider ) && VehiclesAligned( EntityTarget, racer ) ) {
					nearestDistance = distance;
					linkedVehicle = racer;
					linkedVehicleCollider = racerCollider;
				}
			}

			// Seeding lastSameLane stops the frame update from dropping the new link at once
			// through the one-second tolerance.
			if ( linkedVehicle != null ) {
				lastSameLane = Time.time;
			}
		}

		private void OvertakeTriggered() {
			Quavarel.Log("-->> overtakeTriggered");
			// Handles the global OvertakeEvent; while linkedStartTime is float.MaxValue the
			// difference is negative and nothing fires.
			if ( Time.time - linkedStartTime > LINKED_TIME ) {
				Quavarel.Log("-->> triggerPower = true");
				TriggerPower( true );
			}
		}

		private void RegulateSpeed() {
			if ( EntityTarget != null && linkedVehicle != null ) {
				if ( linkedVehicle.CurrentLane != null && VehiclesAligned( EntityTarget, linkedVehicle ) && VehicleAtLinkedDistance( linkedVehicle, linkedVehicleCollider ) ) {
					float distanceToVehicle = DistanceToVehicle( linkedVehicle, linkedVehicleCollider );

					//Handles the drafting acceleration. 
					float draftingAcceleration = DRAFTING_ACCELERATION;

					 if (!EntityTarget.IsPlayer) {
                        // Easy and SuperEasy AI get 0.75 × 20 = 15.
                        if (EntityTarget.CharacterDefinition.CharacterAIProfile.AIType == AIType.SuperEasy || EntityTarget.CharacterDefinition.CharacterAIProfile.AIType == AIType.Easy) {
                            draftingAcceleration *= 0.75f;
                        }
					}
					
					if ( distanceToVehicle > MIN_DISTANCE_LINK ) {
						// Starts the player's overtake visuals while drafting; UnlinkVehicle stops
						// them.
						if ( EntityTarget.IsPlayer && EntityTarget.VehicleConfig != null && EntityTarget.VehicleConfig.VehicleOvertakeEffects != null && EntityTarget.VehicleConfig.VehicleOvertakeEffects.Count > 0 ) {
							for ( int i = 0; i < EntityTarget.VehicleConfig.VehicleOvertakeEffects.Count; i++ ) {
								if ( !EntityTarget.VehicleConfig.VehicleOvertakeEffects[i].Emiting ) {
									EntityTarget.VehicleConfig.VehicleOvertakeEffects[i].PlayEffect( EntityTarget );
								}
							}
						}

						EntityTarget.IsDrafting = true;
						Vector3 curDir = EntityTarget.MyTransform.forward;
						curDir.y = 0.0f;
						// Force grows with the gap beyond 4.5: at a gap of 10.5, 20 × 6 = 120
						// times fixedDeltaTime, applied as acceleration along the flattened
						// forward direction.
						EntityTarget.MyRigidbody.AddForce( curDir * draftingAcceleration * Mathf.Abs( distanceToVehicle - MIN_DISTANCE_LINK ) * Time.fixedDeltaTime, ForceMode.Acceleration );
					} else {
						EntityTarget.IsDrafting = false;
					}
				}
			}
		}

		private void TriggerLinkPower() {
			// Opens the response window that LINKED_USER_TIME measures.
			linkedTriggeredTime = Time.time;

			if ( EntityCacheIsPlayer || LinkedVehicleIsPlayer ) {
				// Attack prompt when this vehicle is the player with attack enabled; otherwise the
				// defence prompt whenever defence is enabled.
				if ( ( EntityCacheIsPlayer && EnableOvertakeAttack ) ||
					 ( EnableOvertakeDefence ) ) {
					Quavarel.EventAggregator.GetEvent<OvertakeUIEvent>().Publish( ( EntityCacheIsPlayer ? OvertakeUIArgument.PlayerAttack : OvertakeUIArgument.PlayerDefend ) );
				}
			} else {
				// When neither vehicle is the player, a draw of 0.5 or less counts as a user
				// trigger.
				TriggerPower( ( Random.Range( 0f, 1f ) <= 0.5f ) );
			}
		}

		private void TriggerPower( bool user ) {
			// Reset first so the frame update's timeout cannot fire again for this link.
			linkedTriggeredTime = float.MaxValue;

			if ( linkedVehicle != null && VehiclesAligned( EntityTarget, linkedVehicle ) ) {
				//Who uses the Overtake 
				Quavarel.Log("-->> dentro del triggerPower");

				// User trigger: attack if this is the player, else DefendPower on the linked
				// vehicle; timeout: player defends, AI attacks.
				if ( user ) {
					if ( EntityCacheIsPlayer ) {
						// Attack
						ReportRaceAnalyticsAction.ReportOvertake( "Attack", 0f );
						EntityCache.ActionObjectEventAggregator.GetEvent<OvertakeEvent>().Publish();
						AttackPower();
					} else {
						//Defend 
						DefendPower();
					}
				} else {
					if ( EntityCacheIsPlayer ) {
						ReportRaceAnalyticsAction.ReportOvertake( "Defend", 0f );
						DefendPower();
					} else {
						AttackPower();
					}
				}
			}

			// Set even when no power fired, so the search still waits POWER_COOLDOWN.
			lastActivation = Time.time;

			UnlinkVehicle();
		}

		private void UnlinkVehicle() {
			if ( EntityTarget.IsPlayer && EntityTarget.VehicleConfig != null && EntityTarget.VehicleConfig.VehicleOvertakeEffects != null && EntityTarget.VehicleConfig.VehicleOvertakeEffects.Count > 0 ) {
				for ( int i = 0; i < EntityTarget.VehicleConfig.VehicleOvertakeEffects.Count; i++ ) {
					if ( EntityTarget.VehicleConfig.VehicleOvertakeEffects[i].Emiting ) {
						EntityTarget.VehicleConfig.VehicleOvertakeEffects[i].StopEffect( true );
					}
				}
			}

			// True only after TriggerLinkPower stored a time; with float.MaxValue the difference
			// is negative, so StopPlayerAction follows an opened prompt only.
			if ( Time.time - linkedTriggeredTime > 0f ) {
				if ( EnableOvertakeAttack || EnableOvertakeDefence ) {
					Quavarel.EventAggregator.GetEvent<OvertakeUIEvent>().Publish( OvertakeUIArgument.StopPlayerAction );
				}
			}

			if ( linkedVehicle != null ) {
				if ( EntityCacheIsPlayer || LinkedVehicleIsPlayer ) {
					if ( EnableOvertakeAttack || EnableOvertakeDefence ) {
						Quavarel.EventAggregator.GetEvent<OvertakeUIEvent>().Publish( OvertakeUIArgument.StopLink );
					}
				}

				linkedVehicle.IsLinked = false;
			}

			// Returns every link field to its unset value so the next link starts fresh.
			linkedVehicle = null;
			linkedVehicleCollider = null;
			linkedStartTime = float.MaxValue;
			linkedTriggeredTime = float.MaxValue;
			linkNotified = false;
			EntityTarget.IsLinked = false;
		}

		private bool VehicleAtLinkedDistance( IVehicleActionObject vehicle, Collider vehicleCollider ) {
			float linkDistance = DistanceToVehicle( vehicle, vehicleCollider );

			// Strictly between 0 and 300: vehicles level or behind never link.
			return ( linkDistance < DISTANCE_LINK && linkDistance > 0 );
		}

		private void VehicleBumped() {
			// Starts the bump cooldown checked by both updates.
			lastBumpTime = Time.time;

			UnlinkVehicle();
		}

		private void VehicleCrashReset( bool isInvincible ) {
			// Only records the time for RESTORE_COOLDOWN; isInvincible is not read.
			lastVehicleRestore = Time.time;
		}

		/// <summary>
		/// Needs the same lane object and offsets within 1.0: 0.3 and 1.1 differ by 0.8 and align,
		/// 0.3 and 1.5 do not.
		/// </summary>
		private bool VehiclesAligned( IVehicleActionObject me, IVehicleActionObject target ) {
			if ( me.CurrentLane == target.CurrentLane ) {
				float sideVelocityDiff = Mathf.Abs( me.CurrentLaneOffset.x - target.CurrentLaneOffset.x );
				if ( sideVelocityDiff <= SUBLANE_ALIGNMENT_TOLERANCE ) {
					return true;
				} else {
					return false;
				}
			} else {
				return false;
			}
		}
	}
}
