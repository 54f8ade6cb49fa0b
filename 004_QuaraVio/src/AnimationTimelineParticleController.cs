using UnityEngine;

/// <summary>
/// Play particles emitter in particle system sequenced by animation timeline
/// </summary>
public class AnimationTimelineParticleController : MonoBehaviour {
    /// <summary>Particles emitters</summary>
    public ParticleSystem[] particleEffects;

    /// <summary>Play particle</summary>
    public void PlayParticleEffect(int index)
    {
        // Resetting time restarts the effect from its beginning even if it is already playing.
        particleEffects[index].time = 0;
        particleEffects[index].Play();
    }

    /// <summary>Stop particle</summary>
    public void StopParticleEffect(int index)
    {
        particleEffects[index].Stop();
    }
}
