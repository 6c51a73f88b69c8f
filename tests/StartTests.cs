/*
 * Tests game startup through the PlayerTest harness. Each test calls Start, drives the game with
 * Run command strings (waits, UI calls, focus changes, quit), then checks the save, inventory,
 * music and screen text. The cases are a first launch, a relaunch that keeps an option, migration
 * of an older save, and fallback from an unreadable coin entry and a locked selected character.
 */
using UnityEngine;
using Xunit;

public class StartTests : PlayerTest
{
	[Fact]
	public void StartShowsTitleSavesFirstPlayDefaultsAndPlaysAmbientAfterOneSecond()
	{
		Start();
		// Right after Start the music is not playing; after waiting past one second the screen
		// shows the ambient song.
		Assert.False(Game.MusicManager.IsPlaying);
		Run("wait 1.1");
		string screen = Run("screen");
		Assert.True(Game.UI.Title.IsShowing());
		Assert.Contains("Text: 150", screen);
		Assert.Contains("music: songAmbient", screen);
		Assert.Equal(new[] { 1, 1, 1 }, new[] { Game.Save.GetIntValue(GameSave.KeyInt.OPTION_ENABLED_MUSIC),
			Game.Save.GetIntValue(GameSave.KeyInt.OPTION_ENABLED_SFX), Game.Save.GetIntValue(GameSave.KeyInt.OPTION_ENABLED_HEAD_START) });
		Assert.Equal("1.0", Game.Save.GetStringValue(GameSave.KeyString.LAST_PLAYED_VERSION));
		Assert.True(Game.Instance.NewVersion);
		AssertNoExceptions();
	}

	[Fact]
	public void SecondStartKeepsChoicesAndANewVersionMigratesLegacyCoins()
	{
		Start();
		// Turns music off through the options toggle, then loses focus and quits, so the second
		// Start reads the stored choice.
		Run("wait 2", "call Title OnOptions", "wait 1", "call MusicToggle set_value 0", "focus off", "quit");
		Start();
		Assert.False(Game.Instance.NewVersion);
		Assert.False(Game.MusicManager.MusicEnabled);
		Assert.Equal(0, Game.Save.GetIntValue(GameSave.KeyInt.OPTION_ENABLED_MUSIC));
		Run("wait 1", "quit");

		// A save of an older version, with coins still under the legacy key: migrated once.
		PlayerPrefs.SetString("LAST_PLAYED_VERSION", "0.9");
		PlayerPrefs.SetInt("COINS", 40);
		PlayerPrefs.SetInt("RATE_US_STATUS", 1);
		PlayerPrefs.Save();
		Start();
		Assert.True(Game.Instance.NewVersion);
		Assert.Equal("1.0", Game.Save.GetStringValue(GameSave.KeyString.LAST_PLAYED_VERSION));
		Assert.Equal(RateUsStatus.NOT_YET, (RateUsStatus)Game.Save.GetIntValue(GameSave.KeyInt.RATE_US_STATUS));
		// 190 is the 150 coins a fresh save shows plus the 40 legacy coins; the legacy key then
		// reads zero.
		Assert.Equal(190, Game.Inventory.TotalCoins);
		Assert.Equal(0, Game.Save.GetIntValue(GameSave.KeyInt.COINS));
		Assert.False(Game.MusicManager.MusicEnabled);
		AssertNoExceptions();
	}

	[Fact]
	public void UnreadableCoinsAndALockedSelectedCharacterFallBackToDefaults()
	{
		Start();
		Run("wait 1", "quit");
		// Stores text under "cn" that is not valid JSON; the coin count then falls back to 150.
		PlayerPrefs.SetString("cn", "{not json");
		PlayerPrefs.SetString("SELECTED_CHAR", "dragon");
		PlayerPrefs.Save();
		Start();
		Run("wait 2");
		Assert.Equal(150, Game.Inventory.TotalCoins);
		Assert.Equal("monkey", Game.Player.Template.Id);
		Assert.Contains("CharacterName: monkey", Run("screen"));
		AssertNoExceptions();
	}
}
