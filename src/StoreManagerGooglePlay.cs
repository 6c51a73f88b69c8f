/*
 * Connects the generic store to Google Play billing through the Prime31 plugin's static events.
 * Init subscribes the handlers and starts billing setup. Billing support triggers Load, which
 * queries inventory for every configured product id. The first successful query caches the SKU
 * details and existing purchases, marks the store READY, reconciles owned purchases and fires
 * OnStoreLoaded. A purchase flows from BuyItem to OnPurchaseSucceeded or OnPurchaseFailed.
 * Consumables are consumed before success is reported through OnProductConsumeSuccess, while
 * non-consumables report at once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Prime31;

public class StoreManagerGooglePlay : StoreManager
{
	/// <summary>
	/// OnPurchaseFailed compares the reported error code with these values to choose between
	/// cancellation, restore and failure handling.
	/// </summary>
	public class BillingResponseCodes
	{
		public const int BILLING_RESPONSE_RESULT_OK = 0; // Success
		public const int BILLING_RESPONSE_RESULT_USER_CANCELED = 1; // User pressed back or canceled a dialog
		public const int BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE = 3; // Billing API version is not supported for the type requested
		public const int BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE = 4; // Requested product is not available for purchase
		public const int BILLING_RESPONSE_RESULT_DEVELOPER_ERROR = 5; // Invalid arguments provided to the API. This error can also indicate that the application was not correctly signed or properly set up for In-app Billing in Google Play, or does not have the necessary permissions in its manifest
		public const int BILLING_RESPONSE_RESULT_ERROR = 6; // Fatal error during the API action
		public const int BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED = 7; // Failure to purchase since item is already owned
		public const int BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED = 8; // Failure to consume since item is not owned

		public const int BILLINGHELPER_ERROR_BASE = -1000;
		public const int BILLINGHELPER_REMOTE_EXCEPTION = -1001; // IInAppBillingService has thrown an exception during the request
		public const int BILLINGHELPER_BAD_RESPONSE = -1002; // IInAppBillingService returned garbage response
		public const int BILLINGHELPER_VERIFICATION_FAILED = -1003; // Response integrity verification failed
		public const int BILLINGHELPER_SEND_INTENT_FAILED = -1004; // Failed to send an intent
		public const int BILLINGHELPERR_USER_CANCELLED = -1005;
		public const int BILLINGHELPER_UNKNOWN_PURCHASE_RESPONSE = -1006;
		public const int BILLINGHELPER_MISSING_TOKEN = -1007;
		public const int BILLINGHELPER_UNKNOWN_ERROR = -1008;
		public const int BILLINGHELPER_SUBSCRIPTIONS_NOT_AVAILABLE = -1009;
		public const int BILLINGHELPER_INVALID_CONSUMPTION = -1010;
	}

	private const string STORE_PUBLIC_KEY = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

	/// <summary>
	/// Set after the first successful inventory query. Later success callbacks are ignored, so the
	/// cached product and purchase lists are never replaced.
	/// </summary>
	private bool m_QueryInventorySuceeded = false;

	private const string SKU = "com.torlavan.sling";

	private List<GoogleSkuInfo> m_products;
	private List<GooglePurchase> m_purchases;

	// GooglePlay returns coinvalue as micros and as a float so divide by 1,000,000
	private const float MICROS_TO_UNITS = 0.000001f;

	#region init

	public StoreManagerGooglePlay()
	{

	}

	/// <summary>
	/// Subscription and GoogleIAB.init happen only while the state is NONE, so a repeat call after
	/// loading has begun only stores the settings.
	/// </summary>
	public override void Init(StoreSettings products)
	{
		base.Init(products);

		if (m_state == StoreState.NONE)
		{
			// Listen to all events for illustration purposes
			GoogleIABManager.billingSupportedEvent += OnBillingSupportedEvent;
			GoogleIABManager.billingNotSupportedEvent += OnBillingNotSupportedEvent;
			GoogleIABManager.queryInventorySucceededEvent += OnQueryInventorySuccess;
			GoogleIABManager.queryInventoryFailedEvent += OnQueryInventoryFailed;
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += OnPurchaseCompleteAwaitingVerificationEvent;
			GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucceeded;
			GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
			GoogleIABManager.consumePurchaseSucceededEvent += OnProductConsumeSuccess;
			GoogleIABManager.consumePurchaseFailedEvent += OnProductConsumeFail;

			GoogleIAB.init(STORE_PUBLIC_KEY);
		}
	}

	#endregion

	private void OnPurchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
	{
		Debug.Log("OnPurchaseCompleteAwaitingVerificationEvent " + purchaseData + " " + signature);
	}

	/// <summary>
	/// Once the state is NOT_SUPPORTED, the base UpdateStore stops calling Load, because it loads
	/// only from NONE.
	/// </summary>
	private void OnBillingNotSupportedEvent(string obj)
	{
		m_state = StoreState.NOT_SUPPORTED;
	}

	private void OnBillingSupportedEvent()
	{
		Load();
	}

	/// <summary>
	/// Sends one inventory query covering all configured ids, using the Google-specific id wherever
	/// one is set. The result arrives through OnQueryInventorySuccess or OnQueryInventoryFailed.
	/// </summary>
	protected override void Load()
	{
		Debug.Log("Loading Store Google");
		m_state = StoreState.LOADING;
		
		// build all items into a single array and run it
		string[] iaps = new string[m_storeSettings.m_products.Count];
		for (int j = 0; j < m_storeSettings.m_products.Count; j++)
		{
			iaps[j] = m_storeSettings.m_products[j].ProductId;
		}
		GoogleIAB.queryInventory(iaps);
	}

	#region get product info

	/// <summary>
	/// Returns null when the store is not READY or the id is missing from the queried SKU list. The
	/// price getter returns UNKNOWN_PRICE in the same cases.
	/// </summary>
	public override string GetProductTitleById(string productId)
	{
		if (IsReady())
		{
			GoogleSkuInfo product = GetProduct(productId);
			if (product != null)
			{
				return product.title;
			}
		}

		return null;
	}

	public override string GetProductPriceById(string productId)
	{	
		if (IsReady())
		{
			GoogleSkuInfo product = GetProduct(productId);
			if (product != null)
			{
				return product.price;
			}
		}

		return UNKNOWN_PRICE;
	}

	/// <summary>
	/// Returns the store's micros amount without MICROS_TO_UNITS scaling, for example 990000 for a
	/// 0.99 price, and -1 when the store is not ready or the id is not found.
	/// </summary>
	public override float GetProductValueById(string productId)
	{
		if (IsReady())
		{
			GoogleSkuInfo product = GetProduct(productId);
			if (product != null)
			{
				return product.priceAmountMicros;
			}
		}

		return -1f;
	}

	#endregion

	#region buy

	/// <summary>
	/// A purchase starts and m_waitingForStore is set only when the store is READY and the id is
	/// non-empty and matches a queried SKU. Every other path shows the buy-failure message and
	/// leaves the wait flag unchanged.
	/// </summary>
	public override void BuyItem(string productId)
	{
		Debug.Log("StoreManagerGoogle Store State : " + m_state);

		if (m_state == StoreState.READY)
		{
            if (!string.IsNullOrEmpty(productId))
            {
                GoogleSkuInfo prod = GetProduct(productId);
				if (prod.NotNull())
				{
					m_waitingForStore = true;				
					GoogleIAB.purchaseProduct(productId);
				}
				else
				{
					NativeUtils.ShowMessage(
						StringTable.GetString("GAME/BUY_FAIL_TITLE"),
						StringTable.GetString("GAME/BUY_FAIL_MSG"));
				}
            }
            else
            {
				NativeUtils.ShowMessage(
						StringTable.GetString("GAME/BUY_FAIL_TITLE"),
						StringTable.GetString("GAME/BUY_FAIL_MSG"));
            }
		}
		else
		{
			NativeUtils.ShowMessage(
				StringTable.GetString("GAME/BUY_FAIL_TITLE"),
				StringTable.GetString("GAME/BUY_FAIL_MSG"));
		}
	}

	/// <summary>
	/// Linear search of the SKU list from the inventory query, returning the first match or null.
	/// Callers check for READY first, because m_products is assigned only when the query succeeds.
	/// </summary>
	private GoogleSkuInfo GetProduct(string id)
	{
		for (int i = 0; i < m_products.Count; i++) 
		{
			if (m_products[i].productId == id)
			{
				return m_products[i];
			}
		}

		return null;
	}

	#endregion	

	#region restore

	/// <summary>
	/// Works from the purchase list cached at the inventory query instead of querying again. The
	/// success message appears right away, before any consume callback arrives.
	/// </summary>
	internal override void RestorePurchases()
	{	
		if (m_state == StoreState.READY)
		{
			ReconcileStoreData();

			NativeUtils.ShowMessage(
				StringTable.GetString("GAME/RESTORE_OK_TITLE"),
				StringTable.GetString("GAME/RESTORE_OK_MSG"));
		}
		else
		{
			NativeUtils.ShowMessage(
				StringTable.GetString("GAME/RESTORE_FAIL_TITLE"),
				StringTable.GetString("GAME/RESTORE_FAIL_MSG"));
		}
	}

	/// <summary>
	/// Reports each cached purchase that matches a configured product as Restored. Purchases with
	/// no configured product are skipped.
	/// </summary>
	public void ReconcileStoreData()
	{
		Debug.Log("Reconciling Store Data.  Store State is : " + m_state);
		if (m_state == StoreState.READY)
		{
			for (int i = 0; i < m_purchases.Count; i ++)
			{
				StoreSettings.StoreItem storeItem = m_storeSettings.GetStoreItemByProductId(m_purchases[i].productId);
				if (storeItem.NotNull())
				{
					if (storeItem.IsConsumable)
					{
						Debug.Log("ReconcileStoreData Completing Unfinished Consumable Purchase: " + storeItem.ProductId);
						// A reconciled consumable raises OnProductRestored now and
						// OnProductPurchased again once the consume succeeds.
						GoogleIAB.consumeProduct(storeItem.ProductId);
						ProductBuyComplete(IAPState.Restored, storeItem.ProductId);
						// This must come after ProductBuyComplete, which clears the flag. The
						// order keeps the wait active until OnProductConsumeSuccess or
						// OnProductConsumeFail ends it.
						m_waitingForStore = true; // should now lock the screen until product is consumed.
					}
					else
					{
						Debug.Log("ReconcileStoreData Reconciling Purchased: " + storeItem.ProductId);
						ProductBuyComplete(IAPState.Restored, storeItem.ProductId);
					}
				}
			}
		}
	}

	/// <summary>
	/// Clears the wait directly rather than through ProductBuyComplete, so no purchase event is
	/// raised for the failed consume.
	/// </summary>
	private void OnProductConsumeFail(string obj)
	{
		Debug.Log("OnProductConsumeFail : " + obj);
		NativeUtils.ShowMessage(
				StringTable.GetString("GAME/BUY_FAIL_TITLE"),
				StringTable.GetString("GAME/BUY_FAIL_MSG"));
		m_waitingForStore = false;
	}

	/// <summary>
	/// Success of a consumable is reported only here, after consumption is confirmed.
	/// ProductBuyComplete also clears the wait.
	/// </summary>
	private void OnProductConsumeSuccess(GooglePurchase purchase)
	{
		Debug.Log("OnProductConsumeSucess : " + purchase.productId);
		ProductBuyComplete(IAPState.Purchased, purchase.productId);
	}

	#endregion

	private void OnPurchaseSucceeded(GooglePurchase responce)
	{
		Debug.Log("OnPurchaseSuccess " + responce.productId);

		if (responce.NotNull())
		{
			string productId = responce.productId;

			StoreSettings.StoreItem storeItem = m_storeSettings.GetStoreItemByProductId(productId);
			
			if (storeItem.NotNull())
			{
				Debug.Log("OnTransactionComplete " + productId + " Consumable " + storeItem.IsConsumable);
				
				// A Purchased consumable only reports analytics and sets consume at this point.
				// Granting happens later, in OnProductConsumeSuccess.
				if (storeItem.IsConsumable)
				{
					bool consume = false;
					if (responce.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
					{
						consume = true;

						for (int i = 0; i < m_products.Count; i++) 
						{
							if (responce.productId == m_products[i].productId)
							{
								// Converts micros to currency units before reporting, so 990000 *
								// 0.000001 gives 0.99.
								AnalyticsEvents.ReportPurchase(productId, m_products[i].priceAmountMicros * MICROS_TO_UNITS, m_products[i].priceCurrencyCode, responce.originalJson, responce.signature);
								break;
							}
						}
					}
					else if (responce.purchaseState == GooglePurchase.GooglePurchaseState.Cancelled)
					{
						ProductBuyComplete(IAPState.Failed, responce.productId);
						NativeUtils.ShowMessage(
							StringTable.GetString("GAME/BUY_FAIL_TITLE"),
							StringTable.GetString("GAME/BUY_FAIL_MSG"));
					}
					else
					{
						Debug.LogError("StoreManagerGooglePlay.  Got an unknown response in OnPurchaseSuceeded for a consumale item.");
					}
					
					if (consume)
					{
						Debug.Log("Consuming " + productId);
						GoogleIAB.consumeProduct(responce.productId);
					}
				}
				else
				{
					// Non-consumables are reported as purchased immediately, before the analytics
					// lookup.
					if (responce.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
					{
						ProductBuyComplete(IAPState.Purchased, responce.productId);
						for (int i = 0; i < m_products.Count; i++) 
						{
							if (responce.productId == m_products[i].productId)
							{
								AnalyticsEvents.ReportPurchase(productId, m_products[i].priceAmountMicros * MICROS_TO_UNITS, m_products[i].priceCurrencyCode, responce.originalJson, responce.signature);
								break;
							}
						}
					}
					else if (responce.purchaseState == GooglePurchase.GooglePurchaseState.Cancelled)
					{
						ProductBuyComplete(IAPState.Failed, responce.productId);
						NativeUtils.ShowMessage(
							StringTable.GetString("GAME/BUY_FAIL_TITLE"),
							StringTable.GetString("GAME/BUY_FAIL_MSG"));
					}
					else
					{
						Debug.LogError("StoreManagerGooglePlay.  Got an unknown response in OnPurchaseSuceeded for a non consumable item.");
					}
				}
			}	
			else
			{
				Debug.LogError("Game has attempted to purchase a ProductID that does not exist on Google Play Store : " + responce.productId);
				NativeUtils.ShowMessage(
					StringTable.GetString("GAME/BUY_FAIL_TITLE"),
					StringTable.GetString("GAME/BUY_FAIL_MSG"));
			}
		}
	}

	/// <summary>
	/// A user cancellation completes as Cancelled, which raises no event but clears the wait. An
	/// already-owned item triggers reconciliation of the cached purchases. Any other code reports a
	/// failure with a null product id and shows the message.
	/// </summary>
	private void OnPurchaseFailed(string error, int errorCode)
	{
		Debug.Log("StoremanagerGoogle OnPurchaseFail.  error : " + error + " errorCode is : " + errorCode);
		if (errorCode == BillingResponseCodes.BILLINGHELPERR_USER_CANCELLED)
		{
			ProductBuyComplete(IAPState.Cancelled, null);
		}
		else if (errorCode == BillingResponseCodes.BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED)
		{
			Debug.LogError("OnPurchaseFailed : This item is already owned, trying to restore it now");
			ReconcileStoreData();
		}
		else
		{
			ProductBuyComplete(IAPState.Failed, null);
			NativeUtils.ShowMessage(
				StringTable.GetString("GAME/BUY_FAIL_TITLE"),
				StringTable.GetString("GAME/BUY_FAIL_MSG"));
		}
	}

	private void OnQueryInventorySuccess(List<GooglePurchase> purchases, List<GoogleSkuInfo> products)
	{
		if (!m_QueryInventorySuceeded)
		{
			Debug.Log("OnQueryInventorySuccess products " + products.Count + " purchases " + purchases.Count);
			
			
			m_products = products;
			m_purchases = purchases;
				
				
			for (int i = 0; i < m_purchases.Count; i++) 
			{
				Debug.Log("PURCHASED ITEM : " + m_purchases[i]);
			}
			
			for (int i = 0; i < m_products.Count; i++)  // Write Inventory to Log
			{
				Debug.Log("INVENTORY : " + m_products[i]);
			}
				
			// READY must be set before ReconcileStoreData, because that method does nothing in any
			// other state. OnStoreLoaded follows, so listeners run after purchases have been
			// reconciled.
			m_state = StoreState.READY;
			ReconcileStoreData();
			OnStoreLoaded(true);
			m_QueryInventorySuceeded = true;
		}
	}

	private void OnQueryInventoryFailed(string obj)
	{
		// Resetting to NONE lets the base UpdateStore call Load again on a later update while the
		// network is reachable.
		m_state = StoreState.NONE;
		Debug.Log("Inventory Load Failed");
		OnStoreLoaded(false);
	}

	public override void UpdateStore()
	{
		base.UpdateStore();
	}

	public override bool HasUnconsumedProducts()
	{
		return false;
	}
}
