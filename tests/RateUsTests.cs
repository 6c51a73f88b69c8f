/*
 * Checks the rate prompt on the title, which depends on the total session count and on sessions in
 * a row. StartAfterSessions sets both stats before the title settles, and Press clicks a dialog
 * button by its object name. The tests read the saved status, the next prompt's session count and
 * the stub's count of review pages opened.
 */
using System;
using Prime31;
using UnityEngine;
using Xunit;

public class RateUsTests : PlayerTest
{
	/// <summary>Starts after enough sessions, the last ones in a row, before the title settles.</summary>
	void StartAfterSessions(int sessions, int contiguous)
	{
		Start();
		Game.Stats.SetStat("sessions", sessions, true);
		Game.Stats.SetStat("sessionsContiguous", contiguous, true);
		Run("wait 2");
	}

	/// <summary>
	/// Invokes the named button's onClick directly, without simulating a pointer.
	/// </summary>
	void Press(string button)
	{
		Array.Find(Game.UI.Dialog.GetComponentsInChildren<UIButton>(), b => b.name == button).onClick.Invoke();
		Run("wait 0.5");
	}

	[Fact]
	public void AfterEnoughSessionsTheRatePromptShowsAndNotNowRemindsLater()
	{
		StartAfterSessions(41, 3);
		Assert.True(Game.UI.Dialog.IsShowingDialog());
		Assert.Contains("Title: Rate our game\nBody: Enjoying the game? Take a moment to rate it.\nlabel: OK\nlabel: Never\nlabel: Not now", Run("screen"));
		// Button2 is the third button, "Not now", which saves REMIND.
		Press("Button2");
		Assert.Equal((int)DialogResult.REMIND, Game.Save.GetIntValue(GameSave.KeyInt.RATE_US_STATUS));
		// After "Not now" at 41 sessions, the next prompt is due 40 sessions later, at 81.
		Assert.Equal(41 + 40, Game.Save.GetIntValue(GameSave.KeyInt.NEXT_RATE_US_PROMPT));
		AssertNoExceptions();
	}

	[Fact]
	public void ThePromptWaitsForSessionsInARowAndRatingIsSaved()
	{
		// Two sessions in a row are not enough, even with 41 sessions in total.
		StartAfterSessions(41, 2);
		Assert.False(Game.UI.Dialog.IsShowingDialog());

		// Start reuses the same data folder, so this is a second start of the same install.
		StartAfterSessions(41, 3);
		Press("Button0");
		Assert.Equal((int)DialogResult.RATED, Game.Save.GetIntValue(GameSave.KeyInt.RATE_US_STATUS));
		Assert.Equal(1, EtceteraAndroid.StubReviewPagesOpened);
		AssertNoExceptions();
	}
}
