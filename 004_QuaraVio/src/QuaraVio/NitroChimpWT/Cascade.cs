/*
 * When a collider on the Vehicle layer that has an IVehicleActionObject enters the trigger, the
 * first idle system in particles moves to the vehicle and plays. Clip 0 of sound plays with it
 * when sound is set. If every system is already playing, nothing happens, so the array length caps
 * how many bursts overlap.
 */
using UnityEngine;
using QuaraVio.Core.Audio;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Controllers;

namespace QuaraVio.NitroChimpWT
{
    public class Cascade : MonoBehaviour
    {
	public ParticleSystem[] particles;
	public AudioManager sound;

        void OnTriggerEnter(Collider collider)
        {
            if (collider.gameObject.layer == Layers.Vehicle)
            {
                IVehicleActionObject vehicle = collider.gameObject.GetComponent(typeof(IVehicleActionObject)) as IVehicleActionObject;
                if (vehicle != null)
                {
                    for (int i = 0; i < particles.Length; i++)
                    {
                        if(!particles[i].isPlaying)
                        {
                            particles[i].transform.position = vehicle.MyTransform.position;
                            particles[i].Play();
                            if(sound != null)
                            {
                                sound.Play(0);
                            }
                            // Stopping here makes each vehicle entry use at most one particle
                            // system.
                            break;
                        }
                    }
                }
            }
        }
    }
}
