/*
 * Internal resolver that produces an object and reports whether it supports given ResolveOptions.
 */
namespace QuaraVio.Core.IoC
{
    internal interface IResolver
    {
        object Resolve();
        bool Supports(ResolveOptions options);
    }
}
