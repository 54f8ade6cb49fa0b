/*
 * Resolver for a singleton registration: it returns the same stored instance on every call, even
 * when that instance is null.
 */
namespace QuaraVio.Core.IoC
{
    /// <summary>
    /// Gives back the one registered instance.
    /// </summary>
    internal class SingletonResolver : IResolver
    {
        private readonly object instance;

        public SingletonResolver(object instance)
        {
            this.instance = instance;
        }

        public object Resolve()
        {
            return instance;
        }

        public bool Supports(ResolveOptions options)
        {
            // Refusing CreateOnly lets Quavarel.Create pass over the singleton and reach a
            // registered implementation type.
            return options != ResolveOptions.CreateOnly;
        }
    }
}
