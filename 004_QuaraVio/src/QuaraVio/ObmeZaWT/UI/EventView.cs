/*
 * Shows and hides the event detail panel in response to a broadcast property change. Awake
 * subscribes to PropertyChangedEvent and hides everything. TargetPropertyChanged filters for one
 * configured type and property name, and OnShowDetail reads the resolved EventViewModel to choose
 * between ShowPanel and HidePanel. Showing brings in the panel and side buttons, activates the
 * background, then pauses and resets the view model and marks it as showing. Hiding dismisses the
 * same pieces plus the faceBookPanel object and can unpause the view model. Quavarel lookups are
 * cached, and the view model is looked up again once it reports itself disposed.
 */
using QuaraVio.Core;
using QuaraVio.Core.NotifyPropertyChanged;
using QuaraVio.ObmeZaWT;
using QuaraVio.NitroChimpWT.Cameras;
using QuaraVio.ObmeZaWTCore;
using System;
using UnityEngine;
using QuaraVio.ObmeZaWTCore.Controllers;
using QuaraVio.Core.Map;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWT.UI;
using QuaraVio.NitroChimpWTCore;

namespace QuaraVio.ObmeZaWT.UI
{
    public class EventView : BaseView
    {

         /// <summary>
         /// Optional; ShowPanel and HidePanel call ShowUI and HideUI on it and skip it when null.
         /// </summary>
         public EventSelectIntegration eventSelectIntegration;

        public GameObject characterCamera;

        [SerializeField]
        public UIPanel panel;

        public UIPanel eventButtonL;

        public UIPanel eventButtonR;

        [SerializeField]
        private GameObject background;

        [SerializeField]
        private GameObject faceBookPanel;

        /// <summary>
        /// When true, ShowPanel and HidePanel both refresh characterCamera from the map avatar
        /// controller before touching any UI.
        /// </summary>
        [SerializeField]
        private bool overrideCharacterCamera = true;

        /// <summary>
        /// Compared ordinally with the event's TypeName, so case and spelling must match exactly.
        /// </summary>
        [SerializeField]
        private string targetTypeName = "EventViewModel";

        /// <summary>
        /// Compared ordinally with the event's PropertyName; together with targetTypeName it
        /// selects which change notifications reach OnShowDetail.
        /// </summary>
        [SerializeField]
        private string targetPropertyName = "ShowDetail";

        //Callback to the FSM when needed.
        private System.Action<bool> confirmAction;

        /// <summary>
        /// Set true by ShowPanel and false by HidePanel; IsShowing() only reports this flag.
        /// </summary>
        private bool isShowing;

        private EventViewModel viewModel;

        private FingerGestureController fingerGestureController;

        private MapLevelInfo levelInfo;

        private CameraCharacterMapUI characterCameraController;

        public MapLevelInfo LevelInfo
        {
            get
            {
                if (levelInfo == null && Quavarel.CanResolve<MapLevelInfo>())
                {
                    levelInfo = Quavarel.Resolve<MapLevelInfo>();
                }

                return levelInfo;
            }
        }

        /// <summary>
        /// Looked up again when the cached model is null or disposed, and a freshly resolved model
        /// that is already disposed is dropped, so callers get either a live model or null.
        /// </summary>
        public EventViewModel ViewModel
        {
            get
            {
                if (viewModel == null || (viewModel != null && viewModel.IsDisposed))
                {
                    if (Quavarel.CanResolve<EventViewModel>())
                    {
                        viewModel = Quavarel.Resolve<EventViewModel>();

                        if (viewModel != null && viewModel.IsDisposed)
                        {
                            viewModel = null;
                        }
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
        /// Availability is checked with CanResolve, but the instance is fetched through
        /// GetSingleton and then cached.
        /// </summary>
        public CameraCharacterMapUI CharacterCamera
        {
            get
            {
                if (characterCameraController == null && Quavarel.CanResolve<CameraCharacterMapUI>())
                {
                    characterCameraController = Quavarel.GetSingleton<CameraCharacterMapUI>();
                }

                return characterCameraController;
            }
        }

        public FingerGestureController FingerGestureController
        {
            get
            {

                if (fingerGestureController == null && Quavarel.CanResolve<FingerGestureController>())
                {
                    fingerGestureController = Quavarel.Resolve<FingerGestureController>();
                }

                return fingerGestureController;

            }
        }

        protected override void Awake()
        {
            // The subscription stays until OnDestroy removes it, so every PropertyChangedEvent
            // published in between passes through TargetPropertyChanged.
            Quavarel.EventAggregator.GetEvent<PropertyChangedEvent>().Subscribe(TargetPropertyChanged);

            base.Awake();

            // Starts the view hidden; the parameterless overload also unpauses the view model if
            // one can be resolved at this point.
            HidePanel();
        }

        private void ShowPanel(System.Action<bool> confirmAction)
        {
           
            if (overrideCharacterCamera)
            {
                OverrideCharacterCamera();
            }            

            if (eventSelectIntegration != null)
            {
                eventSelectIntegration.ShowUI();
            }

            if (panel)
            {
                panel.BringIn();
            }
            ShowButtons();

            if (background != null)
            {
                background.SetActive(true);
            }
            // Inactive objects are bound after the panel and background have been activated.
            BindInactiveObjects();
            isShowing = true;
            this.confirmAction = confirmAction;
			// The model is paused and reset only after the UI is in place; if no live model
			// resolves, the panel still shows without this step.
			if (ViewModel != null) {
				ViewModel.Pause ();
				ViewModel.ResetEvent ();
				ViewModel.IsShowing = true;
			}
        }

        public void HidePanel()
        {
            HidePanel(true);
        }

        /// <summary>
        /// Passing false leaves the view model paused, for a hide that must not resume it; every
        /// other step runs either way.
        /// </summary>
        public void HidePanel(bool unpauseCamera)
        {
            if (overrideCharacterCamera)
            {
                OverrideCharacterCamera();
            }
            
            if (eventSelectIntegration != null)
            {
                eventSelectIntegration.HideUI();
            }

            if (panel)
            {
                panel.Dismiss();
            }
            DismissButtons();

            isShowing = false;
            if (background != null)
            {
                background.SetActive(false);
            }
            if (faceBookPanel != null)
            {
                faceBookPanel.SetActive(false);
            }
            if (ViewModel != null)
            {
                if (unpauseCamera)
                {
                    ViewModel.Unpause();

                }
            }

        }



        private void ShowButtons()
        {
            if (eventButtonL)
            {
                eventButtonL.BringIn();
            }
            if (eventButtonR)
            {
                eventButtonR.BringIn();
            }
        }

        private void DismissButtons()
        {
            if (eventButtonL)
            {
                eventButtonL.Dismiss();
            }
            if (eventButtonR)
            {
                eventButtonR.Dismiss();
            }
        }

        protected void TargetPropertyChanged(PropertyChangedEventArgs e)
        {
            // Both names must be non-empty and match exactly; a null event or any other type or
            // property is ignored.
            if (e != null && !string.IsNullOrEmpty(e.TypeName) &&
                 string.Compare(e.TypeName, targetTypeName, StringComparison.Ordinal) == 0 &&
                 !string.IsNullOrEmpty(e.PropertyName) &&
                 string.Compare(e.PropertyName, targetPropertyName, StringComparison.Ordinal) == 0)
            {
                OnShowDetail();
            }
        }

        private void OnShowDetail()
        {
            if (ViewModel != null)
            {
                // Showing needs both a RaceEvent and ShowDetail set; otherwise the panel is hidden
                // only while this object is active in the hierarchy, so an inactive view does no
                // hide work.
                if (ViewModel.RaceEvent != null && ViewModel.ShowDetail)
                {
                    ShowPanel(ViewModel.EventPanelConfirmation);
                }
                else if (gameObject.activeInHierarchy)
                {
                    HidePanel();
                }
            }
        }

        private void RaceEventChanged()
        {
            if (ViewModel != null)
            {
                if (ViewModel.RaceEvent != null)
                {
                    ShowPanel(ViewModel.EventPanelConfirmation);
                }
                else if (gameObject.activeInHierarchy)
                {
                    HidePanel();
                }
            }
        }

        public bool IsShowing()
        {
            return isShowing;
        }

        protected override void OnDestroy()
        {
            // Clears the stored callback and unsubscribes only if not already disposed, which
            // keeps the unsubscribe from running twice.
            if (!IsDisposed)
            {
                confirmAction = null;
                Quavarel.EventAggregator.GetEvent<PropertyChangedEvent>().Unsubscribe(TargetPropertyChanged);
            }
            base.OnDestroy();
        }

        protected void OverrideCharacterCamera()
        {
            // Each link of the camera chain is null-checked; if any is missing, characterCamera
            // keeps whatever value it already had.
            if (FingerGestureController != null && FingerGestureController.CameraMapPan != null &&
                FingerGestureController.CameraMapPan.MapAvatarcontroller != null &&
                FingerGestureController.CameraMapPan.MapAvatarcontroller.OverlayCharacterCameraObject != null)
            {
                if (characterCamera != FingerGestureController.CameraMapPan.MapAvatarcontroller.OverlayCharacterCameraObject)
                {
                    characterCamera = FingerGestureController.CameraMapPan.MapAvatarcontroller.OverlayCharacterCameraObject;
                }
            }
        }
    }
}
