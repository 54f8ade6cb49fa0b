/*
 * Drives a crash effect on a vehicle part: a visual effect and sound index 0 of the sound
 * controller's audio manager, each skipped when unassigned. The vehicle-taking PlayEffect records
 * the triggering vehicle and then runs the parameterless one; StopEffect halts the visual and
 * stops the sound only when asked to.
 */
namespace QuaraVio.NitroChimpWTCore.Model
{
	using QuaraVio.Core;
	using QuaraVio.Core.Effects;
	using QuaraVio.NitroChimpWTCore.Controllers;
	using QuaraVio.NitroChimpWTCore.Interfaces;

	using UnityEngine;

	[AddComponentMenu("NitroChimpWT/Logic/Vehicle Crash Effect")]
	public class VehiclePartCrashEffect : BaseBehaviour, IVehiclePartCrashEffect
	{
		// crash particles emitter
		[SerializeField]
		private VisualEffectBase crashEffect;
		[SerializeField]
		private VehicleSoundController soundController;

		public bool Emiting
		{
			get
			{
				return true;
			}
		}

		public IVehicleActionObject VehicleActivatedEffect
		{
			get;
			protected set;
		}

		public virtual void PlayEffect(IVehicleActionObject vehicle)
		{
			// A null vehicle is ignored: nothing is recorded and nothing plays.
			if (vehicle != null)
			{
				this.VehicleActivatedEffect = vehicle;
				this.PlayEffect();
			}
		}

		public void PlayEffect()
		{
			if (this.crashEffect != null)
			{
				this.crashEffect.PlayIntro();
			}

			// Skipping a sound that is already playing keeps repeated crashes from restarting it.
			if (this.soundController != null && !this.soundController.VehicleAudioManager.IsPlaying(0))
			{
				this.soundController.VehicleAudioManager.Play(0);
			}
		}

		public void StopEffect(bool includeSound)
		{
			if (this.crashEffect != null)
			{
				this.crashEffect.StopEffect();
			}

			if (this.soundController != null)
			{
				if (includeSound)
				{
					this.soundController.VehicleAudioManager.Stop(0);
				}
			}
		}

		protected override void OnDestroy()
		{
			this.crashEffect = null;
			base.OnDestroy();
		}
	}
}
