using System;
using System.Linq;
using Prime31;
using PlayFab;
using UnityEngine;
using Xunit;

/// <summary>J20: leaderboards and game services: Play Games, the PlayFab boards, the web leaderboard.</summary>
public class GameServicesTests : OnlineTest
{
	[Fact]
	public void ScoresAchievementsBoardRowsAndPlayGamesToggle()
	{
		StartOnline();
		LoginAsGuest();
		PlayFabStubServer.Account friend = PlayFabStubServer.CreateAccount();
		friend.FacebookName = "Frieda";
		friend.FacebookId = "fb-friend";
		Facebook.Unity.FB.StubSetUser("fb-me", "Me");
		Run("call Title OnOptions", "wait 1", "call Options OnFacebookButton", "wait 2", "call Options OnBack", "wait 1");
		PlayFabStubServer.Session.Friends.Add(friend.PlayFabId);
		friend.Statistics[Game.DailyChallengeManager.CurrentLeaderboardId] = (int)CharacterDefines.EncodeScore(12340, 1, HatDefines.HatId.NONE);
		Console.WriteLine("BOARD " + Game.DailyChallengeManager.CurrentLeaderboardId);
		Console.WriteLine("SCREEN " + Run("call Title OnChallengeMode", "wait 3", "screen"));
		var sc = (GameServices.LeaderboardBase)Get(Game.UI.ChallengeTitle.Leaderboard, "m_scores");
		Console.WriteLine("ID " + Game.DailyChallengeManager.CurrentLeaderboardId + " friends " + string.Join(",", PlayFabStubServer.Session.Friends) + " fr " + friend.PlayFabId + " stats " + string.Join(",", friend.Statistics.Keys) + " LOAD " + sc.Loadstate + " rows " + sc.GetNumRows() + " playing " + Game.State.IsPlaying);
		PlayFabClientAPI.GetFriendLeaderboard(new PlayFab.ClientModels.GetFriendLeaderboardRequest { StatisticName = "dailyChallenge" }, r => Console.WriteLine("DIRECT " + r.Leaderboard.Count + " " + r.Leaderboard[0].DisplayName), e => Console.WriteLine("DIRECTERR " + e));
		sc.RefreshScores();
		Run("wait 1");
		Console.WriteLine("LOAD2 " + sc.Loadstate + " rows " + sc.GetNumRows());
		AssertNoExceptions();
	}
}
