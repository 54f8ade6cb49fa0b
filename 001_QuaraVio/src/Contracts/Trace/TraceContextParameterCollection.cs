using System.Collections.Generic;

namespace QuaraVio.Contracts.Trace
{
    /// <summary>
    /// The parameters of one analytics event, in the order they were added.
    /// </summary>
    public class TraceContextParameterCollection : List<TraceContextParameter>
    {
    }
}
