using System;
using System.Collections.Generic;

namespace QuaraVio.Core.IoC
{
    /// <summary>
    /// Service registry behind Quavarel. A type may hold a singleton and an implementation type at
    /// once; resolving prefers the singleton unless the options ask for a new instance.
    /// </summary>
    public class InjSimpleIoCContainer : IIoCProvider
    {
        private readonly Dictionary<Type, SingletonResolver> singletons = new Dictionary<Type, SingletonResolver>();
        private readonly Dictionary<Type, CreateResolver> creators = new Dictionary<Type, CreateResolver>();

        /// <summary>
        /// A later registration for the same type replaces the earlier one.
        /// </summary>
        public void RegisterSingleton(Type serviceType, object instance)
        {
            singletons[serviceType] = new SingletonResolver(instance);
        }

        public void RegisterType(Type serviceType, Type implementationType)
        {
            creators[serviceType] = new CreateResolver(implementationType);
        }

        public void UnregisterSingleton(Type serviceType)
        {
            singletons.Remove(serviceType);
        }

        public bool CanResolve(Type serviceType)
        {
            return FindResolver(serviceType, ResolveOptions.All) != null;
        }

        /// <summary>
        /// Null when nothing is registered for the type.
        /// </summary>
        public object Resolve(Type serviceType)
        {
            return Resolve(serviceType, ResolveOptions.All);
        }

        internal object Resolve(Type serviceType, ResolveOptions options)
        {
            IResolver resolver = FindResolver(serviceType, options);
            return resolver == null ? null : resolver.Resolve();
        }

        private IResolver FindResolver(Type serviceType, ResolveOptions options)
        {
            SingletonResolver singleton;
            if (singletons.TryGetValue(serviceType, out singleton) && singleton.Supports(options))
            {
                return singleton;
            }

            CreateResolver creator;
            if (creators.TryGetValue(serviceType, out creator) && creator.Supports(options))
            {
                return creator;
            }

            return null;
        }
    }
}
