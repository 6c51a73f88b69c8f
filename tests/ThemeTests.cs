using Xunit;

public class ThemeTests : PlayerTest
{
	/// <summary>The character select opened from the title, then the next theme of the shop browsed.</summary>
	string BrowseNextTheme()
	{
		Start();
		return Run("wait 3", "call Title OnClickedCharacterSelect", "wait 2", "call CharacterSelect OnClickNextTheme", "wait 1", "screen");
	}

	[Fact]
	public void LockedThemeBoughtIsSavedAndApplied()
	{
		string screen = BrowseNextTheme();
		Assert.Contains("ThemeStatus: Theme locked", screen);
		Assert.Contains("ThemePrice: $", screen);
		Assert.Equal("themeNight", Game.Inventory.CurrentTheme.Id);

		Prime31.GoogleIAB.StubSetNextPurchasePaid();
		Run("call CharacterSelect OnClickThemeUnlock", "wait 2");
		Assert.True(Game.Inventory.IsThemeUnlocked("themeNight"));
		Assert.Equal(2, Game.Inventory.GetNumUnlockedThemes());
		Assert.Equal("themeNight", Game.Save.GetStringValue(GameSave.KeyString.SELECTED_THEME));
		Assert.Equal(GameStateNormalGame.ID, Game.State.CurrentStateID);
		AssertNoExceptions();

		Run("focus off", "quit");
		Start();
		Run("wait 2");
		Assert.Equal("themeNight", Game.Inventory.CurrentTheme.Id);
	}

	[Fact]
	public void UnpaidOrPreviewedThemeStaysLockedAndSetsCountTheirCharacters()
	{
		BrowseNextTheme();
		// Unpaid: nothing unlocked or saved; back from the preview the selected theme returns.
		Run("call CharacterSelect OnClickThemeUnlock", "wait 2");
		Assert.False(Game.Inventory.IsThemeUnlocked("themeNight"));
		Assert.Equal("themeDefault", Game.Save.GetStringValue(GameSave.KeyString.SELECTED_THEME));
		Run("call CharacterSelect OnClickBackFromTheme");
		Assert.Equal("themeDefault", Game.Inventory.CurrentTheme.Id);

		// The set photo counts the set's unlocked and all characters.
		Game.Inventory.UnlockCharacter("alex");
		Assert.Contains("ScreenieTextInfo: 2 / 5", Run("call CharacterSelect TakeScreenie", "wait 1", "screen"));
		AssertNoExceptions();
	}
}
