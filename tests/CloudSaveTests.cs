using System.Text;
using Prime31;
using PlayFab;
using PlayFab.Json;
using Xunit;

/// <summary>Account records in the Play Games snapshot, and restoring an account from them.</summary>
public class CloudSaveTests : OnlineTest
{
	const string SNAPSHOT = "SlingKongCharacters";

	[Fact]
	public void SnapshotAccountIsOfferedRestoredAndTheRecordsSavedBack()
	{
		StartOnline();

		// Signing in to Play Games loads the records; the restore dialog offers the other account.
		PlayGameServices.StubSignIn("g-me");
		PlayFabStubServer.Account other = Seed("guest-other", 800);
		other.Statistics["distance"] = 555;
		Run("wait 1");
		Assert.Contains("800", DialogBody());
		Run("call Dialog OnClick BUTTON_0", "wait 2");
		Assert.Equal(other.PlayFabId, Game.Backend.UserId);
		Assert.Equal(555, Game.Scoreboard.GetMyBest());
		Assert.Equal(800, Game.Inventory.TotalCoins);

		// The records go back to the snapshot with the account's current counts.
		CloudAccountRecords.AccountRecord record = Assert.Single(Snapshot().accounts.records);
		Assert.Equal((other.PlayFabId, 800), (record.GetPlayfabId(), record.GetCoins()));
		AssertNoExceptions();
	}

	void SwitchOnPlayGames()
	{
		Run("call Title OnShowGameServices", "wait 1", "call GameServiceToggle set_value 1", "call gameServices OnChangeGameService", "wait 1");
	}

	[Fact]
	public void AFreshPlayGamesAccountGetsASnapshotWithTheRecordsThatASecondDeviceRestores()
	{
		// A guest account with five characters (on record as at its login), then a coin pack bought.
		StartOnline("--google-account", "g-new");
		LoginAsGuest();
		SwitchOnPlayGames();
		string userId = Game.Backend.UserId;
		Assert.Equal(userId, Assert.Single(Snapshot().accounts.records).GetPlayfabId());
		GoogleIAB.StubSetNextPurchasePaid();
		Run("call UI(Clone) OnClickCoinBuy", "wait 1", "call buy_coins1 Buy", "wait 2", "quit");

		// Another device of the same Google account restores the account: its characters and coins come back from the server.
		NewDevice();
		StartOnline("--google-account", "g-new");
		Run("wait 3");
		SwitchOnPlayGames();
		Assert.Equal("Restore the game with 5 characters and 150 coins?", DialogBody());
		Run("call Dialog OnClick BUTTON_0", "wait 2");
		Assert.Equal((userId, 5, 650), (Game.Backend.UserId, Game.Inventory.UnlockedCharacters.Count, Game.Inventory.TotalCoins));
		AssertNoExceptions();
	}

	[Fact]
	public void ManualRestoreOffersEachOtherAccountInTurnAndNoneWhenAlone()
	{
		StartOnline();
		LoginAsGuest();

		// Only the current account on record, or the device offline: nothing to restore.
		Run("call Title OnOptions", "wait 1", "call Options OnRestoreAccountsButton", "wait 1");
		Assert.Equal("No saved game found.", DialogBody());
		UnityEngine.Application.internetReachability = UnityEngine.NetworkReachability.NotReachable;
		Run("call Dialog OnClick BUTTON_0", "wait 1", "call Options OnRestoreAccountsButton", "wait 1");
		Assert.Equal("No saved game found.", DialogBody());
		UnityEngine.Application.internetReachability = UnityEngine.NetworkReachability.ReachableViaLocalAreaNetwork;
		Run("call Dialog OnClick BUTTON_0", "wait 1");

		// Two other accounts come with the snapshot: the first is offered, "more" offers the next, which is restored.
		PlayGameServices.StubSignIn("g-me");
		PlayFabStubServer.Account[] others = { Seed("guest-a", 100), Seed("guest-b", 200) };
		Run("wait 1", "call Options OnRestoreAccountsButton", "wait 1");
		Assert.Contains("100", DialogBody());
		Run("call Dialog OnClick BUTTON_2", "wait 1");
		Assert.Contains("200", DialogBody());
		Run("call Dialog OnClick BUTTON_0", "wait 2");
		Assert.Equal(others[1].PlayFabId, Game.Backend.UserId);
		AssertNoExceptions();
	}

	/// <summary>An account on the server, and on record in the Play Games account's snapshot with the others seeded.</summary>
	static PlayFabStubServer.Account Seed(string customId, int coins)
	{
		PlayFabStubServer.Account account = PlayFabStubServer.CreateAccount();
		account.CustomId = customId;
		account.VirtualCurrency["cn"] = coins;
		var save = PlayGameServices.StubSnapshots.ContainsKey(SNAPSHOT) ? Snapshot() : new GoogleSaveManager.GoogleSaveDataJSON { accounts = new CloudAccountRecords() };
		save.accounts.AddAccount(new CloudAccountRecords.AccountRecord(account.PlayFabId, customId, null, null, 5, coins));
		PlayGameServices.StubSnapshots[SNAPSHOT] = new GPGSnapshot
		{
			metadata = new GPGSnapshotMetadata { name = SNAPSHOT, lastModifiedTimestamp = 1 },
			snapshotData = Encoding.Unicode.GetBytes(JsonWrapper.SerializeObject(save)),
		};
		return account;
	}

	/// <summary>The save in the Play Games account's snapshot.</summary>
	static GoogleSaveManager.GoogleSaveDataJSON Snapshot()
	{
		return JsonWrapper.DeserializeObject<GoogleSaveManager.GoogleSaveDataJSON>(Encoding.Unicode.GetString(PlayGameServices.StubSnapshots[SNAPSHOT].snapshotData));
	}
}
