namespace QuaraVio.Core.Audio
{
    /// <summary>
    /// The master volumes shared by every AudioManager: one for sound effects, one for music.
    /// </summary>
    public class AudioMaster
    {
        public float VolumeSFX { get; set; } = 1f;
        public float VolumeBGM { get; set; } = 1f;
    }
}
