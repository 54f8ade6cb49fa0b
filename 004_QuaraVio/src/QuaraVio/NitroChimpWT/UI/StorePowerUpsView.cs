/*
 * Shows the power-up category of the store. Start publishes a default display request and asks the
 * view model to load power-up items. When the base class sees the target property change,
 * ItemsChanged rebinds the view.
 */
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWT.UI.Store.ViewModels;
using QuaraVio.NitroChimpWTCore.Events;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.UI
{
	[AddComponentMenu("NitroChimpWT/UI/Store power-ups View")]
	public class StorePowerUpsView : StorePanelBaseView
	{
		public StorePowerUpsView()
		{
		}

		protected override void ItemsChanged()
		{
			base.ItemsChanged();
			this.Bind();
		}

		private void Start()
		{
			DisplayStoreElementArgument displayStoreElementArgument = new DisplayStoreElementArgument();
			C2gs.EventAggregator.GetEvent<DisplayStoreElementEvent>().Publish(displayStoreElementArgument);
			if (this.ViewModel != null)
			{
				this.ViewModel.LoadStoreItemsFilteredByCategory(StoreCategory.PowerUps);
			}
		}
	}
}
