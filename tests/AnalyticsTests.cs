/*
 * Runs the game through a run with an accepted video offer, then a prize wheel, a prize machine
 * game and two coin purchases, and checks each event's parameters in Analytics.Sent. The RunTest
 * helpers, such as Start, Climb, FallToResults, PlayPrizeWheel and Run, drive the game, and every
 * check reads the events after the step that sends them.
 */
using System.Linq;
using UnityEngine.Analytics;
using Prime31;
using Xunit;

/// <summary>A finished run and an accepted offer send their events with the parameters the code sets.</summary>
public class AnalyticsTests : RunTest
{
	[Fact]
	public void ARunAndAnAcceptedVideoOfferSendTheirEvents()
	{
		// Without --ads-fill no video offer is made (AdsTests shows the offer is null with no
		// fill), so the offer click below would accept nothing.
		Start("--ads-fill");
		Climb(45);
		// Five sessions and the first prize wheel done, as in AdsTests' RunToOffer, make the
		// results screen show its offer.
		Game.Stats.SetStat("sessions", 5, true);
		Game.Save.FirstTimeEvents.RegisterTutorialEvent("firstPrizeWheel");
		FallToResults();
		// Distance and session coins are read before the offer so the session event can be checked
		// against them: the distance is unchanged, and the coins are these plus the 50 the offer
		// pays.
		int distance = Game.State.Score.Distance;
		int coins = Game.Inventory.SessionCoins;
		// "wait 4" lets the offer come up, and "wait 3" lets the rewarded video play and pay out
		// before the events are read.
		Run("wait 4", "call Results OnClickedOffer", "wait 3");
		Assert.Equal(true, Analytics.Sent.Single(e => e.Name == "coinsForAd").Parameters["offerAccepted"]);
		var took = Analytics.Sent.Single(e => e.Name == "tookOffer").Parameters;
		Assert.Equal(("coinsForAd", 50), ((string)took["offer"], (int)took["coins"]));

		// The session event is only looked for after Retry and the wait that follows it.
		Run("call Results OnClickedRetry", "wait 3");
		var session = Analytics.Sent.Single(e => e.Name == "session").Parameters;
		Assert.Equal((distance, "monkey", true, true), ((int)session["score"], (string)session["character"], (bool)session["music"], (bool)session["sound"]));
		Assert.Equal(coins + 50, (int)session["coins"]);
		AssertNoExceptions();
	}

	[Fact]
	public void PrizeMachineAndPrizeWheelSessionsAndOnlyAPaidPurchaseSendTheirEvents()
	{
		Start();
		Game.Save.FirstTimeEvents.RegisterTutorialEvent("firstPrizeWheel");
		Run("wait 3");
		int coins = Game.Inventory.TotalCoins;
		PlayPrizeWheel();
		// The total read before the wheel makes the difference the coins the wheel gave, which the
		// event's coins parameter must equal.
		Assert.Equal(Game.Inventory.TotalCoins - coins, Analytics.Sent.Single(e => e.Name == "sessionLuckySling").Parameters["coins"]);

		Run("call Title OnPachinko", "wait 1", "call Pachinko OnClickPlay", "wait 3", "drag 0 -87.2", "wait 0.1", "drag 0.5 -89", "wait 0.5", "release", "wait 4",
			"call Pachinko OnEquipCharacter", "wait 3");
		Assert.Equal("NUM_2", Analytics.Sent.Single(e => e.Name == "pachinkoSlot").Parameters["slot"]);
		var pachinko = Analytics.Sent.Single(e => e.Name == "sessionPackinko").Parameters;
		Assert.Equal((4, true), ((int)pachinko["coins"], (bool)pachinko["won"]));

		// The first Buy is not paid, so no Transaction may be sent; StubSetNextPurchasePaid makes
		// only the following Buy a paid one.
		Run("call UI(Clone) OnClickCoinBuy", "wait 1", "call buy_coins2 Buy", "wait 1");
		Assert.DoesNotContain(Analytics.Sent, e => e.Name == "Transaction");
		GoogleIAB.StubSetNextPurchasePaid();
		Run("call buy_coins2 Buy", "wait 1");
		var sale = Analytics.Sent.Single(e => e.Name == "Transaction").Parameters;
		Assert.Equal(("com.game.coins2", 2.99m, "USD"), ((string)sale["productId"], (decimal)sale["amount"], (string)sale["currency"]));
		AssertNoExceptions();
	}
}
