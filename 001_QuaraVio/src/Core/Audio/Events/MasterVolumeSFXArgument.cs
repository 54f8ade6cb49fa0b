namespace QuaraVio.Core.Audio.Events
{
    /// <summary>
    /// Payload of MasterVolumeSFXEvent: the volume, and whether managers skip their layer check.
    /// </summary>
    public class MasterVolumeSFXArgument
    {
        public float SFXVolume { get; set; }
        public bool IgnoreLayerEvaluation { get; set; }
    }
}
