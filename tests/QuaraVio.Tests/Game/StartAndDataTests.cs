/*
 * Tests the game's startup and its player data through GameSetup and the services Quavarel
 * resolves. The areas covered are composition and saving on focus loss, the debug menu, loading
 * the shipped data without logged errors, localisation, profile persistence, experience levels, a
 * data file drawn from shipped, cached and served copies, and the balance tables. Several classes
 * start the game in their constructor, then change preferences, the profile or static managers,
 * and read the results after stepping the engine loop. Dispose methods put back preferences, the
 * data server URL, reachability, files and balance data that later tests would otherwise see.
 */
using System;
using System.IO;
using System.Linq;
using DeltaDNA;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.Adapters.Components.Android;
using QuaraVio.NitroChimpWT.Adapters.Legal;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWT.UI.Settings.ViewModels;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserialize.Containers;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Controllers.QualityLevelSettings;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Interfaces.Repository;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore.Utils.SerializedData;
using QuaraVio.ObmeZaWTCore.Controllers;
using QuaraVio.Store.Controllers;
using QuaraVio.Tests.Core;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace QuaraVio.Tests.Game
{
    /// <summary>G1: the first scene's GameSetup composes the game, sets the quality and saves the player's data.</summary>
    public class StartTests
    {
        /// <summary>
        /// Reads the saved preferences file, or returns an empty string when nothing has been saved
        /// yet, so a profile name can be searched for in it.
        /// </summary>
        static string SavedPreferences()
        {
            string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
            return File.Exists(file) ? File.ReadAllText(file) : string.Empty;
        }

        [Fact]
        public void G1_GameSetupComposesTheGameAndSavesTheProfileWhenFocusIsLost()
        {
            // Quality starts at 0, so the All level asserted after the start shows that GameSetup
            // set it.
            QualityLevelManager.Instance.QualityLevelSettings = 0;

            StartAndDataScene.StartGame();

            Assert.IsType<DeltaDNAAndroid>(Quavarel.Trace);
            // One object serves as both the store manager and the store profile updater.
            Assert.Same(Quavarel.Resolve<StoreManagerBase>(), Quavarel.Resolve<IStoreProfileUpdater>());
            Assert.Equal(QualityElements.All, QualityLevelManager.Instance.QualityLevelSettings);
            Assert.NotNull(Object.FindObjectOfType<TimeEventsManager>());

            // After the Map scene loads, a level manager exists. The time events manager and
            // GameSetup carry over from the first scene.
            SceneManager.LoadScene("Map");
            EngineLoop.Step();
            Assert.NotNull(Object.FindObjectOfType<LevelManager>());
            Assert.NotNull(Object.FindObjectOfType<TimeEventsManager>());
            Assert.Same(GameSetup.Instance, Object.FindObjectOfType<GameSetup>());

            ProfileManager profiles = StartAndDataScene.FreshProfile();
            profiles.CurrentPlayerProfile.Name = "Rider";
            // Regaining focus saves nothing. Losing focus writes the profile, name included, to
            // the preferences file.
            EngineLoop.Broadcast("OnApplicationFocus", true);
            Assert.DoesNotContain("Rider", SavedPreferences());
            EngineLoop.Broadcast("OnApplicationFocus", false);
            Assert.Contains("Rider", SavedPreferences());
        }

        [Fact]
        public void G1_TheDebugMenuIsMadeOnTheFirstSceneLoadedWhileDebugIsEnabled()
        {
            GameSetup setup = StartAndDataScene.StartGame();
            // The SRDebugger.Init prefab is placed after the start, so the menu can only be made
            // on the scene loads that follow, each announced by a SceneLoaderNotifier.
            Resources.PlaceForTests("StaticPrefabs/SRDebugger.Init", new GameObject("SRDebugger.Init"));
            ProfileManager profiles = Quavarel.Resolve<ProfileManager>();

            // With debug off, the Map load adds no child, and the count taken here is the
            // baseline.
            profiles.DebugEnable = 0;
            new GameObject("Map").AddComponent<SceneLoaderNotifier>();
            EngineLoop.Step();
            int staticComponents = setup.transform.childCount;

            // With debug on, two scene loads in one frame add a single clone, placed as the first
            // child after the static components.
            profiles.DebugEnable = 1;
            new GameObject("Garage").AddComponent<SceneLoaderNotifier>();
            new GameObject("Race").AddComponent<SceneLoaderNotifier>();
            EngineLoop.Step();
            Assert.Equal(staticComponents + 1, setup.transform.childCount);
            Assert.Equal("SRDebugger.Init(Clone)", setup.transform.GetChild(staticComponents).name);
            // DebugEnable is kept with the profile, so it is switched back off for the tests that
            // follow.
            profiles.DebugEnable = 0;
        }
    }

    /// <summary>G1: the start reads the data the game ships.</summary>
    public class StartDataTests
    {
        [Fact]
        public void TheStartLoadsTheShippedCatalogueAndTablesWithNoErrorLogged()
        {
            // Console output is captured to find the error lines the start logs. It is restored in
            // finally even if the start throws.
            var log = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(log);
            try
            {
                // A fresh device: no preferences left by an earlier run (such as another control group).
                PlayerPrefs.DeleteAll();
                StartAndDataScene.StartGame();
                EngineLoop.Run(30);
            }
            finally
            {
                Console.SetOut(console);
            }

            // The configuration asset keeps no definition, so the game does not ship it.
            Assert.Empty(log.ToString().Split('\n').Where(line => line.StartsWith("Error:") || line.Contains("' was not found") && !line.Contains("'Configuration'")));
            // In the filter, && binds tighter than ||, so the Configuration exception covers only
            // not-found lines, and any line starting with "Error:" fails the test. The shipped
            // store catalogue must have power-ups, and both tournament balance versions must be
            // cached.
            Assert.NotEmpty(Quavarel.Resolve<StoreCatalogController>().RetrieveStoreItems(StoreCategory.PowerUps));
            Assert.NotEmpty(Quavarel.Resolve<EndgameTournamentManager>().CachedTournamentBalanceVersion);
            Assert.NotEmpty(Quavarel.Resolve<EndgameTournamentManager>().CachedAIBalanceVersion);
        }
    }

    /// <summary>G2: labels show the sheets' text in the language chosen in the settings, which is kept.</summary>
    public class LocalisationTests : IDisposable
    {
        public LocalisationTests()
        {
            ResultsAndUiScene.Start(ResultsAndUiScene.PlaceSettingsPrefab);
            EngineLoop.Step();
        }

        /// <summary>
        /// The language choice is kept in the preferences, so they are cleared and the language is
        /// set back to English for later tests.
        /// </summary>
        public void Dispose()
        {
            PlayerPrefs.DeleteAll();
            Quavarel.Language.SwitchLanguage("en");
        }

        /// <summary>
        /// Builds an inactive Text bound to the General sheet's FREE key in upper case. The fields
        /// are set through Inspector.Set before activation, so the binding reads them when it comes
        /// alive.
        /// </summary>
        static Text PriceLabel()
        {
            var priceObject = new GameObject("Price");
            priceObject.SetActive(false);
            var price = priceObject.AddComponent<Text>();
            var priceBinding = priceObject.AddComponent<LocalizedBinding_uGUI>();
            Inspector.Set(priceBinding, "text", price);
            Inspector.Set(priceBinding, "key", "FREE");
            Inspector.Set(priceBinding, "sheetTitle", "General");
            Inspector.Set(priceBinding, "useUppercase", true);
            priceObject.SetActive(true);
            return price;
        }

        [Fact]
        public void G2_LabelsFollowTheLanguageChosenInTheSettingsAndTheChoiceIsKept()
        {
            Text price = PriceLabel();
            var lockObject = new GameObject("Lock");
            lockObject.SetActive(false);
            var lockText = lockObject.AddComponent<TextMeshProUGUI>();
            var lockBinding = lockObject.AddComponent<LocalizedBindingWord_TextMeshPro>();
            Inspector.Set(lockBinding, "text", lockText);
            Inspector.Set(lockBinding, "key", "ITEM_LOCKED_BY_LEVEL_PRE");
            Inspector.Set(lockBinding, "sheetTitle", "MessageDialogs");
            // The word fills the gap in the sheet's text, giving "Unlocks at level 5".
            Inspector.Set(lockBinding, "word", "5");
            lockObject.SetActive(true);

            EngineLoop.Step();
            Assert.Equal("FREE", price.text);
            Assert.Equal("Unlocks at level 5", lockText.text);

            // Choosing Spanish rewrites both labels at once. The panel's Refresh then sets its
            // FSM's language flags, Spanish on and English off.
            SettingsViewModel.Instance.Language = LanguageOption.ES;
            SettingsIntegration panel = SettingsViewModel.Instance.GetComponentInChildren<SettingsIntegration>();
            panel.Refresh();

            Assert.Equal("GRATIS", price.text);
            Assert.Equal("Se desbloquea en el nivel 5", lockText.text);
            Assert.True(panel.mainFSM.FsmVariables.GetFsmBool("lenguageLabel_Spanish").Value);
            Assert.False(panel.mainFSM.FsmVariables.GetFsmBool("lenguageLabel_English").Value);

            // A new start on the same device, whose localisation begins in English as a new process's does.
            Quavarel.Language.SwitchLanguage("en");
            // After the restart, a new label shows Spanish after one step, so the choice was read
            // back from where it was kept.
            ResultsAndUiScene.Restart(ResultsAndUiScene.PlaceSettingsPrefab);
            EngineLoop.Step();
            Text nextPrice = PriceLabel();
            EngineLoop.Step();
            Assert.Equal("GRATIS", nextPrice.text);

            // Choosing Portuguese updates a live label without stepping a frame.
            SettingsViewModel.Instance.Language = LanguageOption.PT;
            Assert.Equal("GRÁTIS", nextPrice.text);
        }
    }

    /// <summary>G3: the player's profile, kept in the preferences, with its inventory, event progress and flags.</summary>
    public class ProfileTests
    {
        public ProfileTests()
        {
            StartAndDataScene.StartGame();
        }

        [Fact]
        public void G3_TheProfileKeepsItsInventoryEventProgressAndFlagsUntilItIsReset()
        {
            ProfileManager profiles = StartAndDataScene.FreshProfile();
            var bike = new MotorcyleBaseDefinition { Id = "bike_01", Name = "Raptor" };
            var boost = new BasePowerUp { Id = "boost", ItemQuantity = 3 };
            Assert.True(profiles.AddItem(bike, 1));
            Assert.True(profiles.AddItem(boost, 3));
            profiles.CurrentPlayerProfile.SelectedVehicleId = "bike_01";
            profiles.GetEventProfileById("desert_1", false).HasGoldMedal = true;
            profiles.CurrentPlayerProfile.ControlGroup = 2;
            profiles.CurrentPlayerProfile.DebugEnable = 1;
            string id = profiles.CurrentPlayerProfile.Id;
            profiles.SaveCurrentPlayerProfile();

            // Read back from the preferences, as on the next start of the game.
            profiles.CurrentPlayerProfile = null;
            // The control group callback has run by the assert with no frame stepped. The reloaded
            // profile keeps the saved Id, inventory, medal and flags.
            int controlGroup = -1;
            profiles.GetControlGroupAsync(group => controlGroup = group);

            Assert.Equal(id, profiles.CurrentPlayerProfile.Id);
            Assert.Equal("Raptor", profiles.GetVehicleById("bike_01").Name);
            Assert.True(profiles.IsItemEquipped(bike));
            Assert.True(profiles.IsPowerUp(boost));
            Assert.Equal(3, profiles.ItemQuantity(boost));
            Assert.True(profiles.GetEventProfileById("desert_1", false).HasGoldMedal);
            Assert.Equal(2, controlGroup);
            Assert.Equal(1, profiles.DebugEnable);

            // Resetting one event clears its medal. Restoring defaults makes a new profile with a
            // new Id and no vehicle. DebugEnable is put back to 0 for later tests.
            profiles.ResetEventProfiles("desert_1");
            Assert.False(profiles.GetEventProfileById("desert_1", false).HasGoldMedal);
            profiles.RestoreDefaultValuesCurrentPlayerProfile();
            Assert.NotEqual(id, profiles.CurrentPlayerProfile.Id);
            Assert.Null(profiles.GetVehicleById("bike_01"));
            profiles.DebugEnable = 0;
        }
    }

    /// <summary>G4: experience from the game's experience table raises the level, with rewards, caps and a report.</summary>
    public class ExperienceTests : IDisposable
    {
        readonly ProfileExperienceManager experience;
        readonly PlayerProfile profile;

        public ExperienceTests()
        {
            // A new process: the experience manager finds no table repository until GameSetup registers one.
            Quavarel.UnregisterSingleton<IRepositoryExperienceTables>();
            StartAndDataScene.StartGame();
            PlayerPrefs.SetInt(CoppaView.COPPA_VALIDATE_KEY, 30);
            experience = Quavarel.Resolve<ProfileExperienceManager>();
            profile = StartAndDataScene.FreshProfile().CurrentPlayerProfile;
        }

        public void Dispose()
        {
            CoppaView.ResetCoppaPrefs();
        }

        [Fact]
        public void G4_ExperienceOverTheLevelCarriesIntoALevelUpWithItsRewardsCapsAndReport()
        {
            // Reloading with 0 starts each test from no experience. The table takes 100 experience
            // to leave level 1 and 200 to leave level 2, so 150 leaves 50 at level 2, a quarter of
            // 200.
            experience.ReloadProfileExperienceTable(0f);
            profile.Resources.SoftCurrency.Quantity = 900;
            profile.Resources.Experience.Quantity = 150;
            // Events recorded so far are counted, so only the level-up's own report is checked.
            int reported = DDNA.Instance.RecordedEvents.Count;

            experience.ReloadProfileExperienceTable(profile.Resources.Experience.Quantity);

            Assert.Equal(2, experience.CurrentPlayerLevel);
            Assert.Equal(3, experience.LevelCap);
            Assert.Equal(50f, profile.Resources.Experience.Quantity);
            Assert.Equal(0.25f, experience.GetCurrentLevelProgress(50f));
            // The level-up grants 5 hard currency and raises the soft currency maximum to 1000,
            // and the 900 coins end at that maximum.
            Assert.Equal(5f, profile.Resources.HardCurrency.Quantity);
            Assert.Equal(1000f, profile.Resources.SoftCurrency.MaxQuantity);
            Assert.Equal(1000f, profile.Resources.SoftCurrency.Quantity);
            DDNA.RecordedEvent levelUp = Assert.Single(DDNA.Instance.RecordedEvents.Skip(reported));
            Assert.Equal("levelUp", levelUp.Name);
            Assert.Equal(2, levelUp.Parameters["userLevel"]);
            Assert.Equal(25, levelUp.Parameters["userXP"]);
        }

        [Fact]
        public void G4_AReloadWithoutReportGrantsNothingAndExperiencePastTheLastLevelIsFullProgress()
        {
            experience.ReloadProfileExperienceTable(0f);
            profile.Resources.Experience.Quantity = 450;

            // Without a report, 450 still climbs two levels (450 − 100 − 200 = 150 left at level
            // 3), but no hard currency is granted.
            experience.ReloadProfileExperienceTable(profile.Resources.Experience.Quantity, false);
            Assert.Equal(3, experience.CurrentPlayerLevel);
            Assert.Equal(0f, profile.Resources.HardCurrency.Quantity);
            Assert.Equal(150f, profile.Resources.Experience.Quantity);

            // Past the last row, 1000 experience stays at level 3 with no next row and counts as
            // full progress.
            profile.Resources.Experience.Quantity = 1000;
            experience.ReloadProfileExperienceTable(profile.Resources.Experience.Quantity, false);
            Assert.Equal(3, experience.CurrentExperienceRow.Level);
            Assert.Null(experience.NextExperienceRow);
            Assert.Equal(1f, experience.GetCurrentLevelProgress(1000f));
        }
    }

    /// <summary>G5: a game data file read from the copy shipped with the game, the device's cache and the data server.</summary>
    public class GameDataTests : IDisposable
    {
        /// <summary>
        /// A rewards file with one level row. {0} is its version and {1} its first-place reward.
        /// </summary>
        const string Rewards = "<REWARDS><VERSION>{0}</VERSION><REWARD><LEVEL>1</LEVEL><FIRST_PLACE>{1}</FIRST_PLACE></REWARD></REWARDS>";

        readonly GameSetup setup;
        readonly string server = Path.Combine(Path.GetTempPath(), "QuaraVio.DataServer." + Guid.NewGuid().ToString("N"));
        readonly string serverUrl = SerializedDataManager.DataServerUrl;
        readonly string cache = SerializedDataManager.GetXPRewardDataUrl(true);

        public GameDataTests()
        {
            setup = StartAndDataScene.StartGame();
            Directory.CreateDirectory(server);
            Directory.CreateDirectory(Path.GetDirectoryName(cache));
            SerializedDataManager.DataServerUrl = "file://" + server;
        }

        public void Dispose()
        {
            SerializedDataManager.DataServerUrl = serverUrl;
            Application.internetReachability = NetworkReachability.NotReachable;
            File.Delete(cache);
            Directory.Delete(server, true);
        }

        /// <summary>
        /// Runs the loader with the shipped file's URL, the cache path and the server URL. It
        /// returns what the callback received within three frames, or null if it did not call back
        /// by then.
        /// </summary>
        ExperienceRewardContainer Load()
        {
            ExperienceRewardContainer loaded = null;
            setup.StartCoroutine(ExperienceRewardContainer.GetWWWTextResourceCR(
                SerializedDataManager.GetDefaultXPRewardsDataUrl(), cache, SerializedDataManager.GetXPRewardDataUrl(), container => loaded = container));
            EngineLoop.Run(3);
            return loaded;
        }

        [Fact]
        public void G5_TheNewestOfTheShippedCachedAndServedDataWinsAndADownloadIsCached()
        {
            // The cache holds 1.1.0, the server 1.2.0, and the network is reachable. The served
            // 1.2.0 wins over the cached and shipped copies and is written over the cache.
            File.WriteAllText(cache, string.Format(Rewards, "1.1.0", 70));
            File.WriteAllText(Path.Combine(server, "XP_Rewards.xml"), string.Format(Rewards, "1.2.0", 90));
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

            ExperienceRewardContainer rewards = Load();

            Assert.Equal("1.2.0", rewards.Version);
            Assert.Equal(90f, Assert.Single(rewards.ItemList).RewardAtFirstPlace);
            Assert.Contains("<VERSION>1.2.0</VERSION>", File.ReadAllText(cache));
        }

        [Fact]
        public void G5_OfflineTheCacheIsReadAndAnUnreadableCacheLeavesTheShippedData()
        {
            // No network is set up here, so the cached 1.1.0 file is read.
            File.WriteAllText(cache, string.Format(Rewards, "1.1.0", 70));
            Assert.Equal(70f, Load().ItemList[0].RewardAtFirstPlace);

            // A truncated cache cannot be parsed, so its 9.0.0 version counts for nothing, and the
            // shipped 1.0.0 data with levels 1 and 2 is used.
            File.WriteAllText(cache, "<REWARDS><VERSION>9.0.0");
            ExperienceRewardContainer shipped = Load();
            Assert.Equal("1.0.0", shipped.Version);
            Assert.Equal(new[] { 1, 2 }, shipped.ItemList.Select(reward => reward.Level));
        }
    }

    /// <summary>G6: the game's configuration and the balance tables that pay a race.</summary>
    public class BalanceTests : IDisposable
    {
        public BalanceTests()
        {
            // The balance manager starts from cleared data and loads the shipped tables during the
            // frames run here.
            StartAndDataScene.StartGame();
            GlobalBalanceDataManager.ClearData();
            new GameObject("Balance").AddComponent<GlobalBalanceDataManager>();
            EngineLoop.Run(3);
        }

        public void Dispose()
        {
            GlobalBalanceDataManager.ClearData();
        }

        [Fact]
        public void G6_TheConfigurationAndTheShippedBalanceTablesPayARace()
        {
            // The build's configuration asset keeps no definition (its field is not serialized), so the defaults are in use.
            NitroGameConfiguration configuration = Quavarel.Resolve<GameConfigurationManager>().CurrentConfigurationFile;

            // Energy comes back every 180 seconds, the tournament reward cap every 300. Level 2
            // pays 55 experience at (2, 2) and 400 coins at (2, 1).
            Assert.Equal(180f, configuration.EnergyConfiguration.TimeToAddResourceInSeconds);
            Assert.Equal(300f, configuration.TournamentRewardCapTime.TimeToAddResourceInSeconds);
            Assert.Equal(55f, GlobalBalanceDataManager.GetExperienceRewardFromPlayerLevel(2, 2));
            Assert.Equal(400f, GlobalBalanceDataManager.GetCoinPayoutRewardForRace(2, 1));
            // An event whose row overrides the rewards of its map point.
            Assert.Equal(500f, GlobalBalanceDataManager.GetEventData("1-3").SoftCurrencyReward);
        }

        [Fact]
        public void G6_RepeatedRacesPayTheGrindColumnAndUnlistedLevelsPayTheBase()
        {
            // Passing true reads the grind column, so (2, 1) pays 200 instead of 400. Level 9 has
            // no row, so its coins fall back to the 100 base and its experience to 0.
            Assert.Equal(200f, GlobalBalanceDataManager.GetCoinPayoutRewardForRace(2, 1, true));
            Assert.Equal(80f, GlobalBalanceDataManager.GetCoinPayoutRewardForRace(2, 5, true));
            Assert.Equal(100f, GlobalBalanceDataManager.GetCoinPayoutRewardForRace(9, 1));
            Assert.Equal(15f, GlobalBalanceDataManager.GetExperienceRewardFromPlayerLevel(2, 6));
            Assert.Equal(0f, GlobalBalanceDataManager.GetExperienceRewardFromPlayerLevel(9, 1));
        }
    }
}
