using System;

namespace QuaraVio.Contracts
{
    /// <summary>
    /// Server clock: the current time at once (may be the device clock) and the server time
    /// through a callback once it has been fetched.
    /// </summary>
    public interface IServerTimeInfo
    {
        DateTime CurrentSystemTime { get; }

        void GetCurrentServerTimeAsync(Action<DateTime> actionResult);
    }
}
