/*
 * Fires the three darts in timed volleys while at least one vehicle is inside the trigger.
 * OnTriggerEnter counts qualifying colliders and, on the first one, starts ShootDarRepeating every
 * delayShoot seconds. Each call starts ShootDartCor, which fires up to dartsToShoot darts,
 * delayDarts apart. OnTriggerExit and RaceRestartEvent both lead to StopDarts, which halts
 * volleys, clears the count and stops every dart.
 */
using UnityEngine;
using System.Collections;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.Core;
using System;
using QuaraVio.Core.Util;

/// <summary>
/// Shoot dart trigger.
/// This script is the controller for all darts spawn. 
/// Also check if there is any player near spawn.
/// </summary>
namespace QuaraVio.NitroChimpWTCore.Controllers
{
    public class ShootDartTrigger : MonoBehaviour
    {
        
        public DartTrigger dart1;
        public DartTrigger dart2;
        public DartTrigger dart3;
		
        /// <summary>
        /// Limits ShootDartCor to dart1 alone, dart1 and dart2, or all three.
        /// </summary>
        [Range(1, 3)]
        public int dartsToShoot = 3;
        public float delayDarts = 0.3f;
        /// <summary>
        /// Example with the defaults: darts fire at 0, 0.3 and 0.6 s, then again at 1.3, 1.6 and
        /// 1.9 s, and so on.
        /// </summary>
        public float delayShoot = 1.3f;

        /// <summary>
        /// Counts qualifying colliders inside the trigger, not distinct vehicles.
        /// </summary>
        int countEnemies;

        void Start()
        {
            Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(StopDarts);
        }

        void OnDestroy()
        {
            Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(StopDarts);
        }

	    void OnTriggerEnter(Collider collider)
        {
            if (!collider.isTrigger)
            {
                GameObject otherGameObject = null;
                if (collider is WheelCollider)
                {
                    // Wheel colliders are resolved to their rigidbody's object for the layer
                    // check.
                    otherGameObject = collider.attachedRigidbody.gameObject;
                }
                else
                {
                    otherGameObject = collider.gameObject;
                }
                if (otherGameObject.layer == Layers.Vehicle ||
                    otherGameObject.layer == 14 ||
                    otherGameObject.layer == Layers.RemoteVehicle)
                {                    
                    // The component is looked up on the collider's own object, not on
                    // otherGameObject chosen above.
                    IVehicleActionObject vehicleActionObject = collider.gameObject.GetComponent(typeof(IVehicleActionObject)) as IVehicleActionObject;
                    if (vehicleActionObject != null)
                    {                        
                        if (countEnemies == 0)
                        {
                            // Only the first arrival starts the repeat, with no initial delay, so
                            // later arrivals do not stack extra volleys.
                            InvokeRepeating("ShootDarRepeating", 0.0f, delayShoot);
                        }
						
                        countEnemies ++;
                    }
                }
            }
        }
		
		void ShootDarRepeating (){
			StartCoroutine("ShootDartCor");
		}
		
		IEnumerator ShootDartCor (){
			dart1.ShootDart();
			if(dartsToShoot >= 2 ){
				yield return new WaitForSeconds(delayDarts);
				dart2.ShootDart();
				if(dartsToShoot >= 3 ){
					yield return new WaitForSeconds(delayDarts);
					dart3.ShootDart();
				}
			}
			yield return null;
		}
  
        /// <summary>
        /// Decrements only for colliders that pass the same filtering OnTriggerEnter applies;
        /// the check uses &lt;= 0 and StopDarts resets it to 0.
        /// </summary>
        void OnTriggerExit(Collider collider)
        {
            if (collider.isTrigger)
            {
                return;
            }
            GameObject otherGameObject = collider is WheelCollider ? collider.attachedRigidbody.gameObject : collider.gameObject;
            if (otherGameObject.layer != Layers.Vehicle && otherGameObject.layer != 14 && otherGameObject.layer != Layers.RemoteVehicle)
            {
                return;
            }
            if ((collider.gameObject.GetComponent(typeof(IVehicleActionObject)) as IVehicleActionObject) == null)
            {
                return;
            }
            countEnemies --;
			
            if (countEnemies <= 0)
            {
				StopDarts();
			}
        }
		
		void StopDarts(){
			
			// Stopping by name halts a volley that is still waiting between darts, and cancelling
			// the invoke prevents new volleys.
			StopCoroutine("ShootDartCor");
			CancelInvoke("ShootDarRepeating");
			
			countEnemies = 0;
			
			dart1.StopDart();
            dart2.StopDart();
            dart3.StopDart();
		}
    }
}
