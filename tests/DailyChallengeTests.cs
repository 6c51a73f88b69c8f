/*
 * Drives the daily challenge through the running player, from title data to leaderboard.
 * StartOnline pins the stub server's clock to a chosen day and logs in as a guest, SlingUp aims
 * the hanging character at the next node above and flings it, and Drag formats the touch commands
 * SlingUp and the tests send. The tests then read lives, submitted scores, saved values and the
 * screen text after each step.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using PlayFab;
using UnityEngine;
using Xunit;

/// <summary>The daily challenge, from the title data to the leaderboard.</summary>
public class DailyChallengeTests : PlayerTest
{
	/// <summary>A player with five characters, on the server's day of "Quick Climb" (distance 80); logs in as a guest from the first-login prompt.</summary>
	internal void StartOnline(int dayOffset = 0, params string[] options)
	{
		Start(options);
		// Days since the Unix epoch, so day % 3 places today in a three-day cycle.
		long day = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 86400000L;
		// Always lands on a day whose index % 3 is 2, shifted by dayOffset: index 9 (9 % 3 = 0)
		// moves +2 days to 11, index 10 moves +1 to 11, index 11 stays. A dayOffset of 1 gives the
		// following day's challenge.
		DateTime now = DateTime.UtcNow.AddDays(2 - day % 3 + dayOffset);
		// The lambda returns the captured instant, so the server's clock stays frozen for the
		// whole test.
		PlayFabStubServer.UtcNow = () => now;
		// Unlocking these characters makes the first-login prompt due; BUTTON_1 below answers it
		// with a guest login.
		foreach (string id in new[] { "alex", "sam", "jordan", "casey" })
		{
			// GetCharacterTemplate is reached by reflection through Call, since the test cannot
			// call it directly.
			Game.Inventory.UnlockCharacter((CharacterTemplate)Call(Game.Inventory, "GetCharacterTemplate", id));
		}
		Run("wait 3", "call Dialog OnClick BUTTON_1", "wait 2");
	}

	/// <summary>
	/// Looks up an instance method of any visibility by name; a missing name gives a null
	/// MethodInfo and so a NullReferenceException, and an overloaded name throws
	/// AmbiguousMatchException.
	/// </summary>
	internal static object Call(object target, string method, params object[] args)
	{
		return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
	}

	/// <summary>Slings toward the next node above, as a person aiming at it would.</summary>
	string SlingUp()
	{
		Vector2 p = Game.Player.Position;
		// The lowest grab node more than 2.5 units above the player, so the node the player hangs
		// on is never chosen.
		GrabNode next = StubEngine.ActiveObjects().SelectMany(g => g.GetComponents<GrabNode>()).Where(n => n.transform.position.y > p.y + 2.5f)
			.OrderBy(n => n.transform.position.y).FirstOrDefault();
		// With no node above, the sling goes straight up.
		Vector2 dir = next == null ? Vector2.up : ((Vector2)next.transform.position - p).normalized;
		// Pulls back 1.6 units opposite the aim before releasing: a node straight above gives dir
		// (0, 1) and a drag from (x, y) to (x, y - 1.6).
		return Run(Drag(p.x, p.y), "wait 0.1", Drag(p.x - dir.x * 1.6f, p.y - dir.y * 1.6f), "wait 0.2", "release", "wait 1.2");
	}

	static string Drag(float x, float y)
	{
		// InvariantCulture keeps a '.' decimal separator whatever the machine's locale, so the
		// command parser reads "drag 1.5 -3.2".
		return string.Format(CultureInfo.InvariantCulture, "drag {0} {1}", x, y);
	}

	[Fact]
	public void ChallengeRunSubmitsTheEncodedTimeAndAwardsTheStar()
	{
		StartOnline();
		// The day's first visit shows how to play; the end time shows once the tutorial's hint is pressed.
		string screen = Run("call Title OnChallengeMode", "wait 3", "screen");
		Assert.Contains("ChallengeName: Reach the finish as fast as you can.", screen);
		Assert.DoesNotContain("Timer:", screen);
		// The timer appears only after the tutorial hint is registered.
		Assert.Contains("Timer: Ends in ", Run("call dailyTutorialHint RegisterHint", "wait 1.5", "screen"));
		Assert.Equal(3, Game.DailyChallengeManager.NumberOfLives);

		SlingUp();
		Assert.True(Game.State.IsPlaying);
		// Starting a run costs a life.
		Assert.Equal(2, Game.DailyChallengeManager.NumberOfLives);
		// At most 40 slings; the loop stops as soon as the run ends.
		for (int i = 0; i < 40 && Game.State.IsPlaying; i++)
		{
			SlingUp();
		}
		int time = ((GameStateDailyChallenge)Game.State.CurrentState).Score.Time;
		Assert.True(Game.DailyChallengeManager.IsCompleted());
		Assert.Equal(3, Game.DailyChallengeManager.NumberOfLives);
		long submitted = PlayFabStubServer.Session.Statistics["dailyChallenge"];
		// The stored statistic is the encoded score built from the run's time, 0 and no hat.
		Assert.Equal(CharacterDefines.EncodeScore(time, 0, HatDefines.HatId.NONE), submitted);
		Assert.Equal(submitted, Game.Save.GetIntValue(GameSave.KeyInt.DAILY_BEST_SCORE));

		Assert.Contains("ProfileTotalStars: 1", Run("wait 8", "screen"));	// the player's profile shows the star won
		Assert.Equal(1, Game.Save.GetIntValue(GameSave.KeyInt.DAILY_TOTAL_STARS));
		Assert.True(Game.State.IsReady);
		// The star's darkness waits for the profile's continue; then a player is back on the start node.
		Assert.Null(Game.Player);
		// No player exists until the darkness is hidden.
		Run("call ChallengeTitle HideDarkness", "wait 1");
		Assert.Equal("tplStart", Game.Player.Node.Template.Id);
		AssertNoExceptions();
	}

	[Fact]
	public void TheChallengeOpensAfterTheOptions()
	{
		Start();
		Run("wait 3", "call Title OnOptions", "wait 1", "call Options OnBack", "wait 1", "call Title OnChallengeMode", "wait 3");
		Assert.Equal(GameStateDailyChallenge.ID, Game.State.CurrentStateID);
		AssertNoExceptions();
	}

	[Fact]
	public void DeathCostsALifeAndNoLivesNeedACoinRevive()
	{
		StartOnline();
		Run("call Title OnChallengeMode", "wait 3");
		for (int life = 2; life >= 0; life--)
		{
			SlingUp();
			Assert.True(Game.State.IsPlaying);
			// Slung down, the player falls out of the view: the run ends.
			Vector2 hang = Game.Player.Position;
			// Dragging above the hang point flings the character downward, out of view.
			Run(Drag(hang.x, hang.y), "wait 0.1", Drag(hang.x, hang.y + 2.8f), "wait 0.2", "release", "wait 6");
			Assert.Equal(life, Game.DailyChallengeManager.NumberOfLives);
			Assert.False(Game.State.IsPlaying);
			Assert.Equal("tplStart", Game.Player.Node.Template.Id);
			Assert.Contains(life > 0 ? "LivesText: Lives" : "LivesText: Refill lives", Run("screen"));
		}
		// With no lives the challenge start node stays retracted, and even a strong sling past it starts no run.
		Vector2 p = Game.Player.Position;
		// A downward drag flings upward; with no lives this must still start no run.
		Run(Drag(p.x, p.y), "wait 0.1", Drag(p.x, p.y - 2.5f), "wait 0.2", "release", "wait 1.5");
		Assert.False(Game.State.IsPlaying);
		Assert.Equal(0, Game.DailyChallengeManager.NumberOfLives);
		string challenge = Game.UI.ChallengeTitle.name;
		// Spending 140 coins leaves too few for the revive, so the purchase screen opens and no
		// lives return.
		Game.Inventory.SpendCoins(140);
		Run("call " + challenge + " OnRetryCoins", "wait 3");
		Assert.Equal(0, Game.DailyChallengeManager.NumberOfLives);
		Assert.True(Game.UI.Purchases.gameObject.activeSelf);
		Call(Game.Inventory, "CoinsWon", 115);
		Run("call " + challenge + " OnRetryCoins", "wait 3");
		Assert.Equal(100, Game.Inventory.TotalCoins);
		Assert.Equal(3, Game.DailyChallengeManager.NumberOfLives);
		AssertNoExceptions();
	}

	[Fact]
	public void ASkippedVideoRefillsNoLives()
	{
		StartOnline(0, "--ads-fill");
		for (int i = 0; i < 3; i++)
		{
			// Three attempts use up every life, so the retry options are offered.
			Call(Game.DailyChallengeManager, "ChallengeAttempt");
		}
		MoPub.StubSkipVideos = true;
		Run("call Title OnChallengeMode", "wait 3", "call " + Game.UI.ChallengeTitle.name + " OnRetryAd", "wait 3");
		Assert.Single(MoPub.StubShown);
		Assert.Equal(0, Game.DailyChallengeManager.NumberOfLives);
		AssertNoExceptions();
	}

	[Fact]
	public void SkippingTheCoinRefillsTallyShowsTheCoinsLeft()
	{
		StartOnline();
		for (int i = 0; i < 3; i++)
		{
			Call(Game.DailyChallengeManager, "ChallengeAttempt");
		}
		// Skipping the coin tally must still leave the displayed total equal to the inventory.
		Run("call Title OnChallengeMode", "wait 3", "call " + Game.UI.ChallengeTitle.name + " OnRetryCoins", "wait 0.2", "call Coins SkipToCompletion");
		Assert.Equal(3, Game.DailyChallengeManager.NumberOfLives);
		Assert.Contains("Text: " + Game.Inventory.TotalCoins, Run("wait 1", "screen"));
		AssertNoExceptions();
	}

	[Fact]
	public void RolloverWithTheChallengeOpenShowsTheNextChallenge()
	{
		StartOnline();
		Run("call Title OnChallengeMode", "wait 3", "call ChallengeTitle OnBack", "wait 2");
		Assert.Contains("ChallengeName: Quick Climb", Run("call Title OnChallengeMode", "wait 3", "screen"));
		// A day later by the game's clock (its debug offset): the open challenge screen turns to the next day's, its tutorial first.
		string screen = Run("call offers DebugSetNetworkOffset " + (Game.Save.GetIntValue(GameSave.KeyInt.NETWORK_TIME_OFFSET) + 86400), "wait 1", "screen");
		Assert.Contains("ChallengeName: Reach the finish as fast as you can.", screen);
		Assert.Contains("ChallengeName: Tall Order", Run("call ChallengeTitle OnBack", "wait 2", "call Title OnChallengeMode", "wait 3", "screen"));
		AssertNoExceptions();
	}

	[Fact]
	public void NextDayBringsTheNextChallengeAndOfflineNone()
	{
		StartOnline();
		Run("call Title OnChallengeMode", "wait 3");
		SlingUp();
		// Killing the player ends the run with one life spent, leaving the 2 saved below.
		Game.Player.ForceKill(false);
		Run("wait 4", "quit");
		Assert.Equal(2, Game.Save.GetIntValue(GameSave.KeyInt.DAILY_NUM_LIVES));

		StartOnline(1);
		Assert.Equal("Tall Order", Game.DailyChallengeManager.CurrentChallengeName);
		Assert.Equal(3, Game.DailyChallengeManager.NumberOfLives);
		Run("quit");

		Start();
		// Offline from the start, no challenge is fetched, so neither its name nor its timer
		// shows.
		PlayFabStubServer.Offline = true;
		string screen = Run("wait 5", "call Title OnChallengeMode", "wait 3", "screen");
		Assert.False(Game.DailyChallengeManager.IsModeReady());
		Assert.DoesNotContain("Timer:", screen);
		Assert.DoesNotContain("ChallengeName:", screen);
		AssertNoExceptions();
	}
}
