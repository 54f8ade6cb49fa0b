using System;

namespace QuaraVio.Core.EventAggregator.Events
{
    /// <summary>
    /// Aliases share the numbers of the four base phases. A switch cannot list two names with one
    /// value, and ToString may print any alias.
    /// </summary>
    public enum BackgroundProcessPhase : int
    {
        None = 0,
        Start = 1,
        Progress = 2,
        Finish = 3,

        // Other names the game's publishers use for the same phases.
        Init = Start,
        Started = Start,
        Starting = Start,
        InProgress = Progress,
        Update = Progress,
        Working = Progress,
        End = Finish,
        Finishing = Finish,
        Finalize = Finish,
        Completed = Finish,
        LoadingComplete = Finish,
        // Published by NitroStoreMainView where StoreMainView publishes End for the same step.
        SceneChanged = Finish
    }
}
