using Prime31;
using Xunit;

/// <summary>The offer after a run, chosen by its conditions, shown on the results and taken.</summary>
public class EndOfRunOfferTests : RunTest
{
	/// <summary>A returning player: one game played, the first lucky sling played, one game since the last special offer.</summary>
	void Returning()
	{
		Start();
		Game.Stats.SetStat("sessions", 1, true);
		Game.Stats.SetStat("sessionsSincePurchaseOffer", 1, true);
		Game.Offers.RegisterPrizeWheelPlayed();
	}

	/// <summary>From the title, climbs past the height an offer needs and falls; returns the results screen with its offer.</summary>
	string ClimbHighAndFall()
	{
		Climb(45);
		FallToResults();
		return Run("wait 6", "screen");
	}

	[Fact]
	public void ARunEndsTheOfferShowsAndTakingItGrantsItsCoins()
	{
		Returning();
		string results = ClimbHighAndFall();
		Assert.Contains("PurchaseCoins: 3000", results);
		int coins = Game.Inventory.TotalCoins;
		Run("call Results OnClickedOffer", "wait 1");	// unpaid: nothing, the offer stays
		Assert.Equal(coins, Game.Inventory.TotalCoins);

		GoogleIAB.StubSetNextPurchasePaid();
		Run("call Results OnClickedOffer", "wait 1");
		Assert.Equal(coins + 3000, Game.Inventory.TotalCoins);
		Assert.Equal(1f, Game.Stats.GetStatPersistent("highestPurchasedTier"));
		Assert.Empty(GoogleIAB.StubOwned);
		// A second tap on the taken offer buys nothing more.
		GoogleIAB.StubSetNextPurchasePaid();
		Run("call Results OnClickedOffer", "wait 1");
		Assert.Equal(coins + 3000, Game.Inventory.TotalCoins);
		AssertNoExceptions();
	}

	[Fact]
	public void AShortRunShowsAGameplayTip()
	{
		Returning();
		ClimbAndFall();
		Assert.Contains("GameplayTipText: ", Run("wait 3", "screen"));
		AssertNoExceptions();
	}

	[Fact]
	public void TheOfferFollowsThePurchaseTierAndIntervalAndTheCoinSaleDoublesIt()
	{
		Returning();
		Game.Stats.SetStat("highestPurchasedTier", 1, true);	// the first special was bought before
		Game.LiveOps.UpdateData(JSONObject.Create("{\"promo.coins\":\"coinDouble\"}"));	// as the backend's title data sets it
		Assert.Contains("PurchaseCoins: 8000", ClimbHighAndFall());
		int coins = Game.Inventory.TotalCoins;
		GoogleIAB.StubSetNextPurchasePaid();
		Run("call Results OnClickedOffer", "wait 1");
		Assert.Equal(coins + 16000, Game.Inventory.TotalCoins);

		// The next run: one game since the last special offer, and no offer for the top tier bought.
		Run("call Results OnClickedRetry", "wait 3");
		Assert.DoesNotContain("PurchaseCoins", ClimbHighAndFall());
		Assert.Null(Game.Offers.GetCurrentOffer());
		AssertNoExceptions();
	}
}
