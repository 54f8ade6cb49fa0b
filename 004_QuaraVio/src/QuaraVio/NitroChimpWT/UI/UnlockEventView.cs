/*
 * Drives the panel that lets a player unlock a locked map point. A touch on a map point, delivered
 * by TouchPointEvent, starts a coroutine that records the point. If the point is adjacent and its
 * zone is reachable, the coroutine shows the panel when the point is locked next to an unlocked
 * point, and hides it otherwise. The Coins button takes hard currency from the player profile,
 * saves the profile, unlocks the point through the map controller, and publishes purchase and
 * sequence-complete events two seconds apart. Too few coins raises a dialog that can open the
 * store. Services are resolved lazily from the Quavarel container.
 */
using System.Collections;


using RestSharp;

using QuaraVio.NitroChimpWT.Map;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.Core;
using QuaraVio.Core.Map.Events;
using UnityEngine;
using QuaraVio.Core.Map;
using System;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.Core.EventAggregator;
using QuaraVio.Contracts.UI;
using QuaraVio.NitroChimpWT.UI.Store.ViewModels;
using QuaraVio.Core.NotifyPropertyChanged;

namespace QuaraVio.NitroChimpWT.UI
{
    [ExecuteInEditMode]
    public class UnlockEventView : BaseView
    {
        [SerializeField]
        private UIPanelManager panelManager;

        [SerializeField]
        private UnlockFrameIntegration unlockIntegration;

        [SerializeField]
        private UIPanel panel;

        NitroMapController mapController;

        NitroMapPoint selectedMapPoint;
        /// <summary>
        /// Set only by OpenUnlockPanel from the last touched point. It is null until a touch
        /// arrives, or when the touched point is not a NitroMapPoint.
        /// </summary>
        public NitroMapPoint SelectedMapPoint
        {
            get {
                return this.selectedMapPoint; 
            }
        }

        bool isShowing = false;

        [SerializeField]
        private GameObject blockedBytrophyGroup;

        [SerializeField]
        private GameObject blockedByEventGroup;

        Action<bool> confirmAction;

        bool useCupsToUnlock;

        EventViewModel viewModel = null;
        /// <summary>
        /// Re-resolves whenever the cached model is missing or disposed. A freshly resolved model
        /// that is already disposed is discarded, and null is returned.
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

        ProfileManager profileManager;

        /// <summary>
        /// Cached once resolved. While nothing is registered it stays null, and each read tries
        /// again.
        /// </summary>
        public ProfileManager ProfileManager
        {
            get
            {
                if (this.profileManager == null)
                {

                    if (Quavarel.CanResolve<ProfileManager>())
                    {
                        this.profileManager = Quavarel.Resolve<ProfileManager>();
                    }
                    else
                    {
                        this.profileManager = null;
                    }
                }

                return this.profileManager;
            }
        }  

        IDialogBox dialogBox;
        public IDialogBox DialogBox
        {
            get {
                if (this.dialogBox == null && Quavarel.CanResolve<IDialogBox>())
                {
                    this.dialogBox = Quavarel.Resolve<IDialogBox>();
                }

                return this.dialogBox;
            }
        }

        /// <summary>
        /// Unlike the other accessors, this one resolves again on every read whenever a
        /// MapController is registered. The as-cast gives null if the registered controller is not
        /// a NitroMapController. If nothing is registered, the last value is returned.
        /// </summary>
        public NitroMapController MapController
        {
            get {
                if (Quavarel.CanResolve<MapController>())
                {
                    this.mapController = Quavarel.Resolve<MapController>() as NitroMapController;
                }

                return this.mapController;
            }
        }

        StoreViewModel storeViewModel;
        /// <summary>
        /// Uses the same dispose-aware lookup as ViewModel, so a store model that was disposed is
        /// never handed out.
        /// </summary>
        public StoreViewModel StoreViewModel
        {
            get {
                if (storeViewModel == null || (storeViewModel != null && storeViewModel.IsDisposed))
                {

                    if (Quavarel.CanResolve<StoreViewModel>())
                    {
                        storeViewModel = Quavarel.Resolve<StoreViewModel>();

                        if (storeViewModel != null && storeViewModel.IsDisposed)
                        {
                            storeViewModel = null;
                        }
                    }
                    else
                    {
                        storeViewModel = null;
                    }
                }
                return storeViewModel;
            }
        }

        /// <summary>
        /// While a view model exists, each read refreshes the cached flag from the current touch
        /// point. Without a view model it returns the last cached value, which starts as false.
        /// </summary>
        public bool UseCupsToUnlock
        {
            get
            {
                if (ViewModel != null)
                {
                    this.useCupsToUnlock = (this.ViewModel.CurrentTouchPoint as NitroMapPoint).UseCupsToUnlock;
                }

                return this.useCupsToUnlock;
            }
        }

        /// <summary>
        /// The panel manager takes precedence. The confirm callback is stored only on that path;
        /// the integration path just brings in its frame.
        /// </summary>
        void ShowPanel(Action<bool> confirmAction)
        {
            if (panelManager != null)
            {
                Quavarel.Log("-->> bringin panel");
                panelManager.BringIn(panel);
                isShowing = true; 
                this.confirmAction = confirmAction;

            }
            else if (unlockIntegration != null)
            {
                unlockIntegration.BringIn();
                isShowing = true; 
            }
        }

        [SerializeField]
        string targetTypeName = "EventViewModel";
        string targetPropertyName = "UnLockEvent";

        protected void TargetPropertyChanged(PropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Waits one frame before reading the view model, so values changed earlier in the same
        /// frame are already in place.
        /// </summary>
        IEnumerator OnUnLockEvent()
        {
            yield return null;
            if (ViewModel != null)
            {
                if (ViewModel.RaceEvent == null)
                {
                    Quavarel.Log("-->> race event es null");
                }

                if (ViewModel.UnLockEvent == false)
                {
                    Quavarel.Log("-->> unlockEvent is false");
                }

                NitroMapPoint nitroPoint = this.viewModel.CurrentTouchPoint as NitroMapPoint;
                if (ViewModel.UnLockEvent)
                {

                    Quavarel.Log("-->> useCups to unlock: " + this.UseCupsToUnlock);
                    Quavarel.Log("-->> show panel");
                    // For an unlock, the trophy group is shown and the event group hidden before
                    // the panel comes in.
                    if (blockedBytrophyGroup != null)
                    {
                        blockedBytrophyGroup.SetActive(true);
                    }

                    if (blockedByEventGroup != null)
                    {
                        blockedByEventGroup.SetActive(false);
                    }

                    ShowPanel(new Action<bool>(ViewModel.EventPanelConfirmation));
                }
                else
                {
                    // HidePanel is called only while this object is active in the hierarchy.
                    if (this.gameObject.activeInHierarchy)
                    {
                        HidePanel();
                    }
                }
            }
        }

        /// <summary>
        /// Decides from the point's own state. The panel opens only when the point is Locked and an
        /// adjacent point is unlocked; any other combination hides it.
        /// </summary>
        IEnumerator OnUnLockEvent(NitroMapPoint point)
        {
            yield return null;
            if (ViewModel != null)
            {
                if (point.state != MapPointState.Complete)
                {
                    Quavarel.Log("-->> unlockEvent is false");
                }

                if ((point.AdjacentPointUnlocked == true && point.state == MapPointState.Locked) )
                {
                    Quavarel.Log("-->> useCups to unlock: " + this.UseCupsToUnlock);
                    Quavarel.Log("-->> show panel");
                    if (blockedBytrophyGroup != null)
                    {
                        blockedBytrophyGroup.SetActive(true);
                    }

                    if (blockedByEventGroup != null)
                    {
                        blockedByEventGroup.SetActive(false);
                    }

                    ShowPanel(new Action<bool>(ViewModel.EventPanelConfirmation));
                }
                else
                {
                    if (this.gameObject.activeInHierarchy)
                    {
                        HidePanel();
                    }
                }
            }
        }

        void RaceEventChanged()
        {
            if (this.ViewModel != null)
            {
                if (this.ViewModel.RaceEvent != null)
                {
                    // A selected race event opens the panel, and its absence hides the panel.
                    ShowPanel(new Action<bool>(ViewModel.EventPanelConfirmation));
                }
                else
                {
                    if (this.gameObject.activeInHierarchy)
                    {
                        HidePanel();
                    }
                }
            }
        }


        /// <summary>
        /// Both branches clear the showing flag. With neither a manager nor an integration
        /// assigned, nothing changes.
        /// </summary>
        void HidePanel()
        {
            if (panelManager != null)
            {
                panelManager.Dismiss();
                isShowing = false;
            }
            else if (unlockIntegration != null)
            {
                unlockIntegration.Dismiss();
                isShowing = false;
            }
        }

        public void SuccesPoint()
        {
            if (ViewModel != null)
            {
                this.ViewModel.SuccesPoint();
            }
        }


        public void Facebook()
        {
            // Tests the view model through its bool conversion rather than a null comparison
            // before removing the event.
            if (ViewModel)
            {
                this.ViewModel.RemoveEvent();
            }
        }

        public void Coins()
        {
            // Every link down to HardCurrency must be non-null for a purchase to be attempted.
            if(ProfileManager != null && ProfileManager.CurrentPlayerProfile != null
            && ProfileManager.CurrentPlayerProfile.Resources != null && ProfileManager.CurrentPlayerProfile.Resources.HardCurrency != null )
            {
                bool makeAllMPP = false;

                // When the MakeMapAllMapPointsPurchaseable debug option is set, the balance check
                // is skipped, and the cost is subtracted whatever the balance.
                if(SROptions.Current != null)
                {
                    makeAllMPP = SROptions.Current.MakeMapAllMapPointsPurchaseable;
                }

                // Example: with 30 coins and a point costing 50, the dialog shows
                // NOT_ENOUGH_COINS. With 60 coins the purchase goes through and leaves 10.
                if(this.ProfileManager.CurrentPlayerProfile.Resources.HardCurrency.Quantity >= SelectedMapPoint.CoinsToUnlock || makeAllMPP )
                {
                    NitroMapController controller = MapController;
                    if(controller != null)
                    {
                        // Coins are deducted and the profile is saved before the point is
                        // unlocked. If no map controller resolves, this whole step is skipped and
                        // the balance is untouched.
                        ProfileManager.CurrentPlayerProfile.Resources.HardCurrency.Quantity -=  SelectedMapPoint.CoinsToUnlock;
                        ProfileManager.SaveCurrentPlayerProfile();
                        controller.UnlockMapPoint(SelectedMapPoint);
                        StartCoroutine(SendBuyPointUnlockCR(SelectedMapPoint));
                    }
                }
                else
                {
                    // The dialog's result goes to ShowConfirmationCompleted, where a confirmation
                    // opens the store.
                    this.DialogBox.ShowDialog(string.Empty, Quavarel.Language.Get("NOT_ENOUGH_COINS", "MessageDialogs"),
                                              Quavarel.Language.Get("OK"), Quavarel.Language.Get("CANCEL", "General"), true,
                                              ShowConfirmationCompleted);
                }
            }

            // The integration frame is dismissed on every call, whether the purchase happened,
            // lacked coins, or was skipped.
            if (unlockIntegration != null)
            {
                unlockIntegration.Dismiss();
            }
        
        }

        public void CloseDialog()
        {
            HidePanel();
        }

        /// <summary>
        /// Publishes the purchase event at once and EventUnlockSequenceComplete two seconds later.
        /// WaitForSeconds counts scaled game time.
        /// </summary>
        IEnumerator SendBuyPointUnlockCR (NitroMapPoint point)
        {
            this.EventAggregator.GetEvent<MapPointPurchaseUnlockEvent>().Publish(new MapPointPurchaseUnlockEventParams()
            { Point = point });

            yield return new WaitForSeconds(2.0f);
            this.EventAggregator.GetEvent<EventUnlockSequenceComplete>().Publish();

        }

        protected override void Awake()
        {
            this.EventAggregator.GetEvent<PropertyChangedEvent>().Subscribe(TargetPropertyChanged);
            NotifyPropertyChanged();
            base.Awake();
        }

        void Start()
        {
            // Start adds the touch-point subscription that routes map touches into
            // OpenUnlockPanel.
            this.EventAggregator.GetEvent<PropertyChangedEvent>().Subscribe(TargetPropertyChanged);
            this.EventAggregator.GetEvent<Core.Map.Events.TouchPointEvent>().Subscribe(OnTouchPoint);
        }

        protected override void OnDestroy()
        {
            if (!IsDisposed)
            {
                this.confirmAction = null;
                this.EventAggregator.GetEvent<PropertyChangedEvent>().Unsubscribe(TargetPropertyChanged);
                this.EventAggregator.GetEvent<Core.Map.Events.TouchPointEvent>().Unsubscribe(OnTouchPoint);
            }
            base.OnDestroy();
        }

        void OnTouchPoint(MapPoint point)
        {
            StartCoroutine(OpenUnlockPanel(point));
        }

        /// <summary>
        /// Waits a frame, then stores the touched point. Adjacency comes from the static
        /// MapPointTouch.isAdjacent flag, not from the point itself.
        /// </summary>
        IEnumerator OpenUnlockPanel(MapPoint point)
        {
            yield return null;
            selectedMapPoint = point as NitroMapPoint;
            bool isAdjacent = MapPointTouch.isAdjacent;

            if (isAdjacent)
            {
                Quavarel.Log("-->> es adjacent");
            }
            else
            {
                Quavarel.Log("-->> no es adjacent");
            }
            Quavarel.Log("-->> selectedMapPoint.MapPointTouch.ZoneNumber " + selectedMapPoint.MapPointTouch.ZoneNumber);
            Quavarel.Log("-->> ProfileManager.CurrentPlayerProfile.LastUnlockedZone " + ProfileManager.CurrentPlayerProfile.LastUnlockedZone);

            // Both alternatives require adjacency. Zone 1 always passes; any other zone must be at
            // or below the profile's LastUnlockedZone. Example: with LastUnlockedZone 3, zones 2
            // and 3 pass and zone 4 does not.
            if (ProfileManager.CurrentPlayerProfile.LastUnlockedZone >= selectedMapPoint.MapPointTouch.ZoneNumber && isAdjacent != false ||
                selectedMapPoint.MapPointTouch.ZoneNumber == 1 && isAdjacent != false  )
            {
                StartCoroutine(OnUnLockEvent(selectedMapPoint));
            }
        }

        /// <summary>
        /// Receives the dialog result. Only a confirmation opens the in-app store through the
        /// integration, and only if one is assigned.
        /// </summary>
        void ShowConfirmationCompleted(bool confirmed)
        {
            if (confirmed && unlockIntegration != null)
            {
                unlockIntegration.LoadIAPStore();
            }
        }


    }
}
