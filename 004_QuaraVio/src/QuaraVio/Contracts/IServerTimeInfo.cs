using System;

namespace QuaraVio.Contracts
{
    /// <summary>
    /// The clock timed game rules (energy refill) go by: the device's time at once, and the
    /// server's time when it answers.
    /// </summary>
    public interface IServerTimeInfo
    {
        DateTime CurrentSystemTime { get; }

        /// <summary>
        /// Calls actionResult once with the server's time (implementations may fall back to the
        /// device's time when the server cannot be reached).
        /// </summary>
        void GetCurrentServerTimeAsync(Action<DateTime> actionResult);
    }
}
