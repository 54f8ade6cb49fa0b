using System.Collections.Generic;
using QuaraVio.Core;
using QuaraVio.Core.Audio;
using QuaraVio.Core.Effects;
using QuaraVio.Core.EventAggregator.Events;
using QuaraVio.Core.Interfaces;
using QuaraVio.Core.PreAllocatedObjects;
using UnityEngine;
using Xunit;

namespace QuaraVio.Tests.Core
{
    /// <summary>C7: pooled effects shown through the effects controller, and two-phase visual effects.</summary>
    public class EffectsTests
    {
        public EffectsTests()
        {
            CoreScene.Start();
        }

        [Fact]
        public void C7_AnEffectIsPlacedAndItsSoundPlays()
        {
            var boom = PoolTests.Prefab("Boom");
            var effect = boom.AddComponent<C2Effect>();
            var sound = boom.AddComponent<AudioManager>();
            sound.audioClip.Add(new C2AudioClip { name = "boom", clip = Resources.Load<AudioClip>("Audio/boom") });
            Inspector.Set(effect, "soundFX", sound);
            var controllerObject = new GameObject("Effects");
            // Inactive until the pool is assigned, so the controller starts up with it.
            controllerObject.SetActive(false);
            var controller = controllerObject.AddComponent<C2EffectsController>();
            // A pool of one, so the second ShowEffect below gets nothing and returns null.
            controller.effectPool = PoolTests.Pool(new ObjectPool { poolName = "boom", prefab = boom, poolSize = 1 });
            controllerObject.SetActive(true);

            // Reached through Quavarel, so activating the controller must register it as
            // IEffectController.
            C2Effect shown = Quavarel.Resolve<IEffectController>().ShowEffect("boom", new Vector3(1f, 2f, 3f));

            Assert.Equal(new Vector3(1f, 2f, 3f), shown.MyTransform.position);
            Assert.True(shown.SoundFX.IsPlaying(0));
            Assert.Null(controller.ShowEffect("boom", Vector3.zero));
        }

        [Fact]
        public void AnIntroCanStartTheEffectWhichShakesTheCamera()
        {
            var shakes = new List<GameCameraShakeArguments>();
            Quavarel.EventAggregator.GetEvent<GameCameraShakeEvent>().Subscribe(shakes.Add, true);
            var go = new GameObject("Flames");
            go.SetActive(false);
            var visual = go.AddComponent<VisualEffectBase>();
            var flames = go.AddComponent<ParticleSystem>();
            visual.ParticleSystems = new[] { flames };
            visual.UseCameraShake = true;
            visual.CameraShakeEffectMagnitude = GameCameraShakeEvent.HARD_MAGNITUDE;
            visual.PlayEffectAutomaticallyAfterIntro = true;
            visual.PlayEffectDelayAfterIntro = 0.2f;
            go.SetActive(true);
            EngineLoop.Step();

            visual.PlayIntro();
            // Starting the intro alone must not shake the camera.
            Assert.Empty(shakes);

            // The 0.2 s delay after the intro must pass within 15 steps, and the effect then
            // shakes the camera exactly once.
            EngineLoop.Run(15);
            Assert.True(flames.isPlaying);
            Assert.Single(shakes);
            Assert.Equal(GameCameraShakeEvent.HARD_MAGNITUDE, shakes[0].EffectMagnitude);

            visual.StopEffect();
            Assert.False(flames.isPlaying);
        }
    }
}
