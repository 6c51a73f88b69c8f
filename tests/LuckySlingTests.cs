using System.Reflection;
using Xunit;

public class LuckySlingTests : RunTest
{
	/// <summary>A first start, then a second one after two sessions, when the first prize wheel is due.</summary>
	void StartAfterTwoSessions()
	{
		Start();
		Game.Stats.SetStat("sessions", 2, true);
		Run("focus off", "quit");
		Start();
		Run("wait 3");
	}

	/// <summary>Slings the player hanging on a node at (0, y) straight up.</summary>
	void SlingUp(float y)
	{
		Run($"drag 0 {y}", "wait 0.1", $"drag 0 {y - 2}", "wait 0.3", "release", "wait 1");
	}

	[Fact]
	public void PrizeWheelSpunAndWonThenBackToTheGame()
	{
		StartAfterTwoSessions();
		Assert.Equal(GameStateLuckySling.ID, Game.State.CurrentStateID);
		Assert.Contains("Text: 150", Run("screen"));

		SlingUp(-0.3f);
		Assert.Equal("tplLuckySlingLaunch", Game.Player.Node.Template.Id);
		Assert.False(Game.Level.PrizeSpinner.IsIdle);
		Run("wait 3");
		SlingUp(4.9f);
		int prize = Game.Level.PrizeSpinner.GetPrizeCoinsAmount();

		Assert.Equal(150 + prize, Game.Inventory.TotalCoins);
		Assert.Equal(1, Game.Stats.GetStatPersistent("luckySessions"));
		Assert.True(Game.Save.FirstTimeEvents.IsTutorialEventRegistered("firstPrizeWheel"));
		Assert.NotEqual("", Game.Save.GetStringValue(GameSave.KeyString.LAST_WHEEL_UPDATE_TIME));
		Run("wait 5");
		Assert.Equal(GameStateNormalGame.ID, Game.State.CurrentStateID);
		Assert.Contains("Text: " + (150 + prize), Run("screen"));

		// Till the next wheel, a run's results tell its time.
		ClimbAndFall();
		string results = Run("wait 3", "screen");
		Assert.Contains("TextOfferText: Next lucky sling", results);
		Assert.Contains("OfferTimer: 0:0", results);
		AssertNoExceptions();
	}

	[Fact]
	public void WheelOnlyWhenDueAndItsPrizeOnlyOnce()
	{
		Start();
		Run("wait 3");
		Assert.Equal(GameStateNormalGame.ID, Game.State.CurrentStateID);

		StartAfterTwoSessions();
		SlingUp(-0.3f);
		Run("wait 3");
		SlingUp(4.9f);
		int coins = Game.Inventory.TotalCoins;
		// A second grab of the prize node, or of any node but the start, is refused and pays nothing.
		Assert.False((bool)typeof(GameStateMachine).GetMethod("OnNodeAttach", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Game.State, new object[] { Game.Player, Game.Player.Node }));
		Assert.Equal(coins, Game.Inventory.TotalCoins);
		Run("wait 5");

		// Played: not due again until its interval has passed.
		Game.UI.ToTitle();
		Assert.Equal(GameStateNormalGame.ID, Game.State.CurrentStateID);
		Game.Offers.DebugHurryPrizeWheel();
		Game.UI.ToTitle();
		Assert.Equal(GameStateLuckySling.ID, Game.State.CurrentStateID);
		AssertNoExceptions();
	}
}
