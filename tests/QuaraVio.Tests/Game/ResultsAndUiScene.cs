using System;
using System.Collections.Generic;
using QuaraVio.Contracts.Trace;
using QuaraVio.Core;
using QuaraVio.Core.Trace;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Interfaces.Repository;
using QuaraVio.Tests.Core;
using UnityEngine;

namespace QuaraVio.Tests.Game
{
    /// <summary>
    /// Starts the game's first scene with GameSetup composing every service, as the host does;
    /// only the static components a test names are created (the rest need prefabs that are not
    /// written), and the trace is a plain one instead of the analytics SDK. Preferences, the saved
    /// profile and the pause state start fresh.
    /// </summary>
    internal static class ResultsAndUiScene
    {
        class Setup : GameSetup
        {
            internal static Type[] StaticComponents = new Type[0];

            protected override List<SetupStaticPrefab> CreateStaticPrefabList()
            {
                var list = new List<SetupStaticPrefab>();
                foreach (Type type in StaticComponents)
                {
                    list.Add(new SetupStaticPrefab { ComponentType = type });
                }
                return list;
            }

            protected override ITrace CreateTraceProvider()
            {
                return new C2Trace();
            }
        }

        public static GameObject Start(params Type[] staticComponents)
        {
            PlayerPrefs.DeleteAll();
            // The profile manager keeps the profile it loaded for the whole process: a new player
            // has none yet.
            if (Quavarel.CanResolve<ProfileManager>())
            {
                Profiles.CurrentPlayerProfile = null;
                Profiles.CurrentRaceEventProfile = null;
                Profiles.CurrentTournamentProfile = null;
            }
            return Restart(staticComponents);
        }

        /// <summary>Starts the first scene again, keeping what the player saved.</summary>
        public static GameObject Restart(params Type[] staticComponents)
        {
            EngineLoop.Reset();
            Application.internetReachability = NetworkReachability.NotReachable;
            // As in a new process, the experience manager GameSetup makes finds no table
            // repository of an earlier scene.
            Quavarel.UnregisterSingleton<IRepositoryExperienceTables>();
            Setup.StaticComponents = staticComponents;
            var setup = new GameObject("GameSetup");
            setup.AddComponent<Setup>();
            PauseGame.Unpause();
            return setup;
        }

        public static ProfileManager Profiles
        {
            get { return Quavarel.Resolve<ProfileManager>(); }
        }

        /// <summary>
        /// Creates an inactive object, lets the caller add its components and set their saved
        /// fields, then activates it, as a prefab instance comes alive in a scene.
        /// </summary>
        public static GameObject Prefab(string name, Action<GameObject> build, Transform parent = null)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            if (parent != null)
            {
                go.transform.parent = parent;
            }
            build(go);
            go.SetActive(true);
            return go;
        }

        /// <summary>A PlayMaker state machine on its own child object.</summary>
        public static PlayMakerFSM Fsm(Transform parent, string name = "FSM")
        {
            var go = new GameObject(name);
            go.transform.parent = parent;
            return go.AddComponent<PlayMakerFSM>();
        }

        public static void Set(object target, string field, object value)
        {
            Inspector.Set(target, field, value);
        }
    }
}
