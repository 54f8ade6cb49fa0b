/*
 * Connects the shared virtual store logic to Google Play billing through the Prime31 GoogleIAB
 * plugin. It turns the plugin's event-based callbacks into one-shot callbacks for catalog queries,
 * purchases, restores and receipt checks. Product data and purchase requests first run
 * InitBillingServiceAsync when billingEnabled is false, so the plugin is initialised lazily. Each
 * request stores its handlers in the private event fields, subscribes them to GoogleIABManager
 * events and then starts the plugin call; the handler that fires unsubscribes itself and its
 * counterpart before reporting. Products whose ids contain "bundle" or "noads" are kept and
 * restored, while all others are consumed.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.Adapters.Components.Commons;
using QuaraVio.Store.StoreEntities;
using Prime31;
using UnityEngine;

namespace QuaraVio.NitroChimpWT.Adapters.Components.Android
{
	/// <summary>
	/// Google Play Virtual Store Component.
	/// </summary>
	public class VirtualStoreGooglePlay : VirtualStoreCommons
	{
		/// <summary>
		/// GUI label for user feedback.
		/// </summary>
		public const string RESTORE_SUCCEESS_LABEL = "success";

		/// <summary>
		/// The Google Merchant public key.
		/// </summary>
		protected string AppKey
		{
			get
			{
                // Passed unchanged to GoogleIAB.init by InitBillingServiceAsync.
                return "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
			}
		}

		/// <summary>
		/// Automatically completes purchases
		/// </summary>
		/// <value><c>true</c> if auto confirm purchases; otherwise, <c>false</c>.</value>
		protected override bool AutoConfirmPurchases
		{
			get
			{
				// Backed by autoConfirmPurchases, which starts true, so
				// ValidatePurchaseReceiptAsync reports success without calling
				// GetReceiptValidationFromServer until this is set to false.
				return autoConfirmPurchases;
			}

			set
			{
				autoConfirmPurchases = value;
			}
		}

		/// <summary>
		/// IAP id prefix.
		/// </summary>
		/// <value>The buy text prefix.</value>
		protected override string VirtualStoreBuildIapIdPrefix
		{
			get
			{
				return "supernitrochimp";
			}
		}

		/// <summary>
		/// IAP id separator.
		/// </summary>
		/// <value>The separator.</value>
		protected override string VirtualStoreBuildIapSeparator
		{
			get
			{
				// RestorePurchases keeps only the text after the first occurrence of this
				// separator, so "supernitrochimp_noads" yields "noads".
				return "_";
			}
		}

		/// <summary>
		/// Closes the billing service.
		/// </summary>
		protected override void CloseBillingService()
		{
			// Only clears the flag and tells the plugin nothing, so the next product data or
			// purchase request runs InitBillingServiceAsync again.
			billingEnabled = false;
		}

		/// <summary>
		/// Requests the initialization of the billing service and attaches the action result instance logic on success.
		/// </summary>
		/// <param name="actionResult">Action result.</param>
		private void InitBillingServiceAsync(System.Action actionResult)
		{
			// When billing is already on, the else branch runs the callback at once,
			// synchronously. Otherwise actionResult runs on either outcome, so callers must check
			// billingEnabled afterwards rather than treat the callback as success.
			if (!billingEnabled)
			{
				// Each of the two handlers removes both itself and its counterpart, so only the
				// first of the two plugin events is handled. On this path billingEnabled stays
				// false.
				OnSimpleRequestFailed = delegate(string errorMessage)
				{
					GoogleIABManager.billingNotSupportedEvent -= OnSimpleRequestFailed;
					GoogleIABManager.billingSupportedEvent -= OnBillingSupported;

					Quavarel.LogWarning(string.Format("VirtualStoreGooglePlay.InitBillingService(): Billing not supported ({0}).", errorMessage));

					if (actionResult != null)
					{
						actionResult.Invoke();
					}
				};

				OnBillingSupported = delegate()
				{
					GoogleIABManager.billingSupportedEvent -= OnBillingSupported;
					GoogleIABManager.billingNotSupportedEvent -= OnSimpleRequestFailed;

					billingEnabled = true;
					Quavarel.Log("VirtualStoreGooglePlay.InitBillingService(): Billing supported.");

					if (actionResult != null)
					{
						actionResult.Invoke();
					}
				};

				// Subscription happens before GoogleIAB.init starts the request, so the handlers
				// are in place whenever a result event is raised.
				GoogleIABManager.billingSupportedEvent += OnBillingSupported;
				GoogleIABManager.billingNotSupportedEvent += OnSimpleRequestFailed;

				GoogleIAB.init(AppKey);
			}
			else
			{
				if (actionResult != null)
				{
					actionResult.Invoke();
				}
			}
		}
		
		/// <summary>
		/// Requests the configuration for the specified item ID's async.
		/// </summary>
		/// <param name="iapProductsIds">Market sale item IDs.</param>
		/// <param name="actionResult">Action result returning the pricing info or an empty value/List<object>.</param>
		protected override void RequestProductDataAsync(string[] iapProductsIds, System.Action<List<VirtualStoreItemData>> actionResult)
		{
			// If initialisation fails, the caller gets null rather than an empty list, the same
			// value QueryCatalogData reports when the inventory query fails.
			if (!billingEnabled)
			{
				InitBillingServiceAsync(delegate()
                {
					if (billingEnabled)
					{
						QueryCatalogData(actionResult);
					}
					else
					{
						if (actionResult != null)
						{
                            Quavarel.LogWarning("Billing service not enabled. Can't query items data");
							actionResult.Invoke(null);
						}
					}
				});
			}
			else
			{
				QueryCatalogData(actionResult);
			}
		}

		/// <summary>
		/// Determines whether the specified iapProductId is available to purchase.
		/// </summary>
		/// <param name="iapProductId">The local IAP Id.</param>
		/// <param name="actionResult">Action result.</param>
		protected override void RequestProductAvailabilityAsync(string iapProductId, System.Action<bool> actionResult)
		{
			// Defers entirely to the base class logic.
			base.RequestProductAvailabilityAsync(iapProductId, actionResult);
		}

		/// <summary>
		/// Restores the failed purchases.
		/// </summary>
		/// <param name="actionResult">Action result.</param>
		public override void RestorePurchases(System.Action<string> actionResult)
		{
			// Stays "failure" unless at least one kept product is found, so an inventory with only
			// consumable purchases, or none at all, reports "failure"; a failed query reports null
			// instead.
			string result = "failure";

			OnQueryInventorySucceeded = delegate(List<GooglePurchase> purchasesFound, List<GoogleSkuInfo> retrievedItemsInfo)
			{
				GoogleIABManager.queryInventorySucceededEvent -= OnQueryInventorySucceeded;
				GoogleIABManager.queryInventoryFailedEvent -= OnSimpleRequestFailed;

				// Consumable purchases are skipped here and only logged; QueryCatalogData is where
				// they get consumed.
				if (purchasesFound.Count > 0)
				{
					Quavarel.Log("VirtualStoreGooglePlay.RestorePurchases: Found previous purchases");

					for (int i = 0; i < purchasesFound.Count; i++)
					{
						Quavarel.Log(purchasesFound[i]);

						GooglePurchase currentPurchase = purchasesFound[i];

						if (currentPurchase.productId.Contains("bundle") ||
						    currentPurchase.productId.Contains("noads"))
						{
							Quavarel.Log("Found a bundle, restoring");

							// Keeps the part after the first separator: "supernitrochimp_noads"
							// gives "noads". An id with no "_" gives IndexOf -1, and adding 1
							// gives 0, so the whole id is kept.
							string productId = currentPurchase.productId.Substring(currentPurchase.productId.IndexOf(VirtualStoreBuildIapSeparator) + 1);

							// The list is created on first need and only appended to, so running
							// the restore again adds the same ids a second time.
							if (RestorableProductIds == null)
							{
								RestorableProductIds = new List<string>();
							}

							Quavarel.Log(string.Format("Adding restorable item [{0}] from [{1}]", productId, currentPurchase.productId));
							RestorableProductIds.Add(productId);
							result = RESTORE_SUCCEESS_LABEL;
						}
					}
				}

				if (actionResult != null)
				{
					actionResult.Invoke(result);
				}
			};

			OnSimpleRequestFailed = delegate(string errorMessage)
			{
				GoogleIABManager.queryInventoryFailedEvent -= OnSimpleRequestFailed;
				GoogleIABManager.queryInventorySucceededEvent -= OnQueryInventorySucceeded;

				Quavarel.LogWarning(string.Format("VirtualStoreGooglePlay().RequestProductDataAsync: Request failed ({0})", errorMessage));

				if (actionResult != null)
				{
					actionResult.Invoke(null);
				}
			};

			GoogleIABManager.queryInventoryFailedEvent += OnSimpleRequestFailed;
			GoogleIABManager.queryInventorySucceededEvent += OnQueryInventorySucceeded;

			Quavarel.Log(string.Format("VirtualStoreGooglePlay.RestorePurchases(): Product IDs count: [{0}]", IapProductsIds.Length));

			GoogleIAB.queryInventory(IapProductsIds);

		}

		/// <summary>
		/// Orders the purchase of the item and sends the voucher on success. 
		/// </summary>
		/// <param name="iapProductId">local IAP id.</param>
		/// <param name="quantity">quantity.</param>
		/// <param name="actionResult">Action result.</param>
		protected override void OrderPurchaseAsync(string iapProductId, int quantity, System.Action<VirtualStorePurchaseReceipt> actionResult)
		{
			// When billing is off, it is initialised first. If that fails, the caller receives a
			// receipt built from two empty strings, the same failure receipt PurchaseProduct
			// returns.
			if (billingEnabled)
			{
				PurchaseProduct(iapProductId, actionResult);
			}
			else
			{
				UnityEngine.Debug.LogWarning("VirtualStoreGooglePlay.OrderPurchaseAsync(): BIlling service is not enabled. Reenabling service");

				InitBillingServiceAsync(delegate()
				{
					if (billingEnabled)
					{
						Quavarel.Log("VirtualStoreGooglePlay.OrderPurchaseAsync(): Billing service enabled. Proceeding with purchase");

						PurchaseProduct(iapProductId, actionResult);
					}
					else
					{
						if (actionResult != null)
						{
							Quavarel.LogWarning("VirtualStoreGooglePlay.OrderPurchaseAsync(): Billing service not enabled. Can't buy items");

							VirtualStorePurchaseReceipt purchaseReceipt = new VirtualStorePurchaseReceipt(string.Empty, string.Empty);

							if (actionResult != null)
							{
								actionResult.Invoke(purchaseReceipt);
							}
						}
					}
				});
			}
		}

		/// <summary>
		/// Validates the purchase ID between the API and the actual purchase.
		/// </summary>
		protected override void ValidatePurchaseReceiptAsync(VirtualStorePurchaseReceipt receipt, System.Action<bool> actionResult)
		{
			// A receipt with an empty ReceiptId still counts as valid when its ReceiptData is
			// non-empty.
			if (string.IsNullOrEmpty(receipt.ReceiptId))
			{
	            Quavarel.Log("VirtualStoreGooglePlay.ValidatePurchaseReceiptAsync(): Invalid receipt");

				if (actionResult != null)
				{
					actionResult.Invoke(!string.IsNullOrEmpty(receipt.ReceiptData));
				}
			}
			else
			{
				if (AutoConfirmPurchases)
				{
                    Quavarel.Log("VirtualStoreGooglePlay.ValidatePurchaseReceiptAsync(): Autovalidation is set. Firing success");

					if (actionResult != null)
					{
						actionResult.Invoke(true);
					}
				}
				else
				{
					// Only ReceiptData is handed on as the token; the id has already been checked
					// above.
					GetReceiptValidationFromServer(receipt.ReceiptData, delegate(bool isReceiptVaild)
					{
						if (actionResult != null)
						{
							actionResult.Invoke(isReceiptVaild);
						}
					});
				}
			}
		}

		/// <summary>
		/// Gets receipt validation from server.
		/// </summary>
		/// <param name="receiptToken">Receipt Token from P31.</param>
		/// <param name="actionResult">Action to fire when receipt is found true/false.</param>
		private void GetReceiptValidationFromServer(string receiptToken, System.Action<bool> actionResult)
		{
			// Reports true for any token, synchronously, and makes no request.
			bool isReceiptValid = true;

			if (actionResult != null)
			{
				actionResult.Invoke(isReceiptValid);
			}
		}

		#region Private native callback methods

		/// <summary>
		/// Queries the catalog data of the items.
		/// </summary>
		/// <param name="actionResult">Action result.</param>
		private void QueryCatalogData(System.Action<List<VirtualStoreItemData>> actionResult)
		{
			// A fresh list is built for each response, so an empty catalog yields an empty list,
			// while a failed query yields null.
			OnQueryInventorySucceeded = delegate(List<GooglePurchase> purchasesFound, List<GoogleSkuInfo> retrievedItemsInfo)
			{
                List<VirtualStoreItemData> storeData = new List<VirtualStoreItemData>();

				// These removals must run before the loop: the loop reassigns
				// OnSimpleRequestFailed, and -= removes whatever delegate the field holds at that
				// moment, so running them later would leave this query's failure handler attached.
				GoogleIABManager.queryInventorySucceededEvent -= OnQueryInventorySucceeded;
				GoogleIABManager.queryInventoryFailedEvent -= OnSimpleRequestFailed;

				if (purchasesFound.Count > 0)
				{
					Quavarel.Log("VirtualStoreGooglePlay.QueryCatalogData: Found previous purchases");

					for (int i = 0; i < purchasesFound.Count; i++)
					{
						Quavarel.Log(purchasesFound[i]);

						GooglePurchase currentPurchase = purchasesFound[i];

						// Kept products are left for RestorePurchases; every other purchase found
						// is consumed here so that it can be bought again.
						if (currentPurchase.productId.Contains("bundle") ||
						currentPurchase.productId.Contains("noads"))
						{
							Quavarel.Log("VirtualStoreGooglePlay.QueryCatalogData: Restorable items found, but they should be already processed");
						}
						else
						{
							// Consume results are only logged, and the catalog callback below does
							// not wait for them.
							OnConsumePurchaseSucceeded = delegate(GooglePurchase consumedPurchase)
							{
								GoogleIABManager.consumePurchaseSucceededEvent -= OnConsumePurchaseSucceeded;
								GoogleIABManager.consumePurchaseFailedEvent -= OnSimpleRequestFailed;

								Quavarel.Log(string.Format("VirtualStoreGooglePlay.QueryCatalogData(): Consumed found previous purchase {0}", consumedPurchase.productId));
							};

							OnSimpleRequestFailed = delegate(string errorMessage)
							{
								GoogleIABManager.consumePurchaseFailedEvent -= OnSimpleRequestFailed;
								GoogleIABManager.consumePurchaseSucceededEvent -= OnConsumePurchaseSucceeded;

								Quavarel.Log(string.Format("VirtualStoreGooglePlay.QueryCatalogData(): Consumed found previous purchase {0} failed: {1}", currentPurchase.productId, errorMessage));
							};

							GoogleIABManager.consumePurchaseFailedEvent += OnSimpleRequestFailed;
							GoogleIABManager.consumePurchaseSucceededEvent += OnConsumePurchaseSucceeded;

							GoogleIAB.consumeProduct(currentPurchase.productId);
						}
					}
				}

				if (retrievedItemsInfo.Count > 0)
				{
					for (int i = 0; i < retrievedItemsInfo.Count; i++)
					{

						// The pattern matches a number with a dot or comma decimal at the very end
						// of the price text. Split with count 2 also returns captured groups, so
						// "$1.99" gives ["$", "1.99", ".", ""] and element 1 is "1.99". A price
						// where the number is not last, such as "1,99 €", gives no match and a
						// one-element array, so priceCurrencyCode stays empty.
						Regex priceCurrencyRegex = new Regex(@"(\d+(\.|\,)\d+)$");
						string priceCurrencyCode = string.Empty;

						GoogleSkuInfo currentResponse = retrievedItemsInfo[i];
						string displayName = currentResponse.title;

						// The variable named priceCurrencyCode ends up holding the numeric part,
						// while the currency code argument below comes from the SKU's own
						// priceCurrencyCode.
						string[] priceCurrencyItem = priceCurrencyRegex.Split(currentResponse.price, 2);

						if (priceCurrencyItem.Length > 1)
						{
							string priceAmount = priceCurrencyItem[1];
							if (!string.IsNullOrEmpty(priceAmount))
							{
								priceCurrencyCode = priceAmount;
							}
						}

						// The title is cut before its first '(', so "Coins (Game)" becomes "Coins
						// " with a trailing space. A title with no '(' makes IndexOf return -1,
						// and Substring then throws ArgumentOutOfRangeException.
						VirtualStoreItemData itemData = new VirtualStoreItemData(currentResponse.productId,
						                                                         priceCurrencyCode,
						                                                         currentResponse.priceCurrencyCode,
						                                                         displayName.Substring(0, displayName.IndexOf('(')));
						storeData.Add(itemData);
					}
				}
				else
				{
					Quavarel.Log("VirtualStoreGooglePlay.QueryCatalogData: Not found item catalog");
				}

				if (actionResult != null)
				{
					actionResult.Invoke(storeData);
				}

			};

			OnSimpleRequestFailed = delegate(string errorMessage)
			{
				GoogleIABManager.queryInventoryFailedEvent -= OnSimpleRequestFailed;
				GoogleIABManager.queryInventorySucceededEvent -= OnQueryInventorySucceeded;

				Quavarel.LogWarning(string.Format("VirtualStoreGooglePlay().RequestProductDataAsync: Request failed ({0})", errorMessage));

				if (actionResult != null)
				{
					actionResult.Invoke(null);
				}
			};

			GoogleIABManager.queryInventoryFailedEvent += OnSimpleRequestFailed;
			GoogleIABManager.queryInventorySucceededEvent += OnQueryInventorySucceeded;

			GoogleIAB.queryInventory(IapProductsIds);

		}
		
		/// <summary>
		/// Purchases the product.
		/// </summary>
		/// <param name="iapProductId">Iap product identifier.</param>
		/// <param name="actionResult">Action result.</param>
		private void PurchaseProduct(string iapProductId, System.Action<VirtualStorePurchaseReceipt> actionResult)
		{
			// Kept products are not consumed: the receipt comes straight from the purchase and is
			// stored in LastPurchasedReceipt. The consume-handler removals in this branch take out
			// whatever the shared fields hold from earlier requests.
			OnPurchaseSucceeded = delegate(GooglePurchase purchase)
			{
				if (purchase.productId.Contains("bundle") ||
				    purchase.productId.Contains("noads"))
				{
					Quavarel.Log("VirtualStoreGooglePlay.OrderPurchaseAsync(): Not consuming bundle product.");

					GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
					GoogleIABManager.purchaseFailedEvent -= OnRequestFailed;

					GoogleIABManager.consumePurchaseFailedEvent -= OnSimpleRequestFailed;
					GoogleIABManager.consumePurchaseSucceededEvent -= OnConsumePurchaseSucceeded;

					VirtualStorePurchaseReceipt bundlePurchaseReceipt = new VirtualStorePurchaseReceipt(purchase.orderId, purchase.originalJson, purchase.signature);
					LastPurchasedReceipt = bundlePurchaseReceipt;

					if (actionResult != null)
					{
						actionResult.Invoke(bundlePurchaseReceipt);
					}
				}
				else
				{
					Quavarel.Log(string.Format("VirtualStoreGooglePlay.PurchaseProduct(): Purchase succeeded. Proceeding with consume"));

					Quavarel.Log(string.Format("VirtualStoreGooglePlay.PurchaseProduct(): Received purchase: [{0}]", purchase.ToString()));

					// Purchase handlers are removed before the shared OnSimpleRequestFailed is
					// reassigned for the consume step. OnRequestFailed is a separate field, so the
					// reassignment does not affect it.
					GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
					GoogleIABManager.purchaseFailedEvent -= OnRequestFailed;

					OnSimpleRequestFailed = delegate(string errorMessage)
					{
						GoogleIABManager.consumePurchaseFailedEvent -= OnSimpleRequestFailed;
						GoogleIABManager.consumePurchaseSucceededEvent -= OnConsumePurchaseSucceeded;

						Quavarel.LogWarning(string.Format("VirtualStoreGooglePlay.OrderPurchaseAsync(): Consume product failed ({0})", errorMessage));

						// A consume failure yields the two-empty-string receipt and leaves
						// LastPurchasedReceipt unchanged, even though the purchase itself went
						// through.
						VirtualStorePurchaseReceipt purchaseReceipt = new VirtualStorePurchaseReceipt(string.Empty, string.Empty);

						if (actionResult != null)
						{
							actionResult.Invoke(purchaseReceipt);
						}
					};

					OnConsumePurchaseSucceeded = delegate(GooglePurchase consumedPurchase)
					{
						Quavarel.Log(string.Format("VirtualStoreGooglePlay.OrderPurchaseAsync(): Consume product succeeded"));

						GoogleIABManager.consumePurchaseFailedEvent -= OnSimpleRequestFailed;
						GoogleIABManager.consumePurchaseSucceededEvent -= OnConsumePurchaseSucceeded;

						// The receipt is built from the consumed purchase's order id, original
						// JSON and signature, and it also becomes LastPurchasedReceipt.
						VirtualStorePurchaseReceipt purchaseReceipt = new VirtualStorePurchaseReceipt(consumedPurchase.orderId, consumedPurchase.originalJson, consumedPurchase.signature);
						LastPurchasedReceipt = purchaseReceipt;

						if (actionResult != null)
						{
							actionResult.Invoke(purchaseReceipt);
						}
					};

					GoogleIABManager.consumePurchaseFailedEvent += OnSimpleRequestFailed;
					GoogleIABManager.consumePurchaseSucceededEvent += OnConsumePurchaseSucceeded;

					GoogleIAB.consumeProduct(purchase.productId);
				}
			};

			// The error code is only logged; the caller gets the same empty receipt as in the
			// other failure paths.
			OnRequestFailed = delegate(string errorMessage, int code)
			{
				GoogleIABManager.purchaseFailedEvent -= OnRequestFailed;
				GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucceeded;

				Quavarel.LogWarning(string.Format("VirtualStoreGooglePlay.OrderPurchaseAsync(): Can't buy items: [{0} => {1}]", code, errorMessage));

				VirtualStorePurchaseReceipt purchaseReceipt = new VirtualStorePurchaseReceipt(string.Empty, string.Empty);

				if (actionResult != null)
				{
					actionResult.Invoke(purchaseReceipt);
				}
			};

			// Both handlers are attached before purchaseProduct starts the purchase flow.
			GoogleIABManager.purchaseFailedEvent += OnRequestFailed;
			GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucceeded;

			GoogleIAB.purchaseProduct(iapProductId);
		}

		#endregion

		/// <summary>
		/// GooglePlay billing enabled state.
		/// </summary>
		private bool billingEnabled;

		/// <summary>
		/// Automatically completes purchases
		/// </summary>
		/// <value><c>true</c> if auto confirm purchases; otherwise, <c>false</c>.</value>
		private bool autoConfirmPurchases = true;
		
		#region Delegates

		/// <summary>
		/// Each handler field is assigned with = just before it is subscribed, which replaces any
		/// earlier delegate in that field, so each field holds one request's handler at a time.
		/// </summary>
		private event System.Action<string, int> OnRequestFailed;

		private event System.Action<string> OnSimpleRequestFailed;

		private event System.Action OnBillingSupported;

		private event System.Action<GooglePurchase> OnConsumePurchaseSucceeded;
		
		private event System.Action<string, string> OnPurchaseCompleteAwaitingVerification;

		private event System.Action<GooglePurchase> OnPurchaseSucceeded;

		private event System.Action<List<GooglePurchase>, List<GoogleSkuInfo>> OnQueryInventorySucceeded;

		#endregion
	}
}
