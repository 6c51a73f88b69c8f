/*
 * Drives the options screen through the player's command line and then checks the result in the
 * save, the audio, the localisation and the URLs the stub engine recorded as opened. The first
 * test switches music and sound effects off and replays on, opens the privacy, support and credits
 * links, follows the credits' Facebook link, switches the language to French and backs out to the
 * title. The second test checks that muted sound comes back when the toggles are switched on. It
 * then walks the notification toggle through the permission states the save can hold, and finally
 * checks that the toggle's container is hidden once notifications are off for good.
 */
using System;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

public class OptionsTests : PlayerTest
{
	[Fact]
	public void TogglesAreSavedAndAppliedLinksOpenLanguageRelocalisesAndCreditsGoBack()
	{
		Start();
		Run("wait 2", "call Title OnOptions", "wait 1", "call MusicToggle set_value 0", "call SfxToggle set_value 0", "call ReplaysToggle set_value 1",
			"call Options OnClickPrivacy", "call Options OnClickSupport", "call Options OnClickCredits", "wait 1");
		// The credits screen shows the version line; the two spaces are part of the expected text.
		Assert.Contains("Version:  v1.0 0", Run("screen"));
		// The back key leaves the credits and returns to the options before the language screen is
		// opened.
		Run("call Credits FacebookPage", "key back", "wait 1", "call Options OnClickLanguageSelect", "wait 1", "call LanguageSelect SetLanguage fr");
		Assert.Contains("backLabel: Retour", Run("screen"));
		// A second back shows the title's Facebook button, already translated, so the new language
		// applies outside the options screen as well.
		Assert.Contains("FacebookButtonText: Connexion", Run("key back", "wait 1", "screen"));
		Run("key back", "wait 1");

		Assert.True(Game.UI.Title.IsShowing() && !Game.UI.Options.IsShowing() && !Game.UI.InMenus);
		// Each toggle is saved as 0 or 1 under its own key, in the order music, sound effects,
		// replays.
		Assert.Equal(new[] { 0, 0, 1 }, new[] { Game.Save.GetIntValue(GameSave.KeyInt.OPTION_ENABLED_MUSIC),
			Game.Save.GetIntValue(GameSave.KeyInt.OPTION_ENABLED_SFX), Game.Save.GetIntValue(GameSave.KeyInt.OPTION_ENABLED_REPLAYS) });
		// Music off is applied as a volume of zero, and sound effects off as MasterAudio's mute.
		Assert.Equal(0f, Game.MusicManager.Volume);
		Assert.True(MasterAudio.Muted);
		Assert.Equal("fr", I2.Loc.LocalizationManager.CurrentLanguageCode);
		// Privacy, support and the Facebook page were opened, in that order; the credits button
		// itself opens no URL.
		Assert.Equal(3, StubEngine.OpenedUrls.Count);
		Assert.Equal("http://studio.example/legal/privacy.html", StubEngine.OpenedUrls[0]);
		// Only the start of the support URL is checked, and it still carries lang=en, because it
		// was opened before the switch to French.
		Assert.StartsWith("http://torlavangames.com/support?sku=google&lang=en&version=0", StubEngine.OpenedUrls[1]);
		Assert.Equal("http://facebook.com/examplestudio", StubEngine.OpenedUrls[2]);
		AssertNoExceptions();
	}

	[Fact]
	public void NotificationToggleFollowsThePermissionStateAndSoundComesBack()
	{
		Start();
		Run("wait 2", "call Title OnOptions", "wait 1", "call MusicToggle set_value 0", "call SfxToggle set_value 0", "wait 1");
		Run("call MusicToggle set_value 1", "call SfxToggle set_value 1", "wait 0.1");
		// Switching music back on restores a volume of 0.8, not 1.
		Assert.Equal(0.8f, Game.MusicManager.Volume);
		Assert.False(MasterAudio.Muted);

		// Never asked from the title: switching on here changes nothing.
		Run("call NotificationsToggle set_value 1");
		Assert.Equal(GameSave.NotificationState.UNREQUESTED, Game.Save.GetNotificationState());
		Run("call NotificationsToggle set_value 0");
		// With the request declined once, the toggle can grant permission; switching it off
		// afterwards records the decline as DECLINED_REQUESTED.
		Game.Save.SetNotificationState(GameSave.NotificationState.DECLINED_NEVER_REQUESTED);
		Run("call NotificationsToggle set_value 1");
		Assert.Equal(GameSave.NotificationState.ACCEPTED, Game.Save.GetNotificationState());
		Run("call NotificationsToggle set_value 0");
		Assert.Equal(GameSave.NotificationState.DECLINED_REQUESTED, Game.Save.GetNotificationState());
		Run("call NotificationsToggle set_value 1");
		Assert.Equal(GameSave.NotificationState.ACCEPTED, Game.Save.GetNotificationState());

		// Turned off for good: the toggle is hidden when the options open again.
		Game.Save.SetNotificationState(GameSave.NotificationState.NOTIFICATIONS_OFF);
		Run("key back", "wait 1", "call Title OnOptions", "wait 1");
		// The search includes inactive children, so it still finds the container after it has been
		// hidden.
		Transform container = Array.Find(Game.UI.Options.GetComponentsInChildren<Transform>(true), t => t.name == "NotificationsButtonContainer");
		Assert.False(container.gameObject.activeSelf);
		Assert.Equal(GameSave.NotificationState.NOTIFICATIONS_OFF, Game.Save.GetNotificationState());
		AssertNoExceptions();
	}
}
