using System;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using PlayFab;
using UnityEngine;
using Xunit;

/// <summary>J19: Facebook from the options screen.</summary>
public class FacebookTests : OnlineTest
{
	[Fact]
	public void LoginLinksLoadsFriendsAndLogoutUnlinks()
	{
		StartOnline();
		LoginAsGuest();
		var friend = PlayFabStubServer.CreateAccount();
		friend.FacebookId = "fb-friend"; friend.FacebookName = "Frieda Friend";
		PlayFabStubServer.Session.Friends.Add(friend.PlayFabId);
		FB.StubSetUser("fb-me", "Me Myself");
		FB.StubSetGraphResult("/fb-friend/picture", "{\"data\":{\"url\":\"https://pics.example/frieda.png\"}}");
		FB.StubSetGraphResult("/fb-me/picture", "{\"data\":{\"url\":\"https://pics.example/me.png\"}}");
		WWW.RegisterHandler("https://pics.example/", (url, body) => new byte[0]);
		Console.WriteLine("OPT " + Run("call Title OnOptions", "wait 1", "call Options OnFacebookButton", "wait 2", "screen"));
		Console.WriteLine("LINKED " + PlayFabStubServer.Session.FacebookId + " CURRENT " + Game.Save.GetStringValue(GameSave.KeyString.CURRENT_ACCOUNT) + " onFB " + Game.Backend.IsLoggedInAndOnFacebook());
		Console.WriteLine("FRIENDS " + BackendManager.m_friends.Count + " pics " + Game.Backend.m_friendPics.Count + " logging " + Game.Backend.IsLoggingIn() + " conn " + Game.Backend.IsConnecting());
		Run("wait 70");
		Console.WriteLine("FRIENDS2 " + BackendManager.m_friends.Count + " pics " + Game.Backend.m_friendPics.Count + " " + string.Join(",", Game.Backend.m_friendPics.Keys));
		Run("call Options OnFacebookButton", "wait 2");
		Console.WriteLine("OUT CURRENT " + Game.Save.GetStringValue(GameSave.KeyString.CURRENT_ACCOUNT) + " onFB " + Game.Backend.IsLoggedInAndOnFacebook());
		AssertNoExceptions();
	}
}
