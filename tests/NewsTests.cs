/*
 * Feeds news JSON to the game, either through the server's title data before start or straight to
 * the NewsClient. It then checks the dialog, the notification badge, the saved NEWS_SEQ and what
 * acknowledging an entry does with its url.
 */
using System.Reflection;
using PlayFab;
using UnityEngine;
using Xunit;

/// <summary>News from the title data on the title.</summary>
public class NewsTests : PlayerTest
{
	/// <summary>
	/// Builds one news entry with a French and an English text. The asserted strings and url come
	/// from the English entry, and id sets both the sequence number and the text "News id".
	/// </summary>
	static string News(int id, bool important, string url)
	{
		return "{\"id\":" + id + ",\"important\":" + (important ? "true" : "false") + ",\"sticker\":\"stickerMonkeyProud\",\"image\":\"\",\"local\":[" +
			"{\"lang\":\"fr\",\"txt\":\"Nouvelles\",\"url\":\"\",\"url2\":\"\"},{\"lang\":\"en\",\"txt\":\"News " + id + "\",\"url\":\"" + url + "\",\"url2\":\"\"}]}";
	}

	static NewsClient Client
	{
		// The client sits behind a non-public instance property, so it is read by reflection from
		// Game.Instance.
		get { return (NewsClient)typeof(Game).GetProperty("News", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game.Instance); }
	}

	void StartOnTitle()
	{
		Start();
		foreach (string id in new[] { "alex", "sam", "jordan", "casey" })
		{
			Game.Inventory.UnlockCharacter((CharacterTemplate)DailyChallengeTests.Call(Game.Inventory, "GetCharacterTemplate", id));
		}
		DailyChallengeTests.Call(Game.Save.FirstTimeEvents, "SkipInitialTutorials");
		Game.Offers.RegisterPrizeWheelPlayed();
	}

	[Fact]
	public void ImportantNewsShowsOnTheTitleUntilAcknowledged()
	{
		StartOnTitle();
		PlayFabStubServer.TitleData["news"] = News(2, true, "");
		string screen = Run("wait 3", "call Dialog OnClick BUTTON_1", "wait 3", "screen");
		Assert.Contains("Title: News", screen);
		Assert.Contains("Body: News 2", screen);
		Assert.Contains("label: OK", screen);

		Run("call Dialog OnClick BUTTON_0", "wait 3", "quit");
		// Acknowledging stores the entry's id, and the next start does not show that id again.
		Assert.Equal(2, Game.Save.GetIntValue(GameSave.KeyInt.NEWS_SEQ));
		Start();
		Assert.DoesNotContain("News 2", Run("wait 4", "screen"));
		AssertNoExceptions();
	}

	[Fact]
	public void PlainNewsOnlyLightsTheBadgeAndNewsCommandsRunAsTheCodeSays()
	{
		StartOnTitle();
		Run("wait 3", "call Dialog OnClick BUTTON_1", "wait 3");
		Assert.False(Game.UI.Dialog.IsShowingDialog());
		Assert.True(Client.IsNewNews());
		Assert.True(StubEngine.ActiveObjects().Exists(go => go.name == "NewsNotification"));

		// A sling:setTheme url for a theme that is not unlocked keeps the default theme. Once the
		// theme is unlocked, the same command switches to it, and an https url is opened instead.
		Client.ApplyNewsUpdate(News(3, true, "sling:setTheme.themeNight"));
		Assert.Contains("label: Check it out", Run("wait 2", "screen"));
		Run("call Dialog OnClick BUTTON_0", "wait 2");
		Assert.Equal("themeDefault", Game.Inventory.CurrentTheme.Id);
		Assert.False(Client.IsNewNews());

		Game.Inventory.UnlockTheme("themeNight", false);
		Client.ApplyNewsUpdate(News(4, true, "sling:setTheme.themeNight"));
		Run("wait 2", "call Dialog OnClick BUTTON_0", "wait 2");
		Assert.Equal("themeNight", Game.Inventory.CurrentTheme.Id);

		Client.ApplyNewsUpdate(News(5, true, "https://example.org/news"));
		Run("wait 2", "call Dialog OnClick BUTTON_0", "wait 2");
		Assert.Contains("https://example.org/news", StubEngine.OpenedUrls);
		AssertNoExceptions();
	}
}
