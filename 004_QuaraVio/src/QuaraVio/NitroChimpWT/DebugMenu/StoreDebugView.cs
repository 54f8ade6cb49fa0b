/*
 * Shows or hides a debug menu panel from the StoreViewModel's ShowingDebugMenu flag. Awake
 * subscribes to SceneLoadedEvent and PropertyChangedEvent. An event whose type name equals
 * targetTypeName and whose property name is ShowingDebugMenu reads the flag and brings menuPanel
 * in or dismisses it. Scene loads set IsStoreLoaded from whether a StoreRoot-tagged object exists.
 * The view model and username view are resolved lazily from the Quavarel container.
 */
using QuaraVio.Core.Binding;
using QuaraVio.Core.NotifyPropertyChanged;
using QuaraVio.NitroChimpWT.UI;
using QuaraVio.NitroChimpWT.UI.Store.ViewModels;
using QuaraVio.NitroChimpWTCore;
using UnityEngine;
using System;
using QuaraVio.Core;

namespace QuaraVio.NitroChimpWT.DebugMenu
{
    public class StoreDebugView : QuaraVio.Core.BaseBehaviour
    {
        #region Fields

        private bool isStoreLoaded = false;

        [SerializeField]
        private UIPanel menuPanel;

        private UsernameView usernameView;
        private StoreViewModel viewModel;

        /// <summary>
        /// Not serialized, so it can't be changed in the inspector; it must equal the property name
        /// the view model publishes.
        /// </summary>
        private string targetPropertyName = "ShowingDebugMenu";

        [SerializeField]
        private string targetTypeName = "StoreViewModel";

        #endregion Fields

        #region Properties

        public bool IsStoreLoaded
        {
            get
            {
                return this.isStoreLoaded;
            }

            set
            {
                this.isStoreLoaded = value;
                this.OnPropertyChanged("IsStoreLoaded");
            }
        }

        public UsernameView UsernameView
        {
            get
            {
                // Stays null until the container can resolve a UsernameView; every get retries
                // until one is cached.
                if (this.usernameView == null && Quavarel.CanResolve<UsernameView>())
                {
                    usernameView = Quavarel.Resolve<UsernameView>();
                }

                return usernameView;
            }
        }

        public StoreViewModel ViewModel
        {
            get
            {
                // Re-resolves when nothing is cached or the cached instance was disposed. A
                // disposed instance returned by the container is dropped, so callers get null
                // rather than a disposed view model.
                if (viewModel == null || (viewModel != null && viewModel.IsDisposed))
                {
                    if (Quavarel.CanResolve<StoreViewModel>())
                    {
                        viewModel = Quavarel.Resolve<StoreViewModel>();

                        if (viewModel != null && viewModel.IsDisposed)
                        {
                            viewModel = null;
                        }
                    }
                    else
                    {
                        // Drops a stale disposed instance when the container no longer provides
                        // one.
                        viewModel = null;
                    }
                }

                return viewModel;
            }
        }

        #endregion Properties

        #region Methods

        protected override void Awake()
        {
            base.Awake();

            Quavarel.EventAggregator.GetEvent<SceneLoadedEvent>().Subscribe(OnSceneLoaded);
            Quavarel.EventAggregator.GetEvent<PropertyChangedEvent>().Subscribe(TargetPropertyChanged);
            this.NotifyPropertyChanged();
        }

        /// <summary>
        /// Dismisses the debug menu panel
        /// </summary>
        protected void DisableMenu()
        {
            // No-op while menuPanel is unassigned; the same holds for EnableMenu.
            if (menuPanel != null)
            {
                menuPanel.Dismiss();
            }
        }

        /// <summary>
        /// Brings the debug menu panel into view
        /// </summary>
        protected void EnableMenu()
        {
            if (menuPanel != null)
            {
                menuPanel.BringIn();
            }
        }

        protected override void OnDestroy()
        {
            if (!IsDisposed)
            {
                Quavarel.EventAggregator.GetEvent<SceneLoadedEvent>().Unsubscribe(OnSceneLoaded);
                Quavarel.EventAggregator.GetEvent<PropertyChangedEvent>().Unsubscribe(TargetPropertyChanged);
            }

            base.OnDestroy();
        }

        protected void TargetPropertyChanged(PropertyChangedEventArgs e)
        {
            if (e != null && !string.IsNullOrEmpty(e.TypeName))
            {
                if (string.Compare(e.TypeName, targetTypeName) == 0)
                {
                    // Both names must match exactly and case-sensitively. For example,
                    // ("StoreViewModel", "ShowingDebugMenu") toggles the panel, while
                    // ("StoreViewModel", "Coins") is ignored.
                    if (!string.IsNullOrEmpty(e.PropertyName) && string.Compare(e.PropertyName, targetPropertyName) == 0)
                    {
                        // If the view model can't be resolved, the event is ignored and the panel
                        // keeps its state.
                        if (ViewModel != null)
                        {
                            if (ViewModel.ShowingDebugMenu)
                            {
                                EnableMenu();
                            }
                            else
                            {
                                DisableMenu();
                            }
                        }
                    }
                }
            }
        }

        private void OnSceneLoaded(int sceneNumber)
        {
            GameObject storeRoot = GameObject.FindGameObjectWithTag("StoreRoot");
            // Only records the state; unlike the other debug views, this object's activation is
            // not changed.
            this.IsStoreLoaded = storeRoot != null;
        }

        private void ShowUsername()
        {
            // Requires a resolvable UsernameView; a null property value makes this call throw
            // NullReferenceException.
            UsernameView.ShowPanel();
        }

        #endregion Methods
    }
}
