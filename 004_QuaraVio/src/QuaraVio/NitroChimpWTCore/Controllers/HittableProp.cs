/*
 * A prop that vehicles knock around. A collision with a vehicle-layer object pushes it at every
 * contact and plays its effect and sound. It also publishes points and adds turbo to the vehicle,
 * then schedules ResetProp, which retries every 3 s until the prop is unseen and then restores its
 * world pose.
 */
using QuaraVio.Core.EventAggregator.Events;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Interfaces;
using UnityEngine;
using QuaraVio.Core;
using QuaraVio.Core.Audio;

namespace QuaraVio.NitroChimpWTCore.Controllers
{
public class HittableProp : MonoBehaviour
{
    const int POINTS_TO_AWARD = 1;
    public ParticleSystem effect;
    public AudioManager audio;
    public HittablePropVisible propVisible;
    private Rigidbody myRigidbody;
    private Vector3 positionOriginal;
    private Quaternion rotationOriginal;

    private void Awake()
    {
        myRigidbody = GetComponent<Rigidbody>();
        // Stores the world pose, unlike HittablePart, which stores its local pose.
        positionOriginal = transform.position;
        rotationOriginal = transform.rotation;
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Vehicle"))
        {
            foreach (ContactPoint entryPoint in collision.contacts)
            {
                Debug.DrawRay(entryPoint.point, entryPoint.normal, Color.white, 0.3f);
                // Each contact pushes along its normal scaled by the relative speed, regardless of
                // mass.
                myRigidbody.AddForceAtPosition(entryPoint.normal * collision.relativeVelocity.magnitude, entryPoint.point, ForceMode.VelocityChange);
            }
            if (effect != null)
            {
                effect.Play();
            }
            if (audio != null)
            {
                audio.Play(0);
            }
      
            var crasher = collision.gameObject.GetComponent(typeof(IVehicleActionObject)) as IVehicleActionObject; 
            if (crasher != null)
            {
                if (crasher.IsPlayer)
                {
                    // The prop's viewport coordinates travel with the global event, which is sent
                    // only for the player.
                    var point = Camera.main.WorldToViewportPoint(this.transform.position);
                    Quavarel.EventAggregator.GetEvent<PointsAwardedEvent>().Publish(new PointsAwardedEventArguments(point, RaceActionRewards.HittablePropPoints, 5, false));
                            
                }
                // Every vehicle receives a points event on its own aggregator, with a zero
                // position.
                crasher.ActionProcessor.ActionObjectEventAggregator.GetEvent<PointsAwardedEvent>().Publish(new PointsAwardedEventArguments(Vector3.zero, RaceActionRewards.HittablePropPoints, 0, false));
                crasher.TurboTimer += RaceActionRewards.HittablePropBoost;                                           
            }
   
            // Each collision schedules another reset, so repeated hits queue several retries.
            Invoke("ResetProp", 3f);
        }
    }
    public void ResetProp()
    {
        if (!propVisible.Visible)
        {
            myRigidbody.Sleep();
            transform.position = positionOriginal;
            transform.rotation = rotationOriginal;
        }
        else {
            Invoke("ResetProp", 3f);
        }
    }
}
}
