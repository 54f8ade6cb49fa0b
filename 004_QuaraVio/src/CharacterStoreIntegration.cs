/*
 * Connects the character store's PlayMaker FSMs to the store view model and other C2gs services.
 * Category toggles send FSM events, clear the compared item and refresh the purchase button. After
 * a short delay the button is shown with a price, or hidden when the compared item is owned or
 * needs a higher level. Badges show new-item counts per category, and locked items open a dialog
 * built from unlock values set beforehand. Orientation, back-button and tutorial state are
 * mirrored into FSM variables or gate Escape handling.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;

using HutongGames.PlayMaker;
using QuaraVio.NitroChimpWT.Adapters;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.NitroChimpWT;
using QuaraVio.NitroChimpWT.UI.Store.ViewModels;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.Store.StoreEntities;
using QuaraVio.Contracts.UI;
using QuaraVio.Core;
using QuaraVio.ObmeZaWTCore.Controllers;

public class CharacterStoreIntegration : MonoBehaviour
{
    /// <summary>
    /// These name the main FSM bool variables that tutorial mode and screen orientation are written
    /// to.
    /// </summary>
    private static string tutorialModeVariableName = "TutorialMode";
    private static string isPortraitVariableName = "isPortrait";

    public PlayMakerFSM mainFSM;
    public PlayMakerFSM purchaseButtonFSM;
    public PlayMakerFSM lockedButtonFSM;


    public Toggle characterToggleBtn;
    public Toggle helmetsToggleBtn;
    public Toggle suitsToggleBtn;
    public Toggle accesoriesToggleBtn;

    private IDialogBox dialogBox;
    /// <summary>
    /// Resolved from C2gs on first use and cached; it stays null until something registers an
    /// IDialogBox.
    /// </summary>
    public IDialogBox DialogBox
    {
        get
        {
            if(dialogBox == null && C2gs.CanResolve<IDialogBox>())
            {
                dialogBox = C2gs.Resolve<IDialogBox>();
            }

            return dialogBox;
        }
    }

    public GameObject characterBadge;
    public TextMeshProUGUI characterBadgeLabel;

    public GameObject helmetBadge;
    public TextMeshProUGUI helmetBadgeLabel;

    public GameObject suitBadge;
    public TextMeshProUGUI suitBadgeLabel;

    public GameObject accesoryBadge;
    public TextMeshProUGUI accesoryBadgeLabel;

    /// <summary>
    /// These variables on the purchase button FSM are filled by RefreshPurchaseButtonCR before the
    /// button is shown.
    /// </summary>
    FsmInt currencyType;
    FsmString priceLabelText;

    /// <summary>
    /// Set by SelectedItem, and PurchaseSelectedItem needs it set first.
    /// </summary>
    StoreListItem selectedListItem;


    public static StoreCategory currentCategory;

    private StoreViewModel storeViewModel;
    /// <summary>
    /// StoreViewModel, ProfileExperienceManager, StoreNotificationManagerInstance and
    /// SpotlightCamera all use the same lazy C2gs lookup and stay null until resolvable.
    /// </summary>
    public StoreViewModel StoreViewModel
    {
        get
        {
            if(storeViewModel == null && C2gs.CanResolve<StoreViewModel>())
            {
                storeViewModel = C2gs.Resolve<StoreViewModel>();
            }


            return storeViewModel;
        }
    }

    private ProfileExperienceManager profileExperienceManager;
    public ProfileExperienceManager ProfileExperienceManager
    {
        get
        {
            if (profileExperienceManager == null && C2gs.CanResolve<ProfileExperienceManager>())
            {
                profileExperienceManager = C2gs.Resolve<ProfileExperienceManager>();
            }


            return profileExperienceManager;
        }
    }

    private StoreNotificationManager storeNotificationManager;
    public StoreNotificationManager StoreNotificationManagerInstance
    {
        get
        {
            if (storeNotificationManager == null && C2gs.CanResolve<StoreNotificationManager>())
            {
                storeNotificationManager = C2gs.Resolve<StoreNotificationManager>();
            }

            return storeNotificationManager;
        }
    }

    private StoreSpotlightCamera spotlightCamera;
    public StoreSpotlightCamera SpotlightCamera
    {
        get
        {
            if (spotlightCamera == null && C2gs.CanResolve<StoreSpotlightCamera>())
            {
                spotlightCamera = C2gs.Resolve<StoreSpotlightCamera>();
            }


            return spotlightCamera;
        }
    }

 

    /// <summary>
    /// Bound from mainFSM in Start.
    /// </summary>
    private FsmBool tutorialModeVariable;
    private FsmBool isPortraitVariable;

    void Awake()
    {
        // This is a static event, so OnDestroy removes the handler to keep it from being called on
        // a destroyed component.
        OrientationCheck.OnOrientationChange += CheckScreenOrientation;
    }

    void Start()
    {

        // onValueChanged fires both when a toggle turns on and when it turns off; each handler
        // acts only on true, so a toggle switching off does nothing.
        characterToggleBtn.onValueChanged.AddListener(ShowCharacters);
        helmetsToggleBtn.onValueChanged.AddListener(ShowHelmets);
        suitsToggleBtn.onValueChanged.AddListener(ShowSuits);
        accesoriesToggleBtn.onValueChanged.AddListener(ShowAccesories);

        // The FSM variables are bound by name, and the names must match those in the PlayMaker
        // graphs.
        currencyType = purchaseButtonFSM.FsmVariables.GetFsmInt("currencyType");
        priceLabelText = purchaseButtonFSM.FsmVariables.GetFsmString("priceText");

        tutorialModeVariable = mainFSM.FsmVariables.GetFsmBool(tutorialModeVariableName);
        isPortraitVariable = mainFSM.FsmVariables.GetFsmBool(isPortraitVariableName);



        // After Start, other code can reach this instance through C2gs until OnDestroy removes the
        // registration.
        C2gs.RegisterSingleton<CharacterStoreIntegration>(this);

        // Disabling stops Update, so Escape is polled only after OnBackStateChange enables the
        // component for a store state.
        enabled = false;

        AndroidSoftkeyController.onStateChange += OnBackStateChange;

    }

    private void CheckScreenOrientation(DeviceOrientation orientation)
    {

        // Only Portrait and the two landscape orientations change the value; PortraitUpsideDown,
        // FaceUp, FaceDown and Unknown leave it as it was.
        if(orientation == DeviceOrientation.Portrait)
            isPortraitVariable.Value = true;

        if (orientation == DeviceOrientation.LandscapeLeft || orientation == DeviceOrientation.LandscapeRight)
            isPortraitVariable.Value = false;

    }

    [ContextMenu("ShowUI")]
    public void ShowUI()
    {
        mainFSM.SendEvent("BringIn");
    }
    [ContextMenu("HideUI")]
    public void HideUI()
    {       
        mainFSM.SendEvent("Dismiss");
   }

    [ContextMenu("HideUI")]
    public void Refresh()
    {
        mainFSM.SendEvent("Refresh");
    }


    public void ShowCharacters(bool toggle)
    {
        if (toggle)
        {
            mainFSM.SendEvent("ShowCharacters");
            // With the compared item cleared, the delayed refresh hides the purchase button unless
            // an item is compared within the delay.
            StoreViewModel.ComparedStoreItem = null;

            RefreshPurchaseButton();
        }
    }

    public void ShowHelmets(bool toggle)
    {
        if (toggle)
        {
            mainFSM.SendEvent("ShowHelmets");
            StoreViewModel.ComparedStoreItem = null;

            RefreshPurchaseButton();
        }
    }

    public void ShowSuits(bool toggle)
    {
        if (toggle)
        {
            mainFSM.SendEvent("ShowSuits");
            StoreViewModel.ComparedStoreItem = null;

            RefreshPurchaseButton();
        }
    }

    public void ShowAccesories(bool toggle)
    {
        if (toggle)
        {
            mainFSM.SendEvent("ShowAccesories");
            StoreViewModel.ComparedStoreItem = null;

            RefreshPurchaseButton();
        }
    }

    public void RefreshBadges()
    {

        // Recounts unlocked items before the four category counts are read.
        StoreNotificationManagerInstance.CountAllUnlockedItems();

        // Each badge shows its count when it is above zero, so 3 new characters shows "3"; a count
        // of zero or less hides the badge.
        if (StoreViewModel.NewCharacterCount > 0)
        {
            characterBadge.SetActive(true);
            characterBadgeLabel.text = StoreViewModel.NewCharacterCount.ToString();
        }
        else
            characterBadge.SetActive(false);

        if (StoreViewModel.NewHelmetCount > 0)
        {
            helmetBadge.SetActive(true);
            helmetBadgeLabel.text = StoreViewModel.NewHelmetCount.ToString();
        }
        else
            helmetBadge.SetActive(false);

        if (StoreViewModel.NewSuitCount > 0)
        {
            suitBadge.SetActive(true);
            suitBadgeLabel.text = StoreViewModel.NewSuitCount.ToString();
        }
        else
            suitBadge.SetActive(false);

        if (StoreViewModel.NewAccesoryCount > 0)
        {
            accesoryBadge.SetActive(true);
            accesoryBadgeLabel.text = StoreViewModel.NewAccesoryCount.ToString();
        }
        else
            accesoryBadge.SetActive(false);
    }



    public void SetLoadedStore(bool val)
    {
        // Writes a static flag on MapHUDIntegration.
        MapHUDIntegration.loadedStore = val;
    }


    void SelectedItem(object selected)
    {

        // The argument must be a StoreListItem, since any other type throws InvalidCastException
        // on the cast.
        selectedListItem = (StoreListItem)selected;
        RefreshPurchaseButton();
        RefreshBadges();
    }

    public void RefreshPurchaseButton()
    {
        StopCoroutine(RefreshPurchaseButtonCR());
        StartCoroutine(RefreshPurchaseButtonCR());
    }

    IEnumerator RefreshPurchaseButtonCR()
    {
        // The compared item is read 0.2 seconds after the request, not at the moment of the call.
        yield return new WaitForSeconds(0.2f);

        if (StoreViewModel.ComparedStoreItem != null)
        {
            Debug.Log("Previewing item: "+ StoreViewModel.ComparedStoreItem.ItemName);

            // True when the player's level is below the item's requirement; for example, level 5
            // against a required level of 8 hides the button.
            bool playerLevelOverItemRequirement = ProfileExperienceManager.CurrentExperienceRow.Level < StoreViewModel.ComparedStoreItem.RequiredLevel;

            if (StoreViewModel.ComparedStoreItem.IsItemPurchased || playerLevelOverItemRequirement)
            {
                purchaseButtonFSM.SendEvent("HidePurchaseButton");
            }
            else
            {
                // The price type goes to the FSM as an int, and the currency units go as text.
                currencyType.Value = StoreViewModel.ComparedStoreItem.Price.Type;
                priceLabelText.Value = StoreViewModel.ComparedStoreItem.Price.CurrencyUnits.ToString();

			// A zero price is rendered as "0" and replaced with the localized FREE string from the
			// General table.
			if (priceLabelText.Value == "0")
			{
				priceLabelText.Value = Language.Get("FREE","General");
			}
               
                purchaseButtonFSM.SendEvent("ShowPurchaseButton");
            }


        }
        else
        {
            purchaseButtonFSM.SendEvent("HidePurchaseButton");
        }


    }

    void ItemPurchased(StoreItem item)
    {
        // Purchases in the Currency category skip the refresh.
        if (item.ItemCategory != (int)StoreCategory.Currency)
            RefreshPurchaseButton();
    }

    public void PurchaseSelectedItem()
    {
        selectedListItem.PurchaseItem();
    }


    public void ItemLocked()
    {
        // Showing the locked button also hides the purchase button, while ItemNotLocked hides only
        // the locked button.
        lockedButtonFSM.SendEvent("ShowLockedButton");
        purchaseButtonFSM.SendEvent ("HidePurchaseButton");
		
    }
    public void ItemNotLocked()
    {
        lockedButtonFSM.SendEvent("HideLockedButton");
		
    }

    private int levelToUnlock;
    /// <summary>
    /// These setters store the values ShowUnlockCriteria reads, so they must be called before it.
    /// </summary>
    public void SetItemLvlUnlockCriteria(int lvl)
    {
        levelToUnlock = lvl;
    }

    private int zoneToUnlock;
    public void SetItemZoneUnlockCriteria(int zone)
    {
        zoneToUnlock = zone;
    }

    private bool isLvlLocked;

    public void SetIsLvlLocked(bool lvlLocked)
    {
        isLvlLocked = lvlLocked;
    }


    public void ShowUnlockCriteria()
    {
        string messageTitle = C2gs.Language.Get("ITEM_LOCKED_TITLE", "MessageDialogs");
        string messageBody = string.Empty;

        // When isLvlLocked is true, the zone text is built around zoneToUnlock; otherwise the
        // level text is built around levelToUnlock. Each message is the pre text, a space, the
        // number, a space and the post text.
        if (isLvlLocked)
        {
            messageBody = C2gs.Language.Get("ITEM_LOCKED_BY_ZONE_PRE", "MessageDialogs") + " " + zoneToUnlock + " " + C2gs.Language.Get("ITEM_LOCKED_BY_ZONE_POS", "MessageDialogs");
        }
        else
        {
            messageBody = C2gs.Language.Get("ITEM_LOCKED_BY_LEVEL_PRE", "MessageDialogs") + " " + levelToUnlock + " " + C2gs.Language.Get("ITEM_LOCKED_BY_LEVEL_POS", "MessageDialogs");
        }
        
        C2gs.Log("-->> unlock tile " + messageTitle);


        DialogBox.ShowDialog(messageTitle, messageBody, true, true, C2gs.Language.Get("OK"), false, C2gs.Language.Get("CANCEL"), true, null);

    }

    //TUTORIAL STUFF

    public void UpdateTutorialFlowFlags()
    {
        // Copies the persistent tutorial flag into the FSM, and while that flag is true Update
        // ignores Escape.
        tutorialModeVariable.Value = PersistentVariables.Instance.OpenStoreInTutorialMode;
    }

    public void ResetTutorialFlowFlags()
    {
        // Clears the flag in both persistent storage and the FSM so the two agree.
        PersistentVariables.Instance.OpenStoreInTutorialMode = false;
        tutorialModeVariable.Value = false;
    }

    void OnDestroy()
    {
        // Removes both static event handlers so they are not called after this object is
        // destroyed, then drops the singleton registration.
        AndroidSoftkeyController.onStateChange -= OnBackStateChange;

        OrientationCheck.OnOrientationChange -= CheckScreenOrientation;

        C2gs.UnregisterSingleton<CharacterStoreIntegration>();
    }

    private void OnBackStateChange(AndroidSoftkeyController.UIState state)
    {
        // Enabled only in the CharacterStore or BikeStore UI states; any other state disables the
        // component and its Escape polling.
        enabled = state == AndroidSoftkeyController.UIState.CharacterStore || state == AndroidSoftkeyController.UIState.BikeStore;
    }

    private void Update()
    {
        // Escape sends BackButtonPressed only when mainFSM exists and is active and enabled, and
        // the store was not opened in tutorial mode.
        if (Input.GetKeyDown(KeyCode.Escape) && mainFSM != null && mainFSM.isActiveAndEnabled && PersistentVariables.Instance.OpenStoreInTutorialMode == false)
        {
            mainFSM.SendEvent("BackButtonPressed");
        }
    }

    #region Camera Methods
    public void StartRotateSpotlightCamera()
    {
        // Each camera method resolves SpotlightCamera through the property and does nothing when
        // it cannot be resolved.
        if (SpotlightCamera != null)
        {
            SpotlightCamera.ActivateRotation();
        }

    }

    public void StopRotateSpotlightCamera()
    {
        if ( SpotlightCamera != null)
        {
            SpotlightCamera.DeactivateRotation();
        }

    }

    public void RotateRightSpotlightCamera()
    {
        if (SpotlightCamera != null)
        {
            // The check goes through the property, which caches the instance in spotlightCamera
            // before the field is used here.
            spotlightCamera.RotateRightSpotlightCamera();
        }

    }

    public void RotateLeftSpotlightCamera()
    {
        if (SpotlightCamera != null)
        {
            spotlightCamera.RotateLeftSpotlightCamera();
        }

    }

    #endregion
}
