// Stand-in for the Unity engine's Debug: log lines go to the console.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>A phone build of the game is a release build.</summary>
        public static bool isDebugBuild
        {
            get { return false; }
        }

        /// <summary>Lines are drawn in the editor's scene view only: nothing to draw here.</summary>
        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
        {
        }

        /// <summary>Pauses the editor; a player build goes on.</summary>
        public static void Break()
        {
        }

        public static void DebugBreak()
        {
        }

        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void Log(object message, Object context)
        {
            Log(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogWarning(object message, Object context)
        {
            LogWarning(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void LogError(object message, Object context)
        {
            LogError(message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
        }

        public static void LogException(Exception exception, Object context)
        {
            LogException(exception);
        }
    }
}
