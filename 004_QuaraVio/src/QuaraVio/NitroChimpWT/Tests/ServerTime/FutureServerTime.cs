/*
 * Implements IServerTimeInfo for testing by reporting the local clock plus 30 minutes and logging
 * each value. The property and the async method both compute the time again on every call. The
 * async variant invokes the callback synchronously before it returns and does nothing when the
 * callback is null.
 */
using System;
using QuaraVio.Contracts;
using UnityEngine;
using QuaraVio.Core;

namespace QuaraVio.NitroChimpWT.Tests.ServerTime
{
    public class FutureServerTime : IServerTimeInfo
    {
        #region Implementation of IServerTimeInfo

        public DateTime CurrentSystemTime
        {
            get
            {
                var currentTime = DateTime.Now.AddMinutes(30);

                Quavarel.Log(String.Format("Current server time: {0}", currentTime));

                return currentTime;
            }
        }

        public void GetCurrentServerTimeAsync(Action<DateTime> actionResult)
        {
            if (actionResult != null)
            {
                var currentTime = DateTime.Now.AddMinutes(30);

                Quavarel.Log(String.Format("Current server time: {0}", currentTime));

                actionResult(currentTime);

            }
        }

        #endregion
    }
}
