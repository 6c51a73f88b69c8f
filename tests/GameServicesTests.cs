using Facebook.Unity;
using Prime31;
using PlayFab;
using Xunit;

/// <summary>Leaderboards and game services: Play Games, the PlayFab boards, the web leaderboard.</summary>
public class GameServicesTests : OnlineTest
{
	const string PLAY_BOARD_DISTANCE = "CgkIkI2d8vcCEAIQBg";

	[Fact]
	public void ScoresAchievementsBoardRowsAndPlayGamesToggle()
	{
		StartOnline("--google-account", "g-me");
		LoginAsGuest();

		// The services toggle on the title's game-services sheet signs in to Play Games with the device's account.
		Run("call Title OnShowGameServices", "wait 1");
		((UnityEngine.UI.Slider)Get(Game.UI.Title.GameServicesScreen, "m_gameServiceToggle")).value = 1;
		Run("call gameServices OnChangeGameService", "wait 1", "call gameServices ShowLeaderboards", "call gameServices ShowAchievements");
		Assert.True(PlayGameServices.isSignedIn());
		Assert.Equal(new[] { "leaderboards", "achievements" }, PlayGameServices.StubShownUIs);

		// A run's score goes to both boards; a rare character's unlock reports its achievement and the character count.
		Call(Game.Scoreboard, "OnScored", 321);
		Game.Inventory.UnlockCharacter((CharacterTemplate)Call(Game.Inventory, "GetCharacterTemplate", "dragon"));
		Run("wait 1");
		Assert.Equal(321, PlayGameServices.StubScores[PLAY_BOARD_DISTANCE][0].value);
		Assert.Equal(321, PlayFabStubServer.Session.Statistics["distance"]);
		Assert.Contains("YOUR_ACHIEVEMENT_ID_COLLECT_RARE", PlayGameServices.StubUnlockedAchievements);

		// The challenge board lists the Facebook friends' times, decoded.
		PlayFabStubServer.Account friend = PlayFabStubServer.CreateAccount();
		friend.FacebookId = "fb-friend";
		friend.FacebookName = "Frieda";
		friend.Statistics[Game.DailyChallengeManager.CurrentLeaderboardId] = (int)CharacterDefines.EncodeScore(12340, 1, HatDefines.HatId.NONE);
		PlayFabStubServer.Session.Friends.Add(friend.PlayFabId);
		FB.StubSetUser("fb-me", "Me");
		Run("call Title OnOptions", "wait 1", "call Options OnFacebookButton", "wait 2", "call Options OnBack", "wait 1");
		Game.UI.ChallengeTitle.Show();
		Game.UI.ChallengeTitle.Leaderboard.SetUpScreen(true);
		string screen = Run("wait 1", "screen");
		Assert.Contains("PlayerName: Frieda\nScore: " + UILeaderboard.FormatTime(12340), screen);
		AssertNoExceptions();
	}

	[Fact]
	public void WebLeaderboardTakesANameThenPostsAndListsScores()
	{
		Start("--debug", "m_forceProtoNet");
		Assert.True(Game.GameServices is ProtoNet);

		// A name is asked for first; a score then goes to the server with it, and the list comes back.
		Run("wait 1", "call NameEntry SetName bob", "wait 1");
		Assert.Equal("bob", Game.Save.GetStringValue(GameSave.KeyString.USERNAME));
		Assert.DoesNotContain("NameEntry", Run("screen"));
		Call(Game.Scoreboard, "OnScored", 120);
		Game.Scoreboard.RefreshScores();
		Run("wait 1");
		var row = ((GameServices.LeaderboardBase)Get(Game.Scoreboard, "m_scores")).GetRow(0);
		Assert.Equal(("bob", 120L, 1), (row.PlayerName, row.Score, row.Rank));
		AssertNoExceptions();
	}
}
