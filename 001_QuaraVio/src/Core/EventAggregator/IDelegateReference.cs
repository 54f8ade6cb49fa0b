using System;

namespace QuaraVio.Core.EventAggregator
{
    /// <summary>
    /// Defines a wrapper class that stores a delegate
    /// </summary>
    public interface IDelegateReference
    {
        /// <summary>
        /// Gets the target of the delegate, if any
        /// </summary>
        Delegate Target { get; }
    }
}
