/*
 * Tells listeners whether the boost timer changed and by how much.
 */
namespace QuaraVio.NitroChimpWTCore.Events
{
    using QuaraVio.Core.EventAggregator;


    public class BoostAddedArgument
    {
        public bool BoostTimerChanged { get; set; }

        public float BoostTimerDelta { get; set; }
    }
}
