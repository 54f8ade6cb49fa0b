/*
 * Loads the vehicle category in one of two ways. When the view model is in a separate store scene
 * it loads right away; otherwise it waits until the store announces that section index 3 has
 * loaded. Each items change then rebinds the view. Start also publishes a display event, and
 * OnDestroy removes the section-loaded handler unless the view is already disposed.
 */
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWTCore.Events;
using System;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.UI
{
    [AddComponentMenu("NitroChimpWT/UI/Store vehicles View")]
    public class StoreVehiclesView : StorePanelBaseView
    {
        protected override void ItemsChanged()
        {
            base.ItemsChanged();

            Bind();
        }

        protected override void OnDestroy()
        {
            if (!this.IsDisposed)
            {
                Quavarel.EventAggregator.GetEvent<StoreSectionLoadedEvent>().Unsubscribe(OnStoreSectionLoaded);
            }

            base.OnDestroy();
        }

        private void Start()
        {
            var eventArgument = new DisplayStoreElementArgument();
            Quavarel.EventAggregator.GetEvent<DisplayStoreElementEvent>().Publish(eventArgument);

            if (this.ViewModel != null && this.ViewModel.IsSeparateStoreScene)
            {
                this.ViewModel.LoadStoreItemsFilteredByCategory(StoreCategory.Vehicle);
            }
            else
            {
                Quavarel.EventAggregator.GetEvent<StoreSectionLoadedEvent>().Subscribe(OnStoreSectionLoaded);
            }
        }

        /// <summary>
        /// Any other section index, or a missing view model, is ignored.
        /// </summary>
        void OnStoreSectionLoaded(int storeSectionIndex)
        {
            if (storeSectionIndex == 3 && this.ViewModel != null)
            {
                this.ViewModel.LoadStoreItemsFilteredByCategory(StoreCategory.Vehicle);
            }
        }
    }
}
