/*
 * Static entry point shared by the game. One InjSimpleIoCContainer holds every registration. The
 * service properties read only registered singletons, so each is null until RegisterSingleton is
 * called for its exact interface type. Create skips singletons and builds from RegisterType.
 * Logging looks the trace provider up on each call, so registering or unregistering it takes
 * effect at once. With no provider, log lines fall back to the Unity console and analytics events
 * are dropped.
 */
using System;
using QuaraVio.Contracts;
using QuaraVio.Contracts.Trace;
using QuaraVio.Core.EventAggregator;
using QuaraVio.Core.IoC;
using QuaraVio.Core.Timer;

namespace QuaraVio.Core
{
    /// <summary>
    /// Static facade over the service registry, the shared services and logging. Logging goes to
    /// the registered trace provider, or to the Unity console while none is registered.
    /// </summary>
    public static class Quavarel
    {
        /// <summary>
        /// One container for the whole program; a registration made by any caller is visible to
        /// every other caller.
        /// </summary>
        private static readonly InjSimpleIoCContainer container = new InjSimpleIoCContainer();

        /// <summary>
        /// The lookup key is the interface type. RegisterSingleton&lt;IEventAggregator&gt;(x) makes
        /// x available here, but passing a variable whose static type is the concrete class
        /// registers that class instead, and this property returns null.
        /// </summary>
        public static IEventAggregator EventAggregator
        {
            get { return GetSingleton<IEventAggregator>(); }
        }

        public static ILocalizationManager Language
        {
            get { return GetSingleton<ILocalizationManager>(); }
        }

        public static C2Timer Timer
        {
            get { return GetSingleton<C2Timer>(); }
        }

        public static ITrace Trace
        {
            get { return GetSingleton<ITrace>(); }
        }

        #region Services
        /// <summary>
        /// The key is the static type T, not the instance's runtime type. A later call for the same
        /// T replaces the earlier instance.
        /// </summary>
        public static void RegisterSingleton<T>(T instance)
        {
            container.RegisterSingleton(typeof(T), instance);
        }

        /// <summary>
        /// Create&lt;TService&gt; gives a new TImplementation on each call.
        /// </summary>
        public static void RegisterType<TService, TImplementation>() where TImplementation : TService
        {
            container.RegisterType(typeof(TService), typeof(TImplementation));
        }

        public static void UnregisterSingleton<T>()
        {
            container.UnregisterSingleton(typeof(T));
        }

        public static bool CanResolve<T>()
        {
            return container.CanResolve(typeof(T));
        }

        public static bool CanResolve(Type type)
        {
            return container.CanResolve(type);
        }

        public static T Resolve<T>() where T : class
        {
            return container.Resolve<T>();
        }

        public static object Resolve(Type type)
        {
            return container.Resolve(type);
        }

        /// <summary>
        /// Only a registered instance; null when there is none.
        /// </summary>
        public static T GetSingleton<T>() where T : class
        {
            // SingletonOnly ignores RegisterType registrations. The as cast also turns an instance
            // of an unrelated type into null.
            return container.Resolve(typeof(T), ResolveOptions.SingletonOnly) as T;
        }

        /// <summary>
        /// Always a new instance of the type registered with RegisterType.
        /// </summary>
        public static T Create<T>() where T : class
        {
            // CreateOnly ignores any singleton for T. Activator.CreateInstance requires the
            // implementation type to have a public parameterless constructor.
            return container.Resolve(typeof(T), ResolveOptions.CreateOnly) as T;
        }
        #endregion

        #region Logging
        public static void Log(object message)
        {
            Write(TraceLevel.Info, message);
        }

        public static void LogWarning(object message)
        {
            Write(TraceLevel.Warning, message);
        }

        public static void LogError(object message)
        {
            Write(TraceLevel.Error, message);
        }

        public static void LogException(Exception exception)
        {
            // The provider is read once, so the null check and the call use the same instance.
            ITrace trace = Trace;
            if (trace != null)
            {
                // No Unity context object is passed; the provider receives null.
                trace.LogException(exception, null);
            }
            else
            {
                UnityEngine.Debug.LogException(exception);
            }
        }

        /// <summary>
        /// Analytics events go to the trace provider only.
        /// </summary>
        public static void LogAnalytic(string message, TraceContextParameterCollection context)
        {
            ITrace trace = Trace;
            if (trace != null)
            {
                trace.LogAnalytic(message, context);
            }
        }

        private static void Write(TraceLevel level, object message)
        {
            ITrace trace = Trace;
            if (trace != null)
            {
                // The provider receives every level; only the console fallback below splits by
                // level.
                trace.Log(level, message, null);
            }
            else if (level == TraceLevel.Error)
            {
                UnityEngine.Debug.LogError(message);
            }
            else if (level == TraceLevel.Warning)
            {
                UnityEngine.Debug.LogWarning(message);
            }
            else
            {
                UnityEngine.Debug.Log(message);
            }
        }
        #endregion
    }
}
