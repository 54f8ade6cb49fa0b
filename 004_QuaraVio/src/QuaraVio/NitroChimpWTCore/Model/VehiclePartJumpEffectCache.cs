namespace QuaraVio.NitroChimpWTCore.Model
{
	using QuaraVio.Core;
	using QuaraVio.NitroChimpWTCore.Interfaces;

	using UnityEngine;

	/// <summary>
	/// Jump effect: plays a particle system and an animator state together; either may be
	/// unassigned.
	/// </summary>
	public class VehiclePartJumpEffectCache : BaseBehaviour, IVehiclePartJumpEffect
	{
		[SerializeField]
		private ParticleSystem particleEffect;

		[SerializeField]
		private Animator animationEffect;

		[SerializeField]
		private string animationEffectName = "default";

		/// <summary>
		/// Gets a value indicating whether emiting or not.
		/// </summary>
		/// <value><c>true</c> if emiting; otherwise, <c>false</c>.</value>
		public bool Emiting
		{
			get
			{
				// The animator side counts as emitting only while layer 0 is in a transition, not
				// while a state merely plays.
				return (this.particleEffect != null && this.particleEffect.isPlaying) || (this.animationEffect != null && this.animationEffect.IsInTransition(0));
			}
		}

		/// <summary>
		/// Vehicle which triggered the effect.
		/// </summary>
		/// <value>The vehicle activated effect.</value>
		public IVehicleActionObject VehicleActivatedEffect
		{
			get;
			protected set;
		}

		/// <param name="vehicle">Vehicle.</param>
		public void PlayEffect(IVehicleActionObject vehicle)
		{
			// Unlike the other effects, a null vehicle is stored and the effect still plays.
			this.VehicleActivatedEffect = vehicle;
			this.PlayEffect();
		}

		/// <summary>
		/// Stops the effect.
		/// </summary>
		/// <param name="includeSound">If set to <c>true</c> include sound.</param>
		public void StopEffect(bool includeSound)
		{
			// The sound flag is ignored; this effect has no sound of its own.
			this.StopEffect();
		}

		/// <summary>
		/// Plays the effect.
		/// </summary>
		public void PlayEffect()
		{
			// Play is skipped while already playing so a running burst is not restarted.
			if (this.particleEffect != null && !this.particleEffect.isPlaying)
			{
				this.particleEffect.Play();
			}

			if (this.animationEffect != null)
			{
				// Plays the state named in the inspector; the name must exist in the controller.
				this.animationEffect.Play(this.animationEffectName);
			}
		}

		/// <summary>
		/// Stops the effect.
		/// </summary>
		public void StopEffect()
		{
			if (this.particleEffect != null && this.particleEffect.isPlaying)
			{
				this.particleEffect.Stop();
			}

			if (this.animationEffect != null)
			{
				this.animationEffect.Stop();
			}
		}

		protected override void OnDestroy()
		{
			this.animationEffect = null;
			this.particleEffect = null;
			this.VehicleActivatedEffect = null;

			base.OnDestroy();
		}
	}
}
