namespace QuaraVio.DynamicAudio.ModulationEffects
{
    /// <summary>
    /// Contract for effects. A 0..1 position maps through a curve, and ApplyModulation writes the
    /// result to the owning sample or layer.
    /// </summary>
    public interface IModulationEffect
    {
        /// <summary>
        /// this method maps the value of the linked audio variable 
        /// to a user defined position along the curve
        /// </summary>
        float GetModulatedValue( float position );

        /// <summary>
        /// apply the modulation value on the linked audio source
        /// </summary>
        float ApplyModulation( float t );

        /// <summary>
        /// Get the value of the modulation effect for IModulationEffect override-implementation on Dynamic audio layers
        /// </summary>
        float GetLayerEffectValue();
        /// <summary>
        /// Get the value of the modulation effect for IModulationEffect override-implementation on Dynamic audio samples
        /// </summary>
        float GetSampleEffectValue();
    }
}
