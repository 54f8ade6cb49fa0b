/*
 * Shows and hides a pre-event panel on the map, and keeps a camera-follow controller aimed at the
 * event point while the panel is up. The view listens on the event aggregator. A property-change
 * notice for ShowMultipleOptions from the named type opens the panel through RaceEventChanged and
 * ShowPanel, but only when the serialized pre-event model allows it and the level was loaded from
 * the map or from daily map nodes. A dismiss event closes the panel. Showing and hiding both write
 * the showing flag into the shared event view model, and Update reads that flag every frame to
 * move the camera target.
 */
using QuaraVio.Core;
using UnityEngine;
using System;
using QuaraVio.Core.Map;
using QuaraVio.Core.EventAggregator;
using QuaraVio.Core.NotifyPropertyChanged;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.ObmeZaWT;

namespace QuaraVio.NitroChimpWT.UI
{
    public class PreEventView : BaseView
    {
        [SerializeField]
        private PreEventPanelFollowCameraController cameraFollow;

        MapLevelInfo levelInfo;
        /// <summary>
        /// Resolved from the container on the first read that finds a registration, then cached. It
        /// returns null until a registration exists.
        /// </summary>
        public MapLevelInfo LevelInfo
        {
            get
            {
                if (this.levelInfo == null && Quavarel.CanResolve<MapLevelInfo>())
                {
                    this.levelInfo = Quavarel.Resolve<MapLevelInfo>();
                }

                return this.levelInfo;
            }
        }

        Action<bool> confirmAction;

        bool isShowing = false;

        [SerializeField]
        private UIPanel panel;

        [SerializeField]
        private UIPanelManager panelManager;

        EventViewModel viewModel = null;
        /// <summary>
        /// Re-resolves whenever the cached model is missing or disposed, so a model that was torn
        /// down and registered again is picked up. A disposed result is dropped and null is
        /// returned instead of the stale object.
        /// </summary>
        public EventViewModel ViewModel
        {
            get {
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

        [SerializeField]
        private PreEventViewModel preEventViewModel;

        protected override void Awake()
        {
            this.EventAggregator.GetEvent<PropertyChangedEvent>().Subscribe(TargetPropertyChanged);
            this.EventAggregator.GetEvent<Core.Map.Events.DismissPreEventPanelsEVents>().Subscribe(OnDismissPanel);
            base.Awake();
        }

        protected override void OnDestroy()
        {
            // The dismiss handler is always unsubscribed. The property-change handler and the
            // stored callback are cleared only when the view is not already disposed.
            this.EventAggregator.GetEvent<Core.Map.Events.DismissPreEventPanelsEVents>().Unsubscribe(OnDismissPanel);
            if (!IsDisposed)
            {
                this.confirmAction = null;
                this.EventAggregator.GetEvent<PropertyChangedEvent>().Unsubscribe(TargetPropertyChanged);
            }
            base.OnDestroy();
        }

        /// <summary>
        /// Besides hiding the panel, this calls Unpause on the pre-event model's gesture controller
        /// when that model is assigned.
        /// </summary>
        void OnDismissPanel ()
        {
            HidePanel();
            if (preEventViewModel != null)
            {
                this.preEventViewModel.FingerGestureController.Unpause();
            }

        }

        /// <summary>
        /// Only notifications whose type name and property name match these exactly reach the show
        /// path. string.Compare here is case-sensitive.
        /// </summary>
        [SerializeField]
        string targetTypeName = "PreEventViewModel";
        string targetPropertyName = "ShowMultipleOptions";

        protected void TargetPropertyChanged(PropertyChangedEventArgs e)
        {
            if (e != null)
            {
                if (!string.IsNullOrEmpty(e.TypeName) && string.Compare(e.TypeName, targetTypeName) == 0)
                {
                    if (!string.IsNullOrEmpty(e.PropertyName) && string.Compare(e.PropertyName, targetPropertyName) == 0)
                    {
                        // CanShowPanel works as a one-shot gate. HidePanel sets it back to false,
                        // so a later notification reopens the panel only after something sets it
                        // true again.
                        if (preEventViewModel != null && preEventViewModel.CanShowPanel)
                        {
                            if (LevelInfo != null && (LevelInfo.LoadMapFromSceneType == MapLevelInfo.LoadMapFrom.DailyMapNodes || LevelInfo.LoadMapFromSceneType == MapLevelInfo.LoadMapFrom.Map))
                            {
                                RaceEventChanged();
                            }
                        }

                        if (ViewModel != null && ViewModel.CurrentAvatarMapPoint != ViewModel.CurrentTouchPoint && LevelInfo != null && LevelInfo.LoadMapFromSceneType != MapLevelInfo.LoadMapFrom.DailyMapNodes)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With no panel manager assigned this does nothing, and the showing flag and CanShowPanel
        /// are left as they were.
        /// </summary>
        void HidePanel()
        {
            if (panelManager != null)
            {
                panelManager.Dismiss();
                this.isShowing = false;
                if (ViewModel != null)
                {
                    this.ViewModel.IsShowingPreEvent = isShowing;
                }

                if (preEventViewModel != null)
                {
                    this.preEventViewModel.CanShowPanel = false;
                }
            }
        }

        void RaceEventChanged()
        {
            if (this.ViewModel != null)
            {
                // The event view model's EventPanelConfirmation is passed in as the callback that
                // ShowPanel stores.
                ShowPanel(new Action<bool>(ViewModel.EventPanelConfirmation));
            }
        }

        void ShowPanel(Action<bool> confirmAction)
        {
            if (this.cameraFollow != null && this.preEventViewModel != null)
            {

                // The first camera target is the parent transform's position. While the panel
                // shows, Update replaces it every frame with the owner point's transform position.
                cameraFollow.EventPointPosition = this.gameObject.transform.parent.position;

                // IsPlayerPoint tells the camera follower whether the event's owner point is the
                // point where the avatar currently is.
                if (this.preEventViewModel.OwnerPoint == this.preEventViewModel.CurrentAvatarPoint)
                {
                    cameraFollow.IsPlayerPoint = true;
                }
                else
                {
                    cameraFollow.IsPlayerPoint = false;
                }
                cameraFollow.UpdateObjectPosition();
            }

            if (panelManager != null)
            {

                panelManager.BringIn(panel);
                BindInactiveObjects();
                isShowing = true; 
                if (ViewModel != null)
                {
                    this.ViewModel.IsShowingPreEvent = isShowing;
                }
                this.confirmAction = confirmAction;
            }
        }

        /// <summary>
        /// Runs each frame while the shared view model reports the pre-event panel as showing, so
        /// the camera target follows the owner point. It stops once HidePanel clears that flag.
        /// </summary>
        void Update ()
        {
            if (ViewModel != null && ViewModel.IsShowingPreEvent)
            {
                if (this.cameraFollow != null && this.preEventViewModel != null && preEventViewModel.OwnerPoint != null)
                {
                    cameraFollow.EventPointPosition = this.preEventViewModel.OwnerPoint.MyTransform.position;
                    cameraFollow.UpdateObjectPosition();
                }
            }

        }
    }
}
