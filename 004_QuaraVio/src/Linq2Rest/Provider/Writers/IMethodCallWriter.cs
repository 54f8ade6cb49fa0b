/*
 * One writer per method call: CanHandle tests support, and Handle renders using the supplied
 * sub-expression writer.
 */
using System;
using System.Linq.Expressions;

namespace Linq2Rest.Provider.Writers
{
    internal interface IMethodCallWriter
    {
        bool CanHandle(MethodCallExpression expression);

        string Handle(MethodCallExpression expression, Func<Expression, string> expressionWriter);
    }
}
