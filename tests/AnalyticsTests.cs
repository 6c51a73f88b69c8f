using System.Linq;
using UnityEngine.Analytics;
using Xunit;

/// <summary>J28: a finished run and an accepted offer send their events with the parameters the code sets.</summary>
public class AnalyticsTests : JobsGTest
{
	[Fact]
	public void ARunAndAnAcceptedVideoOfferSendTheirEvents()
	{
		Start();
		MoPub.StubSetFill(true);
		Climb(45);
		Game.Stats.SetStat("sessions", 5, true);
		Game.Save.FirstTimeEvents.RegisterTutorialEvent("firstPrizeWheel");
		FallToResults();
		int distance = Game.State.Score.Distance;
		int coins = Game.Inventory.SessionCoins;
		Run("wait 4", "call Results OnClickedOffer", "wait 3");
		Assert.Equal(true, Analytics.Sent.Single(e => e.Name == "coinsForAd").Parameters["offerAccepted"]);
		var took = Analytics.Sent.Single(e => e.Name == "tookOffer").Parameters;
		Assert.Equal(("coinsForAd", 50), ((string)took["offer"], (int)took["coins"]));

		Run("call Results OnClickedRetry", "wait 3");
		var session = Analytics.Sent.Single(e => e.Name == "session").Parameters;
		Assert.Equal((distance, "monkey", true, true), ((int)session["score"], (string)session["character"], (bool)session["music"], (bool)session["sound"]));
		Assert.Equal(coins + 50, (int)session["coins"]);
		AssertNoExceptions();
	}
}
