using System;
using UnityEngine;

namespace QuaraVio.Host
{
    /// <summary>
    /// Starts the game as Unity does: loads the first scene, whose one object carries GameSetup,
    /// runs the player loop for the frames given on the command line (or until the game quits),
    /// then tells the game it is quitting.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int frames = args.Length > 0 ? int.Parse(args[0]) : int.MaxValue;

            new GameObject("GameSetup").AddComponent<GameSetup>();
            EngineLoop.Run(frames);
            EngineLoop.Broadcast("OnApplicationQuit");

            Console.WriteLine("Ran {0} frames.", Time.frameCount);
            return 0;
        }
    }
}
