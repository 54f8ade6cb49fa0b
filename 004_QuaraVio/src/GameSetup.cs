/*
 * Configures the game's service container and startup objects. ConfigureDependencies registers
 * repository, agent, manager and platform-adapter singletons with Quavarel. CreateStaticPrefabList
 * names the component types and prefab paths handed to the base setup, and CreateTraceProvider
 * builds and opens the analytics tracer. At Start the component publishes itself as the static
 * instance, survives scene loads, records the native screen resolution and applies quality flags a
 * frame later. Each scene load may spawn a debug prefab when debugging is enabled, and the profile
 * and PlayerPrefs are saved when the app loses focus or quits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using QuaraVio.NitroChimpWT.Adapters;
using QuaraVio.NitroChimpWT.Adapters.Animation;
using QuaraVio.NitroChimpWT.Adapters.Components.Android;
using QuaraVio.NitroChimpWT.Adapters.Repository;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWT.DebugMenu;
using QuaraVio.NitroChimpWT.Tests.ServerTime;
using QuaraVio.NitroChimpWT.UI;
using QuaraVio.NitroChimpWT.Utils.Cryptography;
using QuaraVio.NitroChimpWT.XMLUtils.XMLDeserialize.Containers;
using QuaraVio.Adapters;
using QuaraVio.Contracts;
using QuaraVio.Contracts.Trace;
using QuaraVio.Core;
using QuaraVio.Core.Effects;
using QuaraVio.Core.Interfaces;
using QuaraVio.Core.Util.Cryptography;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.ComponentAction.PickupActions;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Controllers.QualityLevelSettings;
using QuaraVio.NitroChimpWTCore.Controllers.Tournament;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Interfaces.Repository;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.NitroChimpWTCore.Utils.SerializedData;
using QuaraVio.Store.Controllers;
using UnityEngine;
using QuaraVio.ObmeZaWTCore.Controllers;

/// <summary>
/// This class is to be used as general purpose component and for configuration purposes
/// Typically, services will be configured here and also in this class or other
/// component that are referenced rather than attached in this game object
/// </summary>
public class GameSetup: SetupBaseBehaviour
{
    /// <summary>
    /// Set in Start and cleared in OnDestroy, so it is null before the first Start has run and
    /// after this object is destroyed.
    /// </summary>
    private static GameSetup instance;
    public static GameSetup Instance { get { return instance; } }

    /// <summary>
    /// Raised one frame after ResolutionMultiplier is set. FireResolutionChangedEvent checks it for
    /// null, so having no listener attached is allowed.
    /// </summary>
    public ResolutionChangeEvent onResolutionChanged;
    /// <summary>
    /// Latches on the first InitializeDebugController call, so later scene loads do not spawn
    /// another debug prefab.
    /// </summary>
    private bool debugControllerCreated = false;
    /// <summary>
    /// Captured once in Start and used as the baseline for every multiplier. Because of this,
    /// repeated changes scale from the native size and do not compound on each other.
    /// </summary>
    private Resolution nativeResolution ;
    public Resolution CurrentResolution { get{return Screen.currentResolution;} }
    /// <summary>
    /// Starts at 1, which means the native size.
    /// </summary>
    private float resolutionMultiplier = 1f;
    public float ResolutionMultiplier
    {
        get { return resolutionMultiplier; }
        // Scales the native size and truncates to whole pixels, always in fullscreen. For example,
        // 1920x1080 with 0.75 gives 1440x810, and with 0.5 gives 960x540.
        set
        {
            resolutionMultiplier = value;
            
            float width = nativeResolution.width;
            float height = nativeResolution.height;
            
            width *= resolutionMultiplier;
            height *= resolutionMultiplier;
            
            Screen.SetResolution((int)width, (int)height,true);
            // Listeners are called from a coroutine one frame later rather than immediately,
            // because Unity applies the resolution switch at the end of the current frame.
            StartCoroutine(FireResolutionChangedEvent());
        }
    }

    /// <summary>
    /// Replaced by LoadQualityContainer only when the fetched container holds at least one item.
    /// Otherwise it keeps whatever it held before.
    /// </summary>
    private QualityDefinitionContainer qualityContainer;

    private ProfileManager profileManager;
    public ProfileManager ProfileManager
    {
        get
        {
            // Resolved lazily and cached. While Quavarel cannot resolve a ProfileManager, the
            // property returns null and tries again on the next access.
            if (profileManager == null && Quavarel.CanResolve<ProfileManager>())
            {
                profileManager = Quavarel.Resolve<ProfileManager>();
            }
            return profileManager;
        }
    }

    /// <summary>
    /// True when the profile's DebugEnable is positive or the build is a development build. With no
    /// profile manager only the build flag counts, so DebugEnable 0 in a release build gives false.
    /// </summary>
    public bool IsDebugEnabled
    {
        get
        {
            int debugEnable = 0;

            if (ProfileManager != null)
            {
                debugEnable = ProfileManager.DebugEnable;
            }
            else
            {
                Debug.Log("Profile manager not found");
            }

            // If DebugEnable is not greater than 0 in profile and debug mode is not enabled in 
            // the project settings in the unity editor, this will return false
            return debugEnable > 0 || Debug.isDebugBuild;
        }
    }

    /// <summary>
    /// Configure game setup
    /// </summary>
    override protected void ConfigureDependencies()
    {
        // A value of -1 asks Unity for the platform's default frame rate instead of a fixed cap.
        Application.targetFrameRate = -1;

        // important to call this whenever overriding
        base.ConfigureDependencies();

        //Repositories & Rest services
        Quavarel.RegisterSingleton<IRepositoryPlayerProfiles>(new RepositoryPlayerProfilesSimple());
        // Each interface is bound to one shared instance, so every later Resolve of that type
        // returns the same object.
        Quavarel.RegisterSingleton<IAgentPlayerProfileAsync>(new AgentPlayerProfile());
        Quavarel.RegisterSingleton<IDataCloud>(new AgentDataCloud());
        Quavarel.RegisterSingleton<ILeaderboard>(new AgentLeaderboard());
        Quavarel.RegisterSingleton<ITournament>(new AgentTournament());
        Quavarel.RegisterSingleton<IMentorStudent>(new AgentMentorStudent());
        Quavarel.RegisterSingleton(new TournamentResultsController());
        Quavarel.RegisterSingleton(new ProfileManager());
        Quavarel.RegisterSingleton(new ProfileExperienceManager());
        Quavarel.RegisterSingleton<IRepositoryExperienceTables>(new RepositoryExperienceTable());
        Quavarel.RegisterSingleton<IRepositoryGameConfiguration>(new RepositoryNitroGameConfiguration());
        Quavarel.RegisterSingleton(new GameConfigurationManager());
        Quavarel.RegisterSingleton<ILocalizationManager>(new LocalizationPackageAdapter());
        Quavarel.RegisterSingleton<ILevelLoaderCache>(new LevelLoaderCache());
        Quavarel.RegisterSingleton<ISubActionFactory>(new PickupFactory());

        Quavarel.RegisterSingleton<StoreTimePriceManagerBase>(new StoreTimePriceManager());


        
        Quavarel.RegisterSingleton<EncrypterBase>(new Encrypter());
        // A single StoreManager is registered under two keys, so IStoreProfileUpdater and
        // StoreManagerBase resolve to the same object and share its state.
        StoreManager storeManager = new StoreManager();

        Quavarel.RegisterSingleton<IStoreProfileUpdater>(storeManager);
        Quavarel.RegisterSingleton<StoreManagerBase>(storeManager);

        // The notification and virtual store bindings use the Android and Google Play
        // implementations.
        Quavarel.RegisterSingleton<INotifications>(new NotificationsAdapterAndroid());
        Quavarel.RegisterSingleton<VirtualStoreManagerBase>(new VirtualStoreGooglePlay());
    }

    protected override List<SetupStaticPrefab> CreateStaticPrefabList()
    {
        // Each entry pairs a component type with an optional resource PrefabPath and an
        // IsPersistent flag. When an entry does not set IsPersistent, it keeps its default value.
        return new List<SetupStaticPrefab>()
        {
            new SetupStaticPrefab() { ComponentType = typeof(AppsFlyerAndroid), IsPersistent = true },
            new SetupStaticPrefab() { ComponentType = typeof(AsyncStoreLoader), IsPersistent = true },
            new SetupStaticPrefab() { ComponentType = SelectLevelLoaderType() },
            new SetupStaticPrefab() { ComponentType = typeof(TimeEventsManager) },
            new SetupStaticPrefab() { ComponentType = typeof(PresentServerTime) },
            new SetupStaticPrefab() { ComponentType = typeof(TweenAdapter) },
            new SetupStaticPrefab() { ComponentType = typeof(FacebookAdapter) },
            new SetupStaticPrefab() { ComponentType = typeof(TournamentServerViewModel) },
            new SetupStaticPrefab() { ComponentType = typeof (GatchaRewardController) },
            new SetupStaticPrefab() { ComponentType = typeof(StoreCatalogController) },
            new SetupStaticPrefab() { ComponentType = typeof(NitroAverageFPSCounter) },
            new SetupStaticPrefab() { ComponentType = typeof(PushUserNotification), IsPersistent = true },

            new SetupStaticPrefab() {ComponentType = typeof(C2EffectsController), PrefabPath = "StaticPrefabs/FxManager_v1_PREF"},
            new SetupStaticPrefab() {ComponentType = typeof(EndgameTournamentManager), PrefabPath = "StaticPrefabs/EndgameTournamentManager_v1"},
            new SetupStaticPrefab() {ComponentType = typeof(PickupItemFactory), PrefabPath="StaticPrefabs/PickupPool_v1_PREF"},
            new SetupStaticPrefab() {ComponentType = typeof(PickupTransformCollector)},
            new SetupStaticPrefab() {ComponentType = typeof(LevelManager), PrefabPath = "StaticPrefabs/LevelManager_v1_PREF", IsPersistent=true},
            new SetupStaticPrefab() {ComponentType = typeof(TestEngineData), PrefabPath = "StaticPrefabs/EngineData_v1_PREF"},
            new SetupStaticPrefab() {ComponentType = typeof(TricksController), PrefabPath = "StaticPrefabs/TricksController_v1_PREF"},
            new SetupStaticPrefab() {ComponentType = typeof(DialogView), PrefabPath = "StaticPrefabs/ConfirmDialog_v2_PREF"},
            new SetupStaticPrefab() {ComponentType = typeof(UnlockStoreItemPanelIntegration), PrefabPath = "StaticPrefabs/UnlockStoreItemPanel_PREF"},
            new SetupStaticPrefab() {ComponentType = typeof(SettingsView), PrefabPath = "StaticPrefabs/Settings_v2_PREF"},
            new SetupStaticPrefab() {ComponentType = typeof(LoadScreenController), PrefabPath="StaticPrefabs/LoadingScreen_v3_PREF", IsPersistent = true},
            new SetupStaticPrefab() {ComponentType = typeof(StoreDebugView), PrefabPath = "StaticPrefabs/StoreDebugController_v1_PREF", IsPersistent = false},
            new SetupStaticPrefab() {ComponentType = typeof(DialogSystem), PrefabPath = "StaticPrefabs/DialogSystem_v1", IsPersistent = true},
            new SetupStaticPrefab() {ComponentType = typeof(MissionController), PrefabPath = "StaticPrefabs/MissionController_v1", IsPersistent = true},
            new SetupStaticPrefab() {ComponentType = typeof(GlobalPlayerStats), PrefabPath = "StaticPrefabs/GlobalPlayerStats", IsPersistent = true},
            new SetupStaticPrefab() {ComponentType = typeof(AdsIntegration), PrefabPath = "StaticPrefabs/IncentivicedAds_v2"},
            new SetupStaticPrefab() {ComponentType = typeof(GatchaBoxIntegration), PrefabPath = "StaticPrefabs/SurpriseBoxUI"},

            new SetupStaticPrefab {ComponentType = typeof(PersistentVariables), PrefabPath = "StaticPrefabs/PersistentVariables", IsPersistent = true}, 
            new SetupStaticPrefab {ComponentType = typeof(PromotionsPanelIntegration), PrefabPath="StaticPrefabs/PromotionSystemParent", IsPersistent = true},
            new SetupStaticPrefab {ComponentType = typeof(DebugHUDController), PrefabPath="StaticPrefabs/DebugHUD", IsPersistent = true},
            new SetupStaticPrefab {ComponentType = typeof(TapjoyStaticController), PrefabPath = "StaticPrefabs/Tapjoy", IsPersistent = true},
            new SetupStaticPrefab {ComponentType = typeof(AchievementNotificationController), PrefabPath = "StaticPrefabs/AchievementsNotification", IsPersistent = true},
            new SetupStaticPrefab {ComponentType = typeof(RewardEffectController), PrefabPath = "StaticPrefabs/CustomRewardEffectController", IsPersistent = true},
            new SetupStaticPrefab {ComponentType = typeof(OneSignalController), PrefabPath = "StaticPrefabs/OneSignal", IsPersistent = true},
            new SetupStaticPrefab {ComponentType = typeof(UserEngagementEventsManager), PrefabPath = "StaticPrefabs/UserEngagementController", IsPersistent = true},
            new SetupStaticPrefab { ComponentType = typeof (OrientationCheck), PrefabPath = "StaticPrefabs/OrientationChecker_v1_PREF", IsPersistent = true },
        };
    }

    /// <summary>
    /// Builds the analytics tracer from its collector key and endpoints and opens a session before
    /// returning it, so the caller receives a tracer that is already recording.
    /// </summary>
    protected override ITrace CreateTraceProvider()
    {
        ITrace trace = null;
        string collectorKey = "COLLECTOR_KEY_PLACEHOLDER";
        string collectorUrl = "https://collect-placeholder.deltadna.net/collect/api";
        string engageUrl = "https://engage-placeholder.deltadna.net";

        trace = new DeltaDNAAndroid(collectorKey, collectorUrl, engageUrl);
        trace.OpenAnalyticSession();

        return trace;
    }
        
    /// <summary>
    /// Saves when focus is lost, as well as on quit, so progress is stored when the app goes to the
    /// background.
    /// </summary>
    void OnApplicationFocus(bool focusStatus)
    {
        if ( !focusStatus )
        {
            SaveData();
        }
    }

    void OnApplicationQuit()
    {
        SaveData();
    }

    /// <summary>
    /// Runs as a coroutine, and the quality settings are applied only after the instance, the
    /// subscription and the native resolution are in place.
    /// </summary>
    private IEnumerator Start()
    {
		instance = this;
        Quavarel.EventAggregator.GetEvent<SceneLoadedEvent>().Subscribe(OnSceneLoaded);
        // Keeps this object, and the debug prefab parented under it, alive across scene loads, so
        // the SceneLoadedEvent subscription keeps firing.
        DontDestroyOnLoad(this);
        // Read before any multiplier change, so this records the unscaled screen size that
        // ResolutionMultiplier scales from.
        nativeResolution = Screen.currentResolution;

        yield return StartCoroutine(SetQualitySettings());
    }

    /// <summary>
    /// Pairs with the subscription in Start, so the event aggregator keeps no handler pointing at a
    /// destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        instance = null;
        Quavarel.EventAggregator.GetEvent<SceneLoadedEvent>().Unsubscribe(OnSceneLoaded);
    }

    /// <summary>
    /// Saves the current player profile first, then flushes PlayerPrefs to storage.
    /// </summary>
    private void SaveData()
    {
        ProfileManager.SaveCurrentPlayerProfile();
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns AsyncLevelLoader in every case. The result fills the level loader entry of the
    /// static prefab list.
    /// </summary>
    private Type SelectLevelLoaderType()
    {
        return typeof(AsyncLevelLoader);
    }

    IEnumerator SetQualitySettings()
    {
        // Waits one frame before touching QualityLevelManager.Instance.
        yield return null;

        switch ( Application.platform )
        {
            case RuntimePlatform.IPhonePlayer:

                break;

            case RuntimePlatform.Android:
                break;
        }

        // Assigns All first and then ORs in UseShieldParticles, so that flag ends up set whether
        // or not All already contains it.
        QualityLevelManager.Instance.QualityLevelSettings = QualityElements.All;
        QualityLevelManager.Instance.QualityLevelSettings |= QualityElements.UseShieldParticles;
    }

    void OnSceneLoaded(int sceneIndex)
    {
        // Checks the latch first, so IsDebugEnabled, with its profile lookup and possible log, is
        // not evaluated once the debug prefab exists.
        if (!debugControllerCreated && IsDebugEnabled)
            InitializeDebugController();
    }

    void InitializeDebugController()
    {
        var go = (GameObject)Instantiate(Resources.Load("StaticPrefabs/SRDebugger.Init"));
        // The latch is set as soon as instantiation has been attempted, whatever the outcome.
        debugControllerCreated = true;

        if (go != null)
        {
            // Parents the debug object under this persistent setup object, so it moves with it
            // across scene loads.
            go.transform.parent = transform;
        }
    }

    /// <summary>
    /// Resolves the default, cached and remote quality data URLs and passes them, with a callback,
    /// to the container loader. This coroutine finishes when that loader finishes.
    /// </summary>
    public IEnumerator LoadQualityContainer()
    {
        string defaultUrl = SerializedDataManager.GetDefaultQualitySettingsDataUrl();
        string cacheUrl = SerializedDataManager.GetQualityDataUrl(true);
        string url = SerializedDataManager.GetQualityDataUrl(false);

        yield return StartCoroutine(QualityDefinitionContainer.GetWWWTextResourceCR(
            defaultUrl,
            cacheUrl,
            url,
            (retrievedContainer) =>
            {
                // Accepts the container only when it is non-null and has a non-empty ItemList, so
                // a failed or empty fetch never overwrites a container that was loaded earlier.
                if (retrievedContainer != null && retrievedContainer.ItemList != null
                    && retrievedContainer.ItemList.Length > 0)
                {
                    qualityContainer = retrievedContainer;
                }
                else
                {
                    Quavarel.LogError("Omega: Quality data container was null");
                }
            }
            ));
    }

    IEnumerator FireResolutionChangedEvent()
    {
        // Defers the callback by one frame so the new resolution is in effect when listeners run.
        yield return null;
        
        if (onResolutionChanged != null)
            onResolutionChanged();
    }

    /// <summary>
    /// Listeners take no arguments and can read the new size themselves, for example through
    /// CurrentResolution.
    /// </summary>
    public delegate void ResolutionChangeEvent();
}
