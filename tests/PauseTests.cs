/*
 * Checks the pause screen and MasterAudio's paused flag on the title and in a run, for the pause
 * button, the resume call and a focus loss followed by a return. The player's position is compared
 * before and after waits to show that a paused run does not move and that a resumed run does.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

/// <summary>Pausing a run, from the in-game button or by leaving the app and coming back.</summary>
public class PauseTests : RunTest
{
	/// <summary>
	/// The pause screen counts as showing only while an active object named "Pause" exists.
	/// </summary>
	static bool PauseShowing()
	{
		return StubEngine.ActiveObjects().Exists(go => go.name == "Pause");
	}

	[Fact]
	public void PauseFreezesTheRunAndAudioResumeGoesOnFocusReturnPausesOnlyInARun()
	{
		Start();
		Run("wait 4", "focus off", "focus on", "wait 0.5");
		Assert.False(PauseShowing() || MasterAudio.Paused, "the title is not paused");

		Sling(0f, -2.2f);
		Run("wait 0.3", "call InGame OnPause", "wait 0.2");
		Assert.True(PauseShowing() && MasterAudio.Paused);
		// The position held through a second of waiting shows that play is frozen, not just that a
		// screen is drawn over it.
		Vector2 held = Game.Player.Position;
		Run("wait 1");
		Assert.Equal(held, Game.Player.Position);

		Run("call UI(Clone) HidePauseScreen", "wait 1");
		Assert.False(PauseShowing() || MasterAudio.Paused);
		// After resuming, the player has moved on from the held position.
		Assert.NotEqual(held, Game.Player.Position);

		Run("focus off", "focus on", "wait 0.2");
		Assert.True(PauseShowing() && MasterAudio.Paused);
		AssertNoExceptions();
	}
}
