/*
 * Shows and animates the punch pickup on a vehicle. Playing with a vehicle records it as both
 * PunchOwner and Owner, which PunchHitEvaluator reads to spare the owner and its shield. Stopping
 * rewinds the animation and deactivates the object, and Awake starts it stopped. UpdateScale
 * restores the idle scale and settles the animation over a few frames.
 */
using UnityEngine;

using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore.Events;
using System.Collections;

namespace QuaraVio.NitroChimpWTCore
{
	/// <summary>
	/// Punch effects handler class.
	/// Implements IVehiclePartEffect interface.
	/// </summary>
	public class PunchEffects : NitroChimpWTCore.Controllers.BasePickupTrigger, IVehiclePickupEffect 
	{
		/// <summary>
		/// The punch owner.
		/// </summary>
		private IVehicleActionObject punchOwner;
        [SerializeField]
        private Vector3 punchIdleScale = Vector3.one * 0.6f;

        [SerializeField]
        private Animation punchAnimation;
        [SerializeField]
        private Transform punchMesh;
        
		public IVehicleActionObject PunchOwner {
			get {
				return punchOwner;
			}
			set {
				punchOwner = value;
			}
		}


		/// <summary>
		/// Counts as emitting only while the punch animation is playing.
		/// </summary>
		public override bool Emiting {
			get {
				return (punchAnimation != null && punchAnimation.isPlaying);
			}
		}

		public override PickupEffectType PickupType {
		    get { return PickupEffectType.Punch; }
		}

		public override void PlayEffect ()
		{
            // An inactive object is only activated on this call; sound and animation play on a
            // later call made while it is already active.
            if (!MyGameObject.activeSelf)
            {
                MyGameObject.SetActive(true);                
            }
            else
            {
                if(SoundFX != null)
                {
                    SoundFX.PlayAllClips();
                }

                if (punchAnimation != null)
                {
                    punchAnimation.Play();
                }
            }
		}

		public override void PlayEffect (IVehicleActionObject vehicle)
		{
			PunchOwner = vehicle;
			Owner = vehicle;
			
			PlayEffect();
		}

		public override void StopEffect (bool includeSound)
        {
            if (punchAnimation != null)
            {
                punchAnimation.Rewind();
                punchAnimation.Stop();
            }

            if(MyGameObject.activeSelf)
            {
                MyGameObject.SetActive(false);
            }
		}

		/// <summary>
		/// Puts the mesh back to punchIdleScale, 0.6 on each axis by default, then resets the
		/// animation through PlayStopAnimationRoutine.
		/// </summary>
		public void UpdateScale ()
        {
            if (punchMesh != null)
            {
                punchMesh.localScale = punchIdleScale;
            }

            if (punchAnimation != null)
            {
                Quavarel.Log("Rewind punch.");

                this.StartCoroutine(PlayStopAnimationRoutine());
            }
        }		

		protected override void Awake ()
		{           
            StopEffect(true);
		}

		private void OnDestroy ()
		{
			StopAllCoroutines ();
		}

		/// <summary>
		/// Each step waits one frame: stop, rewind, play, then stop again. The animation therefore
		/// ends stopped after one frame of playback from its start.
		/// </summary>
		IEnumerator PlayStopAnimationRoutine ()
		{
                if (punchAnimation != null)
                {
                    punchAnimation.Stop();

                    yield return null;

                    punchAnimation.Rewind();

                    yield return null;

                    punchAnimation.Play();

                    yield return null;

                    punchAnimation.Stop();
                }
			yield return null;
		}
	}
}
