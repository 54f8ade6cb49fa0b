/*
 * Runs the store screen. Each section is opened either by having StoreLoader load a separate scene
 * for it, or, when the store lives in the current scene, by clearing the view model's items,
 * cleaning the loaded section, publishing StoreSectionLoadedEvent and rebinding. The
 * isSeparateStoreScene flag chooses which events Awake subscribes to and which branch every Load
 * method takes. Item details appear in a prefab instance placed under itemDetailPanel, and its
 * bindings are refreshed each time the detail view is shown. The back action steps out in stages:
 * detail goes back to the list, prerace asks for confirmation, any section other than Upgrades
 * returns to Upgrades, and Upgrades leaves the store.
 */
#region Imports

using System;
using System.Collections;
using System.Collections.Generic;
using QuaraVio.Contracts.AssetBundle;
using QuaraVio.Core;
using QuaraVio.Core.Binding;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.UI;
using QuaraVio.NitroChimpWT.UI.Store.ViewModels;
using UnityEngine;
using QuaraVio.Core.EventAggregator.Events;

#endregion

namespace QuaraVio.NitroChimpWT.UI
{
    [AddComponentMenu("NitroChimpWT/UI/Store main View")]
    public class StoreMainView : BaseView
    {
        #region Fields

        /// <summary>
        /// Fields marked HideInInspector are still serialized. They are read and written through
        /// the matching public SceneName properties, and a section's scene name is passed to
        /// StoreLoader.LoadStoreSection only when isSeparateStoreScene is true.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        private string accessoriesSceneName;

        /// <summary>
        /// Section most recently requested by a Load method or by ChangeActiveSection. It drives
        /// the IsShowing properties, the nav bar scroll index and the branches of ExitStore. It is
        /// assigned before any loader call, so it changes even when StoreLoader cannot be resolved.
        /// </summary>
        private StoreSection activeSection;

        /// <summary>
        /// Cached manager. AssetBundleManager re-resolves it whenever the cache is null or
        /// disposed.
        /// </summary>
        private IAssetBundleManager assetBundleManager;

        /// <summary>
        /// Chooses between two modes. True means each section is its own scene, loaded by
        /// StoreLoader, and the view reacts to SceneNavigationRequestEvent. False means the store
        /// stays in the current scene and is shown or hidden through LoadStoreMenuEvent and
        /// CloseStoreMenuEvent. Awake reads it, so it must be set before the component awakes.
        /// </summary>
        [SerializeField]
        private bool isSeparateStoreScene = false;

        /// <summary>
        /// Root object that EnableStoreMenu activates and DisableStoreMenu deactivates. It may be
        /// left empty.
        /// </summary>
        [SerializeField]
        private GameObject togglableUIParent;

        [SerializeField]
        [HideInInspector]
        private string bikesSceneName;

        [SerializeField]
        [HideInInspector]
        private string charactersSceneName;

        /// <summary>
        /// Category list that RepositionNavBar scrolls, but only when scrollCategoriesList is true.
        /// </summary>
        [SerializeField]
        private UIScrollList displayList;

        /// <summary>
        /// Hosts the instantiated itemDetailPrefab. When panelManager's current panel is this one,
        /// IsShowingItemDetail and CloseStore treat the view as showing details.
        /// </summary>
        [SerializeField]
        private UIPanel itemDetailPanel;

        [SerializeField]
        private GameObject itemDetailPrefab;

        /// <summary>
        /// Switches between storePanel and itemDetailPanel. When it is unset, CloseStore goes
        /// straight to ExitStore.
        /// </summary>
        [SerializeField]
        private UIPanelManager panelManager;

        [SerializeField]
        [HideInInspector]
        private string partsSceneName;

        [SerializeField]
        [HideInInspector]
        private string powerUpsSceneName;

        [SerializeField]
        private UIPanel preracePanel;

        [SerializeField]
        [HideInInspector]
        private string preraceSceneName;

        [SerializeField]
        private UIPanel profilePanel;

        [SerializeField]
        [HideInInspector]
        private string profileSceneName;

        [SerializeField]
        private UIPanel resourcesPanel;

        [SerializeField]
        [HideInInspector]
        private string resourcesSceneName;

        [SerializeField]
        private bool scrollCategoriesList = false;

        private bool storeMenuEnabled;

        /// <summary>
        /// Top-level stack panels (IsChild false) found in the current detail instance. The list is
        /// rebuilt each time the prefab is instantiated, and BindItemDetail repositions these
        /// panels after every rebind.
        /// </summary>
        private List<StackPanelContainer> storeItemStackPanels =
            new List<StackPanelContainer>();

        /// <summary>
        /// Every binding under the current detail instance, inactive children included. It is null
        /// until CreateStoreItemDetailPrefab has run once.
        /// </summary>
        private ViewModelPropertyBaseBinding[] storeItemDetailBindings;

        /// <summary>
        /// Only one detail instance is kept at a time. Any previous one is destroyed before a new
        /// one is created.
        /// </summary>
        private GameObject storeItemDetailInstance;

        /// <summary>
        /// Fetched once as a singleton and cleared only in OnDestroy. Unlike the view model, it is
        /// never checked for disposal.
        /// </summary>
        private IStoreLoader storeLoader;

        [SerializeField]
        private UIPanel storePanel;

        [SerializeField]
        private UIPanel partsPanel;

        /// <summary>
        /// Brings in the tab panel that matches the section being opened. Each call site skips it
        /// when the manager or the target panel is unset.
        /// </summary>
        [SerializeField]
        private UIPanelManager tabsPanelManager;

        /// <summary>
        /// Cache behind the ViewModel property. ShowExitConfirmationDialog reads this field
        /// directly.
        /// </summary>
        private StoreViewModel viewModel;

        #endregion

        #region Properties

        public string AccessoriesSceneName
        {
            get
            {
                return accessoriesSceneName;
            }
            set
            {
                accessoriesSceneName = value;
            }
        }

        public string BikesSceneName
        {
            get
            {
                return bikesSceneName;
            }
            set
            {
                bikesSceneName = value;
            }
        }

        public string CharactersSceneName
        {
            get
            {
                return charactersSceneName;
            }
            set
            {
                charactersSceneName = value;
            }
        }

        public bool IsShowingAccessories
        {
            get
            {
                return activeSection == StoreSection.Accessorires;
            }
        }

        public bool IsShowingBikes
        {
            get
            {
                return activeSection == StoreSection.Bikes;
            }
        }

        public bool IsShowingCharacters
        {
            get
            {
                return activeSection == StoreSection.Characters;
            }
        }

        public bool IsShowingItemDetail
        {
            get
            {
                return panelManager.CurrentPanel == itemDetailPanel;
            }
        }

        public bool IsShowingParts
        {
            get
            {
                return activeSection == StoreSection.Parts;
            }
        }

        public bool IsShowingPowerUps
        {
            get
            {
                return activeSection == StoreSection.PowerUps;
            }
        }

        public bool IsShowingUpgrades
        {
            get
            {
                return activeSection == StoreSection.Upgrades;
            }
        }

        public bool IsShowingPrerace
        {
            get
            {
                return activeSection == StoreSection.PreRace;
            }
        }

        public bool IsShowingProfile
        {
            get
            {
                return activeSection == StoreSection.Profile;
            }
        }

        public bool IsShowingResources
        {
            get
            {
                return activeSection == StoreSection.Resources || activeSection == StoreSection.PowerUps;
            }
        }

        public string PartsSceneName
        {
            get
            {
                return partsSceneName;
            }
            set
            {
                partsSceneName = value;
            }
        }

        public string PowerUpsSceneName
        {
            get
            {
                return powerUpsSceneName;
            }
            set
            {
                powerUpsSceneName = value;
            }
        }

        public string PreraceSceneName
        {
            get
            {
                return preraceSceneName;
            }
            set
            {
                preraceSceneName = value;
            }
        }

        public string ProfileSceneName
        {
            get
            {
                return profileSceneName;
            }
            set
            {
                profileSceneName = value;
            }
        }

        public string ResourcesSceneName
        {
            get
            {
                return resourcesSceneName;
            }
            set
            {
                resourcesSceneName = value;
            }
        }

        /// <summary>
        /// Lazily resolves the view model from Quavarel and caches it. A null or disposed cache
        /// triggers a new lookup, and a freshly resolved instance that is already disposed is
        /// dropped. Callers therefore get a live view model or null, and every caller here checks
        /// for null except ChangeActiveSection.
        /// </summary>
        public StoreViewModel ViewModel
        {
            get
            {
                if (viewModel == null || (viewModel != null && viewModel.IsDisposed))
                {
                    if(Quavarel.CanResolve<StoreViewModel>())
                    {
                        viewModel = Quavarel.Resolve<StoreViewModel>();

                        if (viewModel != null && viewModel.IsDisposed)
                            viewModel = null;
                    }
                    else
                    {
                        viewModel = null;
                    }
                }

                return viewModel;
            }
        }

        /// <summary>
        /// Same resolve-and-drop-if-disposed pattern as ViewModel, applied to the asset bundle
        /// manager.
        /// </summary>
        protected IAssetBundleManager AssetBundleManager
        {
            get
            {
                if (assetBundleManager == null || (assetBundleManager != null && assetBundleManager.IsDisposed))
                {
                    if (Quavarel.CanResolve<IAssetBundleManager>())
                    {
                        assetBundleManager = Quavarel.Resolve<IAssetBundleManager>();

                        if (assetBundleManager != null && assetBundleManager.IsDisposed)
                            assetBundleManager = null;
                    }
                    else
                    {
                        assetBundleManager = null;
                    }
                }

                return assetBundleManager;
            }
        }

        /// <summary>
        /// Returns null while IStoreLoader cannot be resolved and tries again on the next access.
        /// In that case every Load method skips its loading work but still schedules
        /// RepositionNavBar.
        /// </summary>
        protected IStoreLoader StoreLoader
        {
            get
            {
                if (storeLoader == null && Quavarel.CanResolve<IStoreLoader>())
                {
                    storeLoader = Quavarel.GetSingleton<IStoreLoader>();
                }

                return storeLoader;
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Back action. From the detail panel it clears the comparison, publishes an empty
        /// DisplayStoreElementArgument and returns to the list. From any other panel, or without a
        /// panelManager, it falls through to ExitStore.
        /// </summary>
        public void CloseStore()
        {
            if (panelManager != null)
            {
                if (panelManager.CurrentPanel == itemDetailPanel)
                {
                    ViewModel.ClearComparison();

                    DisplayStoreElementArgument displayStoreElementArgument = new DisplayStoreElementArgument();

                    // The argument is published before LoadPreRaceDetail is set. In prerace,
                    // DelayShowItem later fills in the same object and publishes it again.
                    Quavarel.EventAggregator.GetEvent<DisplayStoreElementEvent>().Publish(displayStoreElementArgument);

                    if (IsShowingPrerace)
                    {
                        displayStoreElementArgument.LoadPreRaceDetail = true;

                        // In prerace the list is shown only after DelayShowItem waits 0.75 s and
                        // republishes the argument with the player's selected character and
                        // vehicle.
                        StartCoroutine(DelayShowItem(0.75f, displayStoreElementArgument));
                    }
                    else
                    {
                        ShowStore();
                    }
                }
                else
                {
                    ExitStore();
                }
            }
            else
            {
                ExitStore();
            }
        }

        /// <summary>
        /// StopAllCoroutines cancels a pending DelayShowItem before the view model starts the race.
        /// RepositionNavBar calls scheduled with Invoke are not coroutines and still run. Nothing
        /// happens when there is no view model.
        /// </summary>
        public void GoToRace()
        {
            if (ViewModel != null)
            {
                StopAllCoroutines();

                ViewModel.GoToRace();
            }
        }

        /// <summary>
        /// Every Load method follows the same shape. It sets activeSection and then, if a loader
        /// exists, does one of two things. In separate-scene mode it stores the section value as
        /// ActiveSceneIndex and loads the section's scene. In single-scene mode it clears items,
        /// cleans, publishes the section value and binds. It then schedules RepositionNavBar. This
        /// one also logs an analytic and ends the BindingList background process, but only in
        /// single-scene mode.
        /// </summary>
        public void LoadAccessories()
        {
            activeSection = StoreSection.Accessorires;

            if (StoreLoader != null)
            {
                if (isSeparateStoreScene)
                {
                    // ActiveSceneIndex is written before the load starts. LoadStoreElements later
                    // reads it back to choose the opening tab.
                    StoreLoader.ActiveSceneIndex = (int)activeSection;
                    StoreLoader.LoadStoreSection(AccessoriesSceneName);
                }
                else
                {
                    if (ViewModel != null)
                        ViewModel.ClearStoreItemsList();

                    // Order matters. The item list is cleared, the loaded section is cleaned, the
                    // new section value is announced, and only then does Bind run, so bindings
                    // read the new state.
                    StoreLoader.CleanStoreSection();
                    Quavarel.EventAggregator.GetEvent<StoreSectionLoadedEvent>().Publish((int)activeSection);

                    Bind();

                    Quavarel.LogAnalytic("menu_garage_characters", null);

                    Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("BindingList", BackgroundProcessPhase.End));
                }
            }

            // Runs even when StoreLoader is null. Invoke looks the method up by its string name,
            // so renaming RepositionNavBar breaks this silently.
            Invoke("RepositionNavBar", 0.25f);
        }

        /// <summary>
        /// Differs from LoadAccessories in three ways: it logs its analytic before the mode branch,
        /// so the log happens in both modes; it needs a loader to log at all; and it publishes no
        /// background-process event.
        /// </summary>
        public void LoadBikes()
        {
            activeSection = StoreSection.Bikes;

            if (StoreLoader != null)
            {
                Quavarel.LogAnalytic("menu_garage_bikes", null);

                if (isSeparateStoreScene)
                {
                    StoreLoader.ActiveSceneIndex = (int)activeSection;
                    StoreLoader.LoadStoreSection(BikesSceneName);
                }
                else
                {
                    if (ViewModel != null)
                        ViewModel.ClearStoreItemsList();

                    StoreLoader.CleanStoreSection();
                    Quavarel.EventAggregator.GetEvent<StoreSectionLoadedEvent>().Publish((int)activeSection);

                    Bind();
                }
            }

            Invoke("RepositionNavBar", 0.25f);
        }

        /// <summary>
        /// Same shape as LoadBikes, without any analytic.
        /// </summary>
        public void LoadCharacters()
        {
            activeSection = StoreSection.Characters;

            if (StoreLoader != null)
            {
                if (isSeparateStoreScene)
                {
                    StoreLoader.ActiveSceneIndex = (int)activeSection;
                    StoreLoader.LoadStoreSection(CharactersSceneName);
                }
                else
                {
                    if (ViewModel != null)
                        ViewModel.ClearStoreItemsList();

                    StoreLoader.CleanStoreSection();
                    Quavarel.EventAggregator.GetEvent<StoreSectionLoadedEvent>().Publish((int)activeSection);

                    Bind();
                }
            }

            Invoke("RepositionNavBar", 0.25f);
        }

        /// <summary>
        /// Sets the Upgrades section, not Parts, so afterwards IsShowingUpgrades is true and
        /// IsShowingParts is false. ExitStore treats Upgrades as the point from which the store is
        /// left. LoadStoreElements and ExitStore both land here.
        /// </summary>
        public void LoadParts()
        {
            activeSection = StoreSection.Upgrades;

            Quavarel.LogWarning("Omega: Set upgrades section");

            if (StoreLoader != null)
            {
                if (isSeparateStoreScene)
                {
                    StoreLoader.ActiveSceneIndex = (int)activeSection;
                    StoreLoader.LoadStoreSection(PartsSceneName);
                }
                else
                {
                    if (ViewModel != null)
                        ViewModel.ClearStoreItemsList();

                    StoreLoader.CleanStoreSection();
                    Quavarel.EventAggregator.GetEvent<StoreSectionLoadedEvent>().Publish((int)activeSection);

                    Bind();
                }
            }

            Invoke("RepositionNavBar", 0.25f);
        }

        public void LoadPowerUps()
        {
            activeSection = StoreSection.PowerUps;

            if (StoreLoader != null)
            {
                if (isSeparateStoreScene)
                {
                    StoreLoader.ActiveSceneIndex = (int)activeSection;
                    StoreLoader.LoadStoreSection(PowerUpsSceneName);
                }
                else
                {
                    if (ViewModel != null)
                        ViewModel.ClearStoreItemsList();

                    StoreLoader.CleanStoreSection();
                    Quavarel.EventAggregator.GetEvent<StoreSectionLoadedEvent>().Publish((int)activeSection);

                    Bind();
                }
            }

            Invoke("RepositionNavBar", 0.25f);
        }

        /// <summary>
        /// Unlike the item sections, the single-scene path here does not clear the view model's
        /// item list before cleaning and binding.
        /// </summary>
        public void LoadPrerace()
        {
            activeSection = StoreSection.PreRace;

            if (StoreLoader != null)
            {
                if (isSeparateStoreScene)
                {
                    StoreLoader.ActiveSceneIndex = (int)activeSection;
                    StoreLoader.LoadStoreSection(PreraceSceneName);
                }
                else
                {
                    StoreLoader.CleanStoreSection();
                    Quavarel.EventAggregator.GetEvent<StoreSectionLoadedEvent>().Publish((int)activeSection);

                    Bind();
                }
            }

            Invoke("RepositionNavBar", 0.25f);
        }

        /// <summary>
        /// Same single-scene path as LoadPrerace: the item list is not cleared.
        /// </summary>
        public void LoadProfile()
        {
            Quavarel.Log("<color=cyan>Load profile.</color>");

            activeSection = StoreSection.Profile;

            if (StoreLoader != null)
            {
                if (isSeparateStoreScene)
                {
                    StoreLoader.ActiveSceneIndex = (int)activeSection;
                    StoreLoader.LoadStoreSection(ProfileSceneName);
                }
                else
                {
                    StoreLoader.CleanStoreSection();
                    Quavarel.EventAggregator.GetEvent<StoreSectionLoadedEvent>().Publish((int)activeSection);

                    Bind();
                }
            }

            Invoke("RepositionNavBar", 0.25f);
        }

        /// <summary>
        /// The single-scene path clears the item list but does not call CleanStoreSection. It ends
        /// the LoadStoreSection background process rather than BindingList.
        /// </summary>
        public void LoadResources()
        {
            activeSection = StoreSection.Resources;

            if (StoreLoader != null)
            {
                if (isSeparateStoreScene)
                {
                    StoreLoader.ActiveSceneIndex = (int)activeSection;
                    StoreLoader.LoadStoreSection(resourcesSceneName);
                }
                else
                {
                    if (ViewModel != null)
                        ViewModel.ClearStoreItemsList();

                    Quavarel.EventAggregator.GetEvent<StoreSectionLoadedEvent>().Publish((int)activeSection);

                    Bind();

                    Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("LoadStoreSection", BackgroundProcessPhase.End));
                }
            }

            Invoke("RepositionNavBar", 0.25f);
        }

        public void ToggleDebugMenu()
        {
            if (ViewModel != null)
            {
                ViewModel.ToggleDebugMenu();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Registers this instance as the StoreMainView singleton unless one is already registered;
        /// in that case it only warns and the earlier instance stays registered. It then subscribes
        /// to the events for the current mode. DisplayStoreElementEvent is subscribed in both
        /// modes.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            if (Quavarel.CanResolve<StoreMainView>())
                Quavarel.LogWarning("StoreMainView already registered");
            else
                Quavarel.RegisterSingleton<StoreMainView>(this);

            if (!isSeparateStoreScene)
            {
                //Enable/Disable the view
                Quavarel.EventAggregator.GetEvent<LoadStoreMenuEvent>().Subscribe(EnableStoreMenu);
                Quavarel.EventAggregator.GetEvent<CloseStoreMenuEvent>().Subscribe(DisableStoreMenu);
            }

            Quavarel.EventAggregator.GetEvent<DisplayStoreElementEvent>().Subscribe(DisplayElementEvent);

            if (isSeparateStoreScene)
            {
                Quavarel.EventAggregator.GetEvent<SceneNavigationRequestEvent>().Subscribe(NavigateToScene);
            }

            // The view model may not be resolvable yet at Awake. Start copies the flag again in
            // separate-scene mode.
            if (ViewModel != null)
            {
                ViewModel.IsSeparateStoreScene = isSeparateStoreScene;
            }
        }

        /// <summary>
        /// Ignores the event while this object is inactive in the hierarchy or when the argument is
        /// null. Otherwise ShowDetail chooses between the detail panel and the list.
        /// </summary>
        protected void DisplayElementEvent(DisplayStoreElementArgument displayArguments)
        {
            if (MyGameObject.activeInHierarchy && displayArguments != null)
            {
                if (displayArguments.ShowDetail)
                {
                    ShowItemDetail();
                }
                else
                {
                    ShowStore();
                }
            }
        }

        /// <summary>
        /// Rebuilds the detail prefab, then picks the opening tab. Race mode in separate-scene mode
        /// always opens Upgrades. Otherwise the loader's ActiveSceneIndex decides: 6 opens
        /// resources, and any other value opens Upgrades. Without a loader, outside race mode, no
        /// section is loaded. Bind runs at the end in every case where a view model exists.
        /// </summary>
        protected void LoadStoreElements()
        {
            CreateStoreItemDetailPrefab();

            if (ViewModel != null)
            {
                if (ViewModel.IsRaceMode && isSeparateStoreScene)
                {
                    if(tabsPanelManager!=null && partsPanel!=null)
                    {
                        tabsPanelManager.BringIn(partsPanel);
                    }
                    LoadParts();
                }
                else
                {
                    if (StoreLoader != null)
                    {
                        switch (StoreLoader.ActiveSceneIndex)
                        {
                            // Example: if the loader's ActiveSceneIndex is 6, resourcesPanel is
                            // brought in and LoadResources runs. Then LoadResources, in
                            // separate-scene mode, writes the Resources section value back into
                            // ActiveSceneIndex.
                            case 6:  //resources
                                if (tabsPanelManager != null && resourcesPanel != null)
                                {
                                    tabsPanelManager.BringIn(resourcesPanel);
                                }
                                LoadResources();
                                break;

                            default:            //load upgrades
                                if (tabsPanelManager != null && partsPanel != null)
                                {
                                    tabsPanelManager.BringIn(partsPanel);
                                }
                                LoadParts();
                                break;
                        }
                    }
                }
                Bind();
            }
        }

        /// <summary>
        /// Cleanup runs only while the view is not yet disposed, and before BaseView's own
        /// teardown. SceneNavigationRequestEvent is unsubscribed in both modes. The menu event pair
        /// is unsubscribed only in single-scene mode, matching Awake.
        /// </summary>
        protected override void OnDestroy()
        {
            if (!IsDisposed)
            {
                Quavarel.UnregisterSingleton<StoreMainView>();

                Quavarel.EventAggregator.GetEvent<DisplayStoreElementEvent>().Unsubscribe(DisplayElementEvent);

                Quavarel.EventAggregator.GetEvent<SceneNavigationRequestEvent>().Unsubscribe(NavigateToScene);

                storeLoader = null;

                if (!isSeparateStoreScene)
                {
                    Quavarel.EventAggregator.GetEvent<LoadStoreMenuEvent>().Unsubscribe(EnableStoreMenu);
                    Quavarel.EventAggregator.GetEvent<CloseStoreMenuEvent>().Unsubscribe(DisableStoreMenu);
                }
            }

            base.OnDestroy();
        }

        /// <summary>
        /// In separate-scene mode the store content loads immediately. In single-scene mode the
        /// view binds once and starts hidden until LoadStoreMenuEvent calls EnableStoreMenu.
        /// </summary>
        protected void Start()
        {
            if (isSeparateStoreScene)
            {
                if (ViewModel != null)
                {
                    ViewModel.IsSeparateStoreScene = isSeparateStoreScene;
                }
                LoadStoreElements();
            }
            else
            {
                Bind();
                DisableStoreMenu();
            }
        }

        /// <summary>
        /// Turns the menu off. The loaded section is cleaned only when a view model exists, but the
        /// UI root is hidden in every case. The Unity bool check on togglableUIParent treats a
        /// destroyed object as absent.
        /// </summary>
        private void DisableStoreMenu()
        {
            if (ViewModel != null)
            {
                ViewModel.StoreMenuEnabled = false;

                //Clean resources
                if (StoreLoader != null)
                {
                    StoreLoader.CleanStoreSection();
                }
            }

            if (togglableUIParent)
            {
                togglableUIParent.SetActive(false);
            }
        }

        /// <summary>
        /// The UI root is activated first. The screen_store analytic is logged only when
        /// StoreMenuEnabled goes from false to true, so repeated open events log once.
        /// LoadStoreElements still runs on every call that has a view model.
        /// </summary>
        private void EnableStoreMenu()
        {
            if (togglableUIParent != null)
            {
                togglableUIParent.SetActive(true);
            }

            if (ViewModel != null)
            {
                if (!ViewModel.StoreMenuEnabled)
                {
                    Quavarel.LogAnalytic("screen_store", null);
                }

                ViewModel.StoreMenuEnabled = true;
                LoadStoreElements();
            }
        }

        /// <summary>
        /// Calls Bind(true) on every binding found in the detail instance, then repositions the
        /// top-level stack panels, so they are laid out after the bound values are in place.
        /// </summary>
        private void BindItemDetail()
        {
            if (storeItemDetailBindings != null)
            {
                for (int i = 0; i < storeItemDetailBindings.Length; i++)
                {
                    storeItemDetailBindings[i].Bind(true);
                }
            }
            for (int i = 0; i < storeItemStackPanels.Count; i++)
            {
                storeItemStackPanels[i].RepositionPanel();
            }
        }

        /// <summary>
        /// Coroutine that assigns the section at once, waits until the end of the frame, and then
        /// asks the view model to load ResourcesSceneName, whatever section was passed.
        /// </summary>
        private IEnumerator ChangeActiveSection(StoreSection newSection)
        {
            activeSection = newSection;

            yield return new WaitForEndOfFrame();

            ViewModel.LoadStoreScene(ResourcesSceneName);
        }

        /// <summary>
        /// Needs both the prefab and the panel. If either is missing, the previous instance and its
        /// binding arrays are left as they were. Destroy on the old instance takes effect at the
        /// end of the frame, so for that frame the old and new instances coexist under the panel.
        /// </summary>
        private void CreateStoreItemDetailPrefab()
        {
            if (itemDetailPrefab != null && itemDetailPanel != null)
            {
                if (storeItemDetailInstance != null)
                {
                    Destroy(storeItemDetailInstance);
                }

                GameObject detailItem = Instantiate(itemDetailPrefab);
                storeItemDetailInstance = detailItem;

                if (detailItem != null)
                {
                    // Assigning transform.parent keeps the world position, so the local position
                    // and rotation are reset right after to place the instance at the panel's
                    // origin.
                    detailItem.transform.parent = itemDetailPanel.transform;
                    detailItem.transform.localPosition = Vector3.zero;
                    detailItem.transform.localRotation = Quaternion.identity;

                    storeItemDetailBindings = detailItem.GetComponentsInChildren<ViewModelPropertyBaseBinding>(true);

                    StackPanelContainer[] stackPanelContainers = detailItem.GetComponentsInChildren<StackPanelContainer>(true);

                    storeItemStackPanels.Clear();

                    if (stackPanelContainers != null)
                    {
                        for (int i = 0; i < stackPanelContainers.Length; i++)
                        {
                            // Nested containers are skipped, so BindItemDetail repositions only
                            // the root containers.
                            if (!stackPanelContainers[i].IsChild)
                            {
                                storeItemStackPanels.Add(stackPanelContainers[i]);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With a view model, it waits the given number of seconds, sets the argument's Character
        /// and Vehicle to the player's current selections and republishes it. Without one, it waits
        /// a single frame. Both paths end by showing the list. Example: CloseStore passes 0.75, so
        /// the republish and ShowStore happen 0.75 s after the close.
        /// </summary>
        private IEnumerator DelayShowItem(float time, DisplayStoreElementArgument displayStoreElementArgument)
        {
            if (ViewModel != null)
            {
                yield return new WaitForSeconds(time);

                //Pick character/vehicle item if has already be selected
                displayStoreElementArgument.Character = ViewModel.PlayerSelectedCharacter;
                displayStoreElementArgument.Vehicle = ViewModel.PlayerSelectedVehicle;

                Quavarel.EventAggregator.GetEvent<DisplayStoreElementEvent>().Publish(displayStoreElementArgument);
            }
            else
            {
                yield return null;
            }

            ShowStore();
        }

        /// <summary>
        /// Reached only in separate-scene mode. Index 11 brings in the resources tab and calls
        /// LoadResources when a view model exists; every other index is ignored.
        /// </summary>
        private void NavigateToScene(int sceneIndex)
        {

            switch (sceneIndex)
            {
                case 11:  //resources
                    if (ViewModel != null)
                    {
                        if (tabsPanelManager != null && resourcesPanel != null)
                        {
                            tabsPanelManager.BringIn(resourcesPanel);
                        }
                        LoadResources();
                    }
                    break;

            }
               
        }

        /// <summary>
        /// Scrolls the category list to the item at activeSection minus one, with a 0.5 s spring
        /// animation. Example: a section whose enum value is 3 scrolls to list item 2.
        /// </summary>
        private void RepositionNavBar()
        {
            if (scrollCategoriesList && displayList != null)
            {
                displayList.ScrollToItem((int)activeSection - 1, 0.5f, EZAnimation.EASING_TYPE.Spring);
            }
        }

        /// <summary>
        /// Uses the cached field, so it does nothing unless ViewModel was resolved earlier. On
        /// confirmation it unloads the store scene, or in single-scene mode publishes
        /// CloseStoreMenuEvent. A negative answer leaves everything as it is.
        /// </summary>
        private void ShowExitConfirmationDialog()
        {
            if(viewModel!=null)
            {
                viewModel.DialogBox.ShowDialog(Quavarel.Language.Get("EXIT_PRERACE_CONFIRMATION", "MessageDialogs"), true, (bool result) =>
                {
                    if(result)
                    {
                        if (isSeparateStoreScene)
                        {
                            if (StoreLoader != null)
                            {
                                StoreLoader.UnloadStore();
                            }
                        }
                        else
                        {
                            Quavarel.EventAggregator.GetEvent<CloseStoreMenuEvent>().Publish();
                        }

                    }
                });
            }
        }

        /// <summary>
        /// Bindings are refreshed even when the detail panel is already current, or when the panel
        /// managers are unset.
        /// </summary>
        private void ShowItemDetail()
        {
            if (panelManager != null && itemDetailPanel != null)
            {
                if (panelManager.CurrentPanel != itemDetailPanel)
                    panelManager.BringIn(itemDetailPanel);
            }

            BindItemDetail();
        }

        /// <summary>
        /// Brings storePanel in only if it is not already current. It does nothing when
        /// panelManager or itemDetailPanel is unset.
        /// </summary>
        private void ShowStore()
        {
            if (panelManager != null && itemDetailPanel != null)
            {
                if (panelManager.CurrentPanel != storePanel)
                    panelManager.BringIn(storePanel);
            }
        }

        /// <summary>
        /// Prerace asks for confirmation. Any section other than Upgrades returns to Upgrades. From
        /// Upgrades the store is left. Example: in Bikes, CloseStore goes to Upgrades, and a second
        /// CloseStore leaves the store.
        /// </summary>
        private void ExitStore()
        {
            if (IsShowingPrerace)
            {
                ShowExitConfirmationDialog();
            }
            else
            if (activeSection != StoreSection.Upgrades)
            {
                // All five conditions must hold: a view model, single-scene mode, a profile
                // manager, and non-empty selected character and vehicle IDs in the current
                // profile.
                if (ViewModel != null && !ViewModel.IsSeparateStoreScene && ViewModel.ProfileManager!=null && !string.IsNullOrEmpty(ViewModel.ProfileManager.CurrentPlayerProfile.SelectedCharacterId) && !string.IsNullOrEmpty(ViewModel.ProfileManager.CurrentPlayerProfile.SelectedVehicleId))
                    ViewModel.ReloadEquipmentFromProfile();
                if (tabsPanelManager != null && partsPanel != null)
                {
                    tabsPanelManager.BringIn(partsPanel);
                }
                LoadParts();
                // Published in both modes, after LoadParts has run its binding.
                Quavarel.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("BindingList", BackgroundProcessPhase.End));
            }
            else if (isSeparateStoreScene)
            {
                if (StoreLoader != null)
                {
                    StoreLoader.UnloadStore();
                }
            }
            else
            {
                if (StoreLoader != null)
                {
                    //Back to shell
                    StoreLoader.ActiveSceneIndex = 9;
                    // The loader is reset, with index 9 and no race event, before
                    // CloseStoreMenuEvent is published. Subscribers such as DisableStoreMenu then
                    // see the cleared state.
                    StoreLoader.CurrentRaceEvent = null;
                }

                //Raise the event
                Quavarel.EventAggregator.GetEvent<CloseStoreMenuEvent>().Publish();
            }
        }

        #endregion
    }
}
