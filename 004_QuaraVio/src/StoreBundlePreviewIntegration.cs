using QuaraVio.Core;
using QuaraVio.Contracts.Trace;
using QuaraVio.NitroChimpWT.UI.Store.ViewModels;
using QuaraVio.NitroChimpWT.Adapters.Store;
using QuaraVio.Store.StoreEntities;
using QuaraVio.ObmeZaWTCore.Controllers;
using QuaraVio.NitroChimpWT.Adapters.Components.Commons;
using HutongGames.PlayMaker;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QuaraVio.NitroChimpWTCore.Controllers;


/// <summary>
/// Preview panel for a store bundle: lists the bundle's items plus summed currency cards, shows the
/// IAP price and logs a productViewed event when opened.
/// </summary>
public class StoreBundlePreviewIntegration : PreviewPanelIntegrationBase
{
	#region Inspector Parameters

	[SerializeField]
	private StoreBundlePreviewList previewElementList;
	
	[SerializeField]
	private float animateCardsWaitTime = 0.5f;

    [SerializeField]
    private Texture hardCurrencyPreviewTexture;

    [SerializeField]
    private Texture softCurrencyPreviewTexture;
    #endregion

    #region Private Parameters
    /// <summary>
    /// Set in Start and cleared in OnDestroy, so Instance is null before the first Start and after
    /// destruction.
    /// </summary>
    private static StoreBundlePreviewIntegration instance;
	
	// StoreCatalogController object, used to get item Information by itemId
	private StoreCatalogController catalogController;
	// StoreViewModel object, used to interact with the view model of the store	
	private StoreViewModel storeViewModel;

	/// <summary>
	/// Running totals, reset at the start of every PreviewItems call and added to by both
	/// BuildPreviewList and GetBundledCurrencyPreview, so that order must hold.
	/// </summary>
	private float containedHardCurrencyValue = 0.0f;
	private float containedSoftCurrencyValue = 0.0f;

	
	#endregion

	#region FSM Variable Parameters
	//FSM Bool Variables
	//disableFSM used when refreshing the preview list
	private const string DISABLE_FSM_VAR_NAME = "disableFSM";
	//animateCards used to play card animation as the preview is opened
	private FsmBool disableFsmVariable;
	private FsmBool animateCardVariable;
	private FsmBool addedCurrencyCardVariable;

	//FSM String Variables
	//iapPrice used to show the price for the bundle preview
	private const string IAP_PRICE_VAR_NAME = "iapPrice";

	//animateCards used to play card animation as the preview is opened
	private const string ANIMATE_CARD_VAR_NAME = "animateCards";

	//addedCurrencyCard used to flag that currency cards were added to the preview
	private const string ADDED_CURRENCY_CARD_VAR_NAME = "addedCurrencyCard";

	//cardUiPosition used for the currency cards animation FSM Vector3
	private const string CARD_UI_POS_VAR_NAME = "cardUiPosition";
	private FsmVector3 cardUiPositionVariable;

	//currencyCode used for the currency cards animation FSM String
	private const string CARD_CURRENCY_CODE_VAR_NAME = "currencyCode";
	//currencyQuantity used for the currency cards animation FSM Int
	private const string CARD_CURRENCY_QUANT_VAR_NAME = "currencyQuantity";


	private FsmString iapPriceVariable;
	private FsmString cardCurrencyCodeVariable;
	private FsmInt cardCurrencyQuantityVariable;
    #endregion

    #region Properties

    public static StoreBundlePreviewIntegration Instance {
		get { return instance; }
	}
	
	public bool IsShowing {
		get; protected set;
	}
	
	
	//this is set when the PreviewItems() call is made from other scripts
	//it is used in the PurchaseCompleted() delegate
	//if the purchase is successful, the SelectedItem is sent back upwards with a message
	//ItemPurchased(StoreItem)
	public StoreItem SelectedItem { get; set; }
	protected Transform SelectedItemTransform { get; set; }

	protected StoreCatalogController CatalogController {
		get { 
			// Resolved lazily and cached; stays null while the container cannot resolve it, so
			// callers must null-check.
			if(catalogController == null && C2gs.CanResolve<StoreCatalogController>()){
				catalogController = C2gs.Resolve<StoreCatalogController>();
			}
			return catalogController;
		}//properties
	}//StoreCatalogController
	
	protected StoreViewModel StoreViewModel {
		get { 
			// A disposed cached view model is dropped and re-resolved; if the container hands back
			// a disposed one too, null is returned.
			if(storeViewModel == null || (storeViewModel != null && storeViewModel.IsDisposed)){
				if(C2gs.CanResolve<StoreViewModel>()){				
					storeViewModel = C2gs.Resolve<StoreViewModel>();
					if(storeViewModel != null && storeViewModel.IsDisposed){
						storeViewModel = null;
					}
				}//if
			}//if
			return storeViewModel;
		}//properties

	}//storeViewModel

	public bool OverridePurchaseFilter { get; set; }

	#endregion Properties

	protected override bool CanDismissWithSoftKey{
		get{ return AndroidSoftkeyController.State == AndroidSoftkeyController.UIState.BundlePreview; }
	}//canDismissWithSoftKey

	#region Implementation of Interface(s)

	/*QuaraVio.Core.PreviewPanel delegates*/
	//Disables the preview FSM and sends the "DisablePreview" event to playMaker
	public override void Dismiss(bool disableFSM = false){
		// Stopping coroutines here cancels any card animation still waiting between cards.
		IsShowing = false;
		this.StopAllCoroutines();
		if(disableFsmVariable != null) disableFsmVariable.Value = disableFSM;
		if(animateCardVariable != null) animateCardVariable.Value = false;
		
		if(mainFSM != null){
			// The softkey state is reverted only when mainFSM exists, matching PreviewItems, which
			// sets it only under the same condition.
			AndroidSoftkeyController.RevertState();
			mainFSM.SendEvent("Dismiss");
		}//if
	}//disable
	

	/*QuaraVio.Core.PreviewPanel delegates*/
	//Refreshes the preview list, sends the "PreviewItemsLoaded" to playMaker FSM
	public override void Refresh(){
		ToggleFsm (true);
		PlayMakerFSM.BroadcastEvent("PreviewItemsLoaded");
		
	}//refresh
	/*End QuaraVio.Core.PreviewPanel delegates*/

	public override void ToggleFsm (bool val) {
		if (mainFSM != null){
			mainFSM.enabled = val;
		}
		if (listFSM != null){
			listFSM.enabled = val;
		}
	}
	#endregion
	#region Unity Events
	protected override void Start () {
		// Panel starts hidden: Dismiss(true) flags the FSM as disabled and the component stays off
		// until PreviewItems enables it.
		instance = this;
		// FSM variables are looked up once; any that the FSM lacks stay null and every write to
		// them is guarded.
		if(mainFSM != null){ //Populate FSM variables
			this.disableFsmVariable = mainFSM.FsmVariables.GetFsmBool(DISABLE_FSM_VAR_NAME);
			this.iapPriceVariable = mainFSM.FsmVariables.GetFsmString(IAP_PRICE_VAR_NAME);
			this.animateCardVariable = mainFSM.FsmVariables.GetFsmBool(ANIMATE_CARD_VAR_NAME);
			this.addedCurrencyCardVariable = mainFSM.FsmVariables.GetFsmBool(ADDED_CURRENCY_CARD_VAR_NAME);

			this.cardUiPositionVariable = mainFSM.FsmVariables.GetFsmVector3(CARD_UI_POS_VAR_NAME);
			this.cardCurrencyQuantityVariable = mainFSM.FsmVariables.GetFsmInt(CARD_CURRENCY_QUANT_VAR_NAME);
			this.cardCurrencyCodeVariable = mainFSM.FsmVariables.GetFsmString(CARD_CURRENCY_CODE_VAR_NAME);
		}//if
		
		Dismiss(true);
		this.enabled = false;

	}
	
	protected override void OnDestroy () {
		instance = null;
		catalogController = null;
		storeViewModel = null;	
		SelectedItem = null;	
		SelectedItemTransform = null;
		base.OnDestroy ();
	}//onDestroy
	#endregion
	
	#region Public Methods
	public void SetCurrencyAnimationParams(Vector3 cardPosition, string currencyID, float currencyQuantity){
		if(cardUiPositionVariable != null){
			cardUiPositionVariable.Value = cardPosition;
		}//if
		
		if(cardCurrencyCodeVariable != null){
			// An empty or null id is passed to the FSM as "None" rather than an empty string.
			cardCurrencyCodeVariable.Value = !string.IsNullOrEmpty(currencyID) ? currencyID : "None";
		}//if
		
		if(cardCurrencyQuantityVariable != null){
			// The quantity is truncated toward zero, so 12.7 becomes 12.
			cardCurrencyQuantityVariable.Value = (int)currencyQuantity;
		}//if

		if(mainFSM != null){
			mainFSM.SendEvent("showCurrencyAnimation");
		}//if
	}//setCurrencyAnimationParam

	
	/// <summary>
	/// Only the first contained item is previewed, and only if it is a VirtualStoreItem; otherwise
	/// nothing changes except SelectedItem and its transform.
	/// </summary>
	public void PreviewItems(StoreItem storeItem, Transform itemUiTransform, bool animateCards = false) {

		if(storeItem != null && storeItem.ContainedItems != null && storeItem.ContainedItems.Length > 0){
			this.SelectedItem = storeItem;
			this.SelectedItemTransform = itemUiTransform;
			VirtualStoreItem storeBundle = this.SelectedItem.ContainedItems[0] as VirtualStoreItem;
			if(storeBundle != null){
				PreviewItems(storeBundle, animateCards);
			}
		}
	}//PreviewItems

	public void PreviewItems(VirtualStoreItem containedBundleItem, bool animateCards = false) {

		// Reset before the currency cards are built, which set it back to true when a hard or soft
		// total is above zero.
		if(addedCurrencyCardVariable != null){
			addedCurrencyCardVariable.Value = false;
		}
		
		//reset containedCurrency
		containedHardCurrencyValue = 0.0f;
		containedSoftCurrencyValue = 0.0f;

		if(containedBundleItem != null){
			if(animateCardVariable != null){
				// Only a true request is written, so a previous true value is not cleared here;
				// Dismiss is what resets it.
				if(animateCards) animateCardVariable.Value = animateCards;
			}
			
			List<StoreItem> previewItems = RetrievePreviewItems(containedBundleItem);
			// If none of the bundled items resolve, the panel is not shown and currency-only
			// bundles are not previewed.
			if(previewItems != null && previewItems.Count > 0){
				
				List<StoreBundleContentItem> previewElements = this.BuildPreviewList(previewItems);
				// Currency cards always come after the item cards, so the list order is items
				// first, then hard, then soft currency.
				previewElements.AddRange(this.GetBundledCurrencyPreview(containedBundleItem));

				previewElementList.ItemList = previewElements.ToArray();

				// Refresh re-enables the FSMs before the price, analytics and BringIn steps below
				// that depend on them.
				Refresh();
					
				if(mainFSM != null ){
					AndroidSoftkeyController.State = AndroidSoftkeyController.UIState.BundlePreview;
					if(iapPriceVariable != null){
						// StoreViewModel can be null here, which would throw; it is not checked
						// like in PurchaseItem.
						iapPriceVariable.Value = this.StoreViewModel.RetrieveIAPPrice(containedBundleItem.IapItemId);
					}//if		

					
					TraceContextParameterCollection parameters = new TraceContextParameterCollection();
					parameters.Add(new TraceContextParameter("platform", ReportAnalytics.GetDDNAPlatformName()));
					parameters.Add(new TraceContextParameter("thumbIAPid", containedBundleItem.IapItemId));
					parameters.Add(new TraceContextParameter("thumbAdvID", AppsFlyerCommons.Instance.AdvertisementID));
					//viewing the thumb...
					parameters.Add(new TraceContextParameter("viewedProductName", containedBundleItem.IapItemId));
					parameters.Add(new TraceContextParameter("viewedProductID", containedBundleItem.IapItemId));
					
					//Adding attribution data
					//  - AF Status and Media Resource
					parameters.Add(new TraceContextParameter("afAttrStatus", AppsFlyerCommons.Instance.af_status));
					parameters.Add(new TraceContextParameter("afAttrMediaSource", AppsFlyerCommons.Instance.af_mediaSource));
					
					// if the campaign is <non-empty-string> then add it, else leave it out - no utility
					if (!string.IsNullOrEmpty(AppsFlyerCommons.Instance.af_campaign))
					{
						parameters.Add(new TraceContextParameter("afAttrCampaign", AppsFlyerCommons.Instance.af_campaign));
					}
					
					//  - AF First launch parameters
					if (AppsFlyerCommons.Instance != null && AppsFlyerCommons.Instance.NoAFParamaterNullOrEmpty())
					{
						AppsFlyerCommons.Instance.AddAFParametersToAnalyticContext(parameters);
					}
					
					//	send to analytics as standard game event ...
					C2gs.LogAnalytic("productViewed", parameters);

 

					// Set before BringIn so handlers reacting to the event already see IsShowing
					// true.
					this.IsShowing =  true;
					mainFSM.SendEvent("BringIn");
					this.enabled = true;
				}//if
				
			}//if
		}//if
	}//previewItems 

	public void AnimateCards(){
		this.ScaleCards();
		// Cards are scaled to zero first so each one appears only when its Animate event fires.
		this.StartCoroutine(AnimateBundleCardsCR(animateCardsWaitTime));
	}
	public void ScaleCards(bool isReset = false){
		if(previewElementList != null && previewElementList.ItemList != null){
			for(int counter = 0; counter < previewElementList.ItemList.Length; counter++){
				PlayMakerFSM currentFSM = previewElementList.ItemList[counter].Fsm;
				if(currentFSM != null){
					// isReset true sends ScaleOne, false sends ScaleZero.
					currentFSM.SendEvent(isReset? "ScaleOne" : "ScaleZero");
				}
			}
		}
	}

	/**********	Private Methods		**********/


	public void PurchaseItem(){
		if(this.StoreViewModel != null){			
			// Dismissed before buying so the panel is closed while the store flow runs.
			this.Dismiss();

			Debug.Log("Purchase item");
			StoreViewModel.OnVirtualStoreItemPurchased += PurchaseCompleted;
			this.StoreViewModel.onIAPStorePurchaseComplete += IAPPurchaseCompleted;
			this.StoreViewModel.BuyStoreItem(SelectedItem);
			// Category 11 with price type 0 is what triggers the IAP request message.
			if(SelectedItem.ItemCategory == ItemCategories.InAppPurchase && SelectedItem.Price.Type == PriceTypes.Currency){
				Debug.Log("IAPPurchaseRequestStarted");
				SendMessageUpwards("IAPPurchaseRequestStarted", SendMessageOptions.DontRequireReceiver);
			}
		}//if
	}//purchaeItem

	private void PurchaseCompleted(StoreItem item, bool success){
		Debug.Log("**************PurchaseCompleted on StoreListItem, success = "+success);
		// Unsubscribes itself so a later purchase does not call this handler twice.
		StoreViewModel.OnVirtualStoreItemPurchased -= PurchaseCompleted;
		if(success){
			// Both the transform and the item are needed to notify listeners; otherwise only an
			// error is logged and no success message goes out.
			if(this.SelectedItemTransform != null && this.SelectedItem != null){//so the item disappears
				this.SendMessageUpwards("ItemPurchaseComplete", this.SelectedItemTransform.position, SendMessageOptions.DontRequireReceiver);
				this.SendMessageUpwards("ItemPurchased", this.SelectedItem, SendMessageOptions.DontRequireReceiver);
				
			}else{
				if(this.SelectedItemTransform == null )
					Debug.LogError("transform was null in StoreListItem:PurchaseCompleted");
				if(this.SelectedItem == null)
					Debug.LogError("Item was null in StoreListItem:PurchaseCompleted");
			}
		}else{
			this.SendMessageUpwards("ItemPurchaseFail", SendMessageOptions.DontRequireReceiver);
		}

	}


	///<summary>
	///Shows the preview of the purchased <c>VirtualStoreItem</c> with animated cards
	///and sends the <c>IAPPurchaseComplete</c> message upwards.
	///</summary>
	///<param name="virtualStoreItem">Purchased bundle item</param>
	private void IAPPurchaseCompleted(VirtualStoreItem virtualStoreItem){
		Debug.Log("************IAPPurchaseCompleted on StoreListItem");
		// Reopens the preview with card animation enabled to show what was bought.
		this.PreviewItems(virtualStoreItem, true);
		StoreViewModel.onIAPStorePurchaseComplete -= IAPPurchaseCompleted;
		this.SendMessageUpwards("IAPPurchaseComplete", virtualStoreItem, SendMessageOptions.DontRequireReceiver);
	}//iapPurchaseComplete



	/// <summary>
	/// Get the objects within the specified Virtual Store Item by Retrieving their proper
	/// <c>StoreItem</c> from the store catalog using the Item IDs
	/// </summary>
	/// <returns>List of containing StoreItem elements</returns>
	/// <param name="bundleItem">Store bundle item and the <c>itemId</c>s</param>
	private List<StoreItem> RetrievePreviewItems(VirtualStoreItem bundleItem){
		List<StoreItem> returnList = new List<StoreItem>();
		
		if(bundleItem != null && bundleItem.BundledItems != null && this.CatalogController != null){
			for(int counter = 0; counter < bundleItem.BundledItems.Length; counter++){
				BundledItemData currentBundleData = bundleItem.BundledItems[counter];
				if(currentBundleData != null){
					StoreItem currentItem = CatalogController.RetrieveItem(currentBundleData.ItemId, (StoreCategory)currentBundleData.ItemCategory);
					// This checks bundleItem, not currentItem, so items the catalog returns as
					// null are still added; BuildPreviewList skips them.
					if(bundleItem != null){
						returnList.Add(currentItem);
					}
				}
			}//for
			
		}//if
		
		return returnList;
	}//retrievePreviewItems

	
	private List<StoreBundleContentItem> BuildPreviewList(List<StoreItem> previewItems){
		List<StoreBundleContentItem> returnList = new List<StoreBundleContentItem>();

		for(int counter = 0; counter < previewItems.Count; counter ++){
			var currentStoreItem = previewItems[counter];
			if(currentStoreItem != null){
				StoreBundleContentItem previewElement = new StoreBundleContentItem();
				
				if(!string.IsNullOrEmpty(currentStoreItem.ItemName)){
					previewElement.ItemName = currentStoreItem.ItemName;
				}//if

				//check if itemIsPurchased
				if(currentStoreItem.IsItemPurchased && !this.OverridePurchaseFilter){//if purchased
					switch(currentStoreItem.Price.Type){
						// Price type 2 counts as hard currency; every other type counts as soft.
						case 2:{ //hardCurrency
							containedHardCurrencyValue += currentStoreItem.Price.CurrencyUnits;
						}break;
						default:{
							containedSoftCurrencyValue += currentStoreItem.Price.CurrencyUnits;
						}break;
					}//switch

				}else{ //if not yet purchased
					//set texture
					Texture previewTexture = Resources.Load(currentStoreItem.DisplayLocalItemPath.GetResourcesRelativePath()) as Texture;
					if(previewTexture != null){
						previewElement.PreviewTexture = previewTexture;					
					}//if	
					// Only non-zero when the item is owned but shown because
					// OverridePurchaseFilter is on; a 0 hides the reimburse label.
					previewElement.ReimbursePrice = currentStoreItem.IsItemPurchased ? currentStoreItem.Price.CurrencyUnits : 0.0f;
					returnList.Add(previewElement);
				}//if
			}
		}//for
		
		return returnList;
	}//buildPreviewList

	private List<StoreBundleContentItem> GetBundledCurrencyPreview(VirtualStoreItem bundleItem){
		List<StoreBundleContentItem> returnList = new List<StoreBundleContentItem>();
		if(bundleItem != null){
			
			//add the currency items if present
			if(bundleItem.ContainedCurrencies != null && bundleItem.ContainedCurrencies.Length > 0){
				for(int counter = 0; counter < bundleItem.ContainedCurrencies.Length; counter++){
					VirtualCurrency currentVC =bundleItem.ContainedCurrencies[counter];
					if(currentVC != null && currentVC.Resource != null && !string.IsNullOrEmpty(currentVC.Resource.ResourceId)){
						switch (currentVC.Resource.ResourceId) {
							case "HardCurrency": {
									containedHardCurrencyValue += currentVC.Resource.Quantity;
								}
								break;
							// Any resource id other than "HardCurrency" is added to the soft
							// total.
							default://SOFT CURRENCY 
								{
									containedSoftCurrencyValue += currentVC.Resource.Quantity;
								}
								break;
						}//switch
					}//if

				}//for

			}//if

			//handle hard currency element
			if(containedHardCurrencyValue > 0.0f){
				StoreBundleContentItem hardCurrencyElement = new StoreBundleContentItem();
				hardCurrencyElement.ItemName = string.Format("{0} {1}", containedHardCurrencyValue.ToString(), "Coins");
				if(hardCurrencyPreviewTexture != null ){
					hardCurrencyElement.PreviewTexture = hardCurrencyPreviewTexture;
				}
				hardCurrencyElement.CurrencyId = "HardCurrency";
				hardCurrencyElement.CurrencyQuantity = containedHardCurrencyValue;
				returnList.Add(hardCurrencyElement);
				
				if(addedCurrencyCardVariable != null){
					addedCurrencyCardVariable.Value = true;
				}
			}

			//handle soft currency element
			if(containedSoftCurrencyValue > 0.0f){
				StoreBundleContentItem softCurrencyElement = new StoreBundleContentItem();
				softCurrencyElement.ItemName = string.Format("{0} {1}", containedSoftCurrencyValue.ToString(), "Coins");
				if(softCurrencyPreviewTexture != null ){
					softCurrencyElement.PreviewTexture = softCurrencyPreviewTexture;
				}
				softCurrencyElement.CurrencyId = "SoftCurrency";
				softCurrencyElement.CurrencyQuantity = containedSoftCurrencyValue;
				returnList.Add(softCurrencyElement);
				if(addedCurrencyCardVariable != null){
					addedCurrencyCardVariable.Value = true;
				}
			}//if

		}//if

		return returnList;
	}//getBundledCurrencyPreview

	#endregion
	#region Coroutines
	IEnumerator AnimateBundleCardsCR(float waitTime){
		// Waits one frame so the cards built by Refresh exist before they are animated.
		yield return null;
		if(previewElementList != null && previewElementList.ItemList != null){
			for(int counter = 0; counter < previewElementList.ItemList.Length; counter++){
				PlayMakerFSM currentFSM = previewElementList.ItemList[counter].Fsm;
				if(currentFSM != null){
					// The delay happens before each card with an FSM, so four cards at 0.5 s
					// finish after about 2 s.
					yield return new WaitForSeconds(waitTime);
					currentFSM.SendEvent("Animate");
				}
			}
		}
	}
	#endregion

}//storeBundlePreviewIntegration
