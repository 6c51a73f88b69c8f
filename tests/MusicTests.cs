using DarkTonic.MasterAudio;
using Xunit;

/// <summary>J27: the music follows the state and the height; sound effects play through MasterAudio.</summary>
public class MusicTests : JobsGTest
{
	[Fact]
	public void MusicFollowsTitleAndRunHeight()
	{
		Start();
		Assert.Contains("music: songAmbient", Run("wait 2", "screen"));
		Climb(1);
		Assert.Contains("music: songMain", Run("screen"));
		Assert.Equal(0, Game.MusicManager.GetCurrentLevel());
		Climb(80);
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
