using System.Collections.Generic;
using System.IO;
using QuaraVio.NitroChimpWT.Adapters.Legal;
using QuaraVio.Contracts.Store;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Interfaces.Repository;
using QuaraVio.NitroChimpWTCore.Utils.SerializedData;
using QuaraVio.ObmeZaWTCore.Controllers;
using UnityEngine;

namespace QuaraVio.Tests.Game
{
    /// <summary>
    /// The game's first scene for the store tests: GameSetup composes the services as it does on
    /// a device (its static components are left out; each test builds the ones its screen needs),
    /// on a fresh device (no saved preferences, a new player profile).
    /// </summary>
    internal static class StoreScene
    {
        class StoreSetup : GameSetup
        {
            protected override List<SetupStaticPrefab> CreateStaticPrefabList()
            {
                return new List<SetupStaticPrefab>();
            }
        }

        public static GameObject Start()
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
            // A new process: the experience manager finds no table repository until GameSetup registers one.
            Quavarel.UnregisterSingleton<IRepositoryExperienceTables>();

            var setup = new GameObject("GameSetup");
            setup.AddComponent<StoreSetup>();
            Quavarel.Resolve<ProfileManager>().LoadCurrentPlayerProfile();
            return setup;
        }

        /// <summary>The map reads a new player's level (1) from the game's experience table.</summary>
        public static void LevelOne()
        {
            Quavarel.Resolve<ProfileExperienceManager>().ReloadProfileExperienceTable(0f);
        }
    }
}
