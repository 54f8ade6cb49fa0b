using System;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.Core;
using UnityEngine;

namespace QuaraVio.Tests.Game
{
    /// <summary>
    /// Starts the game as host/Program.cs does: the first scene's one object carries GameSetup,
    /// which composes the services and creates the static components on Awake.
    /// </summary>
    internal static class StartAndDataScene
    {
        public static GameSetup StartGame()
        {
            EngineLoop.Reset();
            GameSetup setup = new GameObject("GameSetup").AddComponent<GameSetup>();
            EngineLoop.Run(2);
            return setup;
        }

        /// <summary>
        /// A prefab asset at its Resources path, built inactive with its components and their
        /// serialized fields; what loads it gets a copy that comes alive in the scene.
        /// </summary>
        public static GameObject PlacedPrefab(string path, Action<GameObject> build)
        {
            var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
            go.SetActive(false);
            build(go);
            Resources.PlaceForTests(path, go);
            go.SetActive(true);
            return go;
        }

        /// <summary>The profile service with a fresh default profile (the saved one deleted).</summary>
        public static ProfileManager FreshProfile()
        {
            ProfileManager profiles = Quavarel.Resolve<ProfileManager>();
            profiles.RestoreDefaultValuesCurrentPlayerProfile();
            return profiles;
        }
    }
}
