/*
 * Drives the store screen: it tracks which StoreSection is active, switches tabs and panels, and
 * shows or hides the whole store UI when LoadStoreMenuEvent or CloseStoreMenuEvent arrives. Most
 * section loaders follow one sequence: set activeSection, clear the view model's item list, clean
 * the loader's section, publish StoreSectionLoadedEvent, rebind, and a quarter second later scroll
 * the category list. The StoreViewModel, EventViewModel, asset bundle manager and store loader are
 * fetched lazily through C2gs properties, and most calls skip their work when a fetch yields null.
 * A fresh item detail instance is built under itemDetailPanel each time the menu opens, and
 * DisplayStoreElementEvent switches between it and the store panel.
 */
namespace QuaraVio.NitroChimpWT.UI
{
	using QuaraVio.Core.EventAggregator.Events;
	using System.Collections.Generic;
	using UnityEngine;

	using QuaraVio.Core;
	using QuaraVio.Core.Binding;

	using QuaraVio.Contracts.AssetBundle;

	using QuaraVio.NitroChimpWTCore.Interfaces;

	using QuaraVio.NitroChimpWTCore.Events;

	using QuaraVio.NitroChimpWT.UI.Store.ViewModels;

	using QuaraVio.UI;

	public class NitroStoreMainView : BaseView
	{
		#region Fields

		public BikeUpgradeView bikeUpgradeView;
		public NitroCharacterStoreView characterStoreView;
		[SerializeField, HideInInspector]
		private string accessoriesSceneName;
		/// <summary>
		/// Top-level stack panels of the current item detail instance, refilled by
		/// CreateStoreItemDetailPrefab and repositioned by BindItemDetail after each rebind.
		/// </summary>
		private List<StackPanelContainer> storeItemStackPanels = new List<StackPanelContainer>();

		/// <summary>
		/// The section the store is showing; the IsShowing* properties and RepositionNavBar derive
		/// from it, and ExitStore branches on it.
		/// </summary>
		private StoreSection activeSection;
		private  IAssetBundleManager assetBundleManager;
		[SerializeField]
		/// <summary>
		/// Game object that groups all the UIItems of the store, if it is enabled then the Store menu button will show up in screen
		/// </summary>
		private GameObject togglableUIParent;
		[SerializeField, HideInInspector]
		private string bikesSceneName;
		[SerializeField, HideInInspector]
		private string charactersSceneName;
		[SerializeField]
		private UIScrollList displayList;
		[SerializeField]
		private UIPanel itemDetailPanel;
		[SerializeField]
		private GameObject itemDetailPrefab;
		/// <summary>
		/// The live item detail instance; CreateStoreItemDetailPrefab destroys it before building
		/// the next one, so at most one is tracked at a time.
		/// </summary>
		private GameObject itemDetailInstance;

		[SerializeField]
		private UIPanelManager panelManager;

		[SerializeField, HideInInspector]
		private string partsSceneName;

		[SerializeField, HideInInspector]
		private string powerUpsSceneName;

		[SerializeField]
		private UIPanel preracePanel;
		[SerializeField, HideInInspector]
		private string preraceSceneName;
		[SerializeField]
		private UIPanel profilePanel;
		[SerializeField, HideInInspector]
		private string profileSceneName;
		[SerializeField]
		private UIPanel resourcesPanel;
		[SerializeField, HideInInspector]
		private string resourcesSceneName;
		/// <summary>
		/// When set, RepositionNavBar scrolls displayList so the active section's entry comes into
		/// view.
		/// </summary>
		[SerializeField]
		private bool scrollCategoriesList;
		/// <summary>
		/// Bindings found in the current item detail instance, including inactive children; null
		/// until the first instance is created.
		/// </summary>
		private ViewModelPropertyBaseBinding[] storeItemDetailBindings;
		private  IStoreLoader storeLoader;

		[SerializeField]
		private UIPanel storePanel;

		[SerializeField]
		private UIPanel partsPanel;

		[SerializeField]
		private UIPanelManager tabsPanelManager;

		private StoreViewModel viewModel;
		private EventViewModel eventViewModel;
		private bool storeMenuEnabled = false;
		private bool cameFromBikeUpgrade;
		private bool cameFromEventSelect;
		#endregion Fields

		#region Properties

		public string AccessoriesSceneName
		{
			get
			{
				return this.accessoriesSceneName;
			}
			set
			{
				this.accessoriesSceneName = value;
			}
		}

		public string BikesSceneName
		{
			get
			{
				return this.bikesSceneName;
			}
			set
			{
				this.bikesSceneName = value;
			}
		}

		public string CharactersSceneName
		{
			get
			{
				return this.charactersSceneName;
			}
			set
			{
				this.charactersSceneName = value;
			}
		}

		public bool IsShowingAccessories
		{
			get
			{
				return this.activeSection == StoreSection.Accessorires;
			}
		}

		public bool IsShowingBikes
		{
			get
			{
				return this.activeSection == StoreSection.Bikes;
			}
		}

		public bool IsShowingCharacters
		{
			get
			{
				return this.activeSection == StoreSection.Characters;
			}
		}

		public bool IsShowingItemDetail
		{
            get
            {
                return panelManager.CurrentPanel == this.itemDetailPanel;
            }
		}

		public bool IsShowingParts
		{
			get
			{
				return this.activeSection == StoreSection.Parts;
			}
		}

		public bool IsShowingPowerUps
		{
			get
			{
				return this.activeSection == StoreSection.PowerUps;
			}
		}

		public bool IsShowingUpgrades
		{
			get
			{
				return this.activeSection == StoreSection.Upgrades;
			}
		}

		public bool IsShowingPrerace
		{
			get
			{
				return this.activeSection == StoreSection.PreRace;
			}
		}

		public bool IsShowingProfile
		{
			get
			{
				return this.activeSection == StoreSection.Profile;
			}
		}

		public bool IsShowingResources
		{
			get
			{
				// Also true while power-ups are active, so the resources tab counts as showing in
				// either section.
				return this.activeSection == StoreSection.Resources || this.activeSection == StoreSection.PowerUps;
			}
		}

		public string PartsSceneName
		{
			get
			{
				return this.partsSceneName;
			}
			set
			{
				this.partsSceneName = value;
			}
		}

		public string PowerUpsSceneName
		{
			get
			{
				return this.powerUpsSceneName;
			}
			set
			{
				this.powerUpsSceneName = value;
			}
		}

		public string PreraceSceneName
		{
			get
			{
				return this.preraceSceneName;
			}
			set
			{
				this.preraceSceneName = value;
			}
		}

		public string ProfileSceneName
		{
			get
			{
				return this.profileSceneName;
			}
			set
			{
				this.profileSceneName = value;
			}
		}

		public string ResourcesSceneName
		{
			get
			{
				return this.resourcesSceneName;
			}
			set
			{
				this.resourcesSceneName = value;
			}
		}

		public StoreViewModel ViewModel
		{
			get
			{
				// Re-resolves whenever the cached instance is missing or disposed; if C2gs cannot
				// resolve the type, or hands back a disposed instance, the property returns null
				// and callers skip their work.
				if (this.viewModel == null || (this.viewModel != null && this.viewModel.IsDisposed))
				{
					if (C2gs.CanResolve<StoreViewModel>())
					{
						this.viewModel = C2gs.Resolve<StoreViewModel>();
						if (this.viewModel != null && this.viewModel.IsDisposed)
						{
							this.viewModel = null;
						}
					}
					else
					{
						this.viewModel = null;
					}
				}
				return this.viewModel;
			}
		}

		public EventViewModel EventViewModelInstance
		{
			get
			{
				if (this.eventViewModel == null || (this.eventViewModel != null && this.eventViewModel.IsDisposed))
				{
					// Resolvability is checked for EventViewModel, the same type resolved below.
					if (C2gs.CanResolve<EventViewModel>())
					{
						this.eventViewModel = C2gs.Resolve<EventViewModel>();
						if (this.eventViewModel != null && this.eventViewModel.IsDisposed)
						{
							this.eventViewModel = null;
						}
					}
					else
					{
						this.eventViewModel = null;
					}
				}
				return this.eventViewModel;
			}
		}
		protected IAssetBundleManager AssetBundleManager
		{
			get
			{
				if (assetBundleManager == null || (assetBundleManager != null && assetBundleManager.IsDisposed))
				{
					if (C2gs.CanResolve<IAssetBundleManager>())
					{
						assetBundleManager = C2gs.Resolve<IAssetBundleManager>();
						if (assetBundleManager != null && assetBundleManager.IsDisposed)
						{
							assetBundleManager = null;
						}
					}
					else
					{
						assetBundleManager = null;
					}
				}
				return assetBundleManager;
			}
		}

		protected IStoreLoader StoreLoader
		{
			get
			{
				// Unlike the other lazy properties, this one is fetched with GetSingleton and is
				// only re-fetched while the cached value is null; its disposal state is not
				// checked.
				if ((storeLoader == null) && C2gs.CanResolve<IStoreLoader>())
				{
					storeLoader = C2gs.GetSingleton<IStoreLoader>();
				}
				return storeLoader;
			}
		}
		#endregion Properties

		#region Methods
		public void CloseBikeUpgrade()
		{
		}

		public void CloseStore()
		{
			// Without a panel manager, or when the detail panel is not in front, closing goes
			// through ExitStore instead of returning to the list.
			if (panelManager != null)
			{
				if (panelManager.CurrentPanel == this.itemDetailPanel)
				{
					this.ViewModel.ClearComparison();
					// This argument object is published once here as built, and in the pre-race
					// case the same object, now with LoadPreRaceDetail set, is published again by
					// DelayShowItem after 0.75 seconds.
					DisplayStoreElementArgument displayStoreElementArgument = new DisplayStoreElementArgument();
					C2gs.EventAggregator.GetEvent<DisplayStoreElementEvent>().Publish(displayStoreElementArgument);

					if (IsShowingPrerace)
					{
						displayStoreElementArgument.LoadPreRaceDetail = true;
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

		public void CloseUpgrade()
		{
		}

		public void GoToRace()
		{
			if (ViewModel != null)
			{
				// Stopping coroutines first keeps a pending DelayShowItem from publishing or
				// switching panels after the race has been requested.
				StopAllCoroutines();
				ViewModel.GoToRace();
			}
		}

		public void LoadAccessories(bool changePanel = false)
		{
			// activeSection changes even when StoreLoader is null, so the IsShowing* properties
			// and the nav bar scroll follow the request either way.
			activeSection = StoreSection.Accessorires;
			if (StoreLoader != null)
			{
				if(ViewModel != null)
				{
					ViewModel.ClearStoreItemsList();
				}
				StoreLoader.CleanStoreSection();
				C2gs.EventAggregator.GetEvent<StoreSectionLoadedEvent>().Publish((int)activeSection);
				Bind();
				C2gs.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("BindingList", BackgroundProcessPhase.SceneChanged));
				// With changePanel, the bike upgrade view is dismissed and the character store
				// view brought in; otherwise panels are left as they are.
				if (changePanel)
				{
					bikeUpgradeView.Dismiss();
					characterStoreView.BringIn();
				}
			}
			// Invoke looks the method up by name, so renaming RepositionNavBar breaks this call
			// and every similar one below without a compile error.
			Invoke("RepositionNavBar", 0.25f);
		}

		public void LoadBikes()
		{
			activeSection = StoreSection.Bikes;
			if (StoreLoader != null)
			{
				if (ViewModel != null)
				{
					ViewModel.ClearStoreItemsList();
				}
				StoreLoader.CleanStoreSection();
				C2gs.EventAggregator.GetEvent<StoreSectionLoadedEvent>().Publish((int)activeSection);
				Bind();
			}
			Invoke("RepositionNavBar", 0.25f);
		}

		public void LoadCharacters(bool changePanel = false)
		{
		}

        public void LoadParts()
        {
            // The parts loader selects the Upgrades section, not Parts, so afterwards
            // IsShowingUpgrades is true and ExitStore takes its upgrades branch.
            activeSection = StoreSection.Upgrades;
            C2gs.LogWarning("Omega: Set upgrades section");
            if (StoreLoader != null)
            {
                if (ViewModel != null)
                {
                    ViewModel.ClearStoreItemsList();
                }
                StoreLoader.CleanStoreSection();
                C2gs.EventAggregator.GetEvent<StoreSectionLoadedEvent>().Publish((int)activeSection);
                Bind();
            }
            // Unity's overloaded bool conversion is used here, so a destroyed bikeUpgradeView is
            // skipped as well as a null one.
            if (bikeUpgradeView)
            {
                bikeUpgradeView.BringIn();
            }
            Invoke("RepositionNavBar", 0.25f);
        }

		public void LoadPowerUps()
		{
			activeSection = StoreSection.PowerUps;
			if (StoreLoader != null)
			{
				if (ViewModel != null)
				{
					ViewModel.ClearStoreItemsList();
				}
				StoreLoader.CleanStoreSection();
				C2gs.EventAggregator.GetEvent<StoreSectionLoadedEvent>().Publish((int)activeSection);
				Bind();
			}
			Invoke("RepositionNavBar", 0.25f);
		}

		public void LoadPrerace()
		{
			// Pre-race and profile loads keep the view model's item list; they only clean the
			// loader's section before publishing and rebinding.
			activeSection = StoreSection.PreRace;
			if (StoreLoader != null)
			{
				StoreLoader.CleanStoreSection();
				C2gs.EventAggregator.GetEvent<StoreSectionLoadedEvent>().Publish((int)activeSection);
				Bind();

			}
			Invoke("RepositionNavBar", 0.25f);
		}

		public void LoadProfile()
		{
			C2gs.Log("<color=cyan>Load profile.</color>");
			activeSection = StoreSection.Profile;
			if (StoreLoader != null)
			{
				StoreLoader.CleanStoreSection();
				C2gs.EventAggregator.GetEvent<StoreSectionLoadedEvent>().Publish((int)activeSection);
				Bind();
			}
			Invoke("RepositionNavBar", 0.25f);
		}

		public void LoadResources()
        {
			activeSection = StoreSection.Resources;
			// Resources loading clears the item list but does not call CleanStoreSection, and it
			// reports a LoadStoreSection background process once binding is done.
			if (StoreLoader != null)
			{
				if (ViewModel != null)
				{
					ViewModel.ClearStoreItemsList();
				}
				C2gs.EventAggregator.GetEvent<StoreSectionLoadedEvent>().Publish((int)activeSection);
				Bind();
				C2gs.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("LoadStoreSection", BackgroundProcessPhase.SceneChanged));
			}
			Invoke("RepositionNavBar", 0.25f);
        }

		public void ToggleDebugMenu()
        {
			if(ViewModel != null)
            {
				ViewModel.ToggleDebugMenu();
            }
        }
		protected override void Awake()
		{
			base.Awake();
			// Only the first instance registers; a later one only logs a warning, but it still
			// subscribes to the three events below.
			if (C2gs.CanResolve<NitroStoreMainView>())
				C2gs.LogWarning("StoreMainView already registered");
			else
				C2gs.RegisterSingleton<NitroStoreMainView>(this);
			C2gs.EventAggregator.GetEvent<LoadStoreMenuEvent>().Subscribe(EnableStoreMenu);
			C2gs.EventAggregator.GetEvent<CloseStoreMenuEvent>().Subscribe(DisableStoreMenu);
			C2gs.EventAggregator.GetEvent<DisplayStoreElementEvent>().Subscribe(DisplayElementEvent);
		}

		protected void DisplayElementEvent(DisplayStoreElementArgument displayArguments)
		{
			// Events are ignored while this view's game object is inactive in the hierarchy, and a
			// null argument is ignored as well.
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

		protected void LoadStoreElements()
		{
			// A new detail instance is built before sections load, so bindings discovered in it
			// exist when Bind runs.
			CreateStoreItemDetailPrefab();
			if (ViewModel != null)
			{
				if(StoreLoader != null)
				{
					// The loader's ActiveSceneIndex picks the opening tab: 6 opens the resources
					// tab, and any other value, including the default, opens the parts tab with
					// the upgrades section.
					int activeIndex = StoreLoader.ActiveSceneIndex;
					switch (activeIndex)
					{
						case 6:
							// Load Currency
							if(tabsPanelManager != null && resourcesPanel != null)
							{
                                tabsPanelManager.BringIn(resourcesPanel);
                            }
							LoadResources();
							break;
						default:
                            // Load Parts section.

                            if (tabsPanelManager != null && partsPanel != null)
							{
								tabsPanelManager.BringIn(partsPanel);
							}
							LoadParts();
							break;
					}
				}
				// Bind runs again after the section loader, which already bound once when
				// StoreLoader resolved.
				Bind();
			}
		}

		protected override void OnDestroy()
		{
			// Unsubscribing is skipped when the view is already disposed; base.OnDestroy runs in
			// both cases.
			if (!IsDisposed)
			{
				C2gs.UnregisterSingleton<NitroStoreMainView>();
				C2gs.EventAggregator.GetEvent<DisplayStoreElementEvent>().Unsubscribe(DisplayElementEvent);
				C2gs.EventAggregator.GetEvent<SceneNavigationRequestEvent>().Unsubscribe(NavigateToScene);
				storeLoader = null;
				C2gs.EventAggregator.GetEvent<LoadStoreMenuEvent>().Unsubscribe(EnableStoreMenu);
				C2gs.EventAggregator.GetEvent<CloseStoreMenuEvent>().Unsubscribe(DisableStoreMenu);
			}
			base.OnDestroy();

		}

		protected void Start()
		{
			// Binding first and then disabling leaves the store hidden from the start until a
			// LoadStoreMenuEvent arrives.
			Bind();
			DisableStoreMenu();
		}

		private void DisableStoreMenu()
		{
			if (ViewModel != null)
			{
                ViewModel.StoreMenuEnabled = false;
                // StoreLoader may be missing even when ViewModel resolves.
                if (StoreLoader != null)
                {
                    StoreLoader.CleanStoreSection();
                }
				// The bike upgrade view is dismissed only while the upgrades section is active.
				if (IsShowingUpgrades)
				{
					bikeUpgradeView.Dismiss();
				}
			}
			// The store's UI group is hidden even when no view model resolves.
			if(togglableUIParent)
			{
				togglableUIParent.SetActive(false);
			}
		}

		private void EnableStoreMenu()
		{
			if(togglableUIParent != null)
			{
				togglableUIParent.SetActive(true);
			}
			if (ViewModel != null)
			{
				ViewModel.StoreMenuEnabled = true;
				// StoreMenuEnabled is set before the elements load, so view model state is already
				// on when sections publish their events.
				LoadStoreElements();
			}
		}

		private void BindItemDetail()
		{
			if (storeItemDetailBindings != null)
			{
				for (int i = 0; i < storeItemDetailBindings.Length; i++)
				{
					// Each binding is bound with true, then top-level stack panels are
					// repositioned so the layout matches the newly bound values.
					storeItemDetailBindings[i].Bind(true);
				}
			}

			for (int i = 0; i < storeItemStackPanels.Count; i++)
			{
				storeItemStackPanels[i].RepositionPanel();
			}
		}

		private System.Collections.IEnumerator ChangeActiveSection(StoreSection newSection)
		{
			// The section is switched at once, but the resources scene loads only after the
			// current frame finishes rendering; ViewModel is not null-checked after the wait.
			activeSection = newSection;
			yield return new WaitForEndOfFrame();
			ViewModel.LoadStoreScene(ResourcesSceneName);
		}

		private void CreateStoreItemDetailPrefab()
		{
			if (itemDetailPrefab != null && itemDetailPanel != null)
			{
				// Each call replaces the detail instance under itemDetailPanel with a new one, and
				// the binding and stack-panel lists are replaced to point at that newest one.
				if (itemDetailInstance != null)
				{
					Destroy(itemDetailInstance);
				}
				GameObject newDetailGameObject = Instantiate(itemDetailPrefab) as GameObject;
				itemDetailInstance = newDetailGameObject;
				if (newDetailGameObject != null)
				{
					// Assigning transform.parent keeps the world position, so local position and
					// rotation are reset afterwards to place the instance at the panel's origin.
					newDetailGameObject.transform.parent = itemDetailPanel.transform;
					newDetailGameObject.transform.localPosition = Vector3.zero;
					newDetailGameObject.transform.localRotation = Quaternion.identity;
					this.storeItemDetailBindings = newDetailGameObject.GetComponentsInChildren<ViewModelPropertyBaseBinding>(true);
					var stackPanels = newDetailGameObject.GetComponentsInChildren<StackPanelContainer>(true);
					this.storeItemStackPanels.Clear();
					if(stackPanels != null)
					{
						for (int i = 0; i < stackPanels.Length; i++)
						{
							// Only stack panels whose IsChild is false are kept, so BindItemDetail
							// repositions top-level containers only.
							if(!stackPanels[i].IsChild)
							{
								this.storeItemStackPanels.Add(stackPanels[i]);
							}
						}
					}
						
				}
			}
		}

		private System.Collections.IEnumerator DelayShowItem(float time, DisplayStoreElementArgument displayStoreElementArgument)
		{
			if(ViewModel != null)
			{
				// After the wait, the player's currently selected character and vehicle are copied
				// into the argument before it is republished, so values chosen during the delay
				// are used.
				yield return new WaitForSeconds(time);
				displayStoreElementArgument.Character = ViewModel.PlayerSelectedCharacter;
				displayStoreElementArgument.Vehicle = ViewModel.PlayerSelectedVehicle;
				C2gs.EventAggregator.GetEvent<DisplayStoreElementEvent>().Publish(displayStoreElementArgument);
			}
			else
			{
				// Without a view model nothing is republished; the coroutine waits one frame and
				// then just returns to the store panel.
				yield return null;
			}
			ShowStore();
		}

		private void NavigateToScene(int sceneIndex)
		{
			// Only index 11 is handled, and only when a view model resolves; any other index does
			// nothing.
			switch (sceneIndex)
			{
				case 11:
					if (ViewModel != null)
					{
						// Load Power Ups details
						if(tabsPanelManager != null && resourcesPanel != null)
						{
							tabsPanelManager.BringIn(resourcesPanel);
						}
						LoadResources();
					}
					break;
			}
		}

		private void RepositionNavBar()
		{
			if (scrollCategoriesList && displayList != null)
			{
				displayList.ScrollToItem((int)activeSection - 1, 0.5f, global::EZAnimation.EASING_TYPE.Spring);
			}
		}

		private void ShowExitConfirmationDialog()
		{
			// This reads the field, not the ViewModel property, so nothing is resolved here; if no
			// view model was cached, no dialog appears and the store stays open.
			if (viewModel != null)
			{
				viewModel.DialogBox.ShowDialog(C2gs.Language.Get("EXIT_PRERACE_CONFIRMATION", "MessageDialogs"), true,
					(bool result) =>
					{
						// The store is closed only when the dialog reports true; a false result
						// leaves everything as it was.
						if (result)
						{
							C2gs.EventAggregator.GetEvent<CloseStoreMenuEvent>().Publish();
						}
					});
			}
		}

		private void ShowItemDetail()
		{
			if (panelManager != null && itemDetailPanel != null)
			{
				if(panelManager.CurrentPanel != itemDetailPanel)
				{
					panelManager.BringIn(itemDetailPanel);
				}
			}
			BindItemDetail();
		}

		private void ShowStore()
		{
			// The store panel is brought in only when both panelManager and itemDetailPanel are
			// set, and only if it is not already the current panel.
			if (panelManager != null && itemDetailPanel != null)
			{
				if(panelManager.CurrentPanel != storePanel )
				{
					panelManager.BringIn(storePanel);
				}
			}
		}
		private void ExitStore()
		{
			if (IsShowingPrerace)
			{
				ShowExitConfirmationDialog();
			}
			else
			{
                // Leaving any section other than upgrades does not close the store; it returns to
                // the parts tab and the upgrades section through LoadParts.
                if (activeSection != StoreSection.Upgrades)
                {
                    // Equipment is reloaded from the profile only for an in-scene store whose
                    // profile has both a selected character id and a selected vehicle id.
                    if (ViewModel != null && !ViewModel.IsSeparateStoreScene && ViewModel.ProfileManager != null
                        && !string.IsNullOrEmpty(ViewModel.ProfileManager.CurrentPlayerProfile.SelectedCharacterId)
                        && !string.IsNullOrEmpty(ViewModel.ProfileManager.CurrentPlayerProfile.SelectedVehicleId))
                    {
                        ViewModel.ReloadEquipmentFromProfile();

                    }

                    if (tabsPanelManager != null && partsPanel != null)
                    {
                        tabsPanelManager.BringIn(partsPanel);
                    }
                    if (bikeUpgradeView)
                    {
                        bikeUpgradeView.BringIn();
                    }
                    LoadParts();
                    C2gs.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("BindingList", BackgroundProcessPhase.SceneChanged));

                }
                else
                {
                    if (StoreLoader != null)
                    {
                        // Leaving upgrades sets the loader's scene index to 9 and clears its
                        // current race event before handing off to the event details screen.
                        StoreLoader.ActiveSceneIndex = 9;
                        StoreLoader.CurrentRaceEvent = null;
                    }
                    cameFromBikeUpgrade = true;
                    if (cameFromBikeUpgrade)
                    {
                        // Event details are opened through the lazily resolved
                        // EventViewModelInstance, and the store menu is then disabled, which also
                        // dismisses the bike upgrade view because the section is still Upgrades.
                        EventViewModelInstance.GoToEventDetails();
                        DisableStoreMenu();
                    }
                    else
                    {
                        C2gs.EventAggregator.GetEvent<CloseStoreMenuEvent>().Publish();
                    }
                }
            }
		}
		#endregion Methods

	}
}
