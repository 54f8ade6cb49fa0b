using System.Collections.Generic;
using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.Utilities
{
    /// <summary>
    /// Named debug graphs: each logged value is kept with the game time it was logged at, the
    /// latest MAX_SAMPLES per graph, so a value can be followed over time while testing.
    /// </summary>
    public static class DebugGraph
    {
        private const int MAX_SAMPLES = 300;

        private static readonly Dictionary<string, Queue<Vector2>> graphs = new Dictionary<string, Queue<Vector2>>();

        /// <summary>
        /// Adds a sample (x = Time.time, y = value) to the graph of that name, dropping the oldest
        /// one once the graph is full.
        /// </summary>
        public static void Log(string graphName, float value)
        {
            Queue<Vector2> samples;
            if (!graphs.TryGetValue(graphName, out samples))
            {
                samples = new Queue<Vector2>();
                graphs.Add(graphName, samples);
            }

            if (samples.Count >= MAX_SAMPLES)
            {
                samples.Dequeue();
            }

            samples.Enqueue(new Vector2(Time.time, value));
        }
    }
}
