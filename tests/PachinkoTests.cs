using System.Reflection;
using UnityEngine;
using Xunit;

public class PachinkoTests : RunTest
{
	/// <summary>Opens the prize machine from the title.</summary>
	string OpenPrizeMachine()
	{
		Start();
		return Run("wait 3", "call Title OnPachinko", "wait 1", "screen");
	}

	[Fact]
	public void PayDropWinAndEquip()
	{
		Assert.Contains("PachinkoCost: 30", OpenPrizeMachine());
		string prize = Game.Offers.GetPrize(1);
		Assert.True(Game.Entities.GetTemplate<CharacterTemplate>("character", prize).IsPlayable);

		Run("call Pachinko OnClickPlay", "wait 3");
		Assert.Equal(120, Game.Inventory.TotalCoins);
		Assert.Equal("monkey", Game.Player.Template.Id);
		// Slung a little to the left, the player drops onto the second prize of the rack.
		Run("drag 0 -87.2", "wait 0.1", "drag 0.5 -89", "wait 0.5", "release", "wait 4");
		Assert.Equal(prize, Game.Offers.RecentPrizeUnlock);
		Assert.True(Game.Inventory.IsCharacterUnlocked(prize));
		Assert.Null(Game.Offers.GetPrize(1));
		Assert.Contains("ResultCharacterText: " + prize + "\nResultText: You won!", Run("screen"));

		Run("call Pachinko OnEquipCharacter", "wait 3");
		Assert.Equal(GameStateNormalGame.ID, Game.State.CurrentStateID);
		Assert.Equal(prize, Game.Save.GetStringValue(GameSave.KeyString.SELECTED_CHAR));
		Assert.Equal(prize, Game.Player.Template.Id);

		// Back at the title the rack is out of the normal level's reach, so the sling grabs a node of the level; with two characters owned
		// (the title's collision set) a fall ends the run at the results.
		Run("wait 1");
		Sling(0f, -2.2f);
		Run("wait 1.5");
		Assert.True(Game.State.IsPlaying);
		Assert.NotEqual("tplPrize", Game.Player.Node.Template.Id);
		Assert.Contains("NewBestTitle: New best!", FallToResults());
		AssertNoExceptions();
	}

	[Fact]
	public void TooFewCoinsOpensTheShopAndHurryBuysNewPrizes()
	{
		OpenPrizeMachine();
		Game.Inventory.DebugStealCoins();
		Run("call Pachinko OnClickPlay", "wait 1");
		Assert.True(Game.UI.Purchases.IsShowing());
		Assert.False(Game.State.IsReady);
		Assert.Equal(0, Game.Inventory.TotalCoins);

		// Every prize won: the play button turns into a hurry for new prizes.
		for (int slot = 0; slot < 5; slot++)
		{
			Game.Offers.WinPrize(Game.Offers.GetPrize(slot), slot);
		}
		Assert.Equal(0, Game.Offers.NumPrizesAvailable);
		Game.Inventory.AddSessionCoins(600);
		Game.Inventory.ApplySessionCoins();
		Game.UI.Purchases.Hide();
		Game.UI.PachinkoBack();
		Assert.Contains("PachinkoCost: 500", Run("wait 2", "call Title OnPachinko", "wait 1", "screen"));
		Run("call Pachinko OnClickPlay", "wait 1");
		Assert.Equal(100, Game.Inventory.TotalCoins);
		Assert.Equal(5, Game.Offers.NumPrizesAvailable);
		AssertNoExceptions();
	}

	[Fact]
	public void ARegularPrizeAfterARareOneHasTheRegularNameColour()
	{
		OpenPrizeMachine();
		// The rare set's names are red, as a set's asset may make them.
		Color red = new Color(1f, 0f, 0f, 1f);
		typeof(CharacterSet).GetField("m_textColor", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Game.Inventory.GetCharacterSet("setRare"), red);
		// Two plays won in turn, as the machine's results show them: a rare prize, then a regular one.
		Game.Offers.WinPrize("dragon", -1);
		Run("call Pachinko ShowResults", "wait 2");
		Assert.Equal(red, Game.UI.PrizeRender.m_characterName.color);
		Run("call Pachinko OnContinue", "wait 3");
		Game.Offers.WinPrize("sam", -1);
		Run("call Pachinko ShowResults", "wait 2");
		Assert.Equal(Color.white, Game.UI.PrizeRender.m_characterName.color);
		AssertNoExceptions();
	}
}
