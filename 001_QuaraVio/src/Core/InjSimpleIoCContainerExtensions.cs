/*
 * Resolves a service by its type and casts the result to TService.
 */
using QuaraVio.Core.IoC;

namespace QuaraVio.Core
{
	public static class InjSimpleIoCContainerExtensions
	{
		public static TService Resolve<TService>(this IIoCProvider ioc) where TService : class
		{
			return (TService)ioc.Resolve(typeof(TService));
		}
	}
}
