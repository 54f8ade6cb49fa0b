/*
 * Tests that an AudioManager plays clips by name at the clip's volume times the master volume,
 * follows published master volume, mute and fade changes, and keeps a clip added twice until it is
 * removed twice. Each test resets the engine through CoreScene.Start, registers an AudioMaster,
 * builds one SFX and one music manager, and steps one frame before asserting.
 */
using QuaraVio.Core;
using QuaraVio.Core.Audio;
using QuaraVio.Core.Audio.Events;
using UnityEngine;
using Xunit;

namespace QuaraVio.Tests.Core
{
    /// <summary>C5: named clips played by an AudioManager under the shared master volumes.</summary>
    public class AudioManagerTests
    {
        readonly AudioManager sfx;
        readonly AudioManager music;

        public AudioManagerTests()
        {
            CoreScene.Start();
            // The asserts expect the managers to use these masters: horn 0.6 × 0.5 = 0.3, theme
            // 0.5 × 0.8 = 0.4.
            Quavarel.RegisterSingleton(new AudioMaster { VolumeSFX = 0.5f, VolumeBGM = 0.8f });
            sfx = CreateManager("Sfx", true, "horn", 0.6f);
            music = CreateManager("Music", false, "theme", 0.5f);
            // One frame runs, so the new components start before any test body.
            EngineLoop.Step();
        }

        static AudioManager CreateManager(string name, bool isSoundFX, string clipName, float volume)
        {
            var go = new GameObject(name);
            // The object stays inactive while isSoundFX and the clip list are set, so the
            // component's start-up code sees them once it is activated.
            go.SetActive(false);
            var manager = go.AddComponent<AudioManager>();
            manager.isSoundFX = isSoundFX;
            // Resources gives a blank AudioClip named after the path, so no audio file is needed.
            manager.audioClip.Add(new C2AudioClip { name = clipName, clip = Resources.Load<AudioClip>("Audio/" + clipName), volume = volume });
            go.SetActive(true);
            return manager;
        }

        static AudioSource Source(AudioManager manager)
        {
            // The manager's sources are on child objects; this takes the first one.
            return manager.GetComponentInChildren<AudioSource>();
        }

        [Fact]
        public void C5_ClipsPlayByNameAtTheirVolumeTimesTheMasterVolume()
        {
            sfx.Play("horn");
            Assert.True(sfx.IsPlaying(0));
            // Start applies the SFX master once.
            Assert.Equal(0.6f * 0.5f, Source(sfx).volume, 4);
            Assert.Equal(0.5f * 0.8f, Source(music).volume, 4);

            // SFX goes to 1 and BGM to 0.2: horn 0.6 × 1 × 0.5 = 0.3, theme 0.5 × 0.2 = 0.1.
            Quavarel.EventAggregator.GetEvent<MasterVolumeSFXEvent>().Publish(new MasterVolumeSFXArgument { SFXVolume = 1f, IgnoreLayerEvaluation = true });
            Quavarel.EventAggregator.GetEvent<MasterVolumeBGMEvent>().Publish(0.2f);
            Assert.Equal(0.6f * 1f * 0.5f, Source(sfx).volume, 4);
            Assert.Equal(0.5f * 0.2f, Source(music).volume, 4);
            // With the layer check, as the race end sends it, a manager on no ignored layer follows too.
            Quavarel.EventAggregator.GetEvent<MasterVolumeSFXEvent>().Publish(new MasterVolumeSFXArgument { SFXVolume = 0.4f });
            Assert.Equal(0.6f * 0.4f * 0.5f, Source(sfx).volume, 4);

            Quavarel.EventAggregator.GetEvent<MasterMuteSFXEvent>().Publish(true);
            Assert.True(Source(sfx).mute);
            Assert.False(Source(music).mute);

            music.Play("theme");
            music.MasterPauseBGM(true);
            Assert.False(music.IsPlaying(0));
            // A negative step lowers the theme from 0.1 to 0.05.
            music.MasterFadeSounds(-0.05f);
            Assert.Equal(0.5f * 0.2f - 0.05f, Source(music).volume, 4);
        }

        [Fact]
        public void AnUnknownClipIsNotPlayedAndASharedClipStaysWhileAnotherUserHasIt()
        {
            sfx.Play("missing");
            Assert.False(sfx.IsPlaying(0));

            var shared = new C2AudioClip { name = "boost", clip = Resources.Load<AudioClip>("Audio/boost"), volume = 1f };
            sfx.AddClip(shared);
            // The clip is added twice and removed once, so after the step its source remains as
            // the second one, index 1.
            sfx.AddClip(shared);
            sfx.RemoveClip(shared);
            EngineLoop.Step();

            Assert.Equal(2, sfx.GetComponentsInChildren<AudioSource>().Length);
            sfx.Play("boost");
            Assert.True(sfx.IsPlaying(1));

            // A track's music replaces every clip a manager brought, the last one first.
            sfx.ClearList();
            EngineLoop.Step();
            Assert.Empty(sfx.GetComponentsInChildren<AudioSource>());
        }
    }
}
