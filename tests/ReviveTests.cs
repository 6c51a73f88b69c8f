/*
 * Tests the three ways to revive after a death in a run: a bonus item spent from the results,
 * coins spent on the results' offer, and a rewarded video shown by the MoPub stub. Each test
 * checks that the player is put back on the same grab node, that the run is playing again and that
 * HasRevived is set. FallToReviveOffer sets the session count and the first-wheel event before the
 * death, so the results offer a revive. It then reads the node the run kept for reviving.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Reviving after a death in a run.</summary>
public class ReviveTests : RunTest
{
	[Fact]
	public void ItemReviveSpendsTheItemPutsThePlayerOnTheNodeAndTheSecondDeathEnds()
	{
		Start();
		// One auto-revive item, granted as a prize would grant it, makes the item revive available
		// on the results.
		Award(NonCharacterPrizes.AUTO_REVIVE, 1);
		Run("wait 4");
		Sling(0f, -2.2f);
		Run("wait 1.5");
		// The node grabbed after the first sling is where the revive must put the player back.
		GrabNode node = Game.Player.Node;
		Sling(0f, 2.8f);
		Assert.Contains("ReviveCount: 1", Run("wait 4", "screen"));
		int coins = Game.Inventory.SessionCoins;

		Run("call Results OnClickedItemRevive", "wait 3");
		Assert.Equal(0, Game.Inventory.GetBonusCount(GameBonus.AUTO_REVIVE));
		Assert.Same(node, Game.Player.Node);
		Assert.True(Game.State.IsPlaying);
		Assert.True(Game.State.CurrentState.HasRevived);
		// Reviving with the item keeps the run's session coins unchanged.
		Assert.Equal(coins, Game.Inventory.SessionCoins);

		Sling(0f, 2.8f);
		Assert.Contains("score: ", Run("wait 4", "screen"));
		Assert.False(Game.State.IsPlaying);
		// After the second death the item revive button is disabled, since the only item was spent
		// and the run has already revived.
		Assert.False(StubEngine.ActiveObjects().Find(go => go.name == "ItemReviveButton").GetComponent<UIButton>().ButtonEnabled);
		AssertNoExceptions();
	}

	/// <summary>Climbs, then, as a player past 10 games and the first prize wheel, falls to the results and their offer; returns the node nearest the death.</summary>
	GrabNode FallToReviveOffer()
	{
		Climb(45);
		Game.Stats.SetStat("sessions", 10, true);
		Game.Save.FirstTimeEvents.RegisterTutorialEvent("firstPrizeWheel");
		FallToResults();
		Run("wait 4");
		// m_reviveNode is private, so reflection reads it from the normal game state to compare
		// with the node after the revive.
		return (GrabNode)typeof(GameStateNormalGame).GetField("m_reviveNode", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game.State.CurrentState);
	}

	[Fact]
	public void CoinReviveSpendsTheCoinsAndTheRunGoesOnFromTheNode()
	{
		Start();
		GrabNode node = FallToReviveOffer();
		// Without ads filled, the offer is the coin revive.
		Assert.Equal("reviveForCoins", Game.Offers.GetCurrentOffer().Id);
		int coins = Game.Inventory.TotalCoins;

		Run("call Results OnClickedOffer", "wait 4");
		// The coin revive costs 100 coins.
		Assert.Equal(coins - 100, Game.Inventory.TotalCoins);
		Assert.Same(node, Game.Player.Node);
		Assert.True(Game.State.IsPlaying);
		Assert.True(Game.State.CurrentState.HasRevived);
		AssertNoExceptions();
	}

	[Fact]
	public void VideoReviveOnAFilledVideoPutsThePlayerBackOnTheNode()
	{
		// "--ads-fill" makes a video available, and the offer changes to the ad revive.
		Start("--ads-fill");
		GrabNode node = FallToReviveOffer();
		Assert.Equal("reviveForAd", Game.Offers.GetCurrentOffer().Id);
		int coins = Game.Inventory.TotalCoins;

		Run("call Results OnClickedOffer", "wait 4");
		// Exactly one video was shown, and it cost no coins.
		Assert.Single(MoPub.StubShown);
		Assert.Equal(coins, Game.Inventory.TotalCoins);
		Assert.Same(node, Game.Player.Node);
		Assert.True(Game.State.IsPlaying);
		Assert.True(Game.State.CurrentState.HasRevived);
		AssertNoExceptions();
	}
}
