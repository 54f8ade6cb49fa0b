// Stand-in for the Unity engine's audio components: plain holders of what the code sets and
// reads (volume, pitch, clip, isPlaying after Play()). No sound is made.
namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public float spread;
        public float spatialBlend;
        public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        /// <summary>Plays after the delay; the source counts as playing from the call on.</summary>
        public void PlayDelayed(float delay)
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void Pause()
        {
            isPlaying = false;
        }
    }

    public class AudioDistortionFilter : Behaviour
    {
        public float distortionLevel = 0.5f;
    }
}
