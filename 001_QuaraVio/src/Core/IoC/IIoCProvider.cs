using System;

namespace QuaraVio.Core.IoC
{
    /// <summary>
    /// Registers services by type and gives them back: a singleton instance, or a new instance of
    /// a registered implementation type.
    /// </summary>
    public interface IIoCProvider
    {
        void RegisterSingleton(Type serviceType, object instance);
        void RegisterType(Type serviceType, Type implementationType);
        void UnregisterSingleton(Type serviceType);
        bool CanResolve(Type serviceType);
        object Resolve(Type serviceType);
    }
}
