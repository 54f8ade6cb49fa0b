using System.Linq.Expressions;

namespace Linq2Rest.Provider
{

    /// <summary>
    /// Defines the <see cref="Expression"/> to string conversion mechanism.
    /// </summary>
    public interface IExpressionWriter
    {
        /// <summary>
        /// Converts the specified <see cref="Expression"/> to its OData string representation.
        /// </summary>
        /// <param name="expression"><see cref="Expression"/> to convert.</param>
        /// <returns>OData string representation.</returns>
        string Write(Expression expression);
    }
}
