// Stand-in for the PlayFab client SDK (PlayFabClientAPI, PlayFabSettings, PlayFabError, PlayFabErrorCode): each call is
// answered on a later frame by the server of PlayFabStubServer, which then writes its accounts.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab.SharedModels;
using UnityEngine;

namespace PlayFab
{
	public static class PlayFabSettings
	{
		public static string TitleId;
	}

	/// <summary>
	/// These members take the default numbers 0 to 7 here, while the SDK's enum gives its codes
	/// explicit values, so compare codes by name and never by number.
	/// </summary>
	public enum PlayFabErrorCode
	{
		Success,
		ServiceUnavailable,
		AccountNotFound,
		AccountNotLinked,
		AccountAlreadyLinked,
		LinkedAccountAlreadyClaimed,
		InvalidFacebookToken,
		FacebookAPIError,
	}

	/// <summary>
	/// Only the code and message are kept here; the SDK's PlayFabError also has HttpCode,
	/// HttpStatus, ErrorDetails and CustomData, and Call never passes customData to an error.
	/// </summary>
	public class PlayFabError
	{
		public PlayFabErrorCode Error;
		public string ErrorMessage;

		public override string ToString()
		{
			return Error + ": " + ErrorMessage;
		}
	}

	public static class PlayFabClientAPI
	{
		public static bool IsClientLoggedIn()
		{
			return PlayFabStubServer.Session != null;
		}

		public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			// request.TitleId and PlayFabSettings.TitleId are never read by this stub, while the
			// SDK needs a title id to send a login.
			Call(resultCallback, errorCallback, customData, false, () =>
			{
				var account = PlayFabStubServer.FindByCustomId(request.CustomId);
				bool created = false;
				if (account == null)
				{
					if (request.CreateAccount != true)
					{
						throw new PlayFabStubServer.Failure(PlayFabErrorCode.AccountNotFound, "User not found");
					}
					account = PlayFabStubServer.CreateAccount();
					account.CustomId = request.CustomId;
					created = true;
				}
				return Login(account, created, request.InfoRequestParameters);
			});
		}

		public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(resultCallback, errorCallback, customData, false, () =>
			{
				string facebookId, name;
				// The token is resolved by the Facebook stub's table rather than by Facebook's
				// servers, and an unknown token fails with InvalidFacebookToken.
				FacebookUser(request.AccessToken, out facebookId, out name);
				var account = PlayFabStubServer.FindByFacebookId(facebookId);
				bool created = false;
				if (account == null)
				{
					if (request.CreateAccount != true)
					{
						throw new PlayFabStubServer.Failure(PlayFabErrorCode.AccountNotFound, "User not found");
					}
					account = PlayFabStubServer.CreateAccount();
					created = true;
				}
				account.FacebookId = facebookId;
				account.FacebookName = name;
				return Login(account, created, request.InfoRequestParameters);
			});
		}

		public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(resultCallback, errorCallback, customData, true, () =>
			{
				string facebookId, name;
				FacebookUser(request.AccessToken, out facebookId, out name);
				var session = PlayFabStubServer.Session;
				var owner = PlayFabStubServer.FindByFacebookId(facebookId);
				if (owner != null && owner != session)
				{
					throw new PlayFabStubServer.Failure(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "Another user is already linked to this Facebook account");
				}
				if (session.FacebookId != null && session.FacebookId != facebookId)
				{
					throw new PlayFabStubServer.Failure(PlayFabErrorCode.AccountAlreadyLinked, "This account is already linked to another Facebook user");
				}
				session.FacebookId = facebookId;
				session.FacebookName = name;
				return new LinkFacebookAccountResult();
			});
		}

		public static void UnlinkFacebookAccount(UnlinkFacebookAccountRequest request, Action<UnlinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(resultCallback, errorCallback, customData, true, () =>
			{
				var session = PlayFabStubServer.Session;
				if (session.FacebookId == null)
				{
					throw new PlayFabStubServer.Failure(PlayFabErrorCode.AccountNotLinked, "No Facebook account is linked");
				}
				session.FacebookId = null;
				session.FacebookName = null;
				return new UnlinkFacebookAccountResult();
			});
		}

		public static void LinkCustomID(LinkCustomIDRequest request, Action<LinkCustomIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(resultCallback, errorCallback, customData, true, () =>
			{
				var session = PlayFabStubServer.Session;
				var owner = PlayFabStubServer.FindByCustomId(request.CustomId);
				if (owner != null && owner != session)
				{
					throw new PlayFabStubServer.Failure(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "Another user is already linked to this custom id");
				}
				if (session.CustomId != null && session.CustomId != request.CustomId)
				{
					throw new PlayFabStubServer.Failure(PlayFabErrorCode.AccountAlreadyLinked, "This account already has a custom id");
				}
				session.CustomId = request.CustomId;
				return new LinkCustomIDResult();
			});
		}

		public static void UnlinkCustomID(UnlinkCustomIDRequest request, Action<UnlinkCustomIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(resultCallback, errorCallback, customData, true, () =>
			{
				var session = PlayFabStubServer.Session;
				if (session.CustomId == null || (request.CustomId != null && request.CustomId != session.CustomId))
				{
					throw new PlayFabStubServer.Failure(PlayFabErrorCode.AccountNotLinked, "This custom id is not linked to the account");
				}
				session.CustomId = null;
				return new UnlinkCustomIDResult();
			});
		}

		public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(resultCallback, errorCallback, customData, true, () => new ExecuteCloudScriptResult
			{
				FunctionResult = PlayFabStubServer.RunCloudScript(request),
			});
		}

		public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(resultCallback, errorCallback, customData, true, () => new GetUserInventoryResult
			{
				Inventory = new List<ItemInstance>(PlayFabStubServer.Session.Inventory),
			});
		}

		public static void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(resultCallback, errorCallback, customData, true, () => new GetPlayerStatisticsResult
			{
				Statistics = PlayFabStubServer.Session.StatisticValues(null),
			});
		}

		public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(resultCallback, errorCallback, customData, true, () =>
			{
				// IncludeSteamFriends is ignored here; only PlayFab friends and, when asked for,
				// Facebook-linked friends are returned.
				var friends = PlayFabStubServer.FriendsOf(PlayFabStubServer.Session, request.IncludeFacebookFriends);
				return new GetFriendsListResult { Friends = friends.ConvertAll(f => new FriendInfo { FriendPlayFabId = f.PlayFabId, FacebookInfo = f.FacebookInfo() }) };
			});
		}

		/// A value sent replaces the last one (the game sends only better scores).
		public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(resultCallback, errorCallback, customData, true, () =>
			{
				foreach (var update in request.Statistics)
				{
					PlayFabStubServer.Session.Statistics[update.StatisticName] = update.Value;
				}
				return new UpdatePlayerStatisticsResult();
			});
		}

		/// The player and its friends who have the statistic, highest value first, positions counted from 0.
		public static void GetFriendLeaderboard(GetFriendLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Call(resultCallback, errorCallback, customData, true, () =>
			{
				var session = PlayFabStubServer.Session;
				var players = PlayFabStubServer.FriendsOf(session, request.IncludeFacebookFriends);
				players.Remove(session);
				players.Insert(0, session);
				players.RemoveAll(a => !a.Statistics.ContainsKey(request.StatisticName));
				players.Sort((a, b) => b.Statistics[request.StatisticName].CompareTo(a.Statistics[request.StatisticName]));

				var entries = new List<PlayerLeaderboardEntry>();
				int start = request.StartPosition ?? 0;
				int max = request.MaxResultsCount ?? 100;
				for (int i = start; i < players.Count && entries.Count < max; i++)
				{
					entries.Add(new PlayerLeaderboardEntry
					{
						PlayFabId = players[i].PlayFabId,
						DisplayName = players[i].FacebookName,
						StatValue = players[i].Statistics[request.StatisticName],
						Position = i,
					});
				}
				return new GetLeaderboardResult { Leaderboard = entries };
			});
		}

		static LoginResult Login(PlayFabStubServer.Account account, bool created, GetPlayerCombinedInfoRequestParams info)
		{
			DateTime? lastLogin = account.LastLogin;
			account.LastLogin = PlayFabStubServer.UtcNow();
			PlayFabStubServer.Session = account;
			return new LoginResult
			{
				PlayFabId = account.PlayFabId,
				NewlyCreated = created,
				LastLoginTime = lastLogin,
				InfoResultPayload = info == null ? null : account.CombinedInfo(info),
			};
		}

		static void FacebookUser(string token, out string facebookId, out string name)
		{
			if (!Facebook.Unity.FB.StubUserForToken(token, out facebookId, out name))
			{
				throw new PlayFabStubServer.Failure(PlayFabErrorCode.InvalidFacebookToken, "Invalid Facebook token");
			}
		}

		/// The request is served on the next frame: offline it fails as the SDK does without a connection.
		static void Call<T>(Action<T> resultCallback, Action<PlayFabError> errorCallback, object customData, bool needsLogin, Func<T> serve) where T : PlayFabResultCommon
		{
			if (needsLogin && !IsClientLoggedIn())
			{
				throw new InvalidOperationException("Must be logged in to call this method");
			}
			StubEngine.Post(() =>
			{
				T result;
				try
				{
					if (PlayFabStubServer.Offline)
					{
						throw new PlayFabStubServer.Failure(PlayFabErrorCode.ServiceUnavailable, "Cannot resolve destination host");
					}
					result = serve();
					PlayFabStubServer.Save();
				}
				catch (PlayFabStubServer.Failure failure)
				{
					if (errorCallback != null)
					{
						errorCallback(new PlayFabError { Error = failure.Code, ErrorMessage = failure.Message });
					}
					return;
				}
				result.CustomData = customData;
				if (resultCallback != null)
				{
					resultCallback(result);
				}
			});
		}
	}
}
