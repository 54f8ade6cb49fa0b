// Stands in for the native (Java) side of the phone plug-ins (Prime31, Heyzap, Tapjoy, Facebook,
// DeltaDNA, the Azure client): their answers reach the game on the main thread on a later frame,
// as UnitySendMessage delivers them, so a caller may subscribe right after making its request.
// A hidden object kept across scene loads runs the answers in its Update.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NativeCallbacks
{
    internal static class NativeCallbackQueue
    {
        static Runner runner;

        /// <summary>Runs the callback in the Update of the next frame the player loop runs.</summary>
        internal static void Post(Action callback)
        {
            if (runner == null)
            {
                GameObject host = new GameObject("NativePluginCallbacks");
                host.hideFlags = HideFlags.HideAndDontSave;
                UnityEngine.Object.DontDestroyOnLoad(host);
                runner = host.AddComponent<Runner>();
            }
            runner.Pending.Add(callback);
        }

        internal sealed class Runner : MonoBehaviour
        {
            internal readonly List<Action> Pending = new List<Action>();

            void Update()
            {
                // Answers posted while these run wait for the next frame.
                List<Action> due = new List<Action>(Pending);
                Pending.Clear();
                foreach (Action callback in due)
                {
                    try
                    {
                        callback();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }
}
