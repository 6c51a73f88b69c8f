using System.Globalization;
using UnityEngine;
using Xunit;

/// <summary>Runs of the normal game through the player: sling, climb, die, results.</summary>
public class NormalRunTests : PlayerTest
{
	/// <summary>Presses on the player, pulls by (dx, dy) and lets go.</summary>
	protected string Sling(float dx, float dy)
	{
		Vector2 p = Game.Player.Position;
		return Run(Drag(p.x, p.y), "wait 0.1", Drag(p.x + dx, p.y + dy), "wait 0.2", "release");
	}

	static string Drag(float x, float y)
	{
		return string.Format(CultureInfo.InvariantCulture, "drag {0} {1}", x, y);
	}

	/// <summary>From the title, a sling up to the first node, then one down: the player falls to its death.</summary>
	protected string ClimbAndFall()
	{
		Run("wait 4");
		Sling(0f, -2.2f);
		Run("wait 1.5");
		Sling(0f, 2.8f);
		return Run("wait 4", "screen");
	}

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

		// Retry: the run's coins (and the new-best bonus) go to the bank; a new run waits on the start node.
		Run("call results OnClickedRetry", "wait 3");
		Assert.Equal(coins + sessionCoins + height, Game.Inventory.TotalCoins);
		Assert.Equal("tplStart", Game.Player.Node.Template.Id);
		Assert.Equal(0, Game.State.Score.Distance);
		AssertNoExceptions();
	}
}
