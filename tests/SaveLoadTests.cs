/*
 * Checks what the save keeps across a focus loss, a quit and a new Start on the same data folder.
 * The first test changes the options, coins, unlocks, stats and best score, then reads them back
 * after a second start. The second test checks that coins saved from an unfinished run are added
 * once and their key cleared. It also checks that changes made after a quit from the back-key
 * prompt are lost even if the app loses focus during the quit delay.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

public class SaveLoadTests : PlayerTest
{
	[Fact]
	public void CoinsUnlocksStatsOptionsAndBestScoreSurviveFocusOffAndASecondStart()
	{
		Start();
		Run("wait 2", "call Title OnOptions", "wait 1", "call SfxToggle set_value 0", "call Options OnBack", "wait 1");
		// Starting from 150 coins, spending 50 leaves the 100 checked after the second start.
		Game.Inventory.SpendCoins(50);
		Game.Inventory.UnlockCharacter("alex");
		Game.Stats.AdjustStat("jumps", 3);
		// The scoreboard records 120 as the best score before the focus loss saves everything.
		Run("call Scoreboard OnScored 120", "focus off");

		Start();
		Run("wait 1");
		// The coin count is also shown on screen as "Text: 100".
		Assert.Equal(100, Game.Inventory.TotalCoins);
		Assert.True(Game.Inventory.IsCharacterUnlocked("alex"));
		Assert.False(Game.Inventory.IsCharacterUnlocked("sam"));
		Assert.Equal(3f, Game.Stats.GetStatPersistent("jumps"));
		Assert.Equal(120, Game.Scoreboard.GetMyBest());
		Assert.True(MasterAudio.Muted);
		Assert.Contains("Text: 100", Run("screen"));
		AssertNoExceptions();
	}

	[Fact]
	public void UnfinishedRunCoinsAreCreditedOnceAndChangesAfterQuitAreNotSaved()
	{
		Start();
		Run("wait 2");
		Game.Inventory.AddSessionCoins(30);
		// The 30 run coins are saved under SESSION_COINS, separately from the total.
		Game.Inventory.SaveSessionCoins();
		Run("focus off", "quit");
		Start();
		// On the next start the saved run coins are added (150 + 30 = 180) and the key is cleared
		// to 0.
		Assert.Equal(180, Game.Inventory.TotalCoins);
		Assert.Equal(0, Game.Save.GetIntValue(GameSave.KeyInt.SESSION_COINS));
		Run("wait 2", "focus off", "quit");
		Start();
		// A third start still shows 180, so the run coins are not added twice.
		Assert.Equal(180, Game.Inventory.TotalCoins);

		// Quitting from the prompt saves; a focus loss during the quit delay saves nothing more.
		Run("wait 2", "key back", "wait 1", "call Dialog OnClick BUTTON_0");
		Game.Stats.AdjustStat("jumps", 5);
		Game.Inventory.SpendCoins(80);
		// By the end of the wait the quit has completed; the 80 coins spent and the 5 jumps are
		// not kept.
		Run("focus off", "wait 1");
		Assert.True(Player.Ended);
		Start();
		Assert.Equal(180, Game.Inventory.TotalCoins);
		Assert.Equal(0f, Game.Stats.GetStatPersistent("jumps"));
		AssertNoExceptions();
	}
}
