/*
 * Tests the coin shop and Google Play billing through stubs. GoogleIAB.StubOwned holds owned
 * purchases, StubSetNextPurchasePaid makes the next purchase succeed, and
 * EtceteraAndroid.StubAlerts records the alert dialogs shown.
 */
using Prime31;
using UnityEngine;
using Xunit;

public class StoreTests : PlayerTest
{
	const string PACK = "com.game.coins2";

	/// <summary>
	/// Adds a purchased entry for the product to the stub's owned list, as if a pack had been
	/// bought but not yet consumed.
	/// </summary>
	void Own(string productId)
	{
		GoogleIAB.StubOwned[productId] = new GooglePurchase { productId = productId, orderId = "GPA.old", purchaseState = GooglePurchase.GooglePurchaseState.Purchased };
	}

	[Fact]
	public void CoinShopListsPacksAndOnlyAPaidPurchaseGrantsCoins()
	{
		Start();
		Run("wait 2", "call UI(Clone) OnClickCoinBuy", "wait 1");
		int coins = Game.Inventory.TotalCoins;
		Assert.Contains("coins: 500\nprice: $0.99\ncoins: 2,000\nprice: $2.99\ncoins: 5,000\nprice: $4.99", Run("screen"));

		// No paid purchase is set up, so buying fails: the coins stay unchanged and a "Purchase
		// failed" alert is shown.
		Run("call buy_coins2 Buy", "wait 1");
		Assert.Equal(coins, Game.Inventory.TotalCoins);
		Assert.Equal("Purchase failed", EtceteraAndroid.StubAlerts[0].Title);

		GoogleIAB.StubSetNextPurchasePaid();
		Run("call buy_coins2 Buy", "wait 1");
		Assert.Equal(coins + 2000, Game.Inventory.TotalCoins);
		Assert.Contains("Text: " + (coins + 2000), Run("wait 2", "screen"));
		// Once granted, the pack is consumed, so the owned list is empty, and its persistent stat
		// counts one purchase.
		Assert.Empty(GoogleIAB.StubOwned);
		Assert.Equal(1f, Game.Stats.GetStatPersistent(PACK));
		AssertNoExceptions();
	}

	[Fact]
	public void AnUnconsumedPackIsGrantedOnceAndRestoreGrantsNothingMore()
	{
		Start();
		Own(PACK);
		Run("wait 2");
		int coins = Game.Inventory.TotalCoins;
		// The owned pack found at startup adds its 2000 coins to the default 150, once.
		Assert.Equal(150 + 2000, coins);
		Assert.Empty(GoogleIAB.StubOwned);

		Run("call Title OnOptions", "wait 1", "call Options OnClickedRestorePurchases", "wait 1");
		Assert.Equal(coins, Game.Inventory.TotalCoins);
		Assert.Contains(EtceteraAndroid.StubAlerts, a => a.Title == "Restore complete");
		AssertNoExceptions();
	}

	[Fact]
	public void OfflineTheShopSaysTheStoreIsNotReady()
	{
		Start();
		// Reachability is set after Start and before the shop opens.
		Application.internetReachability = NetworkReachability.NotReachable;
		Run("wait 2", "call UI(Clone) OnClickCoinBuy", "wait 1");
		Assert.False(Game.UI.Purchases.IsShowing());
		Assert.Equal("The purchase could not be completed.", EtceteraAndroid.StubAlerts[0].Message);
		AssertNoExceptions();
	}
}
