using System;

namespace QuaraVio.Core.IoC
{
    /// <summary>
    /// Gives back a new instance of the implementation type on each call.
    /// </summary>
    internal class CreateResolver : IResolver
    {
        private readonly Type implementationType;

        public CreateResolver(Type implementationType)
        {
            this.implementationType = implementationType;
        }

        public object Resolve()
        {
            return Activator.CreateInstance(implementationType);
        }

        public bool Supports(ResolveOptions options)
        {
            return options != ResolveOptions.SingletonOnly;
        }
    }
}
