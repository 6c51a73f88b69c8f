using UnityEngine;
using Xunit;

/// <summary>J5: reviving after a death in a run.</summary>
public class ReviveTests : RunTest
{
	[Fact]
	public void ItemReviveSpendsTheItemPutsThePlayerOnTheNodeAndTheSecondDeathEnds()
	{
		Start();
		Award(NonCharacterPrizes.AUTO_REVIVE, 1);
		Run("wait 4");
		Sling(0f, -2.2f);
		Run("wait 1.5");
		GrabNode node = Game.Player.Node;
		Sling(0f, 2.8f);
		Assert.Contains("ReviveCount: 1", Run("wait 4", "screen"));
		int coins = Game.Inventory.SessionCoins;

		Run("call Results OnClickedItemRevive", "wait 3");
		Assert.Equal(0, Game.Inventory.GetBonusCount(GameBonus.AUTO_REVIVE));
		Assert.Same(node, Game.Player.Node);
		Assert.True(Game.State.IsPlaying);
		Assert.True(Game.State.CurrentState.HasRevived);
		Assert.Equal(coins, Game.Inventory.SessionCoins);

		Sling(0f, 2.8f);
		Assert.Contains("score: ", Run("wait 4", "screen"));
		Assert.False(Game.State.IsPlaying);
		Assert.False(StubEngine.ActiveObjects().Find(go => go.name == "ItemReviveButton").GetComponent<UIButton>().ButtonEnabled);
		AssertNoExceptions();
	}
}
