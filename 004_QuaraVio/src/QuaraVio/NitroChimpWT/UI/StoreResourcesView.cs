/*
 * Switches the store between in-app purchase items and power-up items. ShowIAP and ShowPowerups
 * ask the view model to load a category. When the base class reports the item change, ItemsChanged
 * rebinds only the bindings under the matching panel and publishes the end of the LoadStoreSection
 * background process. In a separate store scene, Start loads the current category directly.
 * Otherwise the view waits for StoreSectionLoadedEvent.
 */
using QuaraVio.Core;
using QuaraVio.Core.Binding;
using QuaraVio.Core.EventAggregator.Events;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWT.UI.Store.ViewModels;
using QuaraVio.NitroChimpWTCore.Events;
using System;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.UI
{
	[AddComponentMenu("NitroChimpWT/UI/Store resources View")]
	public class StoreResourcesView : StorePanelBaseView
	{
		[SerializeField]
		private GameObject panelIAP;

		[SerializeField]
		private GameObject panelPowerups;

		/// <summary>
		/// Set by whichever of Awake or Start subscribes first, so the handler is added only once.
		/// </summary>
		private bool registeredSceneEvent;

		private ViewModelPropertyBaseBinding[] iapBindings
		{
			get;
			set;
		}

		private ViewModelPropertyBaseBinding[] powerupsBindings
		{
			get;
			set;
		}

		public StoreResourcesView()
		{
		}

		public void ShowIAP()
		{
			if (this.ViewModel != null)
			{
				this.ViewModel.LoadStoreItemsFilteredByCategory(StoreCategory.InAppPurchase);
			}
		}

		public void ShowPowerups()
		{
			if (this.ViewModel != null)
			{
				this.ViewModel.LoadStoreItemsFilteredByCategory(StoreCategory.PowerUps);
			}
		}

		protected override void ItemsChanged()
		{
			if (this.ViewModel != null)
			{
				base.ItemsChanged();
				// Categories other than InAppPurchase and PowerUps bind nothing, but the end event
				// is still published.
				switch (this.ViewModel.StoreItemsFilter)
				{
					case StoreCategory.InAppPurchase:
					{
						this.Bind(this.iapBindings, false);
						break;
					}
					case StoreCategory.PowerUps:
					{
						this.Bind(this.powerupsBindings, false);
						break;
					}
				}
				C2gs.EventAggregator.GetEvent<BackgroundProcessEvent>().Publish(new BackgroundProcessArguments("LoadStoreSection", BackgroundProcessPhase.End));
			}
		}

		protected override void Awake()
		{
			base.Awake();
			if (this.panelIAP != null)
			{
				// Passing true includes bindings on inactive children, so a hidden panel's
				// bindings are found too.
				this.iapBindings = this.panelIAP.GetComponentsInChildren<ViewModelPropertyBaseBinding>(true);
			}
			if (this.panelPowerups != null)
			{
				this.powerupsBindings = this.panelPowerups.GetComponentsInChildren<ViewModelPropertyBaseBinding>(true);
			}
			// Awake subscribes only when a view model resolves and it is not a separate store
			// scene. Start covers the case where none resolved yet.
			if (this.ViewModel != null && !this.ViewModel.IsSeparateStoreScene && !this.registeredSceneEvent)
			{
				C2gs.EventAggregator.GetEvent<StoreSectionLoadedEvent>().Subscribe(new Action<int>(this.OnStoreSectionLoaded));
				this.registeredSceneEvent = true;
			}
		}

		protected void Start()
		{
			DisplayStoreElementArgument displayStoreElementArgument = new DisplayStoreElementArgument();
			C2gs.EventAggregator.GetEvent<DisplayStoreElementEvent>().Publish(displayStoreElementArgument);
			if (this.ViewModel != null && this.ViewModel.IsSeparateStoreScene)
			{
				// PowerUps loads power-ups, and every other filter falls back to in-app purchases.
				StoreCategory storeItemsFilter = this.ViewModel.StoreItemsFilter;
				if (storeItemsFilter == StoreCategory.PowerUps)
				{
					this.ShowPowerups();
					return;
				}
				this.ShowIAP();
				return;
			}
			if (!this.registeredSceneEvent)
			{
				C2gs.EventAggregator.GetEvent<StoreSectionLoadedEvent>().Subscribe(new Action<int>(this.OnStoreSectionLoaded));
				this.registeredSceneEvent = true;
			}
		}

		protected override void OnDestroy()
		{
			if (!base.IsDisposed)
			{
				C2gs.EventAggregator.GetEvent<StoreSectionLoadedEvent>().Unsubscribe(new Action<int>(this.OnStoreSectionLoaded));
			}
			base.OnDestroy();
		}

		private void OnStoreSectionLoaded(int storeSectionIndex)
		{
			// Other section indexes are ignored. For section 6, a PowerUps filter loads power-ups
			// and logs menu_garage_tab_consumables, and any other filter loads in-app purchases
			// and logs menu_garage_tab_iap.
			if (storeSectionIndex == 6 && this.ViewModel != null)
			{
				string empty = string.Empty;
				StoreCategory storeItemsFilter = this.ViewModel.StoreItemsFilter;
				if (storeItemsFilter == StoreCategory.PowerUps)
				{
					empty = "menu_garage_tab_consumables";
					this.ShowPowerups();
				}
				else
				{
					empty = "menu_garage_tab_iap";
					this.ShowIAP();
				}
				C2gs.LogAnalytic(empty, null);
			}
		}
	}
}
