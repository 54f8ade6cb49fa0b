/*
 * Resolves a landed punch by sampling a sphere around the glove on the vehicle, hazard, layer 14
 * and projectile layers. A first pass over the hits explodes hazards, shields and projectile
 * pickups and gathers candidate vehicles. A second pass then crashes or damages each gathered
 * vehicle that is not shielded, so a shield found later in the array still protects its vehicle.
 * Damage raises BumpWeakness and publishes oil events, and TrackController supplies the player
 * vehicle for those events.
 */
using System;
using System.Collections.Generic;
using QuaraVio.ActionProcessing;
using QuaraVio.Contracts;
using UnityEngine;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
	/// <summary>
	/// Punch hit evaluator, each time the punch lands we check for objects in the glove's vicinity
 	/// </summary>
	public class PunchHitEvaluator : QuaraVio.Core.BaseBehaviour
	{
		[SerializeField]
		private Transform gloveTransform;
		[SerializeField]
		private float punchSphereRadius = 3;
		[SerializeField]
		private float damageToApply = 0.1f;
        [SerializeField]
        private ParticleSystem hitParticles;
        [SerializeField]
		private PunchEffects punchEffectsTrigger;

        /// <summary>
        /// Mask of the four layers the loop below handles; a collider on any other layer is never
        /// returned by the overlap.
        /// </summary>
        private LayerMask punchHitLayer = (1 << Layers.Vehicle) | (1 << Layers.Hazard) | (1 << 14) | (1 << Layers.Projectile);
        
		private TrackController trackController;

		public TrackController TrackController
		{
			get
			{
				// Re-resolves when the cache is empty or disposed, and returns null when nothing
				// live can be resolved.
				if (trackController == null || (trackController != null && trackController.IsDisposed))
				{
					if (Quavarel.CanResolve<TrackController>())
					{
						trackController = Quavarel.Resolve<TrackController>();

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

		public void PunchHit()
		{
			// The sphere has radius punchSphereRadius, 3 by default, and is centred on the glove,
			// not on this object; MyTransform is used only as the explosion origin for hazards.
			Collider[] sphereColliders = Physics.OverlapSphere(gloveTransform.position, punchSphereRadius, punchHitLayer);
            if(sphereColliders.Length > 0)
            {
                List<IVehicleActionObject> vehicles = new List<IVehicleActionObject>();
                List<int> excludeIds = new List<int>();

                GameObject colliderParentGameObject = null;

                for (int i = 0; i < sphereColliders.Length; i++)
                {
                    colliderParentGameObject = sphereColliders[i].gameObject;
                    if (colliderParentGameObject.layer == Layers.Vehicle) //We want kart bodies only
                    {
                        IVehicleActionObject vehicleActionObject = colliderParentGameObject.GetComponent(typeof(IVehicleActionObject)) as IVehicleActionObject;
                        // Skips the vehicle whose instance ID matches IdVehicleActivatedEffect on
                        // punchEffectsTrigger, and skips every vehicle when no trigger is
                        // assigned.
                        if (vehicleActionObject != null && punchEffectsTrigger != null
                            && vehicleActionObject.GetInstanceID() != punchEffectsTrigger.IdVehicleActivatedEffect)
                        {
                            vehicles.Add(vehicleActionObject);
                        }
                    }
                    else if (colliderParentGameObject.layer == Layers.Hazard) //Oil collider
                    {
                        HazardCollisionTrigger hCollider = colliderParentGameObject.GetComponent(typeof(HazardCollisionTrigger)) as HazardCollisionTrigger;
                        if (hCollider != null)
                        {
                            hCollider.ExplodeHazard(MyTransform.position);
                            if (hitParticles != null)
                            {
                                hitParticles.Play();
                            }
                        }
                    }
                    else if (colliderParentGameObject.layer == 14) //Shield collider
                    {
                        ShieldTrigger shieldTrigger = colliderParentGameObject.GetComponent(typeof(ShieldTrigger)) as ShieldTrigger;                   
                        // A shield belonging to the punch owner is left alone. Any other shield is
                        // exploded and its vehicle ID is recorded, so that vehicle is passed over
                        // in the second loop.
                        if (shieldTrigger != null && punchEffectsTrigger != null
                            && shieldTrigger.Owner != punchEffectsTrigger.PunchOwner)
                        {
                            excludeIds.Add(shieldTrigger.IdVehicleActivatedEffect);
                            shieldTrigger.ExplodeItem();
                            if (hitParticles != null)
                            {
                                hitParticles.Play();
                            }
                        }
                    }
                    else if(colliderParentGameObject.layer == Layers.Projectile)
                    {
                        BasePickupTrigger pickupTrigger = colliderParentGameObject.GetComponent(typeof(BasePickupTrigger)) as BasePickupTrigger;                       
                        if(pickupTrigger != null)
                        {
                            pickupTrigger.ExplodeItem();
                            if (hitParticles != null)
                            {
                                hitParticles.Play();
                            }
                        }
                    }
                }

                for (int i = 0; i < vehicles.Count; i++)
                {
                    if (excludeIds.Contains(vehicles[i].GetInstanceID()) == false)
                    {
                        // When the punch owner or the target is a player, a crash names the punch
                        // owner as responsible; otherwise the crash is sent without one.
                        if (punchEffectsTrigger.PunchOwner != null
                            && (punchEffectsTrigger.PunchOwner.IsPlayer || vehicles[i].IsPlayer))
                        {
                            // Above 0.75 the punch crashes the vehicle; at or below it, it only
                            // damages. With damageToApply at 0.1, a vehicle at 0.7 goes to 0.8 on
                            // one punch and crashes on the next.
                            if (vehicles[i].BumpWeakness > 0.75f)
                            {
                                CrashTrigger.SendCrashMessage(vehicles[i], CrashResponsible.Punch, punchEffectsTrigger.PunchOwner);
                            }
                            else
                            {
                                ApplyDamage(vehicles[i]);
                            }
                        }
                        else
                        {
                            if (vehicles[i].BumpWeakness > 0.75f)
                            {
                                CrashTrigger.SendCrashMessage(vehicles[i], CrashResponsible.Punch);
                            }
                            else
                            {
                                ApplyDamage(vehicles[i]);
                            }
                        }

                        // Particles play once for each vehicle hit, on top of any already played
                        // for hazards, shields or pickups in the first loop.
                        if (hitParticles != null)
                        {
                            hitParticles.Play();
                        }
                    }
                }
            }
		}

		/// <summary>
		/// Adds damageToApply to BumpWeakness and publishes OilHazardCollidedEvent on the vehicle's
		/// own aggregator. Only for the player vehicle from TrackController are the global
		/// OilHazardCollidedEvent and StopOilEvent published as well.
		/// </summary>
		private void ApplyDamage(IVehicleActionObject vehicle)
		{
			// knock kart event
			vehicle.BumpWeakness += damageToApply;
			// slippery mesh for kart
			vehicle.ActionProcessor.ActionObjectEventAggregator.GetEvent<OilHazardCollidedEvent>().Publish();
			// slippery mesh for player
			if(vehicle == TrackController.PlayerVehicle)
			{
				Quavarel.EventAggregator.GetEvent<OilHazardCollidedEvent>().Publish();
				Quavarel.EventAggregator.GetEvent<StopOilEvent>().Publish();
			}
		}
	}
}
