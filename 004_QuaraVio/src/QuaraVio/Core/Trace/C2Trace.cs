/*
 * Writes trace output to the Unity console. The one-argument Log passes on at Info level with no
 * context object, and the level chooses error, warning or plain logging. The analytic calls only
 * print text here. They are virtual, as are the level-taking methods, and subclasses can use
 * ConvertParameterCollectionToDictionary to flatten parameters to strings.
 */
using System;
using System.Collections.Generic;
using QuaraVio.Contracts.Trace;
using UnityEngine;

namespace QuaraVio.Core.Trace
{
    /// <summary>
    /// Base trace provider: log lines go to the Unity console. Analytics providers derive from it
    /// and send the events to their service.
    /// </summary>
    public class C2Trace : ITrace
    {
        public void Log(object message)
        {
            Log(TraceLevel.Info, message, null);
        }

        public virtual void Log(TraceLevel traceLevel, object message, UnityEngine.Object context)
        {
            switch (traceLevel)
            {
                case TraceLevel.Error:
                    Debug.LogError(message, context);
                    break;
                case TraceLevel.Warning:
                    Debug.LogWarning(message, context);
                    break;
                // Info and any level not matched above are logged as plain messages.
                default:
                    Debug.Log(message, context);
                    break;
            }
        }

        public virtual void LogException(Exception exception, UnityEngine.Object context)
        {
            Debug.LogException(exception, context);
        }

        public virtual void LogAnalytic(string message, TraceContextParameterCollection context)
        {
            var parameters = new Dictionary<string, string>();
            ConvertParameterCollectionToDictionary(context, parameters);
            // Joining the dictionary formats each entry as [key, value]; a null or empty
            // collection gives empty brackets.
            Debug.Log(string.Format("Analytic {0} [{1}]", message, string.Join(", ", parameters)));
        }

        public virtual void OpenAnalyticSession()
        {
            Debug.Log("Analytic session opened");
        }

        public virtual void CloseAnalyticSession()
        {
            Debug.Log("Analytic session closed");
        }

        /// <summary>
        /// Refills the dictionary with each parameter's value as text; false when there is no
        /// collection.
        /// </summary>
        protected bool ConvertParameterCollectionToDictionary(TraceContextParameterCollection parameters, Dictionary<string, string> dictionary)
        {
            // Cleared first so a reused dictionary never keeps entries from an earlier call, even
            // when false is returned.
            dictionary.Clear();
            if (parameters == null)
            {
                return false;
            }

            foreach (TraceContextParameter parameter in parameters)
            {
                // Indexer assignment means a repeated key keeps its last value instead of
                // throwing.
                dictionary[parameter.Key] = parameter.Value == null ? string.Empty : parameter.Value.ToString();
            }
            return true;
        }
    }
}
