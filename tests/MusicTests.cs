/*
 * Reads the song name from the screen dump and the music level from MusicManager across the title,
 * a run's climb and the prize machine. It also checks MasterAudio's record of played groups and
 * its mute flag.
 */
using DarkTonic.MasterAudio;
using Xunit;

/// <summary>The music follows the state and the height; sound effects play through MasterAudio.</summary>
public class MusicTests : RunTest
{
	[Fact]
	public void MusicFollowsTitleAndRunHeight()
	{
		Start();
		Assert.Contains("music: songAmbient", Run("wait 2", "screen"));
		Climb(1);
		Assert.Contains("music: songMain", Run("screen"));
		Assert.Equal(0, Game.MusicManager.GetCurrentLevel());
		// A climb of 1 stays at music level 0; after 80 more the level becomes 1.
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

	[Fact]
	public void WithSoundAndMusicOffEffectsAndSongsStaySilentInARun()
	{
		Start();
		Run("wait 2", "call Title OnOptions", "wait 1", "call MusicToggle set_value 0", "call SfxToggle set_value 0", "key back", "wait 1");
		// Counted before the run, so the later check shows effects are still sent to MasterAudio
		// while it is muted and every music source is at volume 0.
		int played = MasterAudio.PlayedGroups.Count;
		Climb(10);
		Assert.Contains("music: songMain", Run("screen"));
		Assert.True(MasterAudio.PlayedGroups.Count > played);
		Assert.True(MasterAudio.Muted);
		Assert.All(Game.MusicManager.GetComponents<UnityEngine.AudioSource>(), s => Assert.Equal(0f, s.volume));
		AssertNoExceptions();
	}
}
