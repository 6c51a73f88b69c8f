// Stand-in for Prime31's Google Play in-app billing plug-in (GoogleIAB, GoogleIABManager, GooglePurchase, GoogleSkuInfo):
// billing is supported; a purchase is unpaid (it fails) unless a test has set the next one paid.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Prime31
{
	public class GooglePurchase
	{
		public enum GooglePurchaseState { Purchased, Cancelled }

		public string productId;
		public string orderId;
		public GooglePurchaseState purchaseState;
		public string originalJson;
		public string signature;

		public override string ToString()
		{
			return "GooglePurchase " + productId + " " + orderId + " " + purchaseState;
		}
	}

	public class GoogleSkuInfo
	{
		public string productId;
		public string title;
		public string price;
		public long priceAmountMicros;
		public string priceCurrencyCode;

		public override string ToString()
		{
			return "GoogleSkuInfo " + productId + " " + price;
		}
	}

	public static class GoogleIABManager
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string, int> purchaseFailedEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		internal static void BillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
		internal static void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus); }
		internal static void PurchaseCompleteAwaitingVerification(string json, string signature) { if (purchaseCompleteAwaitingVerificationEvent != null) purchaseCompleteAwaitingVerificationEvent(json, signature); }
		internal static void PurchaseSucceeded(GooglePurchase purchase) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase); }
		internal static void PurchaseFailed(string error, int response) { if (purchaseFailedEvent != null) purchaseFailedEvent(error, response); }
		internal static void ConsumePurchaseSucceeded(GooglePurchase purchase) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase); }
		internal static void ConsumePurchaseFailed(string error) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error); }

		internal static void Reset()
		{
			billingSupportedEvent = null;
			billingNotSupportedEvent = null;
			queryInventorySucceededEvent = null;
			queryInventoryFailedEvent = null;
			purchaseCompleteAwaitingVerificationEvent = null;
			purchaseSucceededEvent = null;
			purchaseFailedEvent = null;
			consumePurchaseSucceededEvent = null;
			consumePurchaseFailedEvent = null;
		}
	}

	public static class GoogleIAB
	{
		const int RESULT_ERROR = 6;
		const int RESULT_ITEM_ALREADY_OWNED = 7;
		const int RESULT_ITEM_NOT_OWNED = 8;

		static bool s_nextPurchasePaid;
		static int s_orders;
		static readonly Dictionary<string, GoogleSkuInfo> s_prices = new Dictionary<string, GoogleSkuInfo>();

		/// The purchases owned (paid and not consumed), by product id.
		public static readonly Dictionary<string, GooglePurchase> StubOwned = new Dictionary<string, GooglePurchase>();

		/// Tests only: the next purchase is paid.
		public static void StubSetNextPurchasePaid()
		{
			s_nextPurchasePaid = true;
		}

		/// The store's price of a product (a product without one costs 0.99 USD).
		public static void StubSetPrice(string productId, string title, string price, long priceAmountMicros, string currencyCode)
		{
			s_prices[productId] = new GoogleSkuInfo { productId = productId, title = title, price = price, priceAmountMicros = priceAmountMicros, priceCurrencyCode = currencyCode };
		}

		public static void StubReset()
		{
			s_nextPurchasePaid = false;
			s_prices.Clear();
			StubOwned.Clear();
			GoogleIABManager.Reset();
		}

		public static void init(string publicKey)
		{
			// The public key is ignored and no signature is checked. Billing is always reported
			// supported on a later frame, so billingNotSupportedEvent is never raised here,
			// whereas the plug-in can report billing unsupported.
			StubEngine.Post(GoogleIABManager.BillingSupported);
		}

		public static void queryInventory(string[] skus)
		{
			StubEngine.Post(() =>
			{
				var purchases = new List<GooglePurchase>();
				var infos = new List<GoogleSkuInfo>();
				foreach (var sku in skus)
				{
					GoogleSkuInfo info;
					if (!s_prices.TryGetValue(sku, out info))
					{
						// A sku with no price set still gets a listing at $0.99 (990000 micros),
						// where Google Play leaves out products it does not know.
						info = new GoogleSkuInfo { productId = sku, title = sku, price = "$0.99", priceAmountMicros = 990000, priceCurrencyCode = "USD" };
					}
					infos.Add(info);
					GooglePurchase owned;
					if (StubOwned.TryGetValue(sku, out owned))
					{
						purchases.Add(owned);
					}
				}
				GoogleIABManager.QueryInventorySucceeded(purchases, infos);
			});
		}

		public static void purchaseProduct(string sku, string developerPayload = "")
		{
			bool paid = s_nextPurchasePaid;
			s_nextPurchasePaid = false;
			StubEngine.Post(() =>
			{
				if (StubOwned.ContainsKey(sku))
				{
					GoogleIABManager.PurchaseFailed("Item already owned", RESULT_ITEM_ALREADY_OWNED);
				}
				else if (!paid)
				{
					Debug.Log("GoogleIAB: purchase of " + sku + " not paid");
					GoogleIABManager.PurchaseFailed("Payment not completed", RESULT_ERROR);
				}
				else
				{
					string orderId = "GPA.stub-" + (++s_orders);
					// The signature is a fixed string, not a signature of originalJson as Google
					// Play gives, so it cannot pass a check against the app's key.
					var purchase = new GooglePurchase { productId = sku, orderId = orderId, purchaseState = GooglePurchase.GooglePurchaseState.Purchased, signature = "stub-signature" };
					purchase.originalJson = JsonConvert.SerializeObject(new { orderId, productId = sku, purchaseState = 0, developerPayload });
					StubOwned[sku] = purchase;
					GoogleIABManager.PurchaseCompleteAwaitingVerification(purchase.originalJson, purchase.signature);
					GoogleIABManager.PurchaseSucceeded(purchase);
				}
			});
		}

		public static void consumeProduct(string sku)
		{
			StubEngine.Post(() =>
			{
				GooglePurchase owned;
				if (StubOwned.TryGetValue(sku, out owned))
				{
					StubOwned.Remove(sku);
					GoogleIABManager.ConsumePurchaseSucceeded(owned);
				}
				else
				{
					GoogleIABManager.ConsumePurchaseFailed("Item not owned: " + sku + " (" + RESULT_ITEM_NOT_OWNED + ")");
				}
			});
		}
	}
}
