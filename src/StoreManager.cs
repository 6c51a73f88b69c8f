/*
 * Provides a platform-neutral store front plus a simulated store for desktop builds. Subclasses
 * drive a lifecycle held in m_state: Init stores the product settings, Load moves to LOADING, and
 * a store that reaches READY reports through OnStoreLoaded. Purchases set m_waitingForStore and
 * end in ProductBuyComplete, which routes the result to OnProductPurchased or OnProductRestored
 * and clears the wait. UpdateStore is meant to be called repeatedly. The base version starts
 * loading only while the state is NONE and the network is reachable, and the desktop version also
 * advances its fake purchase timer.
 */
using UnityEngine;
using System;

public abstract class StoreManager
 {
	public enum IAPState
	{
		Purchased,
		Failed,
		Deferred,
		Restored,
		Cancelled
	}
	
	public enum StoreState
	{
		NONE,
		LOADING,
		READY,
		NOT_SUPPORTED
	}

	/// <summary>
	/// NONE is the only state from which the base UpdateStore calls Load, so returning to NONE lets
	/// a failed load be retried on a later update.
	/// </summary>
	protected StoreState m_state = StoreState.NONE;
	/// <summary>
	/// Set when a purchase or restore starts and cleared by ProductBuyComplete, so callers can
	/// block input while a transaction is in flight.
	/// </summary>
	protected bool m_waitingForStore = false;
	protected StoreSettings m_storeSettings;

	protected const string UNKNOWN_PRICE = "---";

	public System.Action<bool, string> OnProductPurchased = delegate { } ;
	public System.Action<string> OnProductRestored = delegate { } ;
    public System.Action<bool> OnStoreLoaded = delegate { };

	public delegate void ReconcileEvent(string productId);
    public event ReconcileEvent OnReconcileStoreItem;
    

    public abstract void BuyItem(string productId);
	internal abstract void RestorePurchases();
	protected abstract void Load();


	public abstract string GetProductPriceById(string productId);
	public abstract float GetProductValueById(string productId);
	public abstract string GetProductTitleById(string product);

	public void Destroy()
	{
		OnProductPurchased = delegate { } ;
		OnStoreLoaded = delegate { };
	}

	public virtual void Init(StoreSettings products)
	{
		m_storeSettings = products;
	}

	public bool IsWaitingForStore
	{
		get
		{
			return m_waitingForStore;
		}
	}

	public virtual void UpdateStore()
	{
		if (m_state == StoreState.NONE && Application.internetReachability != NetworkReachability.NotReachable)
		{
			Load();
		}
	}

    /// <summary>
    /// An event with no subscribers is null, so the check avoids invoking a null delegate.
    /// </summary>
    protected void ReconcileStoreItem(string productId)
    {
        if (OnReconcileStoreItem != null)
        {
            OnReconcileStoreItem(productId);
        }
    }

    public virtual void ConsumeUnconsumedProducts()
    {
    }

    public virtual bool HasUnconsumedProducts()
    {
        return false;
    }

	/// <summary>
	/// Every state, Deferred and Cancelled included, reaches the reset of m_waitingForStore, so
	/// each completion ends the wait. Failed reports OnProductPurchased(false, id) and also shows
	/// the buy-failure message when there is no network.
	/// </summary>
	protected virtual void ProductBuyComplete(IAPState state, string productId)
	{
		switch (state)
		{
			case IAPState.Purchased:
				if (OnProductPurchased != null)
				{
					OnProductPurchased(true, productId);
				}
				
				break;

			case IAPState.Restored:
				if (OnProductRestored != null)
				{
					OnProductRestored(productId);
				}
				
				break;

			case IAPState.Failed:
				if (OnProductPurchased != null)
				{
					OnProductPurchased(false, productId);
				}

				if (Application.internetReachability == NetworkReachability.NotReachable)
				{
					NativeUtils.ShowMessage(StringTable.GetString("GAME/BUY_FAIL_TITLE"), StringTable.GetString("GAME/BUY_FAIL_MSG"));
				}
				
				break;

			case IAPState.Deferred:
			case IAPState.Cancelled:
				// nil
				break;
		}

		m_waitingForStore = false;
	}

    internal bool IsReady()
    {
        return m_state == StoreManager.StoreState.READY;
    }
};

/// <summary>
/// Simulates a store with no platform service. Loading completes on the first UpdateStore after
/// Init, and purchases and restores finish after a random 2 to 5 second delay counted down with
/// Time.deltaTime.
/// </summary>
public class StoreManagerPC : StoreManager
{
	// dev
	private float m_debugStoreTimer;
	private string m_debugItemBuying;

	/// <summary>
	/// This is compared against Random.Range(0f, 1f), which never returns below 0, so at 0 every
	/// simulated purchase succeeds.
	/// </summary>
	private const float m_chanceOfFail = 0f;

	public override string GetProductPriceById(string productId)
	{
		for (int i = 0; i < m_storeSettings.m_products.Count; i ++)
		{
			if (productId == m_storeSettings.m_products[i].ProductId)
			{
				// Formats the configured base price with two decimals, so 0.99 becomes "$0.99".
				return string.Format("${0:0.00}", m_storeSettings.m_products[i].BasePrice);
			}
		}

		return "unknown";
	}

	public override string GetProductTitleById(string productId)
	{
		return "productTitle";
	}

	public override float GetProductValueById(string productId)
	{
		for (int i = 0; i < m_storeSettings.m_products.Count; i ++)
		{
			if (productId == m_storeSettings.m_products[i].ProductId)
			{
				return m_storeSettings.m_products[i].BasePrice;
			}
		}

		return -1;
	}

	public override void Init(StoreSettings products)
	{
		base.Init(products);

		if (m_state == StoreState.NONE)
		{
			Debug.Log("StoreManagerPC Inited");
			Load();
		}
	}

	protected override void Load()
	{
		m_state = StoreState.LOADING;
	}	

	public override void BuyItem(string productId)
	{
		Debug.Log("StoreManagerPC Buying " + productId);
		m_debugItemBuying = productId;
		m_debugStoreTimer = UnityEngine.Random.Range(2f, 5f);
		m_waitingForStore = true;
	}

	internal override void RestorePurchases()
	{
		Debug.Log("StoreManager.RestorePurchases ");
		// A null item marks the pending timer as a restore rather than a purchase when UpdateStore
		// sees it expire.
		m_debugItemBuying = null;
		m_debugStoreTimer = UnityEngine.Random.Range(2f, 5f);
		m_waitingForStore = true;
	}

	public override void UpdateStore()
	{
		if (m_state == StoreState.LOADING)
		{
			// Listeners run before the state changes to READY, so IsReady() still returns false
			// inside OnStoreLoaded.
			OnStoreLoaded(true);
			m_state = StoreState.READY;
		}

		if (m_debugStoreTimer > 0f)
		{
			m_debugStoreTimer -= Time.deltaTime;

			if (m_debugStoreTimer <= 0f)
			{
				if (m_debugItemBuying != null)
				{
					if (UnityEngine.Random.Range(0f, 1f) < m_chanceOfFail)
					{
						ProductBuyComplete(IAPState.Failed, m_debugItemBuying);
					}
					else
					{
						ProductBuyComplete(IAPState.Purchased, m_debugItemBuying);
					}
				}
				else
				{
					NativeUtils.ShowMessage(StringTable.GetString("GAME/RESTORE_OK_TITLE"), StringTable.GetString("GAME/RESTORE_OK_MSG"));

					// A simulated restore reports each non-consumable as purchased, then clears
					// the wait itself because ProductBuyComplete is not called on this path.
					for (int i = 0; i < m_storeSettings.m_products.Count; i ++)
					{
						if (!m_storeSettings.m_products[i].IsConsumable)
						{
							OnProductPurchased(true, m_storeSettings.m_products[i].ProductId);
						}
					}

					m_waitingForStore = false;
				}
			}
		}
	}
}
