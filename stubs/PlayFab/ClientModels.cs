// Stand-in for the PlayFab SDK's request and result models (PlayFab.ClientModels, PlayFab.SharedModels): the classes and fields the game uses.
using System;
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.SharedModels
{
	public class PlayFabResultCommon
	{
		public object CustomData;
	}
}

namespace PlayFab.ClientModels
{
	/// <summary>
	/// Only Live is defined here; the SDK's enum also has Latest and Specific.
	/// </summary>
	public enum CloudScriptRevisionOption { Live }

	public class GetPlayerCombinedInfoRequestParams
	{
		public bool GetUserAccountInfo;
		public bool GetUserInventory;
		public bool GetUserVirtualCurrency;
		public bool GetUserData;
		public List<string> UserDataKeys;
		public bool GetPlayerStatistics;
		public List<string> PlayerStatisticNames;
	}

	public class LoginWithCustomIDRequest
	{
		public string TitleId;
		public string CustomId;
		public bool? CreateAccount;
		public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
	}

	public class LoginWithFacebookRequest
	{
		public string AccessToken;
		public bool? CreateAccount;
		public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
	}

	public class LinkFacebookAccountRequest { public string AccessToken; }
	public class UnlinkFacebookAccountRequest { }
	public class LinkCustomIDRequest { public string CustomId; }
	public class UnlinkCustomIDRequest { public string CustomId; }

	public class ExecuteCloudScriptRequest
	{
		public string FunctionName;
		public CloudScriptRevisionOption? RevisionSelection;
		public object FunctionParameter;
	}

	public class GetUserInventoryRequest { }
	public class GetPlayerStatisticsRequest { }

	public class GetFriendsListRequest
	{
		public bool? IncludeFacebookFriends;
		public bool? IncludeSteamFriends;
	}

	public class GetFriendLeaderboardRequest
	{
		public string StatisticName;
		public int? StartPosition;
		public int? MaxResultsCount;
		public bool? IncludeFacebookFriends;
	}

	public class StatisticUpdate
	{
		public string StatisticName;
		public int Value;
	}

	public class UpdatePlayerStatisticsRequest
	{
		public List<StatisticUpdate> Statistics;
	}

	public class PlayerLeaderboardEntry
	{
		public string PlayFabId;
		public string DisplayName;
		public int StatValue;
		public int Position;
	}

	public class GetLeaderboardResult : PlayFabResultCommon
	{
		public List<PlayerLeaderboardEntry> Leaderboard;
	}

	public class UpdatePlayerStatisticsResult : PlayFabResultCommon { }

	/// <summary>
	/// The SDK's LoginResult also carries a SessionTicket and more login data; this stub keeps only
	/// these four fields, so code reading others will not compile against it.
	/// </summary>
	public class LoginResult : PlayFabResultCommon
	{
		public string PlayFabId;
		public bool NewlyCreated;
		public DateTime? LastLoginTime;
		public GetPlayerCombinedInfoResultPayload InfoResultPayload;
	}

	public class GetPlayerCombinedInfoResultPayload
	{
		public UserAccountInfo AccountInfo;
		public List<ItemInstance> UserInventory;
		public Dictionary<string, int> UserVirtualCurrency;
		public Dictionary<string, UserDataRecord> UserData;
		public List<StatisticValue> PlayerStatistics;
	}

	public class UserAccountInfo
	{
		public string PlayFabId;
		public UserCustomIdInfo CustomIdInfo;
		public UserFacebookInfo FacebookInfo;
	}

	public class UserCustomIdInfo { public string CustomId; }

	public class UserFacebookInfo
	{
		public string FacebookId;
		public string FullName;
	}

	public class ItemInstance
	{
		public string ItemId;
		public string ItemClass;
		public string DisplayName;
		public Dictionary<string, string> CustomData;
	}

	public class UserDataRecord
	{
		public string Value;
	}

	public class StatisticValue
	{
		public string StatisticName;
		public int Value;
	}

	public class FriendInfo
	{
		public string FriendPlayFabId;
		public UserFacebookInfo FacebookInfo;
	}

	public class LinkFacebookAccountResult : PlayFabResultCommon { }
	public class UnlinkFacebookAccountResult : PlayFabResultCommon { }
	public class LinkCustomIDResult : PlayFabResultCommon { }
	public class UnlinkCustomIDResult : PlayFabResultCommon { }

	public class ExecuteCloudScriptResult : PlayFabResultCommon
	{
		public object FunctionResult;
	}

	public class GetUserInventoryResult : PlayFabResultCommon
	{
		public List<ItemInstance> Inventory;
	}

	public class GetPlayerStatisticsResult : PlayFabResultCommon
	{
		public List<StatisticValue> Statistics;
	}

	public class GetFriendsListResult : PlayFabResultCommon
	{
		public List<FriendInfo> Friends;
	}
}
