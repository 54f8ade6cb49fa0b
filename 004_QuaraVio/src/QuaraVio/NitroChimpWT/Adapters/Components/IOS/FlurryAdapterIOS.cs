/*
 * Declares an iOS trace type that adds nothing to C2Trace.
 */
using QuaraVio.Core.Trace;

namespace QuaraVio.NitroChimpWT.Adapters.Components.IOS
{
    internal class FlurryAdapterIOS : C2Trace
    {
    }
}
