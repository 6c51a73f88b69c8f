// Stand-in for the game's PlayFab title (the server side): accounts with their inventory, virtual currency, user data,
// statistics and friends kept in the server folder (StubEngine.ServerPath), read at first use and written at each answer;
// title data read from StubData/PlayFabTitleData.json; the catalog; the cloud script.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;

namespace PlayFab
{
	public static class PlayFabStubServer
	{
		public class Account
		{
			public string PlayFabId;
			public string CustomId;
			public string FacebookId;
			public string FacebookName;
			public DateTime? LastLogin;
			public List<ItemInstance> Inventory = new List<ItemInstance>();
			public Dictionary<string, int> VirtualCurrency = new Dictionary<string, int>();
			public Dictionary<string, string> UserData = new Dictionary<string, string>();
			public Dictionary<string, int> Statistics = new Dictionary<string, int>();
			public List<string> Friends = new List<string>();

			internal UserFacebookInfo FacebookInfo()
			{
				return FacebookId == null ? null : new UserFacebookInfo { FacebookId = FacebookId, FullName = FacebookName };
			}

			internal List<StatisticValue> StatisticValues(List<string> names)
			{
				var values = new List<StatisticValue>();
				foreach (var pair in Statistics)
				{
					if (names == null || names.Contains(pair.Key))
					{
						values.Add(new StatisticValue { StatisticName = pair.Key, Value = pair.Value });
					}
				}
				return values;
			}

			internal GetPlayerCombinedInfoResultPayload CombinedInfo(GetPlayerCombinedInfoRequestParams info)
			{
				var payload = new GetPlayerCombinedInfoResultPayload();
				if (info.GetUserAccountInfo)
				{
					payload.AccountInfo = new UserAccountInfo
					{
						PlayFabId = PlayFabId,
						CustomIdInfo = CustomId == null ? null : new UserCustomIdInfo { CustomId = CustomId },
						FacebookInfo = FacebookInfo(),
					};
				}
				if (info.GetUserInventory)
				{
					payload.UserInventory = new List<ItemInstance>(Inventory);
				}
				if (info.GetUserVirtualCurrency)
				{
					payload.UserVirtualCurrency = new Dictionary<string, int>(VirtualCurrency);
				}
				if (info.GetUserData)
				{
					payload.UserData = new Dictionary<string, UserDataRecord>();
					foreach (var pair in UserData)
					{
						if (info.UserDataKeys == null || info.UserDataKeys.Contains(pair.Key))
						{
							payload.UserData[pair.Key] = new UserDataRecord { Value = pair.Value };
						}
					}
				}
				if (info.GetPlayerStatistics)
				{
					payload.PlayerStatistics = StatisticValues(info.PlayerStatisticNames);
				}
				return payload;
			}
		}

		/// One cloud-script call as the server got it: the function.
		public class CloudScriptCall
		{
			public string FunctionName;
		}

		internal class Failure : Exception
		{
			public readonly PlayFabErrorCode Code;

			public Failure(PlayFabErrorCode code, string message) : base(message)
			{
				Code = code;
			}
		}

		/// Tests: every call fails as offline (ServiceUnavailable) while set.
		public static bool Offline;

		/// Every cloud-script call, in order.
		public static readonly List<CloudScriptCall> CloudScriptCalls = new List<CloudScriptCall>();

		static List<Account> s_accounts;

		/// The accounts of the server folder, read at first use.
		public static List<Account> Accounts
		{
			get
			{
				if (s_accounts == null)
				{
					s_accounts = StubEngine.LoadStore<List<Account>>("playfab");
				}
				return s_accounts;
			}
		}

		/// The account the client is logged in as, null before a login.
		public static Account Session;

		/// The server clock.
		public static Func<DateTime> UtcNow = () => DateTime.UtcNow;

		public static string TitleDataPath = Path.Combine(AppContext.BaseDirectory, "StubData", "PlayFabTitleData.json");

		static Dictionary<string, string> s_titleData;

		/// The title's catalog: each item id to its item class. The start scene lists the game's characters and themes.
		public static readonly Dictionary<string, string> Catalog = new Dictionary<string, string>();

		/// The title's virtual currencies that a new account gets a deposit of: the game's first-play coins.
		static readonly Dictionary<string, int> INITIAL_DEPOSITS = new Dictionary<string, int> { { "cn", 150 } };

		/// Title data: each key to its value as JSON text (a string value as it is). Read from TitleDataPath at first use.
		public static Dictionary<string, string> TitleData
		{
			get
			{
				if (s_titleData == null)
				{
					s_titleData = new Dictionary<string, string>();
					if (File.Exists(TitleDataPath))
					{
						foreach (var property in JObject.Parse(File.ReadAllText(TitleDataPath)).Properties())
						{
							var value = property.Value;
							s_titleData[property.Name] = value.Type == JTokenType.String ? (string)value : value.ToString(Formatting.None);
						}
					}
				}
				return s_titleData;
			}
		}

		public static void Reset()
		{
			Offline = false;
			CloudScriptCalls.Clear();
			s_accounts = null;
			Session = null;
			UtcNow = () => DateTime.UtcNow;
			s_titleData = null;
			Catalog.Clear();
		}

		public static Account CreateAccount()
		{
			var account = new Account { PlayFabId = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant() };
			account.VirtualCurrency = new Dictionary<string, int>(INITIAL_DEPOSITS);
			Accounts.Add(account);
			return account;
		}

		/// Writes the accounts to the server folder.
		public static void Save()
		{
			if (s_accounts != null)
			{
				StubEngine.SaveStore("playfab", s_accounts);
			}
		}

		/// The account's friends: its PlayFab friends, and with Facebook friends included the accounts linked to the friends
		/// Facebook reports for its Facebook user.
		internal static List<Account> FriendsOf(Account account, bool? includeFacebook)
		{
			var friends = new List<Account>();
			foreach (var friend in Accounts)
			{
				if (account.Friends.Contains(friend.PlayFabId) || (includeFacebook == true && Facebook.Unity.FB.StubFriendsOf(account.FacebookId).Contains(friend.FacebookId)))
				{
					friends.Add(friend);
				}
			}
			return friends;
		}

		public static Account FindByPlayFabId(string playFabId)
		{
			return Accounts.Find(a => a.PlayFabId == playFabId);
		}

		public static Account FindByCustomId(string customId)
		{
			return customId == null ? null : Accounts.Find(a => a.CustomId == customId);
		}

		public static Account FindByFacebookId(string facebookId)
		{
			return facebookId == null ? null : Accounts.Find(a => a.FacebookId == facebookId);
		}

		const long DAY_MS = 24L * 60 * 60 * 1000;

		/// FetchTitleData answers the server time and the title data; SyncInventory and SyncTransactions keep the session's
		/// items and currencies; any other function answers nothing.
		internal static object RunCloudScript(ExecuteCloudScriptRequest request)
		{
			CloudScriptCalls.Add(new CloudScriptCall { FunctionName = request.FunctionName });
			if (request.FunctionName == "SyncInventory")
			{
				SyncInventory(JObject.FromObject(request.FunctionParameter));
			}
			if (request.FunctionName == "SyncTransactions")
			{
				return SyncTransactions(JObject.FromObject(request.FunctionParameter));
			}
			if (request.FunctionName != "FetchTitleData")
			{
				return null;
			}

			long now = new DateTimeOffset(UtcNow()).ToUnixTimeMilliseconds();
			long day = now / DAY_MS;
			var result = new JsonObject();
			result["timestamp"] = now;

			string text;
			if (TitleData.TryGetValue("dailyChallenges", out text))
			{
				var challenges = JArray.Parse(text);
				if (challenges.Count > 0)
				{
					result["dailyChallenge"] = DailyChallenge(challenges, day);
					result["dailyChallengeNext"] = DailyChallenge(challenges, day + 1);
				}
			}
			if (TitleData.TryGetValue("news", out text))
			{
				result["news"] = text;
			}
			if (TitleData.TryGetValue("gameParams", out text))
			{
				result["gameParams"] = text;
			}
			if (TitleData.TryGetValue("liveEvent", out text))
			{
				// A live event without a start date starts at the midnight opening the device's day of the fetch, as the game
				// reads event dates as local wall-clock times.
				var liveEvent = JObject.Parse(text);
				if ((long?)liveEvent["dateStart"] == null || (long)liveEvent["dateStart"] == 0)
				{
					liveEvent["dateStart"] = (now + (long)TimeZoneInfo.Local.GetUtcOffset(UtcNow()).TotalMilliseconds) / DAY_MS * DAY_MS;
				}
				result["liveEvent"] = liveEvent.ToString(Formatting.None);
			}
			return result;
		}

		/// Grants the session each new item the device sends that it does not own, as the catalog's item with the custom data sent.
		static void SyncInventory(JObject parameter)
		{
			foreach (JToken item in parameter["newItems"])
			{
				string id = (string)item["id"], itemClass;
				if (Catalog.TryGetValue(id, out itemClass) && !Session.Inventory.Exists(i => i.ItemId == id))
				{
					Session.Inventory.Add(new ItemInstance { ItemId = id, ItemClass = itemClass, CustomData = item["customData"].ToObject<Dictionary<string, string>>() });
				}
			}
		}

		/// Adds each currency's delta to the session's balance; answers the transactions, as JSON text under "result".
		static JsonObject SyncTransactions(JObject parameter)
		{
			var transactions = new JArray();
			foreach (JProperty currency in ((JObject)parameter["currencies"]).Properties())
			{
				int balance;
				Session.VirtualCurrency.TryGetValue(currency.Name, out balance);
				Session.VirtualCurrency[currency.Name] = balance += (int)currency.Value;
				transactions.Add(new JObject { ["VirtualCurrency"] = currency.Name, ["BalanceChange"] = currency.Value, ["Balance"] = balance });
			}
			var result = new JsonObject();
			result["result"] = new JObject { ["transactions"] = transactions }.ToString(Formatting.None);
			return result;
		}

		/// The challenges take turns a day each; a challenge ends at the UTC midnight closing its day, and one without a seed
		/// takes its day's number.
		static string DailyChallenge(JArray challenges, long day)
		{
			var challenge = (JObject)challenges[(int)(day % challenges.Count)].DeepClone();
			if ((int?)challenge["seed"] == null || (int)challenge["seed"] == 0)
			{
				challenge["seed"] = (int)day;
			}
			challenge["endTime"] = (day + 1) * DAY_MS;
			return challenge.ToString(Formatting.None);
		}
	}
}
