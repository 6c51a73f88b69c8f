using Facebook.Unity;
using PlayFab;
using UnityEngine;
using Xunit;

/// <summary>Facebook from the options screen: link, friends, challenges, friend profile, logout.</summary>
public class FacebookTests : OnlineTest
{
	[Fact]
	public void LoginLinksThenFriendsChallengesAndProfileThenLogoutUnlinks()
	{
		StartOnline();
		LoginAsGuest();
		PlayFabStubServer.Account friend = PlayFabStubServer.CreateAccount();
		friend.FacebookId = "fb-friend";
		friend.FacebookName = "Frieda";
		PlayFabStubServer.Session.Friends.Add(friend.PlayFabId);
		FB.StubSetUser("fb-me", "Me");
		Assert.Contains("FacebookButtonText: Log out", Run("call Title OnOptions", "wait 1", "call Options OnFacebookButton", "wait 2", "screen"));
		Assert.Equal("fb-me", PlayFabStubServer.Session.FacebookId);
		Assert.Contains("\"m_facebookId\":\"fb-me\"", Game.Save.GetStringValue(GameSave.KeyString.CURRENT_ACCOUNT));

		// The next start logs in again through Facebook: friends, then their requests.
		Run("quit");
		StartOnline();
		FB.StubSetUser("fb-me", "Me");
		FB.StubSetGraphResult("https://graph.facebook.com/me/apprequests",
			"{\"data\":[{\"id\":\"req1\",\"from\":{\"id\":\"fb-friend\",\"name\":\"Frieda\"},\"data\":\"{}\",\"message\":\"Beat me\"}]}");
		Run("wait 2", "focus off");
		Assert.Equal(friend.PlayFabId, Assert.Single(BackendManager.m_friends).FriendPlayFabId);
		Assert.Equal(BackendManager.FacebookChallengesNew.ChallengeState.CHALLENGED_BY_UNACKED, Game.Backend.FacebookChallenges.GetRecordByPlayfabId(friend.PlayFabId).state);
		Assert.Contains("fb-friend", Game.Save.GetStringValue(GameSave.KeyString.DAILY_FRIEND_CHALLENGES));

		// The friend's profile drops the friend's character (index 1: "alex"); a challenge goes to the friend.
		Run("call Title OnChallengeMode", "wait 3");
		Game.UI.ChallengeTitle.Leaderboard.ShowFriendProfile(friend.PlayFabId, (int)CharacterDefines.EncodeScore(9000, 1, HatDefines.HatId.NONE), UIFriendProfile.ModeType.NORMAL);
		var profile = (UIFriendProfile)Get(Game.UI.ChallengeTitle.Leaderboard, "m_friendProfile");
		Assert.Contains("ProfileName: Frieda", Run("wait 1", "screen"));
		Assert.Contains(Game.Entities.GetComponentsInChildren<Character>(), c => c.Template.Id == (string)Call(Game.Inventory, "GetCharacterByIndex", 1));
		// Shown again while open, the profile's character render stays active.
		Game.UI.ChallengeTitle.Leaderboard.ShowFriendProfile(friend.PlayFabId, (int)CharacterDefines.EncodeScore(9000, 1, HatDefines.HatId.NONE), UIFriendProfile.ModeType.NORMAL);
		Assert.True(Game.Level.FriendKongRender.gameObject.activeSelf);
		profile.OnChallengeFriend();
		Run("wait 1");
		Assert.Equal(new[] { "fb-friend" }, Assert.Single(FB.StubAppRequests).To);
		Assert.Equal(BackendManager.FacebookChallengesNew.ChallengeState.CHALLENGING, Game.Backend.FacebookChallenges.GetRecordByPlayfabId(friend.PlayFabId).state);

		Run("call ChallengeTitle OnBack", "wait 2", "call Title OnOptions", "wait 1", "call Options OnFacebookButton", "wait 1");
		Assert.False(FB.IsLoggedIn);
		Assert.Contains("\"m_facebookId\":null", Game.Save.GetStringValue(GameSave.KeyString.CURRENT_ACCOUNT));
		AssertNoExceptions();
	}

	[Fact]
	public void FailedFacebookLoginsEndTheAttempt()
	{
		StartOnline();
		// A new Facebook user at the first login prompt: no account is made and the attempt ends.
		foreach (string id in new[] { "alex", "sam", "jordan", "casey" })
		{
			Game.Inventory.UnlockCharacter((CharacterTemplate)Call(Game.Inventory, "GetCharacterTemplate", id));
		}
		FB.StubSetUser("fb-new", "Newbie");
		Run("wait 2", "call Dialog OnClick BUTTON_0", "wait 2");
		Assert.Empty(PlayFabStubServer.Accounts);
		Assert.False(Game.Backend.IsLoggingIn());

		// Cancelling the Facebook login (no user) shows the error; declining to retry goes on as a guest.
		FB.StubSetUser(null, null);
		FB.LogOut();
		Run("call Title OnOptions", "wait 1", "call Options OnFacebookButton", "wait 1");
		Assert.Contains("CANCELLED", DialogBody());
		Run("call Dialog OnClick BUTTON_1", "wait 1");
		Assert.Null(Assert.Single(PlayFabStubServer.Accounts).FacebookId);

		// Linked, logged out, then another Facebook user: the server account keeps its link, so the login is refused and ends.
		FB.StubSetUser("fb-me", "Me");
		Run("call Options OnFacebookButton", "wait 2", "call Options OnFacebookButton", "wait 1");
		FB.StubSetUser("fb-other", "Other");
		Run("call Options OnFacebookButton", "wait 2");
		Assert.Equal("fb-me", PlayFabStubServer.Session.FacebookId);
		Assert.False(FB.IsLoggedIn);
		Assert.False(Game.Backend.IsConnecting() || Game.Backend.IsLoggingIn());
		AssertNoExceptions();
	}
}
