/*
 * Links a guest account to Facebook, restarts, and serves the picture URLs through a web handler
 * that fails the player's own picture on its first download. It then checks which textures the
 * friend and player profiles hold. The two pictures are told apart by texture width: 5 for the
 * player's own, 3 for the friend's.
 */
using System;
using Facebook.Unity;
using PlayFab;
using UnityEngine;
using Xunit;

/// <summary>The player's own and the friends' Facebook pictures, downloaded in the daily challenge and shown in the profiles.</summary>
public class FriendPictureTests : OnlineTest
{
	[Fact]
	public void OwnAndFriendPicturesLoadAndAFailedOwnPictureIsFetchedAgain()
	{
		StartOnline();
		LoginAsGuest();
		PlayFabStubServer.Account friend = PlayFabStubServer.CreateAccount();
		friend.FacebookId = "fb-friend";
		PlayFabStubServer.Session.Friends.Add(friend.PlayFabId);
		FB.StubSetUser("fb-me", "Me");
		Run("call Title OnOptions", "wait 1", "call Options OnFacebookButton", "wait 2", "quit");

		// The next start logs in through Facebook; the first download of the own picture fails.
		StartOnline();
		// This is whole days since the Unix epoch. The clock is then moved so that count modulo 3
		// is 2: a remainder of 0 adds two days, and a remainder of 2 adds none.
		long day = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 86400000L;
		DateTime now = DateTime.UtcNow.AddDays(2 - day % 3);
		PlayFabStubServer.UtcNow = () => now;
		FB.StubSetUser("fb-me", "Me");
		foreach (string id in new[] { "fb-me", "fb-friend" })
		{
			FB.StubSetGraphResult("/" + id + "/picture", "{\"data\":{\"url\":\"https://pics.test/" + id + ".png\"}}");
		}
		int ownTries = 0;
		WWW.RegisterHandler("https://pics.test/", (string url, byte[] post) =>
		{
			// Only the first request for the player's own picture throws, so the width of 5
			// asserted at the end shows a second download happened.
			if (url.Contains("fb-me") && ownTries++ == 0)
			{
				throw new Exception("timed out");
			}
			return new Texture2D(url.Contains("fb-me") ? 5 : 3, 4, TextureFormat.RGBA32, false).EncodeToPNG();
		});
		Run("wait 3", "call Title OnChallengeMode", "wait 65");

		UILeaderboard board = Game.UI.ChallengeTitle.Leaderboard;
		board.ShowFriendProfile(friend.PlayFabId, -1, UIFriendProfile.ModeType.NORMAL);
		Assert.Equal(3, ((UnityEngine.UI.RawImage)Get(Get(board, "m_friendProfile"), "m_profilePic")).texture.width);
		board.ToPlayerProfile();
		Assert.Equal(5, ((UnityEngine.UI.RawImage)Get(board.PlayerProfile, "m_profilePic")).texture.width);
		AssertNoExceptions();
	}
}
