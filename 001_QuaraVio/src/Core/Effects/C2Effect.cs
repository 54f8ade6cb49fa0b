/*
 * A pooled effect object with an optional AudioManager, which C2EffectsController plays whenever
 * the effect is shown.
 */
using UnityEngine;
using QuaraVio.Core.Audio;
using QuaraVio.Core.PreAllocatedObjects;

namespace QuaraVio.Core.Effects
{
	[AddComponentMenu("C2/Effects/C2Effect")]
	public class C2Effect : PreAllocatedObject 
	{
		
		[SerializeField]
		protected AudioManager soundFX;
		public AudioManager SoundFX { get { return soundFX; } }
		
	}
}
