using System;
using System.Linq;
using System.Reflection;
using PlayFab;
using UnityEngine;
using Xunit;

/// <summary>Base of the online tests: the first login prompt, the game's own calls.</summary>
public abstract class OnlineTest : PlayerTest
{
	/// <summary>Starts the player with the options given, as a new process.</summary>
	protected void StartOnline(params string[] options)
	{
		// A new process: the cloud save's statics start over (earlier tests' games leave theirs set).
		foreach (var (field, value) in new (string, object)[] { ("m_currentSave", null), ("m_saveTimeStamp", 0.0), ("m_newDataToSave", false),
			("OnCloudAccountsLoaded", (Action<CloudAccountRecords>)(a => { })) })
		{
			typeof(GoogleSaveManager).GetField(field, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, value);
		}
		Start(options);
	}

	/// <summary>Four non-premium characters make the first login prompt due on the title; "no Facebook" makes a guest account.</summary>
	protected void LoginAsGuest()
	{
		foreach (string id in new[] { "alex", "sam", "jordan", "casey" })
		{
			Game.Inventory.UnlockCharacter((CharacterTemplate)Call(Game.Inventory, "GetCharacterTemplate", id));
		}
		Run("wait 2", "call Dialog OnClick BUTTON_1", "wait 1");
	}

	protected static string DialogBody()
	{
		return Game.UI.Dialog.IsShowingDialog() ? ((UnityEngine.UI.Text)typeof(UIDialog).GetField("m_body", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game.UI.Dialog)).text : null;
	}

	protected static string[] CloudScripts()
	{
		return PlayFabStubServer.CloudScriptCalls.Select(c => c.FunctionName).ToArray();
	}

	/// <summary>Calls or reads a (non-public) member of the game's code.</summary>
	protected static object Call(object target, string method, params object[] args)
	{
		return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
	}

	protected static object Get(object target, string member)
	{
		const BindingFlags ANY = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		PropertyInfo p = target.GetType().GetProperty(member, ANY);
		return p != null ? p.GetValue(target) : target.GetType().GetField(member, ANY).GetValue(target);
	}
}

/// <summary>The PlayFab backend: guest account, sync both ways, title data, offline.</summary>
public class BackendTests : OnlineTest
{
	[Fact]
	public void GuestAccountIsCreatedThenSyncedAndTitleDataApplied()
	{
		StartOnline();
		PlayFabStubServer.UtcNow = () => DateTime.UtcNow.AddHours(1);
		LoginAsGuest();

		PlayFabStubServer.Account account = Assert.Single(PlayFabStubServer.Accounts);
		Assert.Contains(account.PlayFabId, Game.Save.GetStringValue(GameSave.KeyString.CURRENT_ACCOUNT));
		Assert.Equal(new[] { "SyncInventory", "FetchTitleData" }, CloudScripts().Take(2));
		Assert.InRange(Game.Save.GetIntValue(GameSave.KeyInt.NETWORK_TIME_OFFSET), 3590, 3610);
		Assert.False(string.IsNullOrEmpty(Game.DailyChallengeManager.CurrentChallengeName));
		Assert.Equal("New kongs have arrived in the prize machine!", ((NewsClient)Get(Game.Instance, "News")).GetNews().txt);
		Assert.Equal("spring", Get(Get(Game.LiveEvents, "m_currentEvent"), "Id"));

		// The next start logs in by itself to the same account, kept by the server, with its characters; the server's better
		// best score and stats come down.
		account.Statistics["distance"] = 700;
		account.Statistics["luckySlings"] = 9;
		account.VirtualCurrency["cn"] = 900;
		PlayFabStubServer.Save();
		Run("quit");
		StartOnline();
		Run("wait 2");
		Assert.Equal(700, Game.Scoreboard.GetMyBest());
		Assert.Equal(9, (int)Game.Stats.GetStatPersistent("luckySessions"));
		Assert.Equal(account.PlayFabId, Game.Backend.UserId);
		Assert.True(Game.Inventory.IsCharacterUnlocked("alex"));
		AssertNoExceptions();
	}

	[Fact]
	public void OfflineStartKeepsPlayingAndReconnectsLater()
	{
		StartOnline();
		LoginAsGuest();
		Run("quit");

		StartOnline();
		PlayFabStubServer.Offline = true;
		Run("wait 3");
		Assert.False(Game.Backend.IsConnected());
		Assert.Contains("Text: ", Run("screen"));

		// A lower server best gets the local best sent up once the game is back online.
		Call(Game.Scoreboard, "OnScored", 400);
		PlayFabStubServer.Accounts[0].Statistics["distance"] = 100;
		PlayFabStubServer.Offline = false;
		Run("wait 62");
		Assert.True(Game.Backend.IsConnected());
		Assert.Equal(400, PlayFabStubServer.Accounts[0].Statistics["distance"]);
		AssertNoExceptions();
	}
}
