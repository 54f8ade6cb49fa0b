/*
 * A store panel showing only character items. On start it publishes an empty display argument,
 * which the preview and elevator views in this program treat as hiding whatever element they show,
 * and then it asks the view model for the character category.
 */
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWTCore.Events;

namespace QuaraVio.NitroChimpWT.UI
{
	[UnityEngine.AddComponentMenu("NitroChimpWT/UI/Store character View")]
	public class StoreCharactersView : StorePanelBaseView
	{
		#region Protected Methods

		protected override void ItemsChanged()
		{
			base.ItemsChanged();
			// Binding runs after the base handler, so whatever the base class does on an item
			// change has already happened.
			Bind();
		} // ItemsChanged
		#endregion Protected Methods
		#region Private Methods
		
		private void Start()
		{
			Quavarel.EventAggregator.GetEvent<DisplayStoreElementEvent>().Publish(new DisplayStoreElementArgument());
			if(ViewModel != null)
			   ViewModel.LoadStoreItemsFilteredByCategory(StoreCategory.Character);
		} // Start
		#endregion Private Methods
	} // Class StoreCharactersView
} // namespace QuaraVio.NitroChimpWT.UI
