/*
 * Aggregator event types that AudioManager subscribes to, carrying mute flags and volume values
 * for music and sound effects.
 */
using QuaraVio.Core.EventAggregator;

namespace QuaraVio.Core.Audio.Events
{
    public class MasterMuteBGMEvent : CompositeUnityBaseEvent<bool>
    {

    }

    public class MasterMuteSFXEvent : CompositeUnityBaseEvent<bool>
    {

    }

    public class MasterVolumeBGMEvent : CompositeUnityBaseEvent<float>
    {

    }

    public class MasterVolumeSFXEvent : CompositeUnityBaseEvent<MasterVolumeSFXArgument>
    {

    }
}
