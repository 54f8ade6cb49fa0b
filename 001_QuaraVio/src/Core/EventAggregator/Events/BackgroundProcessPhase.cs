using System;

namespace QuaraVio.Core.EventAggregator.Events
{
    public enum BackgroundProcessPhase : int
    {
        None = 0,
        Start = 1,
        Progress = 2,
        Finish = 3
    }
}
