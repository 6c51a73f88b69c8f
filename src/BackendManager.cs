/*
 * Connects the game to PlayFab and Facebook and keeps local progress in step with the server
 * account. Init loads the saved current account record, migrating legacy keys if needed. It builds
 * the cloud script parameter objects that later requests reuse, so it must run before those
 * requests. A login goes through a custom id or a Facebook access token, and a successful one ends
 * in OnSuccessfulPlayfabLogin, which merges or replaces local inventory, currencies, stats and
 * user data. Login state lives in m_connecting, m_loggingIn, m_targetLoginAccount and
 * m_currentAccount, while UpdateBackend is polled to advance friend picture downloads and retry a
 * lost connection. The class also fetches title data, friends, Facebook app requests and challenge
 * states, and calls cloud script functions for item wins, inventory and currency sync.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PlayFab.ClientModels;
using PlayFab;
using PlayFab.SharedModels;
using Facebook.Unity;

/// <summary>
/// This class triggers all the logic about  PlayFab Backend integration
/// It allows to login with facebook, link custom id to facebook account.
/// </summary>
public class BackendManager {

	public const string PLAYFAB_GRANT_ANNO_WON = "won";
	public const string PLAYFAB_GRANT_ANNO_GIFT = "gift";
	public const string PLAYFAB_GRANT_ANNO_PRIZE = "prize";
	public const string PLAYFAB_GRANT_ANNO_INITIAL = "init";
	public const string PLAYFAB_GRANT_ANNO_OFFLINE = "offline";

	/// <summary>
	/// Item class prefixes; OnPlayfabLoginWithFacebook tests each inventory item's ItemClass
	/// against PLAYFAB_ITEM_CLASS_KONG with ComparePrefix to count characters on another account.
	/// </summary>
	public const string PLAYFAB_ITEM_CLASS_KONG = "kong";
	public const string PLAYFAB_ITEM_CLASS_SET = "set";
	public const string PLAYFAB_ITEM_CLASS_THEME = "theme";
	public const string PLAYFAB_ITEM_CLASS_BUNDLE = "bundle";
	public const string PLAYFAB_ITEM_CLASS_CURRENCY = "currency";

	private static bool m_debugLog = false;

	// Player statistics server data.
	public static List<StatisticValue> m_userStatistics = new List<StatisticValue>();
	/// <summary>
	/// Static friend list from the last successful GetFriendsList call; FacebookSDKLogout clears
	/// it, and lookups by PlayFab id for names, pictures and request sends search it linearly.
	/// </summary>
	public static List<FriendInfo> m_friends = new List<FriendInfo>();

	// client -> cloudscript params
	internal Action OnLoggedInSuccessfully = () => {};

	// This account details are stored on game save and can be modified.
	[NonSerialized]
	private CloudAccountRecords m_cloudAccountRecords;
	/// <summary>
	/// m_currentAccount is the account last logged in, restored from save or migrated from legacy
	/// keys. HasLoggedInBefore is only a null test on it, and SaveCurrentAccount writes it as JSON
	/// under CURRENT_ACCOUNT.
	/// </summary>
	[NonSerialized]
	private CloudAccountRecords.AccountRecord m_currentAccount;

	/// <summary>
	/// Common parameter object for cloud script calls; Init fills sku, staging and version once,
	/// and GetCloudscriptFunctionParams refreshes language on every read.
	/// </summary>
	public class CloudScriptFunctionParams
	{
		public string language;
		public string sku;
		public string staging;
		public string version;
	}

	private CloudScriptFunctionParams m_cloudscriptFunctionParams;

	/// <summary>
	/// Gift payload read from the gifts user data entry in ProcessUserData through PlayFab's JSON
	/// wrapper; balances maps currency codes to amounts and items holds item ids.
	/// </summary>
	[Serializable]
	public class CloudGiftInfo
	{
		public string description;
		public string[] items;
		public Dictionary<string, int> balances = new Dictionary<string, int>();

		/// <summary>
		/// Puts the description on the first line and the item summary below it.
		/// </summary>
		private const string DESCRIPTION_FORMAT = "{0} \n {1}";

		internal string GetDescription()
		{
			return string.Format(DESCRIPTION_FORMAT, description, GetItemsDescription() );
		}

		/// <summary>
		/// Builds a line of currency amounts followed, when any amount printed, by a newline and a
		/// line of item names separated by commas.
		/// </summary>
		private string GetItemsDescription()
		{
			string itemsString = string.Empty;

			bool appendNewLine = false;

			// Balances go first; appendNewLine records whether any balance actually produced text,
			// so the item line gets a leading newline only when something precedes it.
			if (balances != null && balances.Keys.Count != 0)
			{
			
				int index = 0;

				foreach (var pair in balances)
				{
					if (index > 0)
					{
						itemsString += ", ";
					}

					// A balance is written only when its amount is positive and CurrencyCodes
					// returns a non-empty display string for its code.
					if (pair.Value > 0)
					{
						var itemName = CurrencyCodes.GetDisplayString(pair.Key);
						if (itemName.NotNullOrEmpty())
						{
							appendNewLine = true;
							itemsString += string.Format("{0} x {1}", itemName, pair.Value);
						}
					}

					++index;
				}
			}

			if (items != null && items.Length != 0)
			{
				if (appendNewLine)
				{
					itemsString += "\n";
				}

				// Item names come from the server inventory through FindItemById, so an id not
				// found in m_inventory contributes only its separator.
				for(int i = 0; i < items.Length; ++i)
				{
					if( i > 0)
					{
						itemsString += ", ";
					}

					var item = Game.Backend.FindItemById(items[i]);
					if (item.NotNull())
					{
						itemsString += item.DisplayName.Localise();
					}

					// The check runs after the name is appended, so with eight items the names at
					// indices 0 to 5 are written, then "..." ends the list.
					if (i >= 5)
					{
						itemsString += "...";
						break;
					}

				}
			}
				

			return itemsString;
		}
	}

	/// <summary>
	/// Parameters for the WinItem cloud script: the common fields plus the won item id and its
	/// custom data. One instance is reused, and WinItem overwrites both fields on each call.
	/// </summary>
	public class WinItemCloudScriptFunctionParams : CloudScriptFunctionParams
	{
		public string itemId;
		public Dictionary<string, string> customData;
	}

	/// <summary>
	/// Score submit parameters; Init sets sku, staging and version, while score, leaderboard and
	/// playerData are not set anywhere in this class.
	/// </summary>
	public class ScoreSubmitCloudScriptParams
	{
		public string sku;
		public string staging;
		public string version;
		public long score;
		public string leaderboard;
		public ulong playerData;
	}

	private ScoreSubmitCloudScriptParams m_cloudscriptFunctionParamsScoreSubmit;

	private WinItemCloudScriptFunctionParams m_winItemcloudscriptFunctionParams;

	/// <summary>
	/// Listener for the end of a login attempt; DoLoginCompleteCallback invokes it with SUCCESS or
	/// ERROR after clearing m_loggingIn.
	/// </summary>
	public Action<FacebookLoginResult> m_onFacebookLoginComplete;
	
	/// <summary>
	/// Raised by UpdatePicDownloads with the PlayFab id and its texture once a picture download
	/// finishes without error.
	/// </summary>
	public Action<string, Texture2D> OnFriendPicLoaded = (a,b)=>{};
	/// <summary>
	/// Raised after GetFriendsList succeeds and m_friends has been replaced.
	/// </summary>
	public Action OnFriendListLoaded = () => { };
	/// <summary>
	/// Starting at -60 lets the first FetchFriendsListFacebook pass the 60 second throttle as soon
	/// as Time.time is above zero; OnFacebookLoginSuccess resets it to -60 so a fresh Facebook
	/// login can refetch at once.
	/// </summary>
	[NonSerialized]
	private float m_lastFriendRefreshTime = -60f;
	private const float FRIEND_LIST_REFRESH_MIN_INTERVAL = 60f;
	/// <summary>
	/// True while a GetFriendsList request is in flight; both its success and error callbacks clear
	/// it.
	/// </summary>
	[NonSerialized]
	private bool m_isFetchingFriends = false;

	public ScoreSubmitCloudScriptParams GetCloudscriptFunctionParamsScoreSubmit()
	{
		return m_cloudscriptFunctionParamsScoreSubmit;
	}

	/// <summary>
	/// Refreshes language from StringTable on every call so a language change reaches the next
	/// cloud script request. The same object is returned to all callers, and it is null until Init
	/// creates it.
	/// </summary>
	public CloudScriptFunctionParams GetCloudscriptFunctionParams()
	{
		m_cloudscriptFunctionParams.language = StringTable.GetLanguageCode();

		return m_cloudscriptFunctionParams;
	}

	/// <summary>
	/// UTC time of the last completed login, compared by OnReturnToApp against a 30 second limit.
	/// </summary>
	private DateTime? m_lastLoginTime = null;

	/// <summary>
	/// Gate for the picture download polling in UpdatePicDownloads.
	/// </summary>
	private bool m_allowHeavyWork = true;
	
	/// <summary>
	/// The single in-flight picture download; m_currentPicDownloadId names the PlayFab id it
	/// belongs to.
	/// </summary>
	private UnityEngine.WWW m_picDownloadRequest;
	private string m_currentPicDownloadId;

	/// <summary>
	/// Textures keyed by PlayFab id. LoadFacebookPic stores null for an id when its download
	/// starts, and FacebookSDKLogout destroys the textures and empties the map.
	/// </summary>
	public Dictionary<string,Texture2D> m_friendPics = new Dictionary<string,Texture2D>();

	/// <summary>
	/// Set when a Facebook login starts and cleared only by DoLoginCompleteCallback.
	/// </summary>
	private bool m_loggingIn = false;
	/// <summary>
	/// Written through the Connecting setter, which also clears m_shouldBlockUI when set to false.
	/// </summary>
	private bool m_connecting = false;
	
	/// <summary>
	/// Set only when the player accepts a restore in DoRestore, and cleared when the connection
	/// attempt ends.
	/// </summary>
	private bool m_shouldBlockUI = false;

	/// <summary>
	/// Set by the first connection attempt; TriggerTitleDataRefresh does nothing until then.
	/// </summary>
	private bool m_attemptedFirstLogIn = false;

	private const string TITLE_ID = "YOUR_PLAYFAB_TITLE_ID";

	/// <summary>
	/// GetStagingChannel returns only STAGING_LIVE, which goes into every parameter object built in
	/// Init.
	/// </summary>
	private const string STAGING_DEV = "dev"; 
	private const string STAGING_PLAYTEST = "playtest"; 
	private const string STAGING_LIVE = "live";

	public const string ICLOUD_SAVED_ACCOUNTS = "playfabAccounts";

	/// <summary>
	/// User data keys requested with every login and read back in ProcessUserData.
	/// </summary>
	private const string USERDATA_KEY_PURCHASE_TIER = "purchaseTier";
	private const string USERDATA_KEY_GIFTS = "gifts";
	/// <summary>
	/// Statistic name whose server value is applied to the local luckySessions stat in
	/// ProcessStats.
	/// </summary>
	private const string USERSTAT_KEY_LUCKY_SLINGS = "luckySlings";

	/// <summary>
	/// Combined info requested with every login, so the result carries account info, inventory,
	/// currencies, the two user data keys and the two statistics that OnSuccessfulPlayfabLogin
	/// processes.
	/// </summary>
	private GetPlayerCombinedInfoRequestParams LOGIN_USER_INFO_PARAMS = new GetPlayerCombinedInfoRequestParams()
	{
		GetUserAccountInfo = true,
		GetUserInventory = true,
		GetUserVirtualCurrency = true,
		GetUserData = true,
		UserDataKeys = new List<string>() { USERDATA_KEY_PURCHASE_TIER, USERDATA_KEY_GIFTS },
		GetPlayerStatistics = true,
		PlayerStatisticNames = new List<string>() { "distance", USERSTAT_KEY_LUCKY_SLINGS },
	};

	/// <summary>
	/// Account info from the last login payload, or null when the payload was missing;
	/// PlayerDisplayName reads its Facebook name.
	/// </summary>
	private UserAccountInfo m_userAccountInfo;

	/// <summary>
	/// Copy of the account being logged into, held only while a login runs and cleared at the end
	/// of OnSuccessfulPlayfabLogin. Error dialogs use it to name the account and to decide whether
	/// to offer a Facebook retry.
	/// </summary>
	[NonSerialized]
	private CloudAccountRecords.AccountRecord m_targetLoginAccount;

	/// <summary>
	/// Write-only flag; setting it false also drops the UI blocker, so the blocker ends together
	/// with the connection attempt.
	/// </summary>
	public bool Connecting
	{
		set
		{
			m_connecting = value;

			if(!value)
			{
				m_shouldBlockUI = false;
			}
		}
	}

	public bool AllowHeavyWork
	{
		get
		{
			return m_allowHeavyWork;
		}
		set
		{
			m_allowHeavyWork = value;
		}
	}
	
	/// <summary>
	/// Seconds before FetchFriendPics is tried again: 60 after a failed download, 10 when a fetch
	/// is asked for while another download is in progress.
	/// </summary>
	private float m_picDownloadRetryTime = 0.0f;

	/// <summary>
	/// Seconds counted while an account exists but is disconnected; UpdateBackend reconnects once
	/// it passes 60.
	/// </summary>
	private float m_reconnectTimer = 0.0f;

	/// <summary>
	/// Every cloud script request in this class uses this revision option.
	/// </summary>
	public static CloudScriptRevisionOption GetCloudRevisionOption()
	{
		return CloudScriptRevisionOption.Live;
	}

	/// <summary>
	/// Staging channel stamped into the cloud script parameter objects in Init.
	/// </summary>
	public static string GetStagingChannel()
	{
		return STAGING_LIVE;
	}

	/// <summary>
	/// Loads the current account from save, falling back to the legacy keys, and builds the cloud
	/// script parameter objects. It then initialises Facebook and loads the saved cloud account
	/// list. A device with a current account reconnects after 0.7 seconds through LeanTween.
	/// </summary>
	public void Init ()
	{
		string accountsString = Game.Save.GetStringValue(GameSave.KeyString.CURRENT_ACCOUNT);
		m_currentAccount = null;

		// JSON that fails to parse is swallowed, leaving m_currentAccount null just as on a first
		// run.
		if(accountsString.NotNullOrEmpty())
		{
			try
			{
				m_currentAccount = JsonUtility.FromJson<CloudAccountRecords.AccountRecord>(accountsString);
			}
			catch
			{
			}
		}

		// Legacy GUID locator. Once we have transitioned people to the new account model, this can be removed.
		if( m_currentAccount.IsNull() )
		{
			// A stored legacy Facebook id or guest custom id becomes a new account record carrying
			// the current character count and currency. The record is saved under CURRENT_ACCOUNT
			// and the legacy Facebook id key is cleared, so later runs load the record instead.
			string connectedFacebookId = LegacyGetConnectedFacebookID();
			string guid = LegacyGetMyCustomId();


			if(connectedFacebookId.NotNullOrEmpty() || guid.NotNullOrEmpty()) 
			{
				m_currentAccount = new CloudAccountRecords.AccountRecord(null, guid, connectedFacebookId, null, Game.Inventory.NumUnlockedCharacters(), Game.Inventory.GetCurrency("cn"));
				SaveCurrentAccount();

				// Trash the legacy Connected Facebook ID value.
				Game.Save.SetStringValue(GameSave.KeyString.CONNECTED_FACEBOOK_ID, null);
			}
		}
		// End Legacy GUID locator

		m_attemptedFirstLogIn = false;
		m_shouldBlockUI = false;

		// The parameter objects need the SKU and app version, and the cloud script calls read them
		// from these fields, so they are built here.
		m_cloudscriptFunctionParams = new CloudScriptFunctionParams()
		{
			language = StringTable.GetLanguageCode(),
			sku = Game.Instance.SKU,
			staging = GetStagingChannel(),
			version= Application.version,
		};

		m_winItemcloudscriptFunctionParams = new WinItemCloudScriptFunctionParams ()
		{
			language = StringTable.GetLanguageCode(),
			sku = Game.Instance.SKU,
			staging = GetStagingChannel(),
			version = Application.version,
		};


		m_cloudscriptFunctionParamsScoreSubmit = new ScoreSubmitCloudScriptParams ()
		{
			sku = Game.Instance.SKU,
			staging = GetStagingChannel(),
			version = Application.version,
		};
 
		// The title id must be set before the first PlayFab request.
		PlayFabSettings.TitleId = TITLE_ID;

		// OnInitialInit runs once the SDK has finished initialising.
		Facebook.Unity.FB.Init(OnInitialInit, null);

		// Only a device with an account reconnects automatically; a new player waits for
		// DoFirstLogin or a restore.
		if (HasLoggedInBefore())
		{
			// Delay to let the Progression Page open first
			LeanTween.delayedCall(0.7f, ConnectToPlayfab );
		}

		 
		// A missing or unreadable account list ends up as an empty CloudAccountRecords instead.
		try
		{
			m_cloudAccountRecords = JsonUtility.FromJson<CloudAccountRecords>(Game.Save.GetStringValue(GameSave.KeyString.ACCOUNTS));
		}
		catch
		{
		}

		if (m_cloudAccountRecords.IsNull())
		{
			m_cloudAccountRecords = new CloudAccountRecords();
		}

		// Account lists arriving from GoogleSaveManager are merged by OnCloudAccountsLoaded, which
		// may then offer a restore.
		GoogleSaveManager.OnCloudAccountsLoaded += OnCloudAccountsLoaded;
	}

	/// <summary>
	/// Requests the app link once the SDK is ready; OnFacebookDeepLinkCallback stores the result in
	/// m_deepLink.
	/// </summary>
	private void OnInitialInit()
	{
		// Debug setup to test deep links
		FB.GetAppLink(OnFacebookDeepLinkCallback);
	}
	
	/// <summary>
	/// Reports whether the Facebook SDK holds a logged-in session, initialising the SDK first when
	/// needed so FB.IsLoggedIn reflects the real state.
	/// </summary>
	private void CheckForFacebookSDKLogon(Action<bool>OnResult)
	{
		if (!Facebook.Unity.FB.IsInitialized)
		{
			Facebook.Unity.FB.Init( () => { OnResult( Facebook.Unity.FB.IsLoggedIn ); } );
		}
		else
		{
			OnResult(Facebook.Unity.FB.IsLoggedIn);
		}
	}

	/// <summary>
	/// Public reconnect with the saved account; it only logs an error while a connection is running
	/// or when no account exists.
	/// </summary>
	public void ConnectToPlayfab() 
	{
		if(!m_connecting && HasLoggedInBefore()) 
		{
			InternalConnectToPlayfab( m_currentAccount );
		}
		else
		{
			Debug.LogError("BackendManager: ConnectToPlayfab: Already Connecting or No current account.");
		}
	}

	/// <summary>
	/// Chooses the login path. A target linked to Facebook goes through the Facebook SDK, and any
	/// other target, including null, goes through a custom id. With null, PlayfabLoginCustom makes
	/// a new custom id and so creates a new PlayFab account.
	/// </summary>
	private void InternalConnectToPlayfab(CloudAccountRecords.AccountRecord targetAccount)
	{
		m_attemptedFirstLogIn = true;

		Connecting = true;

		if(targetAccount.NotNull())
		{
			// Works on a copy so that changes made during error handling, such as UnLinkFacebook,
			// leave the caller's record untouched.
			m_targetLoginAccount = targetAccount.Copy();
		}
		else
		{
			m_targetLoginAccount = null;
		}
	
		if (m_targetLoginAccount.NotNull() && m_targetLoginAccount.IsLinkedToFacebook())
		{
			InternalFacebookLogin();
		}
		else
		{
			PlayfabLoginCustom(m_targetLoginAccount);
		}
	}
	
	/// <summary>
	/// Marks a login in progress, then uses an existing SDK token directly or asks the player to
	/// log in with the permissions in m_facebookLoginPermissions.
	/// </summary>
	private void InternalFacebookLogin()
	{
		m_loggingIn = true;

		CheckForFacebookSDKLogon( (loggedIn) => 
		{
			if (loggedIn)
			{
				OnFacebookLoginSuccess(AccessToken.CurrentAccessToken.TokenString);
			}
			else
			{
				FB.LogInWithReadPermissions(m_facebookLoginPermissions, OnFacebookSDKLogin);
			}
		} );
	}



	private List<string> m_facebookLoginPermissions = new  List<string>(){ "public_profile", "email", "user_friends"};	

	private void UpdateMyCustomId(string newId)
	{	
		Game.Save.SetStringValue(GameSave.KeyString.GUEST_USER_ID, newId);
	}

	/// <summary>
	/// A new random GUID string used as a PlayFab custom id.
	/// </summary>
	private string CreateNewCustomId()
	{
		string guid = System.Guid.NewGuid().ToString();

		return guid;
	}

	/// <summary>
	/// Adds the current account to the cloud records only if it qualifies for restore, and writes
	/// the list out only when AddAccount reports a change.
	/// </summary>
	private void SyncCurrentAccountToCloud()
	{
		if (m_currentAccount.NotNull() && m_currentAccount.IsValidForRestore() )
		{
			if( m_cloudAccountRecords.IsNull() )
			{
				m_cloudAccountRecords = new CloudAccountRecords();
			}

			if(m_cloudAccountRecords.AddAccount(m_currentAccount) )
			{
				UpdateCloudAccounts();
			}
		}
	}

	/// <summary>
	/// Stores the account list both in the local save as JSON and in the cloud through
	/// GoogleSaveManager.
	/// </summary>
	private void UpdateCloudAccounts()
	{
		// Set locally
		Game.Save.SetStringValue(GameSave.KeyString.ACCOUNTS, JsonUtility.ToJson(m_cloudAccountRecords));

		// Use the cloud account manager to store in the cloud.
		GoogleSaveManager.SetCloudAccounts(m_cloudAccountRecords);
	}

	private void TryLoadCloudAccountsRecord()
	{
		
	}

	/// <summary>
	/// Logs in by custom id with CreateAccount set, so an unknown id creates an account. On failure
	/// it records the error, reports ERROR to the login listener and clears the connecting flag; on
	/// success it continues in OnSuccessfulPlayfabLogin as a login without Facebook.
	/// </summary>
	private void PlayfabLoginCustom(CloudAccountRecords.AccountRecord targetAccount)
	{
		Connecting = true;

		string customId = null;

		if (targetAccount.NotNull())
		{
			customId = targetAccount.GetCustomId();
		}
		else
		{
			customId = CreateNewCustomId();
		}

		// Guest logon

		var request = new LoginWithCustomIDRequest
		{
			TitleId = TITLE_ID,
			CustomId = customId,
			CreateAccount = true,
			InfoRequestParameters = LOGIN_USER_INFO_PARAMS,
		};

		PlayFabClientAPI.LoginWithCustomID(request, 

		(result) => 
		{
			OnSuccessfulPlayfabLogin(result, false, false);
		},(error) => 
		{
			OnApiCallError(error);
			DoLoginCompleteCallback(FacebookLoginResult.ERROR);
			Connecting = false;
		});
	}

	/// <summary>
	/// Login started by the player; it is refused while another login or connection is running.
	/// </summary>
	public void LoginWithFacebook()
	{
		if (!IsLoggingIn() && !m_connecting)
		{
			InternalFacebookLogin();
		}
		else
		{
			Debug.LogError("BackendManager: LoginWithFacebook Already logging in / Connecting");
		}
	}

	/// <summary>
	/// Shared exit for login attempts; m_loggingIn is cleared before the listener runs, so the
	/// listener can start another login.
	/// </summary>
	private void DoLoginCompleteCallback(FacebookLoginResult result)
	{
		m_loggingIn = false;

		if (m_onFacebookLoginComplete != null)
		{
			m_onFacebookLoginComplete(result);
		}
	}

	/// <summary>
	/// Handles the SDK login result. An error or a cancel shows a dialog whose buttons lead to
	/// OnFacebookFailDialog. A result with a raw body continues with its access token, and a null
	/// result is only logged.
	/// </summary>
	private void OnFacebookSDKLogin(ILoginResult result)
	{
		if (result != null)
		{
			if (!String.IsNullOrEmpty(result.Error) || result.Cancelled)
			{
				Debug.Log("BackendManager: Error - " + result.RawResult);

				DoLoginCompleteCallback(FacebookLoginResult.ERROR);

				// A cancel has no error text, so the dialog shows CANCELLED in its place.
				var errorMessage = result.Error ?? "CANCELLED";

				Game.UI.Dialog.ShowDialog(TermDefines.CLOUD_FB_LOGIN_ERR_TITLE, StringTable.LocaliseWithInsertions(TermDefines.CLOUD_FB_LOGIN_ERR, new object[] { errorMessage }), OnFacebookFailDialog,
					TermDefines.FACEBOOK_LOGIN, TermDefines.CANCEL, null, 
					UIDialog.LocaliseFlags.TITLE | UIDialog.LocaliseFlags.BUTTONS,
					false,
					UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyHurt));


			}
			else if (!String.IsNullOrEmpty(result.RawResult))
			{
				Debug.Log("BackendManager: Success");

				OnFacebookLoginSuccess(result.AccessToken.TokenString);
			}
		}
		else
		{
			Debug.Log("BackendManager: Null response");
		}
	}

	/// <summary>
	/// Button 0 logs out of Facebook and retries the Facebook login. Button 1 ends the attempt,
	/// logs out, and, if not connected, reconnects with the current account. If there is no account
	/// but enough characters are unlocked, it reconnects with a new guest id.
	/// InternalFacebookLogout has already removed the Facebook link from the current account, so
	/// this reconnect goes through the custom id.
	/// </summary>
	private void OnFacebookFailDialog(UIDialog.ButtonPressed button)
	{
		switch(button)
		{
			case UIDialog.ButtonPressed.BUTTON_0:

				InternalFacebookLogout();

				InternalFacebookLogin();
				break;

			case UIDialog.ButtonPressed.BUTTON_1:

				DoLoginCompleteCallback(FacebookLoginResult.ERROR);

				InternalFacebookLogout();

				if (!IsConnected() )
				{
					if (m_currentAccount.NotNull() || HasPassedNoLoginPeriod() )
					{
						InternalConnectToPlayfab(m_currentAccount);
					}
				}
				break;

			default:

				break;
		}
	}


	/// <summary>
	/// Closing the changed-user dialog ends the attempt with ERROR and logs the new Facebook user
	/// out, keeping the existing account.
	/// </summary>
	private void OnFacebookFailUserChangeDialog(UIDialog.ButtonPressed button)
	{
		switch(button)
		{
			case UIDialog.ButtonPressed.BUTTON_0:

				DoLoginCompleteCallback(FacebookLoginResult.ERROR);

				InternalFacebookLogout();
				break;
		}
	}

	#region LegacyFBTracking

	/// <summary>
	/// Facebook id stored by the legacy save model; Init reads it only for migration.
	/// </summary>
	private string LegacyGetConnectedFacebookID()
	{
		return Game.Save.GetStringValue(GameSave.KeyString.CONNECTED_FACEBOOK_ID );
	}

	public bool LegacyHasCustomId()
	{
		return LegacyGetMyCustomId().NotNullOrEmpty();
	}

	/// <summary>
	/// Guest custom id stored by the legacy save model; Init reads it only for migration.
	/// </summary>
	private string LegacyGetMyCustomId()
	{
		return Game.Save.GetStringValue(GameSave.KeyString.GUEST_USER_ID);
	}

	#endregion 


	/// <summary>
	/// Continues to PlayFab only when there is no current account, the account is not linked to
	/// Facebook, or its Facebook id equals the token's user id. Otherwise a different Facebook user
	/// is on the device, and a dialog names the account before logout, taking the target's name
	/// first and the current account's name otherwise.
	/// </summary>
	private void OnFacebookLoginSuccess(string accessToken)
	{
		// Resetting the throttle lets the friend list load right after this login.
		m_lastFriendRefreshTime = -60f;

		if(m_currentAccount.IsNull() || m_currentAccount.IsLinkedToFacebook() == false || m_currentAccount.GetFacebookId() == AccessToken.CurrentAccessToken.UserId)
		{
			PlayfabLoginWithFacebook();
		}
		else
		{
			string name = string.Empty;

			if (m_targetLoginAccount.NotNull())
			{
				name =  m_targetLoginAccount.GetName();

			}
			else
			{
				name = m_currentAccount.GetName();
			}

			Game.UI.Dialog.ShowDialogOk(TermDefines.CLOUD_FB_LOGIN_ERR_TITLE, StringTable.LocaliseWithInsertions(TermDefines.CLOUD_FB_LOGIN_ERR_USER_CHANGED, new object[] { name }), OnFacebookFailUserChangeDialog,
				UIDialog.LocaliseFlags.TITLE | UIDialog.LocaliseFlags.BUTTONS);
		}
	}

	/// <summary>
	/// If the Facebook account already belongs to another PlayFab account, logs in as that account
	/// instead; any other error logs out of Facebook and ends with ERROR.
	/// </summary>
	private void OnLinkFacebookToPlayfabError(PlayFabError error)
	{
		Connecting = false;

		if(error.Error == PlayFab.PlayFabErrorCode.LinkedAccountAlreadyClaimed)
		{
			PlayfabLoginWithFacebook();
		}
		else
		{
			FacebookSDKLogout();
			DoLoginCompleteCallback(FacebookLoginResult.ERROR);
		}
	}

	/// <summary>
	/// CreateAccount is false, so an unknown Facebook user comes back as an error, which
	/// OnPlayfabLoginWithFacebookError can turn into a link to the current session.
	/// </summary>
	private void PlayfabLoginWithFacebook()
	{
		Connecting = true;

		var request = new LoginWithFacebookRequest
		{
			AccessToken = AccessToken.CurrentAccessToken.TokenString,
			CreateAccount = false,
			InfoRequestParameters = LOGIN_USER_INFO_PARAMS,

		};

		PlayFabClientAPI.LoginWithFacebook( request, OnPlayfabLoginWithFacebook, OnPlayfabLoginWithFacebookError);
	}

	/// <summary>
	/// Handles a failed Facebook login by error code. AccountNotFound or AccountNotLinked with a
	/// live session links Facebook to that session, returning early so the link callbacks handle
	/// the connecting flag. Without a session, a Facebook-linked target is unlinked and a
	/// cancel-only dialog is shown, while other errors offer a retry dialog for such targets. Every
	/// path except the link clears the connecting flag at the end.
	/// </summary>
	private void OnPlayfabLoginWithFacebookError(PlayFabError error)
	{
		if(error.Error == PlayFab.PlayFabErrorCode.ServiceUnavailable)
		{
			DoLoginCompleteCallback(FacebookLoginResult.ERROR);
		}
		else if(error.Error == PlayFab.PlayFabErrorCode.AccountNotFound || error.Error == PlayFab.PlayFabErrorCode.AccountNotLinked)
		{
			if (PlayFabClientAPI.IsClientLoggedIn())
			{
				var requestLink = new LinkFacebookAccountRequest
				{
					AccessToken = AccessToken.CurrentAccessToken.TokenString,
				};

				// The Facebook user id is passed as custom data so OnLinkFacebookToPlayfab can
				// read it back from the result.
				PlayFabClientAPI.LinkFacebookAccount(	requestLink, OnLinkFacebookToPlayfab, OnLinkFacebookToPlayfabError, AccessToken.CurrentAccessToken.UserId);
				return;
			}
			else
			{
				if (m_targetLoginAccount.NotNull() && m_targetLoginAccount.IsLinkedToFacebook())
				{
					// Only m_targetLoginAccount, the copy made in InternalConnectToPlayfab, loses
					// its link; the saved current account keeps it.
					m_targetLoginAccount.UnLinkFacebook();

					// No account answer on the FB id. Likely they deleted the FB account.
					Game.UI.Dialog.ShowDialog(TermDefines.CLOUD_FB_LOGIN_ERR_TITLE, StringTable.LocaliseWithInsertions(TermDefines.CLOUD_FB_LOGIN_ERR, new object[] { error.Error }), OnFacebookFailDialog,
											  null, TermDefines.CANCEL, null,
											  UIDialog.LocaliseFlags.TITLE | UIDialog.LocaliseFlags.BUTTONS,
											  false,
											  UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyHurt));
				}
				else
				{
					DoLoginCompleteCallback(FacebookLoginResult.ERROR);
				}
			}

		}
		else if (error.Error == PlayFabErrorCode.InvalidFacebookToken)
		{
			AnalyticsEvents.ReportFacebookInvalidToken();

			if (m_targetLoginAccount.NotNull() && m_targetLoginAccount.IsLinkedToFacebook())
			{
				// No account answer on the FB id. Likely they deleted the FB account.
				Game.UI.Dialog.ShowDialog(TermDefines.CLOUD_FB_LOGIN_ERR_TITLE, StringTable.LocaliseWithInsertions(TermDefines.CLOUD_FB_LOGIN_ERR, new object[] { error.Error }), OnFacebookFailDialog,
										  TermDefines.FACEBOOK_LOGIN, TermDefines.CANCEL, null,
										  UIDialog.LocaliseFlags.TITLE | UIDialog.LocaliseFlags.BUTTONS,
										  false,
										  UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyHurt));
			}
		}
		else
		{
			if (m_targetLoginAccount.NotNull() && m_targetLoginAccount.IsLinkedToFacebook())
			{
				// No account answer on the FB id. Likely they deleted the FB account.
				Game.UI.Dialog.ShowDialog(TermDefines.CLOUD_FB_LOGIN_ERR_TITLE, StringTable.LocaliseWithInsertions(TermDefines.CLOUD_FB_LOGIN_ERR, new object[] { error.Error }), OnFacebookFailDialog,
					TermDefines.FACEBOOK_LOGIN, TermDefines.CANCEL, null, 
					UIDialog.LocaliseFlags.TITLE | UIDialog.LocaliseFlags.BUTTONS,
					false,
					UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyHurt));
			}
		}

		Connecting = false;
	}


	/// <summary>
	/// Handles a Facebook login that reached a different PlayFab id from a non-legacy current
	/// account. It counts character items and the currency in the new account. With at least one
	/// character the player must confirm the switch; otherwise the login proceeds with
	/// fixInventoryBug set, passed as forceInventoryMerge, so local progress is merged rather than
	/// replaced. For example, a new account holding two character items and 300 of the currency
	/// shows 2 and 300 in the dialog.
	/// </summary>
	private void OnPlayfabLoginWithFacebook(LoginResult result)
	{			
		bool fixInventoryBug = false;

		if(m_currentAccount.NotNull() && m_currentAccount.IsLegacyAccount() == false && m_currentAccount.GetPlayfabId() != result.PlayFabId)
		{
			// hax the new id has real progress.
			int numKongsInNewId = 0;
			int coinsInNewId = 0;

			if(result.InfoResultPayload.NotNull() )
			{
				if(result.InfoResultPayload.UserInventory.NotNull())
				{
					for(int i = 0; i < result.InfoResultPayload.UserInventory.Count; ++i)
					{
						if(result.InfoResultPayload.UserInventory[i].ItemClass.ComparePrefix(PLAYFAB_ITEM_CLASS_KONG))
						{
							numKongsInNewId ++;
						}
					}
				}

				if(result.InfoResultPayload.UserVirtualCurrency.NotNull())
				{
					result.InfoResultPayload.UserVirtualCurrency.TryGetValue( "cn" , out coinsInNewId);
				}
			}


			if(numKongsInNewId > 0)
			{
				Game.UI.Dialog.ShowDialog(TermDefines.CLOUD_CHANGE_ACCOUNT_TITLE, StringTable.LocaliseWithInsertions(TermDefines.CLOUD_CHANGE_ACCOUNT_MSG, new object[] { numKongsInNewId, coinsInNewId }),
					(button) =>
					{
						if (button == UIDialog.ButtonPressed.BUTTON_0)
						{
							// Accepting passes forceInventoryMerge as false, so
							// OnSuccessfulPlayfabLogin sees the different id and replaces local
							// inventory, currencies and stats with the server's.
							OnSuccessfulPlayfabLogin(result, true, false);
							OnSuccessfulFacebookPlayfabLogin();
						}
						else
						{
							InternalFacebookLogout();

							DoLoginCompleteCallback(FacebookLoginResult.ERROR);

							Connecting = false;
						}
					},
					"GAME/OK", TermDefines.CANCEL, null,
					UIDialog.LocaliseFlags.TITLE | UIDialog.LocaliseFlags.BUTTONS,
					false,
					null);

				return; // Answer on the Dialog.
			}

			fixInventoryBug = true;
		}

		OnSuccessfulPlayfabLogin(result, true, fixInventoryBug);
		OnSuccessfulFacebookPlayfabLogin();
	}

	/// <summary>
	/// Reads back the Facebook user id sent as custom data to link the current account; no name is
	/// available at this point.
	/// </summary>
	private void OnLinkFacebookToPlayfab(LinkFacebookAccountResult result)
	{
		m_currentAccount.LinkFacebook(result.CustomData as string, null);
		SaveCurrentAccount();

		Connecting = false;

		OnSuccessfulFacebookPlayfabLogin();
	}

	// Unused functionality but good boiler for other apis.
	private void UnlinkGUID(string currentCustomId)
	{
		var unlinkIdRequest = new UnlinkCustomIDRequest()
		{
			CustomId = currentCustomId,
		};

		PlayFabClientAPI.UnlinkCustomID(unlinkIdRequest,  OnUnlinkCustomId, OnUnlinkCustomIdFail, currentCustomId);
	}

	/// <summary>
	/// Attaches a custom id to the logged-in account; OnSuccessfulPlayfabLogin calls it when the
	/// payload has none, so the account can be reached by custom id later.
	/// </summary>
	private void LinkCustomId(string currentCustomId)
	{
		var linkIdRequest = new LinkCustomIDRequest()
		{
			CustomId = currentCustomId,
		};

		PlayFabClientAPI.LinkCustomID(linkIdRequest,  (result) => {}, (error) => { OnApiCallError(error); }, currentCustomId);
	}

	private void UnlinkFacebook()
	{
		var unlinkRequest = new UnlinkFacebookAccountRequest()
		{
		};

		PlayFabClientAPI.UnlinkFacebookAccount(unlinkRequest,  (result) => { }, (error) => { OnApiCallError(error); }, null);
	}




	private void OnUnlinkCustomIdFail(PlayFabError obj)
	{
		
	}

	private void OnUnlinkCustomId(UnlinkCustomIDResult obj)
	{
		
	}	

	/// <summary>
	/// Finishes a login backed by Facebook: it enables game services, loads saved friend challenges
	/// (an empty set when missing or unreadable), then reports SUCCESS.
	/// </summary>
	private void OnSuccessfulFacebookPlayfabLogin()
	{
		Game.Instance.EnablePlayfabGameServices(true);

		// Load Friend Challenges.
		// This is done here at the login stage because we will need friendchallenges at friend list download locations

		try
		{
			var challengesString = Game.Save.GetStringValue(GameSave.KeyString.DAILY_FRIEND_CHALLENGES);
			m_facebookChallengesNew = JsonUtility.FromJson<FacebookChallengesNew>(challengesString);
		}
		catch {}

		if (m_facebookChallengesNew.IsNull())
		{
			m_facebookChallengesNew = new FacebookChallengesNew();
		}

		DoLoginCompleteCallback(FacebookLoginResult.SUCCESS);
	}

	/// <summary>
	/// Ignored while a connection is running, so a login in progress is not cut off.
	/// </summary>
	public void LogoutFromFacebook()
	{
		if (IsFacebookSDKLoggedIn() && !m_connecting)
		{
			InternalFacebookLogout();
		}
	}

	/// <summary>
	/// Writes null when there is no account, which a later Init reads as a device with no account.
	/// </summary>
	private void SaveCurrentAccount()
	{
		if (m_currentAccount.NotNull())
		{
			Game.Save.SetStringValue(GameSave.KeyString.CURRENT_ACCOUNT, JsonUtility.ToJson(m_currentAccount));
		}
		else
		{
			Game.Save.SetStringValue(GameSave.KeyString.CURRENT_ACCOUNT, null);
		}
	}

	/// <summary>
	/// Removes the Facebook link from the saved current account before the SDK logout, so the next
	/// connection uses the custom id.
	/// </summary>
	private void InternalFacebookLogout()
	{
		if (m_currentAccount.NotNull() && m_currentAccount.IsLinkedToFacebook())
		{
			m_currentAccount.UnLinkFacebook();
			SaveCurrentAccount();
		}

		FacebookSDKLogout();
	}

	/// <summary>
	/// Logs out of the SDK and drops data tied to the Facebook session: friend pictures are
	/// destroyed as Unity objects, game services are disabled and the static friend list is
	/// emptied.
	/// </summary>
	private void FacebookSDKLogout()
	{
		FB.LogOut();

		foreach(var pair in m_friendPics)
		{
			UnityEngine.GameObject.Destroy(pair.Value);
		}

		m_friendPics.Clear();

		Game.Instance.EnablePlayfabGameServices(false);
	
		m_friends.Clear();
	}

	/// <summary>
	/// Shared end of successful logins. It replaces m_currentAccount with a record for the returned
	/// PlayFab id and applies the payload, then links Facebook info for a Facebook login and syncs
	/// the account list. After that it clears the target, ends connecting, records the login time,
	/// saves the game and raises OnLoggedInSuccessfully. Without a payload only the account info is
	/// cleared before the same ending.
	/// </summary>
	private void OnSuccessfulPlayfabLogin(LoginResult result, bool wasFacebookLogin, bool forceInventoryMerge)
	{
		var cloudUserInfo = result.InfoResultPayload;

		if (cloudUserInfo != null)
		{
			bool logInAsDifferentId = false;
			bool previousAccount = m_currentAccount.NotNull();

			string customId = null;

			// A payload without a custom id gets a new one linked to the account, so the record
			// stays restorable through the custom id path.
			if ( cloudUserInfo.AccountInfo.NotNull() && cloudUserInfo.AccountInfo.CustomIdInfo.NotNull() )
			{
				customId = cloudUserInfo.AccountInfo.CustomIdInfo.CustomId;
			}
			else
			{
				customId = CreateNewCustomId();
				LinkCustomId(customId);
			}

			// hax - a legacy user has never logged in properly before. Their current data should overwrite the cloud data. That is why we are trying to account for here.

			if(m_currentAccount.NotNull() && forceInventoryMerge == false && m_currentAccount.IsLegacyAccount() == false && cloudUserInfo.AccountInfo.PlayFabId != m_currentAccount.GetPlayfabId())
			{
				// Local progress belongs to another account here, so inventory, currencies and
				// stats are replaced instead of merged, and the next daily winnables are
				// invalidated.
				logInAsDifferentId = true;
			}

			// The previous record is replaced outright; Facebook link data comes back only if the
			// Facebook branch below links it again.
			m_currentAccount = new CloudAccountRecords.AccountRecord(cloudUserInfo.AccountInfo.PlayFabId, customId);	

			// ProcessUserData runs before inventory and currencies, so purchase tier and gift data
			// are applied first.
			ProcessUserData(cloudUserInfo);

			if (cloudUserInfo.UserInventory != null)
			{
				ProcessInventory(cloudUserInfo.UserInventory, logInAsDifferentId);
			}

			if (cloudUserInfo.UserVirtualCurrency != null)
			{
				// Currencies are replaced when an existing server account is restored onto a
				// device with no account; otherwise they are merged. For example, no previous
				// account with NewlyCreated false gives true, while any previous account gives
				// false.
				bool clearExisting = (!previousAccount && !result.NewlyCreated);

				Game.Inventory.UpdateCurrenciesFromServer(cloudUserInfo.UserVirtualCurrency, logInAsDifferentId ? true : clearExisting);
			}

			if (cloudUserInfo.PlayerStatistics != null)
			{
				ProcessStats(cloudUserInfo.PlayerStatistics, logInAsDifferentId);

				// In that same restore case, the lucky sling timer is adjusted from the server's
				// last login time converted to local time.
				if ( result.NewlyCreated == false && previousAccount == false)
				{
					if( result.LastLoginTime.HasValue)
						Game.Offers.UpdateLuckySlingTimePostRestore( result.LastLoginTime.Value.ToLocalTime() );
				}
			}

			if (wasFacebookLogin)
			{	
				if (cloudUserInfo.AccountInfo.FacebookInfo != null) 
				{
					m_currentAccount.LinkFacebook(
						cloudUserInfo.AccountInfo.FacebookInfo.FacebookId,
						cloudUserInfo.AccountInfo.FacebookInfo.FullName);
				}

				FetchMyPicFacebook();
				FetchFriendsListFacebook();
			}
			else
			{
				// A custom id login has no use for a Facebook session, so any open SDK session is
				// closed.
				if(Facebook.Unity.FB.IsLoggedIn)
				{
					FacebookSDKLogout();
				}
			}

			if(logInAsDifferentId)
			{
				Game.Offers.InvalidateNextDailyWinnables();
			}

			m_userAccountInfo = cloudUserInfo.AccountInfo;

			// Sync the account with latest information.
			m_currentAccount.SetKongs(Game.Inventory.NumUnlockedCharacters() );
			m_currentAccount.SetCoins(Game.Inventory.GetCurrency("cn") );
			SyncCurrentAccountToCloud();

			FetchTitleData();
		}
		else
		{
			m_userAccountInfo = null;
		}

		SaveCurrentAccount();

		// With more than three unlocked characters, for example four, the initial tutorials are
		// skipped.
		if (Game.Inventory.NumUnlockedCharacters() > 3)
		{
			Game.Save.FirstTimeEvents.SkipInitialTutorials();
		}

		m_targetLoginAccount = null;
		Connecting = false;

		// The time comes from Game.Offers and is stored in UTC to match the comparison in
		// OnReturnToApp.
		m_lastLoginTime = Game.Offers.GetNow().ToUniversalTime();

		Game.Instance.SaveData(true);

		OnLoggedInSuccessfully();
	}

	/// <summary>
	/// Applies each returned statistic to its local value: on a restore the server value is copied,
	/// otherwise the higher value wins. When the local best distance is ahead of the server, it is
	/// submitted once after the loop.
	/// </summary>
	private void ProcessStats(List<StatisticValue> stats, bool clearLocalData)
	{
		bool needsDistanceUpload = false;

		int myBest = Game.Scoreboard.GetMyBest();

		for (int i = 0; i < stats.Count; i++)
		{
			var stat = stats[i];

			if (stat.StatisticName == USERSTAT_KEY_LUCKY_SLINGS)
			{
				// Legacy climb up to user progression level.
				int currentLuckyLevel = (int)Game.Stats.GetStatPersistent("luckySessions");
				currentLuckyLevel = currentLuckyLevel.ClampToFloor(2);

				if (clearLocalData)
				{
					// This is a restore, not a combine.... just replace the value.
					Game.Stats.SetStat("luckySessions", stat.Value, true);
				}
				else if (stat.Value > currentLuckyLevel)
				{
					Game.Stats.SetStat("luckySessions", stat.Value, true);
				}
			}
			else if (stat.StatisticName == "distance")
			{
				if (clearLocalData)
				{
					// This is a restore, not a combine.... just replace the value.
					Game.Scoreboard.ServerUpdateBestScore(stat.Value);
				}
				else if (stat.Value > myBest)
				{
					Game.Scoreboard.ServerUpdateBestScore(stat.Value);
				}
				else if (stat.Value < myBest)
				{
					// Example: local best 500 and server 420 leave the server behind, so 500 is
					// submitted after the loop.
					needsDistanceUpload = true;
				}
			}
		}

		if (needsDistanceUpload)
		{
			Game.GameServicesPlayfab.SubmitScore(myBest, GameServicesDefines.Leaderboards.DISTANCE);
		}

	}

	/// <summary>
	/// Reads two optional user data entries. A purchase tier is parsed as an integer, and a value
	/// that does not parse is ignored. A non-empty gift is deserialised and passed to the inventory
	/// together with its raw text, and a malformed gift is swallowed by the catch.
	/// </summary>
	private static void ProcessUserData(GetPlayerCombinedInfoResultPayload infoPayload)
	{
		UserDataRecord rec = null;

		if (infoPayload.UserData.NotNull() && infoPayload.UserData.TryGetValue(USERDATA_KEY_PURCHASE_TIER, out rec))
		{
			int tier = 0;

			if (int.TryParse(rec.Value, out tier))
			{
				Game.Offers.UpdatePurchaseTier(tier, true);
			}
		}

		rec = null;

		if (infoPayload.UserData.NotNull() && infoPayload.UserData.TryGetValue(USERDATA_KEY_GIFTS, out rec) && rec.Value.NotNullOrEmpty())
		{
			try
			{
				var giftInfo = PlayFab.Json.JsonWrapper.DeserializeObject<CloudGiftInfo>(rec.Value);

				Game.Inventory.SetCloudGift(giftInfo, rec.Value);
			}
			catch { }
		}
	}

	#region Title_Data

	/// <summary>
	/// Minimum seconds between title data fetches, measured with Time.timeSinceLevelLoad.
	/// </summary>
	private const float FETCH_TITLE_DATA_MIN_INTERVAL = 60f;
	
	/// <summary>
	/// Refreshes title data when connected, or reconnects first when not; it does nothing before
	/// the first login attempt or while one is running.
	/// </summary>
	public void TriggerTitleDataRefresh()
	{
		// Called upon return from background while screen is open.
		if (IsConnecting() || !m_attemptedFirstLogIn)
		{
			return;
		}

		if (IsConnected())
		{
			FetchTitleData();
		}
		else
		{
			ConnectToPlayfab();
		}
	}

	private bool m_fetchingTitleData;
	/// <summary>
	/// Starts far in the past so the first fetch passes the interval check.
	/// </summary>
	private float m_lastFetchTitleData = -1000f;

	/// <summary>
	/// Calls the FetchTitleData cloud script at most once per 60 seconds and not while a previous
	/// call is pending; both callbacks clear m_fetchingTitleData.
	/// </summary>
	private void FetchTitleData()
	{
		if (IsConnected() && !m_fetchingTitleData && ( Time.timeSinceLevelLoad - m_lastFetchTitleData  > FETCH_TITLE_DATA_MIN_INTERVAL ))
		{
			m_lastFetchTitleData = Time.timeSinceLevelLoad;

			var request = new ExecuteCloudScriptRequest()
			{
				FunctionName = "FetchTitleData",
				RevisionSelection = GetCloudRevisionOption(),
				FunctionParameter = GetCloudscriptFunctionParams(),
			};

			m_fetchingTitleData = true;

			PlayFabClientAPI.ExecuteCloudScript(request,
				(result) =>
				{
					OnFetchTitleData(result);
				},
				(err) =>
				{
					OnFetchTitleDataError(err);
				});

		}
	}

	/// <summary>
	/// Keys in the FetchTitleData result; KEY_LIVEOPS and the ad interval keys are read inside the
	/// gameParams object, the rest at the top level.
	/// </summary>
	private const string KEY_LIVEOPS = "liveOps";
	private const string KEY_DAILY_CHALLENGE = "dailyChallenge";
	private const string KEY_DAILY_CHALLENGE_NEXT = "dailyChallengeNext";
	private const string KEY_SERVER_TIMESTAMP = "timestamp";
	private const string KEY_NEWS = "news";

	private const string KEY_MISC_PARAMS = "gameParams";


	private const string KEY_LIVE_EVENT = "liveEvent";

	private const string KEY_AD_INTERVAL_REWARDED = "ads.int.rewarded";
	private const string KEY_AD_INTERVAL_STATIC = "ads.int.static";

	/// <summary>
	/// Passes each key present in the script result to the part of the game that owns it, and skips
	/// absent keys. A null FunctionResult is counted as a failed challenge fetch.
	/// </summary>
	private void OnFetchTitleData(ExecuteCloudScriptResult result)
	{
		m_fetchingTitleData = false;

		if(result.NotNull() )
		{
			var functionResult = result.FunctionResult;

			if ( functionResult.NotNull() )
			{
				var fr = result.FunctionResult as PlayFab.Json.JsonObject;

				object time;
				if (fr.TryGetValue(KEY_SERVER_TIMESTAMP, out time))
				{
					// The value is divided by 1000 before syncing network time, with integer
					// division dropping the remainder: 123456789 becomes 123456.
					long serverTimestamp = Convert.ToInt64( time );

					if (serverTimestamp != 0) // Zero is a null value. Utc Time should never be zero unless the calculation is broken.
					{
						Game.Offers.SyncNetworkTime(serverTimestamp / 1000);
					}
				}

				string daily;
				string dailyNext;

				// The daily challenge is applied only when both the current and the next entries
				// are present.
				if (fr.TryGetValue(KEY_DAILY_CHALLENGE, out daily) && fr.TryGetValue(KEY_DAILY_CHALLENGE_NEXT, out dailyNext))
				{
					Game.DailyChallengeManager.ApplyDailyChallengeServerUpdate(daily, dailyNext);
				}

				string news;

				if (fr.TryGetValue(KEY_NEWS, out news) )
				{
					Game.Instance.News.ApplyNewsUpdate(news);
				}

				string miscParams;
				if (fr.TryGetValue(KEY_MISC_PARAMS, out miscParams))
				{
					ApplyMiscParams(miscParams);
				}

				string liveEvent;
				if (fr.TryGetValue(KEY_LIVE_EVENT, out liveEvent))
				{
					Game.LiveEvents.ServerUpdate(liveEvent);
				}
			}
			else
			{

				Debug.LogError("BackendManager: OnFetchDailyChallenge Script error. ");

				Game.DailyChallengeManager.RegisterErrorGettingChallenge();
			}

		}
	}

	/// <summary>
	/// Counts as a failed challenge fetch, clears the pending flag so a later fetch can run, and
	/// records the error code.
	/// </summary>
	private void OnFetchTitleDataError(PlayFabError err)
	{
		Game.DailyChallengeManager.RegisterErrorGettingChallenge();
		m_fetchingTitleData = false;
		OnApiCallError(err);
	}

	/// <summary>
	/// Reads ad intervals from the gameParams JSON; a missing or zero value restores the default
	/// interval for that ad type. The liveOps field is then passed on to Game.LiveOps.
	/// </summary>
	private void ApplyMiscParams(string miscParams)
	{
		// Parse MiscParams into JSONObject
		var miscJson = JSONObject.Create(miscParams);

		if (miscJson.NotNull())
		{

			// The interval variable is reused for both keys, so each value is trusted only when
			// GetField returns true for its own key.
			int interval = 0;
			if (miscJson.GetField(ref interval, KEY_AD_INTERVAL_REWARDED) && interval != 0)
			{
				Game.AdManager.SetUpdatedAdIntervalRewarded(interval);
			}
			else
			{
				Game.AdManager.SetDefaultIntervalRewarded();
			}

			if (miscJson.GetField(ref interval, KEY_AD_INTERVAL_STATIC) && interval != 0)
			{
				Game.AdManager.SetUpdatedAdIntervalStatic(interval);
			}
			else
			{
				Game.AdManager.SetDefaultIntervalStatic();
			}
		}


		// Pass along kill switch data for GameOffers
		Game.LiveOps.UpdateData(miscJson.GetField(KEY_LIVEOPS));
	}
	#endregion

	#region challenge_Stats

	/// <summary>
	/// Raised after challenge stats from the cloud script have been applied.
	/// </summary>
	public Action OnFetchChallengeStatsCallback = () => { };

	/// <summary>
	/// Raised after incoming Facebook requests have been merged into the challenge records.
	/// </summary>
	public Action OnGotNewFacebookRequestsCallback = () => { };

	/// <summary>
	/// Asks the FetchChallengeStats cloud script for stats when connected; the result goes to
	/// OnFetchChallengeStats.
	/// </summary>
	public void FetchChallengeStats()
	{
		if (IsConnected())
		{
			var request = new ExecuteCloudScriptRequest()
			{
				FunctionName = "FetchChallengeStats",
				RevisionSelection = GetCloudRevisionOption(),
				FunctionParameter = GetCloudscriptFunctionParams(),
			};

			PlayFabClientAPI.ExecuteCloudScript(request,
				(result) =>
				{
					OnFetchChallengeStats(result);
				},
			 OnApiCallError);
		
		}
	}

	/// <summary>
	/// The stats string is applied and the callback raised only when the result holds a stats
	/// entry.
	/// </summary>
	private void OnFetchChallengeStats(ExecuteCloudScriptResult result)
	{
		if(result.FunctionResult.NotNull() )
		{
			var data = result.FunctionResult as PlayFab.Json.JsonObject;
					
			var key = "stats";
			string statsjson;

			if (data.TryGetValue(key, out statsjson) )
			{
				Game.DailyChallengeManager.ApplyChallengeStats(statsjson);
				OnFetchChallengeStatsCallback();
				return;
			}
		}
	}
	#endregion


	/// <summary>
	/// Records the last error code other than Success; UpdateBackend reacts to Facebook API and
	/// token errors, then resets it to Success.
	/// </summary>
	public void OnApiCallError(PlayFabError err)
	{
		if (err.Error != PlayFabErrorCode.Success)
		{
			m_lastErrorGot = err.Error;
		}
	}

	private PlayFabErrorCode m_lastErrorGot;

	#region Inventory

	/// <summary>
	/// Fetches the inventory on its own and merges it without clearing local items.
	/// </summary>
	private void FetchInventory()
	{
		var request = new GetUserInventoryRequest
		{
		};

		PlayFabClientAPI.GetUserInventory(request,  OnGetInventoryCallback, OnGetInventoryCallbackError );
	}

	private void OnGetInventoryCallbackError(PlayFabError err)
	{
		OnApiCallError(err);
	}	

	private void OnGetInventoryCallback(GetUserInventoryResult result)
	{
		ProcessInventory( result.Inventory, false );
	}

	/// <summary>
	/// Last server inventory, replaced by each ProcessInventory; FindItemById and
	/// GetPlayfabInventoryItem search it, and it is null before the first login.
	/// </summary>
	private List<ItemInstance> m_inventory;

	/// <summary>
	/// Passes the server items to the local inventory along with an empty InventorySync. Any items
	/// the local side puts into that delta are then sent up through SyncLocalInventory.
	/// </summary>
	private void ProcessInventory(List<ItemInstance> items, bool clearExisting)
	{
		m_inventory = items;

		// New msg to enqueue custom data updates (new id's, used box id's, bonus applications, etc....)
		var inventoryDelta = new InventorySync()
		{

		};

		// channel limbo inventory update; .
		Game.Inventory.SyncInventoryFromCloud( items, inventoryDelta, clearExisting);

		// Is there anything new on your local scene?  We have queued it up - send.
		if (inventoryDelta.NotNull() && inventoryDelta.HasItems() )
		{
			SyncLocalInventory(inventoryDelta);
		}
	}

	/// <summary>
	/// Linear search by item id; returns null when no inventory is loaded or no item matches.
	/// </summary>
	private ItemInstance GetPlayfabInventoryItem(string itemId)
	{
		if (m_inventory.NotNull())
		{
			for (int i = 0; i < m_inventory.Count; ++i)
			{
				if (m_inventory[i].ItemId == itemId)
				{
					return m_inventory[i];
				}
			}
		}

		return null;
	}

	#endregion 

	/// <summary>
	/// Per-frame work: it advances picture downloads, handles a recorded Facebook error, and counts
	/// time toward an automatic reconnect.
	/// </summary>
	public void UpdateBackend()
	{
		UpdatePicDownloads();

		if( m_lastErrorGot == PlayFabErrorCode.FacebookAPIError || m_lastErrorGot == PlayFabErrorCode.InvalidFacebookToken)
		{
			if(IsFacebookSDKLoggedIn() )
			{
				LogoutFromFacebook();
			}

			m_lastErrorGot = PlayFabErrorCode.Success;
		}

		if (m_currentAccount.NotNull() && !IsConnected() && !m_connecting && !m_loggingIn)
		{
			// The timer runs only with an account present and no connection, connection attempt or
			// login. It keeps counting while offline, so ConnectToPlayfab runs on the first online
			// frame after 60 seconds.
			m_reconnectTimer += Time.deltaTime;

			if (m_reconnectTimer > 60f && Game.IsOnline())
			{
				m_reconnectTimer = 0f;
				ConnectToPlayfab();
			}
		}
	}

	/// <summary>
	/// Works only while heavy work is allowed and the game is in daily challenge mode. A finished
	/// download stores its texture, raises OnFriendPicLoaded and moves on to the next missing
	/// picture, while a failed one waits 60 seconds. With no finished request, a running retry
	/// countdown calls FetchFriendPics once it drops below zero.
	/// </summary>
	private void UpdatePicDownloads()
	{

		if (m_allowHeavyWork && Game.State.DailyChallengeMode)
		{
			if (m_picDownloadRequest != null && m_picDownloadRequest.isDone)
			{
				if (m_picDownloadRequest.error.IsNullOrEmpty())
				{
					m_friendPics[m_currentPicDownloadId] = m_picDownloadRequest.texture;

					OnFriendPicLoaded(m_currentPicDownloadId, m_friendPics[m_currentPicDownloadId]);
					ClearCurrentPicDownload();
					FetchFriendPics();
				}
				else
				{
					ClearCurrentPicDownload();

					// error
					m_picDownloadRetryTime = 60f;
				}

			}
			else if (m_picDownloadRetryTime > 0f)
			{
				m_picDownloadRetryTime -= Time.deltaTime;

				if (m_picDownloadRetryTime < 0f)
				{
					FetchFriendPics();
				}
			}
		}
	}

	/// <summary>
	/// Replaces the static statistics list with the fetched one.
	/// </summary>
	private static void OnGetUserStatisticsSuccess(GetPlayerStatisticsResult result)
	{
		Debug.Log("BackendManager: OnGetUserStatisticsSuccess " + result.ToString());

		m_userStatistics = result.Statistics;
	}

	private static void OnGetUserStatisticsError(PlayFabError error)
	{
	}
	 
	/// <summary>
	/// Connected means the PlayFab client holds a session, regardless of the m_connecting flag.
	/// </summary>
	public bool IsConnected()
	{
		return PlayFabClientAPI.IsClientLoggedIn();
	}

	public bool IsConnectedOrConnecting()
	{
		return IsConnected() || IsConnecting();
	}

	public bool IsLoggingIn()
	{
		return m_loggingIn;
	}

	public bool IsConnecting()
	{
		return m_connecting;
	}
	
	public bool ShouldShowUIBlocker()
	{
		return m_shouldBlockUI;
	}
	
	
	public bool IsLoggedInAndOnFacebook()
	{
		return IsConnected() && IsFacebookSDKLoggedIn();
	}
	
	private bool IsFacebookSDKLoggedIn()
	{
		return FB.IsLoggedIn;
	}

	/// <summary>
	/// PlayFab id of the current account, or empty when not connected; it is the key for the
	/// player's own picture in m_friendPics.
	/// </summary>
	public string UserId
	{
		get
		{
			if (IsConnected() && m_currentAccount.NotNull())
			{
				return m_currentAccount.GetPlayfabId();
			}
			return string.Empty;
		}
	}

	public static void FetchUserStatistics()
	{
		var request = new GetPlayerStatisticsRequest
		{
		};

		PlayFabClientAPI.GetPlayerStatistics(request, OnGetUserStatisticsSuccess, OnGetUserStatisticsError);
	}

	///Facebook integration
	
	private const string FACEBOOK_APP_URI = "https://fb.me/YOUR_APP_LINK_ID";
	private const string BANNER_URL = "https://news.example/images/FacebookInviteBanner.jpg";
	
	/// <summary>
	/// Does nothing unless the SDK is logged in.
	/// </summary>
	internal void FacebookAppInvite()
	{
		// Called from the UI.
		if (IsFacebookSDKLoggedIn())
		{
			FB.Mobile.AppInvite(new Uri(FACEBOOK_APP_URI), new Uri(BANNER_URL), OnFacebookAppInvite);
		}
	}

	/// <summary>
	/// Reports true only for an invite that completed without error; a cancel or an error reports
	/// false.
	/// </summary>
	private void OnFacebookAppInvite(IAppInviteResult result)
	{
		if (!result.Cancelled && result.Error == null)
		{
			AnalyticsEvents.ReportFacebookAppinvite(true);
		}
		else if (result.Cancelled && result.Error == null)
		{
			AnalyticsEvents.ReportFacebookAppinvite(false);
		}
		else if (result.Error != null)
		{
			AnalyticsEvents.ReportFacebookAppinvite(false);
		}
	}

	// Triggered by native dialog
	public void TriggerFriendListRefresh()
	{
		// FetchFriendsListFacebook repeats this check and also applies the 60 second throttle.
		if(!m_isFetchingFriends)
		{
			FetchFriendsListFacebook();
		}
	}

	/// <summary>
	/// Loads the PlayFab friend list including Facebook friends, at most once per 60 seconds. On
	/// success it replaces m_friends, fills PlayFab ids into the challenge records and raises
	/// OnFriendListLoaded, then starts picture downloads and fetches incoming requests. Example:
	/// with the last refresh at 100 s, a call at 150 s returns early and one at 161 s goes ahead.
	/// </summary>
	public void FetchFriendsListFacebook() 
	{
		if (m_isFetchingFriends || Time.time - m_lastFriendRefreshTime <= FRIEND_LIST_REFRESH_MIN_INTERVAL)
		{
			return;
		}

		// The time is stamped before the request, so a failed request also holds back retries for
		// 60 seconds.
		m_lastFriendRefreshTime = Time.time;

		m_isFetchingFriends = true;

		var request = new GetFriendsListRequest ()
		{
			IncludeFacebookFriends = true,
			IncludeSteamFriends = false,
		};

		PlayFabClientAPI.GetFriendsList( request,	
			(result) => 
			{ 
				m_friends = result.Friends;
				m_facebookChallengesNew.UpdatePlayfabIds(m_friends);

				OnFriendListLoaded();

				m_isFetchingFriends = false;

				FetchFriendPics();
				FetchFacebookRequests();
			}, 
			(PlayFabError result) => 
			{ 
				m_isFetchingFriends = false;
			});
	}
	
	/// <summary>
	/// Starts the player's own picture, keyed by their PlayFab id, abandoning any download in
	/// progress.
	/// </summary>
	private void FetchMyPicFacebook()
	{
		if (m_currentAccount.NotNull() && m_currentAccount.GetPlayfabId().NotNullOrEmpty())
		{
			ClearCurrentPicDownload();
			LoadFacebookPic(AccessToken.CurrentAccessToken.UserId, m_currentAccount.GetPlayfabId() );
		}
	}
	
	/// <summary>
	/// Downloads one missing picture at a time, the player's own first and then the first friend
	/// without a texture. An id whose entry is null, as set when a download starts, also counts as
	/// missing. While a download is in progress the call is deferred by a 10 second retry.
	/// </summary>
	public void FetchFriendPics()
	{
		if (!IsLoadingFacebookPic())
		{
			if (UserId.NotNullOrEmpty() && GetFriendPicInternal(UserId) == null)
			{
				// our pic needs to be the default
				FetchMyPicFacebook();
				return;
			}

			for (int i = 0; i < m_friends.Count; i++)
			{
				Texture2D tex = GetFriendPicInternal(m_friends[i].FriendPlayFabId);

				if (tex == null)
				{
					LoadFacebookPic(m_friends[i].FacebookInfo.FacebookId, m_friends[i].FriendPlayFabId);
					return;
				}
			}
		}
		else
		{
			m_picDownloadRetryTime = 10f;
		}
	}
	
	/// <summary>
	/// Busy from the moment LoadFacebookPic sets the id, before the Graph call returns the image
	/// URL, until ClearCurrentPicDownload.
	/// </summary>
	private bool IsLoadingFacebookPic()
	{
		return m_picDownloadRequest.NotNull() || m_currentPicDownloadId.NotNullOrEmpty();
	}
	
	private void ClearCurrentPicDownload()
	{
		m_picDownloadRequest = null;
		m_currentPicDownloadId = null;
	}
	/// <summary>
	/// Works in two steps: a Graph call returns the picture URL, then a WWW download for that URL
	/// is polled by UpdatePicDownloads. The id's entry holds null meanwhile, and a Graph error
	/// clears the download state without setting a retry time.
	/// </summary>
	public void LoadFacebookPic(string facebookId, string playfabId)
	{	
		m_currentPicDownloadId = playfabId;

		FB.API( GetFacebookPictureURL( facebookId, 64, 64, null ), HttpMethod.GET, (result) => 
		{ 
			if (result.Error == null)
			{
				string imgUrl = FacebookHelperClass.DeserializePictureURLString(result.RawResult);
				m_friendPics[playfabId] = null;
				m_picDownloadRequest = new UnityEngine.WWW( imgUrl );
			}
			else
			{
				ClearCurrentPicDownload();
			}
		});
	}

	/// <summary>
	/// Graph path for a profile picture; redirect=false asks for JSON holding the URL instead of
	/// the image, and a null type becomes small. Example: id 42 at 64 by 64 gives
	/// /42/picture?g&amp;width=64&amp;height=64&amp;type=small&amp;redirect=false.
	/// </summary>
	public static string GetFacebookPictureURL(string facebookID, int width, int height, string type = null)
	{
		string url = string.Format("/{0}/picture?g&width={1}&height={2}&type={3}&redirect=false", facebookID, width.ToString(), height.ToString(), type == null ? "small" : type);
		
		return url;
	}
	
	/// <summary>
	/// The player's own id resolves to PlayerDisplayName and a friend's id to their Facebook full
	/// name; anything else gives an empty string.
	/// </summary>
	public string GetPlayerNameByPlayFabId(string playfabId)
	{
		if(playfabId == UserId)
		{
			return PlayerDisplayName;
		}
		
		for(int i = 0; i < m_friends.Count; ++i)
		{
			if(m_friends[i].FriendPlayFabId == playfabId && m_friends[i].FacebookInfo != null)
			{
				return m_friends[i].FacebookInfo.FullName;
			}
		}
			
		return string.Empty;
	}
	
	/// <summary>
	/// A null or empty id means the player; a missing or still-loading picture falls back to the
	/// UI's default picture.
	/// </summary>
	internal Texture2D GetFriendPic(string playfabId)
	{
		if (playfabId.IsNullOrEmpty())
		{
			playfabId = UserId;
		}

		Texture2D tex = GetFriendPicInternal(playfabId);
		
		if (tex == null)
		{
			tex = Game.UI.DefaultPlayerPic;
		}
		
		return tex;
	}
	
	private Texture2D GetFriendPicInternal(string playfabId)
	{
		Texture2D tex;
		
		if (playfabId.NotNull() && m_friendPics.TryGetValue(playfabId, out tex))
		{
			return tex;
		}
		
		return null;
	}
	
	// It is just a local player name not a pf name.
	public string PlayerDisplayName
	{
		get
		{
			// Without a Facebook name in the last login payload, the localised ME term is
			// returned.
			if(m_userAccountInfo.NotNull() && m_userAccountInfo.FacebookInfo.NotNull())
			{
				return m_userAccountInfo.FacebookInfo.FullName;
			}

			return "ME".Localise();
		}
	}

	/// <summary>
	/// Appends to nonScored every friend whose PlayFab id matches no leaderboard row; a null
	/// leaderboard adds every friend. The caller's list is not cleared first.
	/// </summary>
	public void GetNonScoredFriends(GameServices.LeaderboardBase scored, List<FriendInfo> nonScored )
	{
		for(int i = 0; i < m_friends.Count; ++i)
		{
			bool scoredFriend = false;

			if(scored.NotNull())
			{
				for(int j = 0; j < scored.GetNumRows(); ++j )
				{
					if(scored.GetRow(j).PlayerId == m_friends[i].FriendPlayFabId)
					{
						scoredFriend = true;
					}			
				}
			}

			if(scoredFriend == false)
			{
				nonScored.Add(m_friends[i]);
			}
		}
	}


	/// <summary>
	/// Sends a Facebook app request to the friend with the given PlayFab id, carrying requestData
	/// as JSON in the data field. A completed challenge is recorded as CHALLENGING for that friend.
	/// The callback gets true only for a completed send, and false when not logged in, the friend
	/// is unknown, or the send fails or is cancelled.
	/// </summary>
	internal void FacebookSendRequest(string playfabId, string msg, FacebookRequestBase requestData, Action<bool> callback)
	{
		Debug.Log("BackendManager: SendFacebookChallenge " + playfabId);

		if (IsFacebookSDKLoggedIn())
		{
			var fbInfo = FacebookGetFriendByPlayerId(playfabId);

			if (fbInfo != null)
			{
				var j = JsonUtility.ToJson(requestData);

				List<string> invite = new List<string>();
				invite.Add(fbInfo.FacebookId);

				FB.AppRequest(	msg, 
								invite,
								null,
								null,
								null,
								j,
								"Sling Kong",

								(result) =>
								{
									if (result.Error == null && result.Cancelled == false)
									{
										Debug.Log("BackendManager: Sending App Request Complete \n" + result.RawResult);

										// Parse the fb response to get final fb id potentially.
										var resultJson = JSONObject.Create(result.RawResult);

										// The parsed response only has to be non-null; the
										// recipient id itself comes from the friend's stored info.
										if (resultJson != null)
										{
											string intendedRecipFbId = null;

											// Why are we using intendedRecipFbId here? Because facebook is changing things.
											intendedRecipFbId = fbInfo.FacebookId;

											if (intendedRecipFbId.NotNullOrEmpty() && requestData.requestType == FacebookRequestBase.REQUEST_CHALLENGE)
											{
												// Update the challenge state for this user in our current local list; this will be uploaded to save with a later fetch call.
												Debug.Log("BackendManager: Added Sent Challenge to " + intendedRecipFbId + " playfab " + playfabId );

												m_facebookChallengesNew.RegisterChallengeSent(intendedRecipFbId, playfabId);

											}

										}

										callback(true);
									}
									else
									{
										callback(false);
									}
								});
				return;
			}
		}

		callback(false);
	}

	/// <summary>
	/// Returns the friend's Facebook info, which may be null for a friend without a Facebook link,
	/// or null when no friend matches.
	/// </summary>
	private UserFacebookInfo FacebookGetFriendByPlayerId(string playfabId)
	{
		for (int i = 0; i < m_friends.Count; ++i)
		{
			if (m_friends[i].FriendPlayFabId == playfabId)
			{
				return m_friends[i].FacebookInfo;
			}
		}

		return null;
	}

	/// <summary>
	/// Lists the player's pending app requests when connected and logged in to Facebook;
	/// OnFetchRequests merges them.
	/// </summary>
	internal void FetchFacebookRequests()
	{
		if (IsLoggedInAndOnFacebook())
		{
			Debug.Log("BackendManager: FetchFacebookRequests");

			string requestPath = string.Format("https://graph.facebook.com/me/apprequests?access_token={0}", AccessToken.CurrentAccessToken.TokenString);
			FB.API(requestPath, HttpMethod.GET, OnFetchRequests);
		}
	}

	/// <summary>
	/// Reads a single request by id and hands the raw Graph result to the caller.
	/// </summary>
	internal void FacebookFetchRequest(string requestId, FacebookDelegate<IGraphResult> callback)
	{
		string requestPath = string.Format("https://graph.facebook.com/{0}?access_token={1}", requestId, AccessToken.CurrentAccessToken.TokenString);
		FB.API(requestPath, HttpMethod.GET, callback);
	}

	/// <summary>
	/// Parses the request list with JsonUtility. On success it merges the senders into the
	/// challenge records, fills their PlayFab ids from the friend list and notifies listeners. It
	/// then deletes the fetched requests on Facebook one at a time.
	/// </summary>
	private void OnFetchRequests(IGraphResult result)
	{
		if (result.Error == null && result.Cancelled == false)
		{
			try
			{
				m_facebookChallengesIncoming = JsonUtility.FromJson<FacebookChallengesReceived>(result.RawResult);
			}
			catch {}

			if (m_facebookChallengesIncoming.NotNull())
			{
				m_facebookChallengesNew.AddFetchedRequests(m_facebookChallengesIncoming);
				m_facebookChallengesNew.UpdatePlayfabIds(m_friends);

				OnGotNewFacebookRequestsCallback();

				m_facebookChallengesIncoming.StartDeletingRequests();
			}
		}
	}

	public enum FacebookLoginResult
	{
		SUCCESS,
		CANCELLED,
		ERROR
	}

	// Container Class for Facebook request challenge data.
	public class FacebookRequestBase
	{
		/// <summary>
		/// Values for requestType; FacebookSendRequest records a sent challenge only for
		/// REQUEST_CHALLENGE.
		/// </summary>
		public const string REQUEST_CHALLENGE = "challenge";
		public const string REQUEST_KONG_SEND = "kongSend";

		public string requestType = REQUEST_CHALLENGE;
	}

	public class FacebookChallengeData : FacebookRequestBase
	{
		public long score;
		public int challengeSeed;
		public string sendTime;

		public FacebookChallengeData()
		{
			requestType = REQUEST_CHALLENGE;
			// The score starts at -1 until the sender sets it.
			score = -1;
		}
	}

	public class FacebookRequestKongSend : FacebookRequestBase
	{
		public string kongId;

		public FacebookRequestKongSend()
		{
			requestType = REQUEST_KONG_SEND;
		}
	}

	// This class is used for single request queries.
	public class HaxIGraphResult : IGraphResult
	{
		private Texture2D m_tex;
		public bool m_cancelled = false;

		public string m_error;
		public string m_rawResult;

		public IDictionary<string,object> m_resultDic;
		public List<System.Object> m_list = new List<System.Object>();

		public IList<System.Object> ResultList{ get { return m_list; } }
		public Texture2D Texture { get{ return m_tex; } }
		public bool Cancelled{ get { return m_cancelled;} }
		public string Error { get {return m_error;} }
		public string RawResult {  get {return m_rawResult;}  }
		public IDictionary<string,object> ResultDictionary { get { return m_resultDic; } }
	}

	/// <summary>
	/// Per-friend challenge states keyed by Facebook id, with the PlayFab id filled in when known.
	/// SaveFriendChallenges stores it with JsonUtility only after AddFetchedRequests has run on
	/// this instance, since m_hasFetched is private and not serialised.
	/// </summary>
	[Serializable]
	public class FacebookChallengesNew
	{
		public enum ChallengeState
		{
			NONE,
			CHALLENGED_BY_UNACKED,
			CHALLENGED_BY,
			BEATEN_UNACKED,
			BEATEN,
			CHALLENGING,
		};

		[Serializable]
		public class ChallengeRecord
		{
			/// <summary>
			/// facebookId is the key matched against request senders; playfabId is filled by
			/// UpdatePlayfabIds or SetStateByPlayerId.
			/// </summary>
			public string facebookId;
			public ChallengeState state;

			public string playfabId;
			public long score;

			/// <summary>
			/// Moves an UNACKED state to its counterpart and leaves any other state unchanged.
			/// </summary>
			internal void Acknowledge()
			{
				if (state == ChallengeState.CHALLENGED_BY_UNACKED)
				{
					state = ChallengeState.CHALLENGED_BY;
				}
				else if (state == ChallengeState.BEATEN_UNACKED)
				{
					state = ChallengeState.BEATEN;
				}
			}
		}


		private bool m_hasFetched;

		public bool HasFetched
		{
			get 
			{
				return m_hasFetched; 
			}
		}

		[SerializeField]
		private List<ChallengeRecord> m_data = new List<ChallengeRecord>();

		/// <summary>
		/// For each fetched request, looks up the sender's record by Facebook id. An existing
		/// record becomes CHALLENGED_BY_UNACKED unless it is already CHALLENGED_BY, and an unknown
		/// sender gets a new record, so several requests from one sender collapse into one record.
		/// Example: a CHALLENGING record for sender X becomes CHALLENGED_BY_UNACKED when X's
		/// request arrives.
		/// </summary>
		public void AddFetchedRequests(FacebookChallengesReceived requests)
		{
			m_hasFetched = true;

			for (int i =0 ; i < requests.data.Count; ++i)
			{
				// Iterate the list to see if the fb request id is already there. If it is, update is it technically been seen yet.

				bool alreadyListed = false;

				for (int j = 0; j < m_data.Count; ++j)
				{
					if (m_data[j].facebookId == requests.data[i].from.id)
					{
						if (m_data[j].state != ChallengeState.CHALLENGED_BY)
						{
							// Set as ACKed if its not already completed (no need to interupt flow).			
							m_data[j].state = ChallengeState.CHALLENGED_BY_UNACKED;
						}

						alreadyListed = true;
						break;
					}
				}

				if (!alreadyListed)
				{
					// If its not listed, go ahead and add it.
					m_data.Add( new ChallengeRecord()
					{ 
						facebookId = requests.data[i].from.id,
						state = ChallengeState.CHALLENGED_BY_UNACKED
					});
				}
			}
		}

		private ChallengeRecord GetRecordByFacebookId(string fbId)
		{
			for (int i = 0; i < m_data.Count; ++i)
			{
				if (m_data[i].facebookId == fbId)
				{
					return m_data[i];
				}
			}

			return null;
		}

		/// <summary>
		/// First record with that PlayFab id, or null when none matches.
		/// </summary>
		public ChallengeRecord GetRecordByPlayfabId(string playfabId)
		{
			for (int i = 0; i < m_data.Count; ++i)
			{
				if (m_data[i].playfabId == playfabId)
				{
					return m_data[i];
				}
			}

			return null;
		}


		/// <summary>
		/// NONE when no record has that Facebook id.
		/// </summary>
		internal ChallengeState GetStateByFacebookId(string facebookId)
		{
			for (int i = 0; i < m_data.Count; ++i)
			{
				if (m_data[i].facebookId == facebookId)
				{
					return m_data[i].state;
				}
			}

			return ChallengeState.NONE;
		}

		internal ChallengeState GetStateByPlayfabId(string playfabId)
		{
			for (int i = 0; i < m_data.Count; ++i)
			{
				if (m_data[i].playfabId == playfabId)
				{
					return m_data[i].state;
				}
			}

			return ChallengeState.NONE;
		}

		/// <summary>
		/// Matches on Facebook id only; a match has both its PlayFab id and its state overwritten,
		/// otherwise a new record is appended.
		/// </summary>
		internal void SetStateByPlayerId(string fbId, string playfabId, ChallengeState pState)
		{
			for (int i=0; i < m_data.Count; ++i)
			{
				if (m_data[i].facebookId == fbId)
				{
					// We have it listed, update the value.
					Debug.Log("BackendManager: Setting Chal state of " + playfabId + " to " + pState.ToString() );

					m_data[i].playfabId = playfabId;
					m_data[i].state = pState;
					return;
				}
			}

			// We don't have it listed, add new entry.
			Debug.Log("BackendManager: Setting Chal state of " + playfabId + " to " + pState.ToString() + " New Entry");
			m_data.Add(new ChallengeRecord ()
				{
					playfabId = playfabId,
					facebookId = fbId,
					state = pState,
				}
			);
		}

		/// <summary>
		/// Marks the friend as challenged by the player, creating a record if needed.
		/// </summary>
		internal void RegisterChallengeSent(string fbId, string playfabId)
		{
			SetStateByPlayerId(fbId, playfabId, ChallengeState.CHALLENGING);
		}

		internal void Clear()
		{
			m_data.Clear();
		}

		internal int GetNumRequests()
		{
			return m_data.Count;
		}

		/// <summary>
		/// The index must lie between 0 and GetNumRequests() - 1.
		/// </summary>
		internal ChallengeRecord GetRequest(int i)
		{
			return m_data[i];
		}

		/// <summary>
		/// Copies each friend's PlayFab id onto records with the same Facebook id; a record with no
		/// matching friend keeps its previous id. The parameter hides the static m_friends field.
		/// </summary>
		internal void UpdatePlayfabIds(List<FriendInfo> m_friends)
		{
			for(int i = 0; i < m_data.Count; ++i)
			{
				for (int j = 0; j < m_friends.Count; ++j)
				{
					if ( m_friends[j].FacebookInfo != null 
						&& m_friends[j].FacebookInfo.FacebookId == m_data[i].facebookId)
					{
						m_data[i].playfabId = m_friends[j].FriendPlayFabId;
					}
				}
			}
		}
	}

	public enum FacebookRequestState
	{
		NONE,
		ACKNOWLEDGED,
		COMPLETED
	}

	/// <summary>
	/// Shape of the Graph apprequests response read by JsonUtility; the instance also deletes its
	/// fetched requests in order, one DELETE at a time.
	/// </summary>
	[Serializable]
	public class FacebookChallengesReceived
	{
		[Serializable]
		public class Request
		{
			[Serializable]
			public class Person
			{
				public string name;
				public string id;
			}

			[Serializable]
			public class Application
			{
				public string id;
			}

			public Application application;
			public string data;
			public Person from;
			public string message;
			public Person to;
			public string id;
			public DateTime created_time;

			// We don't want this client side flag to be serialized at all.
			[NonSerialized]
			public bool m_deleted;
		}

		public List<Request> data = new List<Request>();

		/// <summary>
		/// Id of the request whose DELETE is in flight; while it is set, StartDeletingRequests
		/// starts no other.
		/// </summary>
		private string m_currentDeletingRequest;


		/// <summary>
		/// Flags every entry with that id; the parameter hides the field of the same name.
		/// </summary>
		internal void RegisterDeleted(string m_currentDeletingRequest)
		{
			for (int i = 0; i < data.Count; ++i)
			{
				if (data[i].id == m_currentDeletingRequest)
				{
					data[i].m_deleted = true;
				}
			}
		}

		/// <summary>
		/// First entry not yet flagged, or null once all are flagged.
		/// </summary>
		public Request GetNextUndeleted()
		{
			for (int i = 0; i < data.Count; ++i)
			{
				if (!data[i].m_deleted)
				{
					return data[i];
				}
			}

			return null;
		}

		/// <summary>
		/// Issues a Graph DELETE for the next unflagged request when none is in flight. A
		/// successful reply lets OnDeleteRequest flag it, clear the id and call this again, so the
		/// list is worked through in order.
		/// </summary>
		public void StartDeletingRequests()
		{
			var next = GetNextUndeleted();

			if (next.NotNull() && m_currentDeletingRequest.IsNull() )
			{
				string requestPath = string.Format("https://graph.facebook.com/{0}?access_token={1}", next.id, AccessToken.CurrentAccessToken.TokenString);
				FB.API(requestPath, HttpMethod.DELETE, OnDeleteRequest);
				m_currentDeletingRequest = next.id;
			}
		}

		private void OnDeleteRequest(IGraphResult result)
		{
			if(result.Error == null && result.Cancelled == false && m_currentDeletingRequest != null)
			{
				RegisterDeleted(m_currentDeletingRequest);

				m_currentDeletingRequest = null;

				StartDeletingRequests();
			}
		}
	}

	/// <summary>
	/// Created empty here and replaced from the save in OnSuccessfulFacebookPlayfabLogin.
	/// </summary>
	private FacebookChallengesNew m_facebookChallengesNew = new FacebookChallengesNew();

	/// <summary>
	/// Latest parsed request list; an older list's deletion chain keeps running through its own
	/// callbacks after this field is replaced.
	/// </summary>
	[NonSerialized]
	private FacebookChallengesReceived m_facebookChallengesIncoming;

	/// <summary>
	/// Raw app link result stored by OnFacebookDeepLinkCallback.
	/// </summary>
	private string m_deepLink;

	
	/// <summary>
	/// Stores the raw result and schedules DelayedDeepLinkLog three seconds later.
	/// </summary>
	private void OnFacebookDeepLinkCallback(IAppLinkResult result)
	{
		m_deepLink = result.RawResult;

		LeanTween.delayedCall(3f, DelayedDeepLinkLog);
	}

	private void DelayedDeepLinkLog()
	{

	}

	/// <summary>
	/// PlayFab id of the friend with that Facebook id, or null when there is none.
	/// </summary>
	internal string GetFriendIdFromFacebookId(string fbId)
	{
		for (int i = 0; i < m_friends.Count; ++i)
		{
			if (m_friends[i].FacebookInfo != null && m_friends[i].FacebookInfo.FacebookId == fbId)
			{
				return m_friends[i].FriendPlayFabId;
			}
		}

		return null;
	}

	/// <summary>
	/// Clears the records in memory; the save changes only at the next SaveFriendChallenges.
	/// </summary>
	internal void FacebookClearChallenges()
	{
		m_facebookChallengesNew.Clear();		
	}



	/// <summary>
	/// On resume, a connected player whose last login is over 30 seconds old logs in again through
	/// ConnectToPlayfab; otherwise a pause over 60 minutes refreshes title data. Example: connected
	/// with a login 45 seconds ago gives a new login, while a login 10 seconds ago with a 90 minute
	/// pause gives a title data refresh.
	/// </summary>
	internal void OnReturnToApp()
	{
		var timeSinceLastPauseBR = Game.Instance.GetTimeSincePause();

		if(HasLoggedInBefore() && IsConnected() && !IsConnecting() && m_lastLoginTime.HasValue && (Game.Offers.GetNow().ToUniversalTime() - m_lastLoginTime.Value).TotalSeconds > 30 )
		{
			ConnectToPlayfab();
		}
		else if( timeSinceLastPauseBR.TotalMinutes > 60)
		{
			Debug.Log("BackendManager: TriggerTitleDataRefresh");

			// if backgrounded for longer than an hour, trigger a title refresh (commonly occurs with users who have the app open overnight) 
			TriggerTitleDataRefresh();
		}
	}

	/// <summary>
	/// The player's own picture, or the default picture when it is missing.
	/// </summary>
	internal Texture2D PlayerPic()
	{
		return GetFriendPic(UserId );
	}

	/// <summary>
	/// Writes nothing until requests have been fetched on this instance, so a set loaded from the
	/// save and never refreshed is not written back.
	/// </summary>
	public void SaveFriendChallenges()
	{
		if (m_facebookChallengesNew.HasFetched)
		{
			var json = JsonUtility.ToJson(m_facebookChallengesNew);

			Game.Save.SetStringValue(GameSave.KeyString.DAILY_FRIEND_CHALLENGES, json);
		}
	}

	public FacebookChallengesNew FacebookChallenges
	{
		get { return m_facebookChallengesNew; }
	}

	/// <summary>
	/// Calls the WinItem cloud script with the shared win-item parameters, overwriting their item
	/// id and custom data; it does nothing when disconnected. Its language field keeps the value
	/// set in Init.
	/// </summary>
	internal void WinItem(string itemId, Dictionary<string, string> customData)
	{
		if (IsConnected())
		{
			var request = new ExecuteCloudScriptRequest()
			{
				FunctionName = "WinItem",
				RevisionSelection = GetCloudRevisionOption(),
			};

			m_winItemcloudscriptFunctionParams.itemId = itemId;
			m_winItemcloudscriptFunctionParams.customData = customData;

			request.FunctionParameter = m_winItemcloudscriptFunctionParams;

			PlayFabClientAPI.ExecuteCloudScript(request,
				(result) =>
				{
					OnUnlockItemCallback(result);
				},
			 OnApiCallError);
		}
	}

	/// <summary>
	/// Only logs the serialised result.
	/// </summary>
	private void OnUnlockItemCallback(ExecuteCloudScriptResult result)
	{
		Debug.Log("BackendManager: OnUnlockItemCallback \n" + PlayFab.Json.JsonWrapper.SerializeObject(result) );
	}

	/// <summary>
	/// Payload for the SyncInventory cloud script; each entry in newItems carries an item id and
	/// its custom data.
	/// </summary>
	[Serializable]
	public class InventorySync
	{
		[Serializable]
		public class Item
		{
			public string id;
			public Dictionary<string, string> customData;
		}

		public List<Item> newItems = new List<Item>();

		/// <summary>
		/// False for a null or empty list.
		/// </summary>
		internal bool HasItems()
		{
			return newItems != null && newItems.Count > 0;
		}
	}

	/// <summary>
	/// One currency's entry in the SyncTransactions reply; the field names must match the JSON keys
	/// for JsonUtility to fill them.
	/// </summary>
	[Serializable]
	public class TransactionResult
	{
		public string VirtualCurrency;
		public int BalanceChange;
		public int Balance;
	}

	[Serializable]
	public class SyncTransactionsResult
	{
		public TransactionResult[] transactions;
	}

	/// <summary>
	/// Sends the delta only when connected; the reply is only logged, and errors go to
	/// OnApiCallError.
	/// </summary>
	internal void SyncLocalInventory(InventorySync inventoryDelta)
	{
		if (IsConnected())
		{
			var request = new ExecuteCloudScriptRequest()
			{
				FunctionName = "SyncInventory",
				RevisionSelection = GetCloudRevisionOption(),
			};

			request.FunctionParameter = inventoryDelta;

			PlayFabClientAPI.ExecuteCloudScript(request,
				(result) =>
				{
					OnSyncLocalInventory(result);
				},
			 OnApiCallError);
		}
	}

	private void OnSyncLocalInventory(ExecuteCloudScriptResult result)
	{
		Debug.Log("BackendManager: OnSyncLocalInventory \n" + PlayFab.Json.JsonWrapper.SerializeObject(result));
	}

	// ---- Cloud Account Management --- 
	public bool HasHadRestorePrompt()
	{
		// Any positive saved value counts; both restore paths write 1.
		return Game.Save.GetIntValue(GameSave.KeyInt.HAS_HAD_RESTORE_PROMPT) > 0;
	}

	/// <summary>
	/// First-login prompt showing the unlocked character count: button 0 logs in through Facebook,
	/// button 1 creates a guest account with a new custom id.
	/// </summary>
	internal void DoFirstLogin()
	{
		Game.UI.Dialog.ShowDialog(TermDefines.CLOUD_ACCOUNT_LOGIN_TITLE,
StringTable.LocaliseWithInsertions(TermDefines.CLOUD_ACCOUNT_FB_LOGIN_MSG, new object[] { Game.Inventory.NumUnlockedCharacters() }), 
									(button) =>
			{
				switch (button)
				{
					case UIDialog.ButtonPressed.BUTTON_0:

						InternalFacebookLogin();
						break;

					case UIDialog.ButtonPressed.BUTTON_1:

						PlayfabLoginCustom(null);
						break;
				}

			}, TermDefines.FACEBOOK_LINK, 
			   TermDefines.CLOUD_ACCOUNT_LOGIN_NO, null, 
			   UIDialog.LocaliseFlags.TITLE | UIDialog.LocaliseFlags.BUTTONS,
			   false,
			   UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyFriendly));
	}

	/// <summary>
	/// Offers a restore when the prompt flag is unset, cloud accounts exist, there is no local
	/// account and no connection is running. The flag is saved right away whether or not DoRestore
	/// showed a dialog, and the method returns true whenever the conditions held.
	/// </summary>
	internal bool TriggerAutomaticRestore()
	{
		if( HasHadRestorePrompt() == false && m_cloudAccountRecords.NotNull() && m_cloudAccountRecords.HasAccounts() && HasLoggedInBefore() == false && IsConnectedOrConnecting() == false)
		{
			DoRestore( 0 );

			Game.Save.SetIntValue(GameSave.KeyInt.HAS_HAD_RESTORE_PROMPT, 1);

			return true;
		}

		return false;
	}

	/// <summary>
	/// Picks the first record at or after offset whose PlayFab id differs from the current account,
	/// and notes whether another follows. If that record is valid for restore, a dialog shows its
	/// characters and currency. Restore connects with a copy stripped of Facebook and blocks the
	/// UI, cancel closes, and More, offered only when hasMore is true, searches from the next
	/// index. Example: records [A, B, C] with current A and offset 0 select B at index 1 with
	/// hasMore true, and More calls DoRestore(2), which selects C.
	/// </summary>
	private bool DoRestore(int offset)
	{
		CloudAccountRecords.AccountRecord selected = null;
		bool hasMore = false;

		// An offset at or past the end of the list leaves nothing selected, so the method returns
		// false without a dialog.
		if (m_cloudAccountRecords.NotNull() && m_cloudAccountRecords.HasAccounts() && offset < m_cloudAccountRecords.records.Count )
		{
			for (int i = offset; i < m_cloudAccountRecords.records.Count; ++i)
			{
				var test = m_cloudAccountRecords.records[i];

				if(m_currentAccount.IsNull() || m_currentAccount.GetPlayfabId() != test.GetPlayfabId() )
				{
					if (selected.IsNull())
					{
						selected = test;
						offset = i;
					}
					else
					{
						hasMore = true;
					}
				}
			}
		}

		if (selected.NotNull() && selected.IsValidForRestore())
		{
			Game.UI.Dialog.ShowDialog(TermDefines.CLOUD_ACCOUNT_RESTORE_TITLE, StringTable.LocaliseWithInsertions(TermDefines.CLOUD_ACCOUNT_RESTORE_MSG, new object[] { selected.GetKongs(), selected.GetCoins() }), 
										(button) =>
				{
					switch (button)
					{
						case UIDialog.ButtonPressed.BUTTON_0:

							// The Facebook link is dropped from a copy of the record so the login
							// goes through the custom id, not Facebook.
							selected = selected.Copy();
							selected.UnLinkFacebook();

							m_shouldBlockUI = true;
							InternalConnectToPlayfab(selected);

							Game.Save.SetIntValue(GameSave.KeyInt.HAS_HAD_RESTORE_PROMPT, 1);
							break;

						case UIDialog.ButtonPressed.BUTTON_1:

							break;

						case UIDialog.ButtonPressed.BUTTON_2:

							// Return and search next account level.
							DoRestore(offset + 1);
							break;
					}

				}, TermDefines.CLOUD_ACCOUNT_LOGIN_RESTORE, TermDefines.CANCEL, hasMore ? TermDefines.MORE : null, 
										 UIDialog.LocaliseFlags.TITLE | UIDialog.LocaliseFlags.BUTTONS,
										 false,
										 UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyCurious));
			return true;
		}

		return false;
	}


	/// <summary>
	/// Merges the incoming list into the local one, given the current account, uploads the result
	/// when Merge reports it needs it, then may start the automatic restore.
	/// </summary>
	private void OnCloudAccountsLoaded(CloudAccountRecords updatedAccounts)
	{
		m_cloudAccountRecords.Merge(updatedAccounts, m_currentAccount); 

		if (m_cloudAccountRecords.NeedsUpload() )
		{
			UpdateCloudAccounts();
		}

		TriggerAutomaticRestore();
	}

	/// <summary>
	/// True whenever a current account record exists, including one from legacy migration,
	/// connected or not.
	/// </summary>
	internal bool HasLoggedInBefore()
	{
		return m_currentAccount != null;
	}


	/// <summary>
	/// Every condition must hold: no dialog showing, no account, not connected or connecting, and
	/// enough non-premium characters unlocked.
	/// </summary>
	internal bool IsTimeForFirstLoginPrompt()
	{
		if (!Game.UI.Dialog.IsShowingDialog() && !HasLoggedInBefore() && IsConnected() == false && IsConnecting() == false && HasPassedNoLoginPeriod())
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// The threshold is BackendDefines.NUM_KONGS_FOR_LOGIN unlocked non-premium characters.
	/// </summary>
	private bool HasPassedNoLoginPeriod()
	{
		return Game.Inventory.GetNumUnlockedNonPremium() >= BackendDefines.NUM_KONGS_FOR_LOGIN;
	}

	/// <summary>
	/// Ignored while connecting. When offline, or when there is no restorable account, a none-found
	/// dialog appears; offline, DoRestore is not called because || short-circuits.
	/// </summary>
	internal void TriggerManualRestore()
	{
		if( IsConnecting() == false )
		{
			if (Game.IsOnline() == false || DoRestore(0) == false)
			{
				Game.UI.Dialog.ShowDialogOk(TermDefines.SORRY, TermDefines.CLOUD_ACCOUNT_NONE_FOUND, null, UIDialog.LocaliseFlags.ALL, 
					UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyHurt) );
			}
		}
	}

	/// <summary>
	/// Reads a flat array of language code and text pairs and returns the text whose code matches
	/// the current language, ignoring case, else the first pair's text. Example:
	/// ["en","Hi","fr","Salut"] gives Salut in French and Hi in German. Fewer than two entries give
	/// an empty string, and an odd trailing entry is skipped.
	/// </summary>
	public static string LocaliseFromArray(string[] localised)
	{
		if (localised != null && localised.Length >= 2)
		{
			var currentLang = StringTable.GetLanguageCode();

			for (int i = 0; i + 1 < localised.Length; i+=2)
			{
				if (string.Compare(currentLang, localised[i], true) == 0)
				{
					return localised[i + 1];
				}
			}

			return localised[1];
		}

		return string.Empty;
	}

	/// <summary>
	/// Sends the tier together with the common parameters to the ReportPurchaseTier cloud script
	/// when connected; an anonymous object lets the extra tier field sit beside the common ones.
	/// </summary>
	internal void ReportPurchaseTier(int tier)
	{
		if (IsConnected())
		{
			var request = new ExecuteCloudScriptRequest()
			{
				FunctionName = "ReportPurchaseTier",
				RevisionSelection = GetCloudRevisionOption(),
			};

			var parameterList = Game.Backend.GetCloudscriptFunctionParams();

			request.FunctionParameter = new // when param object it will be deep serialized.
			{
				language = parameterList.language,
				sku = parameterList.sku,
				staging = parameterList.staging,
				version = parameterList.version,
				tier = tier,
			};

			PlayFabClientAPI.ExecuteCloudScript(request,
				(result) =>
				{
					OnReportPurchaseTier(result);
				},
				(err) =>
				{
					OnApiCallError(err);
				});
		}
	}

	private void OnReportPurchaseTier(ExecuteCloudScriptResult result)
	{
	}

	private const string CLOUDFUNCTION_SYNC_TRANSACTIONS = "SyncTransactions";
	private const string KEY_RESULT = "result";

	/// <summary>
	/// Sends each currency's unsynced amount to the SyncTransactions cloud script and passes the
	/// parsed reply to OnComplete. OnComplete runs once in every path, with null when disconnected,
	/// when a sync is already running, on an API error, or when the reply has no readable result.
	/// ServerCurrency.IsSyncing blocks overlapping calls and is cleared in both callbacks.
	/// </summary>
	internal void SyncTransactions(Dictionary<string, ServerCurrency> currencies, Action<SyncTransactionsResult> OnComplete)
	{
		if (!IsConnected())
		{
			OnComplete(null);
			return;
		}

		// Check IsSyncing when you call - save the extra creation of the cloud req if we dont need it.
		if (ServerCurrency.IsSyncing)
		{
			Debug.LogError("Check IsSyncingTransactions before calling SyncTransactions");
			OnComplete(null);
			return;
		}

		ServerCurrency.IsSyncing = true;

		var request = new ExecuteCloudScriptRequest()
		{
			FunctionName = CLOUDFUNCTION_SYNC_TRANSACTIONS,
			RevisionSelection = GetCloudRevisionOption(),
		};

		// Only currencies reporting HasUnsynced are sent, keyed by their code.
		var currenciesToSync = new Dictionary<string, int>();

		foreach (var currentcy in currencies.Values)
		{
			if (currentcy.HasUnsynced())
			{
				currenciesToSync[currentcy.Code] = currentcy.GetUnsynced();
			}
		}
		var parameterList = Game.Backend.GetCloudscriptFunctionParams();

		request.FunctionParameter = new
		{
			language = parameterList.language,
			sku = parameterList.sku,
			staging = parameterList.staging,
			version = parameterList.version,
			currencies = currenciesToSync
		};

		PlayFabClientAPI.ExecuteCloudScript(request,
			(result) =>
			{
				ServerCurrency.IsSyncing = false;

				Debug.Log(result.ToString());

				SyncTransactionsResult syncResult = null;

				// A missing or unparsable result leaves syncResult null instead of throwing out of
				// the callback.
				try
				{
					var resultsDictionary = result.FunctionResult as PlayFab.Json.JsonObject;

					string sResult;
					if (resultsDictionary.TryGetValue(KEY_RESULT, out sResult))
					{
						syncResult = JsonUtility.FromJson<SyncTransactionsResult>(sResult);
					}
				}
				catch { }


				OnComplete(syncResult);
			},
			(error) =>
			{
				ServerCurrency.IsSyncing = false;

				OnComplete(null);
			});
	}

	/// <summary>
	/// Searches the last server inventory; returns null before login or when the id is absent.
	/// CloudGiftInfo uses it to name gift items.
	/// </summary>
	internal PlayFab.ClientModels.ItemInstance FindItemById(string itemId)
	{
		if (m_inventory != null)
		{
			for (int i = 0; i < m_inventory.Count; ++i)
			{
				var item = m_inventory[i];

				if ( item.ItemId == itemId)
				{
					return item;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Sends the total with the common parameters when connected; the reply is ignored and errors
	/// go to OnApiCallError.
	/// </summary>
	internal void ReportLuckySling(int totalSlings)
	{
		if (IsConnected())
		{
			var request = new ExecuteCloudScriptRequest()
			{
				FunctionName = "ReportLuckySling",
				RevisionSelection = GetCloudRevisionOption(),
			};

			var parameterList = Game.Backend.GetCloudscriptFunctionParams();

			request.FunctionParameter = new
			{
				language = parameterList.language,
				sku = parameterList.sku,
				staging = parameterList.staging,
				version = parameterList.version,
				sling = totalSlings,
			};

			PlayFabClientAPI.ExecuteCloudScript(request,
				(result) =>
				{
				},
			 OnApiCallError);
		}
	}

	/// <summary>
	/// Logs the cloud account list and the current account as JSON when each exists.
	/// </summary>
	internal void DebugPrintCloudAccounts()
	{
		if (m_cloudAccountRecords.NotNull())
		{
			Debug.Log(JsonUtility.ToJson( m_cloudAccountRecords) );
		}

		if (m_currentAccount.NotNull())
		{
			Debug.Log(JsonUtility.ToJson(m_currentAccount));
		}
	}
}
