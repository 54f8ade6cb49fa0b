/*
 * Drives a store screen with six sections, vehicles plus five part kinds, each a panel whose
 * item-source bindings are collected once in Awake. Every Show method follows the same order. It
 * hides the lists of the section named by the view model's current filter. For part sections, it
 * clears stale lists if the selected vehicle changed since the vehicles section was last shown. It
 * then reveals the target section's lists, slides its panel in and requests that category from the
 * view model. When items change, ItemsChanged binds whichever section matches the filter at that
 * moment, so the Show methods and both switches must agree on each section's category.
 */
using QuaraVio.Core;
using QuaraVio.Core.Binding;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWTCore.Interfaces;
using QuaraVio.NitroChimpWTCore.Events;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.UI
{
    [AddComponentMenu("NitroChimpWT/UI/Store vehicle parts View")]
    public class StoreVehiclePartsView : StorePanelBaseView
    {
        /// <summary>
        /// Slides section panels in. If this manager or the target panel is unassigned, a Show call
        /// still toggles bindings and requests items but moves no panel.
        /// </summary>
        [SerializeField]
        private UIPanelManager panelManager;

        #region Section panels

        /// <summary>
        /// Each panel is the root that Awake searches for its section's bindings. An unassigned
        /// panel leaves the matching binding array null.
        /// </summary>
        [SerializeField]
        private UIPanel panelVehicles;

        [SerializeField]
        private UIPanel panelSuspencion;

        [SerializeField]
        private UIPanel panelChassis;

        [SerializeField]
        private UIPanel panelEngine;

        [SerializeField]
        private UIPanel panelTires;

        [SerializeField]
        private UIPanel panelExhaust;

        #endregion

        #region Binders

        /// <summary>
        /// Per-section binding arrays, filled from the panels in Awake with inactive children
        /// included, so bindings in hidden sections are still found.
        /// </summary>
        protected ViewModelItemSourceBinding[] vehicleBindings
        {
            get;
            set;
        }

        protected ViewModelItemSourceBinding[] suspencionBindings
        {
            get;
            set;
        }

        protected ViewModelItemSourceBinding[] chassisBindings
        {
            get;
            set;
        }

        protected ViewModelItemSourceBinding[] engineBindings
        {
            get;
            set;
        }

        protected ViewModelItemSourceBinding[] tiresBindings
        {
            get;
            set;
        }

        protected ViewModelItemSourceBinding[] exhaustBindings
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Id of the player's selected vehicle at the last ShowVehicles call. It stays null until
        /// then, and while it is null the part sections never clear their lists.
        /// </summary>
        private string cachedSelectedVehicleID = null;

        /// <summary>
        /// Resolved from the singleton registry on first access and reused afterward.
        /// </summary>
        private IStoreLoader storeLoader;
        protected IStoreLoader StoreLoader
        {
            get
            {
                if (storeLoader == null)
                {
                    storeLoader = Quavarel.GetSingleton<IStoreLoader>();
                }

                return storeLoader;
            }
        }

        /// <summary>
        /// Records the selected vehicle so that later part sections can tell whether their lists
        /// were built for a different vehicle.
        /// </summary>
        public void ShowVehicles()
        {
            if (this.ViewModel != null)
            {
                // Runs before the load request, so the switch inside sees the filter as it stood
                // before this call.
                DisablePreviousSectionBindings();

                this.cachedSelectedVehicleID = this.ViewModel.PlayerSelectedVehicle.Id;

                ToggleVehicleBindings(true);

                if (panelManager != null && panelVehicles != null)
                {
                    panelManager.BringIn(panelVehicles);
                }

                // Vehicle items are requested last, after the vehicle lists are visible and the
                // panel has been brought in.
                this.ViewModel.LoadStoreItemsFilteredByCategory(StoreCategory.Vehicle);
            }
        }

        public void ShowSuspensions()
        {
            if (this.ViewModel != null)
            {
                DisablePreviousSectionBindings();

                // The comparison ignores case. A cached "bike01" and a current "BIKE01" count as
                // equal, so the lists are kept. "bike01" against "bike02" clears every suspension
                // list.
                if (!string.IsNullOrEmpty(this.cachedSelectedVehicleID)
                    && string.Compare(this.cachedSelectedVehicleID, this.ViewModel.PlayerSelectedVehicle.Id, true) != 0)
                {
                    for (int i = 0; i < suspencionBindings.Length; i++)
                    {
                        suspencionBindings[i].ClearDisplayList();
                    }
                }

                // The section's lists are turned on before the category is requested. ItemsChanged
                // binds them once the items change.
                ToggleSuspensionBindings(true);

                if (panelManager != null && panelSuspencion != null)
                {
                    panelManager.BringIn(panelSuspencion);
                }

                this.ViewModel.LoadStoreItemsFilteredByCategory(StoreCategory.VehicleSuspension);
            }
        }

        public void ShowChassis()
        {
            if (this.ViewModel != null)
            {
                DisablePreviousSectionBindings();

                // Same vehicle-change check as the suspension section, applied to the chassis
                // lists.
                if (!string.IsNullOrEmpty(this.cachedSelectedVehicleID)
                    && string.Compare(this.cachedSelectedVehicleID, this.ViewModel.PlayerSelectedVehicle.Id, true) != 0)
                {
                    for (int i = 0; i < chassisBindings.Length; i++)
                    {
                        chassisBindings[i].ClearDisplayList();
                    }
                }

                ToggleChassisBindings(true);

                if (panelManager != null && panelChassis != null)
                {
                    panelManager.BringIn(panelChassis);
                }

                this.ViewModel.LoadStoreItemsFilteredByCategory(StoreCategory.VehicleChassis);
            }
        }

        public void ShowEngines()
        {
            if (this.ViewModel != null)
            {
                DisablePreviousSectionBindings();

                // Same vehicle-change check as the suspension section, applied to the engine
                // lists.
                if (!string.IsNullOrEmpty(this.cachedSelectedVehicleID)
                    && string.Compare(this.cachedSelectedVehicleID, this.ViewModel.PlayerSelectedVehicle.Id, true) != 0)
                {
                    for (int i = 0; i < engineBindings.Length; i++)
                    {
                        engineBindings[i].ClearDisplayList();
                    }
                }

                ToggleEngineBindings(true);

                if (panelManager != null && panelEngine != null)
                {
                    panelManager.BringIn(panelEngine);
                }
                this.ViewModel.LoadStoreItemsFilteredByCategory(StoreCategory.VehicleEngine);
            }
        }

        public void ShowTires()
        {
            if (this.ViewModel != null)
            {
                DisablePreviousSectionBindings();

                // Same vehicle-change check as the suspension section, applied to the tire lists.
                if (!string.IsNullOrEmpty(this.cachedSelectedVehicleID)
                   && string.Compare(this.cachedSelectedVehicleID, this.ViewModel.PlayerSelectedVehicle.Id, true) != 0)
                {
                    for (int i = 0; i < tiresBindings.Length; i++)
                    {
                        tiresBindings[i].ClearDisplayList();
                    }
                }

                ToggleTiresBindings(true);

                if (panelManager != null && panelTires != null)
                {
                    panelManager.BringIn(panelTires);
                }

                this.ViewModel.LoadStoreItemsFilteredByCategory(StoreCategory.VehicleTires);
            }
        }

        public void ShowExhausts()
        {
            if (this.ViewModel != null)
            {
                DisablePreviousSectionBindings();

                // Same vehicle-change check as the suspension section, applied to the exhaust
                // lists.
                if (!string.IsNullOrEmpty(this.cachedSelectedVehicleID)
                    && string.Compare(this.cachedSelectedVehicleID, this.ViewModel.PlayerSelectedVehicle.Id, true) != 0)
                {
                    for (int i = 0; i < exhaustBindings.Length; i++)
                    {
                        exhaustBindings[i].ClearDisplayList();
                    }
                }

                ToggleExhaustsBindings(true);

                if (panelManager != null && panelExhaust != null)
                {
                    panelManager.BringIn(panelExhaust);
                }

                this.ViewModel.LoadStoreItemsFilteredByCategory(StoreCategory.VehicleExhaust);
            }
        }

        /// <summary>
        /// Binds only the section named by the view model's current filter. Filter values outside
        /// these six get nothing beyond the base handling.
        /// </summary>
        protected override void ItemsChanged()
        {
            base.ItemsChanged();

            if (this.ViewModel != null)
            {
                // Example: after ShowTires requests VehicleTires, an items change binds
                // tiresBindings only, and the other sections are left as they are.
                switch (this.ViewModel.StoreItemsFilter)
                {
                    case StoreCategory.Vehicle:
                        Bind(vehicleBindings, false);
                        break;

                    case StoreCategory.VehicleTires:
                        Bind(tiresBindings, false);
                        break;

                    case StoreCategory.VehicleExhaust:
                        Bind(exhaustBindings, false);
                        break;

                    case StoreCategory.VehicleChassis:
                        Bind(chassisBindings, false);
                        break;

                    case StoreCategory.VehicleEngine:
                        Bind(engineBindings, false);
                        break;

                    case StoreCategory.VehicleSuspension:
                        Bind(suspencionBindings, false);
                        break;
                }
            }
        }

        /// <summary>
        /// Collects each panel's bindings once. The arrays are not refreshed later, so bindings
        /// added under a panel after Awake are never toggled or bound.
        /// </summary>
        protected override void Awake()
        {
            Quavarel.Log("Awake StoreVehiclePartsView");
            base.Awake();

            if (panelVehicles != null)
            {
                // Passing true includes inactive objects, and the panel's own GameObject is
                // searched as well.
                vehicleBindings = panelVehicles.GetComponentsInChildren<ViewModelItemSourceBinding>(true);
            }

            if (panelSuspencion != null)
            {
                suspencionBindings = panelSuspencion.GetComponentsInChildren<ViewModelItemSourceBinding>(true);
            }

            if (panelEngine != null)
            {
                engineBindings = panelEngine.GetComponentsInChildren<ViewModelItemSourceBinding>(true);
            }

            if (panelChassis != null)
            {
                chassisBindings = panelChassis.GetComponentsInChildren<ViewModelItemSourceBinding>(true);
            }

            if (panelTires != null)
            {
                tiresBindings = panelTires.GetComponentsInChildren<ViewModelItemSourceBinding>(true);
            }

            if (panelExhaust != null)
            {
                exhaustBindings = panelExhaust.GetComponentsInChildren<ViewModelItemSourceBinding>(true);
            }
        }

        /// <summary>
        /// Turns off the display lists of the section the filter names, which during a Show call is
        /// the section being left. If that section is also the target, its lists are turned off and
        /// then back on.
        /// </summary>
        protected override void DisablePreviousSectionBindings()
        {
            if (this.ViewModel != null)
            {
                switch (this.ViewModel.StoreItemsFilter)
                {
                    case StoreCategory.Vehicle:
                        ToggleVehicleBindings(false);
                        break;

                    case StoreCategory.VehicleTires:
                        ToggleTiresBindings(false);
                        break;

                    case StoreCategory.VehicleExhaust:
                        ToggleExhaustsBindings(false);
                        break;

                    case StoreCategory.VehicleChassis:
                        ToggleChassisBindings(false);
                        break;

                    case StoreCategory.VehicleEngine:
                        ToggleEngineBindings(false);
                        break;

                    case StoreCategory.VehicleSuspension:
                        ToggleSuspensionBindings(false);
                        break;
                }
            }
        }

        /// <summary>
        /// Publishes a display-element event with a freshly built argument, then logs the filter
        /// the view model starts with.
        /// </summary>
        private void Start()
        {
            var eventArgument = new DisplayStoreElementArgument();
            Quavarel.EventAggregator.GetEvent<DisplayStoreElementEvent>().Publish(eventArgument);

            if (this.ViewModel != null)
            {
                Quavarel.Log($"Omega: Current filter: {this.ViewModel.StoreItemsFilter}");
            }
        }

        /// <summary>
        /// Each Toggle method passes the flag to every binding in its section, showing or hiding
        /// that binding's display list objects.
        /// </summary>
        private void ToggleVehicleBindings(bool val)
        {
            for (int i = 0; i < vehicleBindings.Length; i++)
            {
                vehicleBindings[i].ToggleDisplayListGameObjects(val);
            }
        }

        private void ToggleSuspensionBindings(bool val)
        {
            for (int i = 0; i < suspencionBindings.Length; i++)
            {
                suspencionBindings[i].ToggleDisplayListGameObjects(val);
            }
        }

        private void ToggleExhaustsBindings(bool val)
        {
            for (int i = 0; i < exhaustBindings.Length; i++)
            {
                exhaustBindings[i].ToggleDisplayListGameObjects(val);
            }
        }

        private void ToggleTiresBindings(bool val)
        {
            for (int i = 0; i < tiresBindings.Length; i++)
            {
                tiresBindings[i].ToggleDisplayListGameObjects(val);
            }
        }

        private void ToggleEngineBindings(bool val)
        {
            for (int i = 0; i < engineBindings.Length; i++)
            {
                engineBindings[i].ToggleDisplayListGameObjects(val);
            }
        }

        private void ToggleChassisBindings(bool val)
        {
            for (int i = 0; i < chassisBindings.Length; i++)
            {
                chassisBindings[i].ToggleDisplayListGameObjects(val);
            }
        }
    }
}
