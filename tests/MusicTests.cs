using System;
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

/// <summary>J27: the music follows the state and the height; sound effects play through MasterAudio.</summary>
public class MusicTests : JobsGTest
{
	/// <summary>Slings the player at the lowest grab node well above it, pulling 2 units away from it, and waits for the landing.</summary>
	public static void Sling(JobsGTest test)
	{
		Vector2 p = Game.Player.Position;
		Vector2 target = new Vector2(p.x, float.MaxValue);
		foreach (GrabNode node in StubEngine.ActiveObjects().Select(g => g.GetComponent<GrabNode>()).Where(n => n != null))
		{
			Vector2 q = node.transform.position;
			if (q.y > p.y + 2.5f && q.y < target.y)
			{
				target = q;
			}
		}
		Vector2 pull = p - (target - p).normalized * 2f;
		test.Commands(FormattableString.Invariant($"drag {p.x} {p.y}"), "wait 0.2", FormattableString.Invariant($"drag {pull.x} {pull.y}"), "wait 0.3", "release", "wait 1.5");
	}

	[Fact]
	public void MusicFollowsTitleAndRunHeight()
	{
		Start();
		Assert.Contains("music: songAmbient", Run("wait 2", "screen"));
		Sling(this);
		Assert.Contains("music: songMain", Run("screen"));
		Assert.Equal(0, Game.MusicManager.GetCurrentLevel());
		for (int i = 0; i < 30 && Game.State.Score.Distance < 80 && Game.Player.IsAttached; i++)
		{
			Sling(this);
		}
		Assert.Equal(1, Game.MusicManager.GetCurrentLevel());
		AssertNoExceptions();
	}

	[Fact]
	public void PrizeMachinePlaysItsSongAndTheTitleSongReturns()
	{
		Start();
		Assert.Contains("music: songPachinko", Run("wait 2", "call Title OnPachinko", "wait 2", "screen"));
		Assert.Contains("music: songAmbient", Run("call UI(Clone) PachinkoBack", "wait 2", "screen"));
		Assert.Contains(SoundDefines.MENU_FADER, MasterAudio.PlayedGroups);
		AssertNoExceptions();
	}
}
