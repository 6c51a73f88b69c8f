// Stand-in for the Facebook SDK for Unity (Facebook.Unity: FB, FB.Mobile, AccessToken, the results and delegates): init
// succeeds; login answers cancelled unless a test or the player has set a user (and the friends Facebook reports for it);
// graph calls answer what a test has set, a user's picture a URL of the stand-in's own, answered with a blank image through
// the WWW stand-in, else an error.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, DELETE }

	public interface IResult
	{
		string Error { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}

	public interface IGraphResult : IResult
	{
	}

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public interface IAppLinkResult : IResult { }
	public interface IAppInviteResult : IResult { }
	public interface IAppRequestResult : IResult { }

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }
		public string UserId { get; private set; }

		internal AccessToken(string tokenString, string userId)
		{
			TokenString = tokenString;
			UserId = userId;
		}
	}

	public static class FB
	{
		class Result : IGraphResult, ILoginResult, IAppLinkResult, IAppInviteResult, IAppRequestResult
		{
			public string Error { get; set; }
			public string RawResult { get; set; }
			public bool Cancelled { get; set; }
			public AccessToken AccessToken { get; set; }

			public Result(string rawResult, string error = null)
			{
				RawResult = rawResult;
				Error = error;
			}
		}

		/// An app request as sent: to whom.
		public class StubAppRequest
		{
			public List<string> To;
		}

		static string s_userId;
		static string s_userName;
		static List<string> s_friends;
		const string PICTURES = "https://graph.facebook.com/stub-pictures/";
		static int s_tokens;
		static readonly Dictionary<string, string[]> s_tokenUsers = new Dictionary<string, string[]>();
		static readonly Dictionary<string, string> s_graph = new Dictionary<string, string>();

		/// Tests: the app requests and app invites sent, in order.
		public static readonly List<StubAppRequest> StubAppRequests = new List<StubAppRequest>();
		public static readonly List<Uri> StubAppInvites = new List<Uri>();

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		/// Tests and the player: the Facebook user who logs in from now on (null: login is cancelled), with the friends Facebook
		/// reports for it.
		public static void StubSetUser(string userId, string name, params string[] friends)
		{
			s_userId = userId;
			s_userName = name;
			s_friends = new List<string>(friends);
		}

		/// The friends Facebook reports for a user, for the server stand-ins.
		internal static List<string> StubFriendsOf(string userId)
		{
			return userId != null && userId == s_userId ? s_friends : new List<string>();
		}

		/// Tests: the raw JSON answered to graph calls on this path (the query without its "?..." part, or the whole query).
		public static void StubSetGraphResult(string path, string rawResult)
		{
			s_graph[path] = rawResult;
		}

		public static void StubReset()
		{
			s_userId = s_userName = null;
			s_tokenUsers.Clear();
			s_graph.Clear();
			StubAppRequests.Clear();
			StubAppInvites.Clear();
			IsInitialized = false;
			AccessToken.CurrentAccessToken = null;
		}

		/// The Facebook user a token was given to, for the server stand-ins.
		internal static bool StubUserForToken(string token, out string userId, out string name)
		{
			string[] user;
			if (token != null && s_tokenUsers.TryGetValue(token, out user))
			{
				userId = user[0];
				name = user[1];
				return true;
			}
			userId = name = null;
			return false;
		}

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			WWW.RegisterHandler(PICTURES, (string url, byte[] post) => new Texture2D(64, 64, TextureFormat.RGBA32, false).EncodeToPNG());
			StubEngine.Post(() =>
			{
				IsInitialized = true;
				if (onInitComplete != null)
				{
					onInitComplete();
				}
			});
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			Answer(callback, () =>
			{
				if (s_userId == null)
				{
					return new Result("{\"cancelled\":true}") { Cancelled = true };
				}
				string token = "stub-token-" + (++s_tokens);
				s_tokenUsers[token] = new[] { s_userId, s_userName };
				AccessToken.CurrentAccessToken = new AccessToken(token, s_userId);
				return new Result(JsonConvert.SerializeObject(new { user_id = s_userId, access_token = token, granted_permissions = permissions })) { AccessToken = AccessToken.CurrentAccessToken };
			});
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
		{
			Answer(callback, () => new Result("{}"));
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			Answer(callback, () =>
			{
				string raw;
				int question = query.IndexOf('?');
				string path = question >= 0 ? query.Substring(0, question) : query;
				if (IsLoggedIn && (s_graph.TryGetValue(query, out raw) || s_graph.TryGetValue(path, out raw)))
				{
					return new Result(raw);
				}
				if (IsLoggedIn && path.EndsWith("/picture"))
				{
					return new Result(JsonConvert.SerializeObject(new { data = new { url = PICTURES + path.Split('/')[1] + ".png" } }));
				}
				return new Result("{\"error\":{\"message\":\"no answer for " + method + " " + query + "\"}}", "no answer for " + method + " " + query);
			});
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			Answer(callback, () =>
			{
				if (!IsLoggedIn)
				{
					return new Result(null, "not logged in");
				}
				var request = new StubAppRequest { To = to == null ? new List<string>() : new List<string>(to) };
				StubAppRequests.Add(request);
				return new Result(JsonConvert.SerializeObject(new { request = StubAppRequests.Count.ToString(), to = request.To }));
			});
		}

		public static class Mobile
		{
			public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
			{
				Answer(callback, () =>
				{
					if (!IsLoggedIn)
					{
						return new Result(null, "not logged in");
					}
					StubAppInvites.Add(appLinkUrl);
					return new Result("{\"didComplete\":true}");
				});
			}
		}

		static void Answer<T>(FacebookDelegate<T> callback, Func<Result> answer) where T : IResult
		{
			StubEngine.Post(() =>
			{
				var result = answer();
				if (callback != null)
				{
					callback((T)(IResult)result);
				}
			});
		}
	}
}
