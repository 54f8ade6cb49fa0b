/*
 * Log severity; without a trace provider, Quavarel picks the matching Unity console call.
 */
namespace QuaraVio.Contracts.Trace
{
    public enum TraceLevel
    {
        Info,
        Warning,
        Error
    }
}
