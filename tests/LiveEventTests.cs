/*
 * Drives the live event from the server's title data through its life: the intro and its
 * acceptance, quest counting from calls and from touched collectibles, the prize, and the outro
 * once the week is over. It also covers server updates that are malformed, past, edited or carry
 * an unknown modifier. Most tests go through StartReady, which can patch the event JSON before the
 * game reads it, and accept the event with the intro's first button. Progress is checked both in
 * the screen dump and in the EVENT_STATE save string.
 */
using System;
using System.Linq;
using PlayFab;
using UnityEngine;
using Xunit;

/// <summary>A live event from the server's title data.</summary>
public class LiveEventTests : RunTest
{
	/// <summary>A returning player (third session, tutorials and wheel done, five characters) who logs in as a guest; the server's event text edited by the given replacement, if any.</summary>
	internal void StartReady(string from = null, string to = null)
	{
		Start();
		if (from != null)
		{
			// This is a plain text replacement on the event JSON, made before the first wait so
			// the login that follows reads the edited data. A from string that does not occur in
			// the JSON changes nothing.
			PlayFabStubServer.TitleData["liveEvent"] = PlayFabStubServer.TitleData["liveEvent"].Replace(from, to);
		}
		foreach (string id in new[] { "alex", "sam", "jordan", "casey" })
		{
			Game.Inventory.UnlockCharacter((CharacterTemplate)DailyChallengeTests.Call(Game.Inventory, "GetCharacterTemplate", id));
		}
		Game.Stats.SetStat("sessions", 3);
		DailyChallengeTests.Call(Game.Save.FirstTimeEvents, "SkipInitialTutorials");
		Game.Offers.RegisterPrizeWheelPlayed();
		Run("wait 3", "call Dialog OnClick BUTTON_1", "wait 2");
	}

	[Fact]
	public void EventStartsCountsItsQuestAndGrantsThePrize()
	{
		StartReady();
		string screen = Run("call Title OnShowEvent", "wait 1", "screen");
		Assert.Contains("Title: SPRING FLING", screen);
		Assert.Contains("Collect 15 stars this week to win 500 coins! |  | Event reward | 500 Coins", screen);
		// The event's character passes the check with the true flag but not the plain one, and
		// after the prize it fails both.
		Assert.True(Game.Inventory.IsCharacterUnlocked("dragon", true));
		Assert.False(Game.Inventory.IsCharacterUnlocked("dragon"));

		screen = Run("call Dialog OnClick BUTTON_0", "wait 2", "screen");
		Assert.True(Game.LiveEvents.IsEventLive());
		Assert.Contains("TimerText: Event ends in", screen);
		TimeSpan left = DateTime.Today.AddDays(7) - DateTime.Now;	// the stand-in starts the week at the device's midnight
		Assert.Contains("PrizeWheelTimer: " + left.Days + ":", screen);
		Assert.Contains("CollectableCount: 0 / 15", screen);

		// Coins are not the quest's collectible, so only the 4 stars count. Adding 20 more gives
		// 24, past the target of 15, so a prize is due.
		DailyChallengeTests.Call(Game.LiveEvents, "AddSeasonalCollectible", "coin", 3);
		DailyChallengeTests.Call(Game.LiveEvents, "AddSeasonalCollectible", "star", 4);
		Assert.Contains("\"collectiblesCollected\":4", Game.Save.GetStringValue(GameSave.KeyString.EVENT_STATE));
		DailyChallengeTests.Call(Game.LiveEvents, "AddSeasonalCollectible", "star", 20);
		Assert.True(Game.LiveEvents.NeedsToAwardQuestPrize());

		screen = Run("call Title OnShowEvent", "wait 1", "screen");
		Assert.Contains("You collected every star!", screen);
		Run("call Dialog OnClick BUTTON_0", "wait 2");
		// The 500-coin event reward comes on top of the 150 coins held before it, giving 650.
		Assert.Equal(650, Game.Inventory.TotalCoins);
		Assert.False(Game.LiveEvents.IsEventLive());
		Assert.False(Game.Inventory.IsCharacterUnlocked("dragon", true));
		AssertNoExceptions();
	}

	[Fact]
	public void ARunSpawnsTheQuestCollectiblesAndTouchingOneCounts()
	{
		StartReady();
		Run("call Title OnShowEvent", "wait 1", "call Dialog OnClick BUTTON_0", "wait 2");
		Collectible star = null;
		// Slings up to 30 times until any star is active, then moves it onto the player so the
		// next frames register the touch.
		for (int i = 0; i < 30 && star == null; i++)
		{
			SlingUp();
			star = StubEngine.ActiveObjects().SelectMany(g => g.GetComponents<Collectible>()).FirstOrDefault(c => c.Template.Id == "star");
		}
		Assert.NotNull(star);
		star.transform.position = Game.Player.Position;
		Run("wait 0.2");
		Assert.Equal(1, DailyChallengeTests.Call(Game.LiveEvents, "GetNumCollectiblesGot"));
		Assert.Contains("\"collectiblesCollected\":1", Game.Save.GetStringValue(GameSave.KeyString.EVENT_STATE));
		AssertNoExceptions();
	}

	[Fact]
	public void EventEndsWithItsOutroAndBrokenOrPastEventsAreIgnored()
	{
		StartReady();
		Run("call Title OnShowEvent", "wait 1", "call Dialog OnClick BUTTON_0", "wait 2", "quit");
		Assert.True(Game.LiveEvents.IsEventLive());

		Start();
		// Eight days on is past the event's week, so this start shows the outro instead of the
		// running event.
		DateTime later = DateTime.UtcNow.AddDays(8);
		PlayFabStubServer.UtcNow = () => later;
		string screen = Run("wait 5", "screen");
		Assert.False(Game.LiveEvents.IsEventLive());
		Assert.Contains("Body: Spring Fling is over.", screen);
		Assert.True(Game.Inventory.IsCharacterUnlocked("dragon", true));
		Run("call Dialog OnClick BUTTON_0", "wait 2");
		Assert.False(Game.Inventory.IsCharacterUnlocked("dragon", true));

		// Text that is not JSON leaves the loaded event as it was.
		Game.LiveEvents.ServerUpdate("{not json");
		Assert.Equal("SPRING FLING", DailyChallengeTests.Call(Game.LiveEvents, "GetTitle"));
		// Gives the event a new id, a changed start date and a new name. The title follows the
		// update, in capitals, yet the event does not go live and no intro or prompt is raised.
		Game.LiveEvents.ServerUpdate(PlayFabStubServer.TitleData["liveEvent"].Replace("\"spring\"", "\"old\"").Replace("\"dateStart\":0", "\"dateStart\":1000").Replace("Spring Fling\"]", "Old Fair\"]"));
		Assert.Equal("OLD FAIR", DailyChallengeTests.Call(Game.LiveEvents, "GetTitle"));
		Assert.False(Game.LiveEvents.IsEventLive());
		Assert.False(Game.LiveEvents.NeedToShowIntro());
		Assert.False(Game.LiveEvents.TriggerEventPrompts(false));
		AssertNoExceptions();
	}

	[Fact]
	public void TheQuestCountsItsOwnCollectibleWhenAnotherIsListedAfterIt()
	{
		// Appends a coin entry with zero chance after the star, so the collectible list holds a
		// second template after the quest's one. Stars still count.
		StartReady("}}],\"modifiers\"", "}},{\"template\":\"coin\",\"distribution\":\"normal\",\"chance\":{\"maxChance\":0}}],\"modifiers\"");
		Run("call Title OnShowEvent", "wait 1", "call Dialog OnClick BUTTON_0", "wait 2");
		DailyChallengeTests.Call(Game.LiveEvents, "AddSeasonalCollectible", "star", 4);
		Assert.Contains("\"collectiblesCollected\":4", Game.Save.GetStringValue(GameSave.KeyString.EVENT_STATE));
		AssertNoExceptions();
	}

	[Fact]
	public void AModifierOfANewerVersionDoesNotStopTheEvent()
	{
		// Replaces the empty modifier list with one whose type the game does not know. The event
		// still goes live and its counter shows.
		StartReady("\"modifiers\":[]", "\"modifiers\":[{\"modifierType\":\"NEWER_MODIFIER\",\"param\":2}]");
		Assert.Contains("CollectableCount: 0 / 15", Run("call Title OnShowEvent", "wait 1", "call Dialog OnClick BUTTON_0", "wait 2", "screen"));
		Assert.True(Game.LiveEvents.IsEventLive());
		AssertNoExceptions();
	}

	[Fact]
	public void AFixedDurationEventEndsOnTimeAcrossLaunches()
	{
		// 3600 seconds is one hour. At 40 minutes after going live the event holds, and at 70 it
		// is over; each check is made on a fresh start.
		StartReady("\"fixedDurationSeconds\":0", "\"fixedDurationSeconds\":3600");
		Run("call Title OnShowEvent", "wait 1", "call Dialog OnClick BUTTON_0", "wait 2", "focus off", "quit");
		DateTime start = DateTime.UtcNow;
		// Launched again 40 minutes later, then 70 minutes after it went live: the hour is over.
		Start();
		PlayFabStubServer.UtcNow = () => start.AddMinutes(40);
		Run("wait 5", "focus off", "quit");
		Assert.True(Game.LiveEvents.IsEventLive());
		Start();
		PlayFabStubServer.UtcNow = () => start.AddMinutes(70);
		Run("wait 5");
		Assert.False(Game.LiveEvents.IsEventLive());
		AssertNoExceptions();
	}
}
