/*
 * Puts pooled effects into the scene and starts their sounds. The component registers itself as
 * the IEffectController singleton in Awake and unregisters in OnDestroy. Each ShowEffect overload
 * fetches an object from effectPool by id or name, places it, plays every clip of its SoundFX if
 * one is set, and returns it.
 */
using QuaraVio.Core.Interfaces;
using QuaraVio.Core.PreAllocatedObjects;
using UnityEngine;

namespace QuaraVio.Core.Effects
{
	[AddComponentMenu("C2/Effects/EffectsController")]
	public class C2EffectsController : MonoBehaviour, IEffectController
	{
		public PreAllocatedObjectManager effectPool;

		public bool IsDisposed { get; private set; }

		#region IEffectController implementation

		public C2Effect ShowEffect (int effectID, Vector3 position)
		{
			// The as cast yields null when the pooled object is not a C2Effect. The Unity bool
			// test on the next line also treats a destroyed object as absent, so the caller can
			// get null back.
			C2Effect effect = effectPool.GetPreallocatedObject(effectID) as C2Effect;
			if (effect)
			{
				effect.MyTransform.position = position;
                if( effect.SoundFX != null )
                {
                    effect.SoundFX.PlayAllClips();
                }
			}
            return effect;
		}

		public C2Effect ShowEffect (string effectName, Vector3 position)
        {
            C2Effect effect = effectPool.GetPreallocatedObject(effectName) as C2Effect;
            if (effect)
            {
                effect.MyTransform.position = position;
                if( effect.SoundFX != null )
                {
                    effect.SoundFX.PlayAllClips();
                }
            }
            return effect;
        }

        public C2Effect ShowEffect(string effectName, Transform parentTransform)
        {
            C2Effect effect = effectPool.GetPreallocatedObject(effectName) as C2Effect;
            if (effect)
            {
                // Parenting first and then zeroing localPosition puts the effect exactly on the
                // parent's origin and makes it follow that transform afterwards.
                effect.MyTransform.parent = parentTransform;
                effect.MyTransform.localPosition = Vector3.zero;
                if( effect.SoundFX != null )
                {
                    effect.SoundFX.PlayAllClips();
                }
            }
            return effect;
        }
		#endregion

		#region Unity events
		void Awake()
		{
			Quavarel.RegisterSingleton<IEffectController>(this);
		}

		void OnDestroy()
        {
			// IsDisposed keeps the singleton from being unregistered more than once for this
			// component.
			if (!IsDisposed)
			{
				Quavarel.UnregisterSingleton<IEffectController>();
			}
			IsDisposed = true;
		}
		#endregion
	}
}
