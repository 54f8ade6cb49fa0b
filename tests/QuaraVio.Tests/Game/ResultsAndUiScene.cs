using System;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.UI;
using QuaraVio.NitroChimpWT.UI.Settings.ViewModels;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Interfaces.Repository;
using QuaraVio.Tests.Core;
using UnityEngine;

namespace QuaraVio.Tests.Game
{
    /// <summary>
    /// Starts the game's first scene as the host does: GameSetup composes every service and creates
    /// its static components, each from its prefab where a test has placed one at its Resources
    /// path (after the scene is cleared, before GameSetup starts), else on a new object.
    /// Preferences, the saved profile and the pause state start fresh.
    /// </summary>
    internal static class ResultsAndUiScene
    {
        /// <summary>
        /// Starts with no prefab placed. The static component types the race tests name are
        /// accepted and not used: GameSetup creates them all.
        /// </summary>
        public static GameObject Start(params Type[] staticComponents)
        {
            return Start((Action)null);
        }

        public static GameObject Start(Action placePrefabs)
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
            return Restart(placePrefabs);
        }

        /// <summary>Restarts with no prefab placed; the types are accepted and not used, as for Start.</summary>
        public static GameObject Restart(params Type[] staticComponents)
        {
            return Restart((Action)null);
        }

        /// <summary>Starts the first scene again, keeping what the player saved.</summary>
        public static GameObject Restart(Action placePrefabs)
        {
            EngineLoop.Reset();
            Application.internetReachability = NetworkReachability.NotReachable;
            // As in a new process, the experience manager GameSetup makes finds no table
            // repository of an earlier scene.
            Quavarel.UnregisterSingleton<IRepositoryExperienceTables>();
            placePrefabs?.Invoke();
            var setup = new GameObject("GameSetup");
            setup.AddComponent<GameSetup>();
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

        /// <summary>The settings prefab: its view model, the panel with its state machine, and the view.</summary>
        public static void PlaceSettingsPrefab()
        {
            StartAndDataScene.PlacedPrefab("StaticPrefabs/Settings_v2_PREF", go =>
            {
                var viewModel = go.AddComponent<SettingsViewModel>();
                Prefab("Panel", child =>
                {
                    var panel = child.AddComponent<SettingsIntegration>();
                    panel.mainFSM = Fsm(child.transform);
                    panel.settingsViewModel = viewModel;
                }, go.transform);
                go.AddComponent<SettingsView>();
            });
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
