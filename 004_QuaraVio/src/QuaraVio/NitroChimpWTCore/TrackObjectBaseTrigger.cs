/*
 * Base behaviour for track objects that swap between a respawn visual effect and a destroy visual
 * effect. Start hides the destroy effect and then plays the respawn effect through SpawnCompleted.
 * DestroyObject and RespawnObject are the virtual steps subclasses call to switch between the two
 * states; each stops the current effect before restarting the other from its intro, and both
 * effects are optional.
 */
namespace QuaraVio.NitroChimpWTCore
{
    using QuaraVio.ActionProcessing;
    using QuaraVio.Core;
    using QuaraVio.Core.Effects;
    using QuaraVio.Core.Util;
    using QuaraVio.NitroChimpWTCore.Events;
    using QuaraVio.NitroChimpWTCore.Interfaces;
    using QuaraVio.NitroChimpWTCore.Model;
    using UnityEngine;

    public class TrackObjectBaseTrigger : BaseBehaviour
    {
        [SerializeField]
        protected VisualEffectBase respawnEffect;

        [SerializeField]
        protected VisualEffectBase destroyEffect;

        [SerializeField]
        protected float respawnTime = 8.0f;

        public virtual void SpawnCompleted()
        {
            if (respawnEffect != null)
            {
                respawnEffect.PlayEffect();
            }
        }

        protected override void Start()
        {
            if (destroyEffect != null)
            {
                destroyEffect.gameObject.SetActive(false);
            }

            // Runs after the destroy effect is hidden so only the respawn effect is visible at
            // start.
            SpawnCompleted();
            base.Start();
        }

        protected override void OnDestroy()
        {
            if (!IsDisposed)
            {
                respawnEffect = null;
                destroyEffect = null;
            }
            base.OnDestroy();
        }

        protected virtual void RespawnObject()
        {
            if (destroyEffect != null)
            {
                destroyEffect.StopEffect();

                destroyEffect.gameObject.SetActive(false);
            }

            if (respawnEffect != null)
            {
                respawnEffect.gameObject.SetActive(true);
                // Stops before PlayIntro so the respawn effect restarts from its intro even if it
                // was still playing.
                respawnEffect.StopEffect();
                respawnEffect.PlayIntro();
            }
        }

        protected virtual void DestroyObject()
        {
            if (respawnEffect != null)
            {
                // The destroy effect is only reactivated when a respawn effect is also assigned;
                // otherwise it stays in whatever active state it had.
                if (destroyEffect != null)
                {
                    destroyEffect.gameObject.SetActive(true);
                }

                respawnEffect.StopEffect();
            }

            if (destroyEffect != null)
            {
                // Stopped first so the intro replays from the start each time.
                destroyEffect.StopEffect();

                destroyEffect.PlayIntro();              
            }
        }
    }
}
