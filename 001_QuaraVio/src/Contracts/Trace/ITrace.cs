using System;

namespace QuaraVio.Contracts.Trace
{
    /// <summary>
    /// The trace provider: log lines and analytics events. Quavarel hands its logging on to the
    /// registered provider.
    /// </summary>
    public interface ITrace
    {
        void Log(object message);
        void Log(TraceLevel traceLevel, object message, UnityEngine.Object context);
        void LogException(Exception exception, UnityEngine.Object context);
        void LogAnalytic(string message, TraceContextParameterCollection context);
        void OpenAnalyticSession();
        void CloseAnalyticSession();
    }
}
