/*
 * Extends BaseEngineAudio: after the base class handles each RPM or load value, writes it into the
 * DynamicAudioProcessor variable at the set index.
 */
using QuaraVio.Core.Vehicles.VehicleEngine;
using QuaraVio.DynamicAudio;

namespace QuaraVio.NitroChimpWT.Adapters.Audio
{
    public class DynamicEngineAudio : BaseEngineAudio
    {
        public DynamicAudioProcessor audioProcessor;

        /// <summary>
        /// Both indices must be valid positions in audioProcessor.variables.
        /// </summary>
        public int rpmVariableIndex;

        public int loadVariableIndex = 1;

        public override void SetRPM(float rpm)
        {
            base.SetRPM(rpm);

            audioProcessor.variables[rpmVariableIndex].Value = rpm;
        }

        public override void SetLoad(float load)
        {
            base.SetLoad(load);

            audioProcessor.variables[loadVariableIndex].Value = load;
        }
    }
}
