/*
 * Opens a race start barrier when the race starts and puts it back on restart, driven by the
 * RaceStartEvent and RaceRestartEvent subscriptions made in Start. Opening picks one way: enable
 * the hinge joint's spring, else play the animation, else snap the barrier to 90 degrees about X.
 * Restart undoes the same choice and stops the particles.
 */
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Events;
using UnityEngine;
using QuaraVio.Contracts;

namespace QuaraVio.NitroChimpWTCore.Controllers.Props 
{
	[AddComponentMenu ("NitroChimpWT/Logic/Start Barrier Controller")]
	public class StartBarrierController : BaseBehaviour
	{
		[SerializeField]
		private ParticleSystem startParticle;

		[SerializeField]
		private Animation startAnimation;

		[SerializeField]
		private Transform barrierTransform;

		[SerializeField]
		private HingeJoint joint;

		/// <summary>
		/// Fetches the HingeJoint on this object when none was assigned. It stays null when the
		/// object has none, which sends OpenBarrier and ResetBarrier down their other branches.
		/// </summary>
		public HingeJoint Joint {
			get {
				if (joint == null) {
					joint = GetComponent<HingeJoint> ();
				}

				return joint;
			}
		}

		private Quaternion startingRotation;

		protected override void OnDestroy ()
		{
			// Unsubscribes only while not yet disposed, matching the two subscriptions made in
			// Start.
			if (!IsDisposed) {
				Quavarel.EventAggregator.GetEvent<RaceStartEvent> ().Unsubscribe (OpenBarrier);
				Quavarel.EventAggregator.GetEvent<RaceRestartEvent> ().Unsubscribe (ResetBarrier);
			}

			base.OnDestroy ();
		}

		protected override void Start ()
		{
			if (barrierTransform == null) {
				barrierTransform = GetComponent<Transform> ();
			}
			// Captured once so that a restart can put the barrier back exactly where it stood.
			startingRotation = barrierTransform.localRotation;

			Quavarel.EventAggregator.GetEvent<RaceStartEvent> ().Subscribe (OpenBarrier);
			Quavarel.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(ResetBarrier);

			base.Start ();
		}

		/// <summary>
		/// Unity editor callback, run when the component is added or reset; it fills both
		/// references from this object.
		/// </summary>
		private void Reset ()
		{
			barrierTransform = GetComponent<Transform> ();
			joint = GetComponent<HingeJoint> ();
				
		}

		private void OpenBarrier ()
		{
			if (Joint != null) {
				Joint.useSpring = true;
			} else if (startAnimation != null && !startAnimation.isPlaying) {
				startAnimation.Play ();
			} else if (barrierTransform != null) {
				barrierTransform.localRotation = Quaternion.Euler (new Vector3 (90, 0, 0));
			}

			if (startParticle != null && !startParticle.isPlaying) {
				startParticle.Play ();
			}

		}

		private void ResetBarrier ()
		{
			if (Joint != null) {
				Joint.useSpring = false;
				barrierTransform.localRotation = startingRotation;
			} else if (startAnimation != null) {
				startAnimation.Stop ();
			} else {
				// Without a joint or animation the barrier turns back to the rotation captured in Start.
				barrierTransform.localRotation = startingRotation;
			}

			if (startParticle != null && startParticle.isPlaying) {
				startParticle.Stop ();
			}
		}
	}
}
