using System;
using System.IO;
using QuaraVio.NitroChimpWT.Adapters.Legal;
using QuaraVio.Contracts.Store;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWT.UI;
using QuaraVio.NitroChimpWT.UI.Settings.ViewModels;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Interfaces.Repository;
using QuaraVio.NitroChimpWTCore.Utils.SerializedData;
using UnityEngine;

namespace QuaraVio.Tests.Game
{
    /// <summary>
    /// The game's first scene for the store tests: GameSetup composes the services and creates its
    /// static components as on a device, each from its prefab where a test has placed one at its
    /// Resources path (after the scene is cleared, before GameSetup starts), on a fresh device (no
    /// saved preferences, a new player profile).
    /// </summary>
    internal static class StoreScene
    {
        public static GameObject Start(Action placePrefabs = null)
        {
            EngineLoop.Reset();
            PlayerPrefs.DeleteAll();
            // An adult player: once an age screen has run in the process, analytics follow the stored age.
            PlayerPrefs.SetInt(CoppaView.COPPA_VALIDATE_KEY, 30);
            string cachedBalanceData = Path.Combine(Application.persistentDataPath, SerializedDataManager.CACHE_DATA_FOLDER);
            if (Directory.Exists(cachedBalanceData))
            {
                Directory.Delete(cachedBalanceData, true);
            }
            Prime31.GoogleIAB.ResetForTests();
            Heyzap.HZIncentivizedAd.ResetForTests();
            PlayMakerFSM.BroadcastEvents.Clear();
            new ProfileManager().CurrentPlayerProfile = null;
            Quavarel.UnregisterSingleton<ICurrencyBag>();
            Quavarel.UnregisterSingleton<IInventoryBag>();
            return Launch(placePrefabs);
        }

        /// <summary>The player quits the game and launches it again on the same device, keeping what it saved.</summary>
        public static GameObject Restart(Action placePrefabs = null)
        {
            EngineLoop.Broadcast("OnApplicationQuit");
            EngineLoop.Reset();
            return Launch(placePrefabs);
        }

        static GameObject Launch(Action placePrefabs)
        {
            // A new process: the experience manager finds no table repository until GameSetup registers one.
            Quavarel.UnregisterSingleton<IRepositoryExperienceTables>();
            placePrefabs?.Invoke();
            var setup = new GameObject("GameSetup");
            setup.AddComponent<GameSetup>();
            Quavarel.Resolve<ProfileManager>().LoadCurrentPlayerProfile();
            return setup;
        }

        /// <summary>The rewarded-video prefab with its two FSMs, and the settings prefab whose view model mutes the game during a video.</summary>
        public static void PlaceAdsPrefabs()
        {
            StartAndDataScene.PlacedPrefab("StaticPrefabs/IncentivicedAds_v2", go =>
            {
                var ads = go.AddComponent<AdsIntegration>();
                ads.mainFSM = go.AddComponent<PlayMakerFSM>();
                ads.addOfferFSM = go.AddComponent<PlayMakerFSM>();
            });
            StartAndDataScene.PlacedPrefab("StaticPrefabs/Settings_v2_PREF", go =>
            {
                go.AddComponent<SettingsViewModel>();
                go.AddComponent<SettingsView>();
            });
        }

        /// <summary>The map scene's HUD, whose view model reads the player's level from the game's experience table as the map starts.</summary>
        public static void Map()
        {
            ResultsAndUiScene.Prefab("MapHUD", go => go.AddComponent<MapViewModel>());
        }
    }
}
