using QuaraVio.Core;
using QuaraVio.Core.Audio;
using QuaraVio.NitroChimpWTCore.Events;
using UnityEngine;

namespace QuaraVio.NitroChimpWT
{
	/// <summary>
	/// <para>A controller to start the semaphore animation:</para>
	/// On each countdown step one more light turns on; the sound effect plays once when the countdown begins.
	/// When the race starts, all lights take the race start color.
	/// </summary>
	[AddComponentMenu("NitroChimpWT/Logic/Start Semaphore Controller")]
	public class StartSemaphoreController : BaseBehaviour
	{
		/// <summary>It holds all the lights in this semaphore.</summary>
		[SerializeField]
		private SpriteRoot[] sprites;

		/// <summary>The color of the lights turned on during the countdown.</summary>
		[SerializeField]
		private Color standbyColor;

		/// <summary>The color of the lights once the race starts.</summary>
		[SerializeField]
		private Color raceStartColor;

		/// <summary>The sound component.</summary>
		private AudioManager soundFX;

		/// <summary>
		/// Set when the clip starts on the first countdown step, so later steps in the same
		/// countdown don't restart it; cleared only by a reset.
		/// </summary>
		private bool soundIsPlaying;

		/// <summary>Index of the next light to turn on; reset when the race restarts.</summary>
		private int currentSpriteIndex;

		protected override void Start()
		{
			// May be null; every sound call below checks for that, so a semaphore without an
			// AudioManager still lights up.
			soundFX = GetComponent<AudioManager>();

			C2gs.EventAggregator.GetEvent<RaceStartEvent>().Subscribe(SetStartRaceLights);
			C2gs.EventAggregator.GetEvent<RaceRestartEvent>().Subscribe(ResetLightColor);
			C2gs.EventAggregator.GetEvent<RaceStartCountdownEvent>().Subscribe(TurnOnNextSprite);

			// Starts with all lights black and the index at zero, so the first countdown step
			// lights the first sprite.
			ResetLightColor();
			base.Start();
		}

		protected override void OnDestroy()
		{
			C2gs.EventAggregator.GetEvent<RaceStartEvent>().Unsubscribe(SetStartRaceLights);
			C2gs.EventAggregator.GetEvent<RaceRestartEvent>().Unsubscribe(ResetLightColor);
			C2gs.EventAggregator.GetEvent<RaceStartCountdownEvent>().Unsubscribe(TurnOnNextSprite);

			// Turns the lights black and stops the clip on the way out.
			ResetLightColor();

			base.OnDestroy();
		}

		/// <summary>On each countdown step, turns on the next light and plays the sound once.</summary>
		private void TurnOnNextSprite()
		{
			if (soundFX != null && !soundIsPlaying)
			{
				soundFX.Play(0);
				soundIsPlaying = true;
			}

			// Extra countdown steps beyond the number of sprites are ignored; with three sprites,
			// a fourth step does nothing.
			if (currentSpriteIndex < sprites.Length)
			{
				SetSpriteColor(sprites[currentSpriteIndex], standbyColor);
				currentSpriteIndex++;
			}
		}

		/// <summary>
		/// <para>Set the lights of the semaphore with the color race start.</para>
		/// </summary>
		private void SetStartRaceLights()
		{
			// Covers every sprite, including ones the countdown never reached.
			for (var i = 0; i < sprites.Length; i++)
				SetSpriteColor(sprites[i], raceStartColor);
		}

		/// <summary>
		/// <para>Stop the sounds and turn off all the lights.</para>
		/// </summary>
		private void ResetLightColor()
		{
			if (soundFX != null)
			{
				soundIsPlaying = false;
				soundFX.StopAllClips();
			}

			// Needed for a restart to light the sprites again from the first one.
			currentSpriteIndex = 0;

			for (int i = 0; i < sprites.Length; i++)
				SetSpriteColor(sprites[i], Color.black);
		}

		/// <summary>
		/// <para>Set the color of the sprite.</para>
		/// </summary>
		private void SetSpriteColor(SpriteRoot sprite, Color color)
		{
			sprite.SetColor(color);
		}
	}
}
