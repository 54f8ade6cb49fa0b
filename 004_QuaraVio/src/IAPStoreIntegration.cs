/*
 * Connects the in-app purchase store screen to a PlayMaker FSM and to the store view model. Start
 * sets up the three list toggles and the restore button according to the static showBundleItems
 * switch, and caches two FSM variables. It also subscribes to race start and restart events and to
 * the Android soft key state, and picks the first IAP filter. Choosing a toggle goes through
 * LoadIAPStore, which reloads the in-app purchase items and sends "Refresh" to the FSM. Purchase
 * callbacks write the last purchased resource into FSM variables or forward events. The component
 * is enabled, so that Update checks for Escape, only while the soft key state is IAP.
 */
using System.Collections;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWT.UI.Store.ViewModels;
using QuaraVio.NitroChimpWTCore;
using QuaraVio.NitroChimpWTCore.Events;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.UI;


public class IAPStoreIntegration : MonoBehaviour
{
    public PlayMakerFSM IAPStoreFSM;
    /// <summary>
    /// Assigned in Start. IAPPurchaseComplete writes through this variable, so a purchase callback
    /// must not arrive before Start.
    /// </summary>
    FsmInt lastIAPCurrencyQuantityVariable;
    string lastIAPCurrencyQuantityVariableName = "LastIAPQuantity";
    FsmString lastIAPCurrencyTypeVariable;
    string lastIAPCurrencyTypeVariableName = "LastIAPCurrencyID";

    private FingerGestureController gesturesController;
    /// <summary>
    /// Caches the first singleton it obtains. While nothing is cached, it tries again on each
    /// access.
    /// </summary>
    private FingerGestureController GesturesController
    {
        get
        {
            if (gesturesController == null && Quavarel.CanResolve<FingerGestureController>())
            {
                gesturesController = Quavarel.GetSingleton<FingerGestureController>();
            }
            return gesturesController;
        }
    }

    private QuaraVio.NitroChimpWT.UI.Store.ViewModels.StoreViewModel storeViewModel;
    /// <summary>
    /// Resolves only while nothing is cached, and drops an instance that is already disposed so the
    /// next access tries again. A cached instance is not checked for disposal later.
    /// </summary>
    public QuaraVio.NitroChimpWT.UI.Store.ViewModels.StoreViewModel StoreViewModel
    {
        get
        {
            if (storeViewModel == null)
            {
                if (Quavarel.CanResolve<QuaraVio.NitroChimpWT.UI.Store.ViewModels.StoreViewModel>())
                {
                    storeViewModel = Quavarel.Resolve<QuaraVio.NitroChimpWT.UI.Store.ViewModels.StoreViewModel>();

                    if (storeViewModel != null && storeViewModel.IsDisposed == true)
                    {
                        storeViewModel = null;
                    }
                }
            }
            return storeViewModel;
        }
    }

    private void Start()
    {
        if (restoreButton != null)
        {
            // The button is always activated, but its component is enabled only when bundle items
            // are shown.
            restoreButton.enabled = QuaraVio.NitroChimpWT.UI.Store.ViewModels.StoreViewModel.showBundleItems;
            restoreButton.gameObject.SetActive(true);
        }

        if (fullListButton != null)
        {
            if (QuaraVio.NitroChimpWT.UI.Store.ViewModels.StoreViewModel.showBundleItems == true)
            {
                fullListButton.onValueChanged.AddListener(ShowFullIAPList);
            }
            else
            {
                // Without bundle items, the full and bundle toggles are switched off and locked,
                // and the currency toggle is switched on and locked. Only the currency list is
                // reachable, and no listeners are added.
                ToggleButton(fullListButton, false, false);
            }
        }

        if (bundleListButton != null)
        {
            if (QuaraVio.NitroChimpWT.UI.Store.ViewModels.StoreViewModel.showBundleItems == true)
            {
                bundleListButton.onValueChanged.AddListener(ShowBundleIAPList);
            }
            else
            {

                ToggleButton(bundleListButton, false, false);
            }
        }

        if (currencyListButton != null)
        {
            if (QuaraVio.NitroChimpWT.UI.Store.ViewModels.StoreViewModel.showBundleItems == true)
            {
                currencyListButton.onValueChanged.AddListener(ShowCurrencyIAPList);
            }
            else
            {
                ToggleButton(currencyListButton, true, false);
            }
        }

        lastIAPCurrencyQuantityVariable = IAPStoreFSM.FsmVariables.GetFsmInt(lastIAPCurrencyQuantityVariableName);
        lastIAPCurrencyTypeVariable = IAPStoreFSM.FsmVariables.GetFsmString(lastIAPCurrencyTypeVariableName);

        QuaraVio.Core.EventAgregatorExtensions.GetEvent<RaceStartEvent>(Quavarel.EventAggregator).Subscribe(OnRaceStart);
        QuaraVio.Core.EventAgregatorExtensions.GetEvent<RaceRestartEvent>(Quavarel.EventAggregator).Subscribe(OnRaceRestart);

        // Starts disabled so that Update does not poll Escape until the soft key state changes to
        // IAP.
        this.enabled = false;
        AndroidSoftkeyController.onStateChange += OnBackStateChange;

        if (StoreViewModel != null)
        {
            // The first filter matches the toggle that stays available: Bundle when bundles are
            // shown, Currency otherwise.
            StoreViewModel.IAPFilter = QuaraVio.NitroChimpWT.UI.Store.ViewModels.StoreViewModel.showBundleItems ? IAPFilter.Bundle : IAPFilter.Currency;
        }
    }

    /// <summary>
    /// Removes the same handlers added in Start. The static soft key event would otherwise still
    /// hold this destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        QuaraVio.Core.EventAgregatorExtensions.GetEvent<RaceStartEvent>(Quavarel.EventAggregator).Unsubscribe(OnRaceStart);
        QuaraVio.Core.EventAgregatorExtensions.GetEvent<RaceRestartEvent>(Quavarel.EventAggregator).Unsubscribe(OnRaceRestart);

        storeViewModel = null;
        AndroidSoftkeyController.onStateChange -= OnBackStateChange;
    }

    /// <summary>
    /// Toggle listeners fire when a toggle turns on and when it turns off. Only turning on loads a
    /// list.
    /// </summary>
    private void ShowFullIAPList(bool val)
    {
        if (val == true)
        {
            LoadIAPStore(IAPFilter.Full);
        }
    }

    private void ShowBundleIAPList(bool val)
    {
        if (val == true)
        {
            LoadIAPStore(IAPFilter.Bundle);
        }
    }

    private void ShowCurrencyIAPList(bool val)
    {
        if (val == true)
        {
            LoadIAPStore(IAPFilter.Currency);
        }
    }

    private void ToggleButton(Toggle button, bool isOn, bool interactable)
    {
        if (button != null)
        {
            button.isOn = isOn;
            button.interactable = interactable;
        }
    }

    private IAPFilter lastLoadedFilter;
    /// <summary>
    /// Reloads only when the filter changes, so choosing the current list again does nothing.
    /// Nothing happens without a view model and an FSM.
    /// </summary>
    private void LoadIAPStore(IAPFilter iapFilter)
    {
        if (lastLoadedFilter != iapFilter && StoreViewModel != null && IAPStoreFSM != null)
        {
            lastLoadedFilter = iapFilter;
            StoreViewModel.IAPFilter = iapFilter;
            RefreshStoreList();
        }
    }

    void OnRaceStart()
    {
        this.gameObject.SetActive(false);
    }

    void OnRaceRestart()
    {
        this.gameObject.SetActive(true);
    }

    void RefreshStoreList()
    {
        // Clears the items first so that the in-app purchase items are not added to the old list.
        // "Refresh" then tells the FSM to rebuild its display.
        StoreViewModel.StoreItems.Clear();
        StoreViewModel.LoadStoreItemsFilteredByCategory(StoreCategory.InAppPurchase);
        IAPStoreFSM.SendEvent("Refresh");
    }

    private IEnumerator RefreshListCR()
    {
        // Waits 0.3 seconds after the restore callback, then reloads the list and sends
        // "FinishedRestore", pairing with the "StartedRestore" sent before the request.
        yield return new WaitForSeconds(0.3f);
        RefreshStoreList();

        if (IAPStoreFSM != null)
        {
            IAPStoreFSM.SendEvent("FinishedRestore");
        }
    }

    [SerializeField]
    private Button restoreButton;

    public void RestorePurchases()
    {
        if (StoreViewModel != null)
        {
            if (IAPStoreFSM != null)
            {
                IAPStoreFSM.SendEvent("StartedRestore");
            }

            // The restore callback starts the coroutine on this component, so the list refresh
            // runs after the view model reports that the restore has finished.
            StoreViewModel.RestorePurchasesRequest(() =>
            {
                StartCoroutine(RefreshListCR());
            });
        }
    }

    /// <summary>
    /// true resumes map gestures. false pauses them and sets the soft key state to IAP, which
    /// enables this component through OnBackStateChange.
    /// </summary>
    public void ToogleMapGestures(bool state)
    {
        if (GesturesController != null)
        {
            if (state == true)
            {
                GesturesController.Unpause();
            }
            else
            {
                GesturesController.Pause(true);
            }
        }

        if (state == false)
        {
            AndroidSoftkeyController.State = AndroidSoftkeyController.UIState.IAP;
        }
    }

    [SerializeField]
    private Toggle fullListButton;
    [SerializeField]
    private Toggle bundleListButton;
    [SerializeField]
    private Toggle currencyListButton;

    /// <summary>
    /// Stores the resource id and the quantity cast to int (99.9 becomes 99) in the FSM variables.
    /// No FSM event is sent here.
    /// </summary>
    public void IAPPurchaseComplete(VirtualStoreItem virtualStoreItem)
    {
        Debug.Log("******************IAPPurchaseComplete on IAPStoreIntegration");
        if (virtualStoreItem != null && virtualStoreItem.ContainedResource != null)
        {
            lastIAPCurrencyTypeVariable.Value = virtualStoreItem.ContainedResource.ResourceId;
            lastIAPCurrencyQuantityVariable.Value = (int)virtualStoreItem.ContainedResource.Quantity;
        }
        else
        {
            Debug.Log("****************** virtualStoreItem was null");
        }
    }

    public void ItemPurchaseFail()
    {
        Debug.Log("******************ItemPurchaseFail on IAPStoreIntegration");
        IAPStoreFSM.SendEvent("IAPPurchaseFail");
    }

    public void IAPPurchaseRequestStarted()
    {
        Debug.Log("******************IAPPurchaseRequestStarted");
        IAPStoreFSM.SendEvent("IAPPurchaseRequestStarted");
    }

    /// <summary>
    /// Logs the text together with the FSM's active state name. Empty or null text is logged as
    /// invalid instead.
    /// </summary>
    public void LogState(string text)
    {
        if (!string.IsNullOrEmpty(text))
        {
            Debug.Log(string.Format("Message in state [{0}]: [{1}]", IAPStoreFSM.Fsm.ActiveState.Name, text));
        }
        else
        {
            Debug.Log(string.Format("Invalid text in state: {0}", IAPStoreFSM.Fsm.ActiveState.Name));
        }
    }

    public void PrintCurrentState()
    {
        if (IAPStoreFSM != null)
        {
            Debug.Log(string.Format("Current state: [{0}]", IAPStoreFSM.ActiveStateName));
        }
    }

    /// <summary>
    /// Enables this component, and so its Escape polling, only for the IAP state. Every other state
    /// disables it.
    /// </summary>
    private void OnBackStateChange (AndroidSoftkeyController.UIState state) 
    {
        this.enabled = (state == AndroidSoftkeyController.UIState.IAP);
    }

    /// <summary>
    /// Escape sends "Dismiss" only while the FSM component is active and enabled.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && IAPStoreFSM != null && IAPStoreFSM.isActiveAndEnabled == true)
        {
            IAPStoreFSM.SendEvent("Dismiss");
        }
    }
}
