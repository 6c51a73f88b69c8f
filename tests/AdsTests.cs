using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>A rewarded video for coins at the end of a run, music muted while it plays.</summary>
public class AdsTests : RunTest
{
	/// <summary>Climbs, then, as a player past the first session and the first prize wheel, falls to the results and their offer.</summary>
	void RunToOffer(int distance)
	{
		Climb(distance);
		Game.Stats.SetStat("sessions", 5, true);
		Game.Save.FirstTimeEvents.RegisterTutorialEvent("firstPrizeWheel");
		FallToResults();
		Run("wait 4");
	}

	[Fact]
	public void AFilledVideoOfferPaysItsRewardWithTheMusicMutedMeanwhile()
	{
		Start("--ads-fill");
		RunToOffer(45);
		var offer = Game.Offers.GetCurrentOffer();
		Assert.Equal(OfferManager.OfferCostType.WATCH_AD, offer.Cost);
		int coins = Game.Inventory.TotalCoins + Game.Inventory.SessionCoins;
		Run("call Results OnClickedOffer");
		Player.Frames(1);
		Assert.True(Game.MusicManager.Mute);
		Run("wait 3");
		Assert.False(Game.MusicManager.Mute);
		Assert.Single(MoPub.StubShown);
		Assert.True(Game.Offers.IsCurrentOfferCompleted);
		Assert.Equal(coins + 50, Game.Inventory.TotalCoins + Game.Inventory.SessionCoins);
		AssertNoExceptions();
	}

	[Fact]
	public void WithNoFillTheVideoOfferIsNotShownAndNothingIsGiven()
	{
		Start();
		RunToOffer(45);
		Assert.False(Game.AdManager.IsReadyToShowRewardedVideo());
		Assert.Null(Game.Offers.GetCurrentOffer());
		Assert.Empty(MoPub.StubShown);
		AssertNoExceptions();
	}

	[Fact]
	public void AnInterstitialAfterThePrizeWheelOnlyOnceItsIntervalHasPassed()
	{
		// A player past the first prize wheel, of three wheels played.
		Start("--ads-fill");
		Game.Stats.SetStat(StatDefines.LUCKY_SLINGS_PLAYED, 3, true);
		Game.Save.FirstTimeEvents.RegisterTutorialEvent("firstPrizeWheel");
		Run("wait 3");
		PlayPrizeWheel();
		Assert.Equal(new[] { "YOUR_MOPUB_INTERSTITIAL_AD_UNIT_ID" }, MoPub.StubShown);

		// The next wheel, before the static interval (240 s) has passed: not shown.
		PlayPrizeWheel();
		Assert.Single(MoPub.StubShown);
		Run("wait 230");
		PlayPrizeWheel();
		Assert.Equal(2, MoPub.StubShown.Count);
		Assert.Equal(2, UnityEngine.Analytics.Analytics.Sent.Count(e => e.Name == "staticInterstitialShown"));
		AssertNoExceptions();
	}
}
