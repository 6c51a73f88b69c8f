using UnityEngine;
using Xunit;

/// <summary>The normal run through the player: sling, climb, coins, die, results, retry.</summary>
public class NormalRunTests : RunTest
{
	[Fact]
	public void SlingClimbAndFallShowsResultsSavesBestAndRetries()
	{
		Start();
		int coins = Game.Inventory.TotalCoins;
		Run("wait 4");
		Sling(0f, -2.2f);
		Run("wait 1.5");
		Assert.True(Game.State.IsPlaying);
		Assert.NotEqual("tplStart", Game.Player.Node.Template.Id);
		int height = Game.State.Score.Distance;
		int sessionCoins = Game.Inventory.SessionCoins;
		Assert.True(height > 0 && sessionCoins > 0, height + " " + sessionCoins);

		Sling(0f, 2.8f);
		string results = Run("wait 4", "screen");
		Assert.Contains("score: " + height, results);
		Assert.Contains("NewBestTitle: New best!", results);
		Assert.Equal(height, Game.Save.GetIntValue(GameSave.KeyInt.BEST_SCORE));
		Assert.Equal(1f, Game.Stats.GetStatPersistent("sessions"));
		Assert.Equal(height, Game.Stats.GetStatPersistent("totalDist"));

		// Retry: the run's coins (with those the fall passed) and the new-best bonus go to the bank; a new run waits on the start node.
		int runCoins = Game.Inventory.SessionCoins;
		Assert.True(runCoins >= sessionCoins + height, runCoins + " " + sessionCoins);
		Run("call Results OnClickedRetry", "wait 3");
		Assert.Equal(coins + runCoins, Game.Inventory.TotalCoins);
		Assert.Equal("tplStart", Game.Player.Node.Template.Id);
		Assert.Equal(0, Game.State.Score.Distance);
		AssertNoExceptions();
	}

	[Fact]
	public void ReleaseWithoutPullAndFallFromTheStartStartNoRun()
	{
		Start();
		Run("wait 4");
		// Let go at the node itself: no sling, the player still hangs from the start node.
		Vector2 node = Game.Player.Node.Position;
		Run("drag 0 -0.3", "wait 0.1", "drag " + node.x + " " + (node.y - 0.1f).ToString(System.Globalization.CultureInfo.InvariantCulture), "wait 0.2", "release", "wait 0.5");
		Assert.Equal("tplStart", Game.Player.Node.Template.Id);
		Assert.False(Game.State.IsPlaying);

		// Slung sideways past every node: falling before the run starts throws the player back up to the start node.
		Sling(2.2f, 0f);
		string screen = Run("wait 4", "screen");
		Assert.Equal("tplStart", Game.Player.Node.Template.Id);
		Assert.False(Game.State.IsPlaying);
		Assert.DoesNotContain("NewBest", screen);
		Assert.Equal(0f, Game.Stats.GetStatPersistent("sessions"));
		AssertNoExceptions();
	}
}
