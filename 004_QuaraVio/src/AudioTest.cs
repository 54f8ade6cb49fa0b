/*
 * Freezes game time at Start, then schedules the intros of the visual effects in vEffects with
 * staggered delays.
 */
using UnityEngine;
using QuaraVio.Core;

public class AudioTest : MonoBehaviour
{
    public AudioSource[] sources;
    public QuaraVio.Core.Effects.VisualEffectBase[] vEffects;
    public float delay = 0.5f;

    void Start()
    {
        Time.timeScale = 0;
        C2TimerSequence();
    }

    void Update()
    {
    }

    void C2TimerSequence() {
        float delay = this.delay;
        for (int i = 0; i < vEffects.Length; i++) {
           if(i > 0)
                delay = this.delay * (i + 1);
            vEffects[i].PlayIntro(delay);
        }
    }

    void PlayAudioSource(AudioSource source, float delay) {
        // Defers playback by delay through the Quavarel timer.
        Quavarel.Timer.ScheduleTimeEvent(() => {
            source.Play();
        }, delay);
    }

    void PlayAudioSource(QuaraVio.Core.Effects.VisualEffectBase source, float delay) {
        Quavarel.Timer.ScheduleTimeEvent(() => {
            source.PlayIntro();
        }, delay);
    }
}
