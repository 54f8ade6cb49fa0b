/*
 * A store panel showing only in-app purchase items. On start it publishes an empty display
 * argument, which the preview and elevator views clear on, and then it asks the view model for
 * that category.
 */
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWTCore.Events;

namespace QuaraVio.NitroChimpWT.UI
{
    [UnityEngine.AddComponentMenu("NitroChimpWT/UI/Store In-App Purchases View")]
	public class StoreInAppPurchasesView : StorePanelBaseView
	{
		#region Protected Methods

		protected override void ItemsChanged()
		{
			base.ItemsChanged();
			// Binding runs after the base handler, so whatever the base class does on an item
			// change is already done.
			Bind();
		} // ItemsChanged
		#endregion Protected Methods
		#region Private Methods
		
		private void Start()
		{
			Quavarel.EventAggregator.GetEvent<DisplayStoreElementEvent>().Publish(new DisplayStoreElementArgument());
			if(ViewModel != null)
				ViewModel.LoadStoreItemsFilteredByCategory(StoreCategory.InAppPurchase);
		} // Start
		#endregion Private Methods
	} // class StoreInAppPurchasesView
} // namespace QuaraVio.NitroChimpWT.UI
