using System;

namespace Linq2Rest.Provider.Writers
{
    /// <summary>
    ///     Defines the a mechanism for writing a .NET constant value in an OData compatible, string format.
    /// </summary>
    internal interface IValueWriter
    {
        /// <summary>
        ///     Determines whether a specified value can be handled by the <see cref="IValueWriter" />.
        /// </summary>
        /// <returns>True if the type can be handled, false otherwise;</returns>
        bool Handles(Type type);

        /// <summary>
        ///     Writes a .Net constant value to its OData string representation.
        /// </summary>
        /// <param name="value">Value to write.</param>
        /// <returns>OData string representation of the original value.</returns>
        string Write(object value);
    }
}
