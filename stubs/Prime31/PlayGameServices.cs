// Stand-in for Prime31's Play Game Services plug-in (PlayGameServices, GPGManager, GPGSnapshot, GPGScore): not signed in
// unless a test signs in or the device has a Google account; each account's snapshots are kept in the server folder
// (StubEngine.ServerPath), scores in memory; events are counted; achievements and shown UIs recorded.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public enum GPGSnapshotConflictPolicy { LAST_KNOWN_GOOD }

	public class GPGSnapshotMetadata
	{
		public string name;
		public double lastModifiedTimestamp;
	}

	public class GPGSnapshot
	{
		public GPGSnapshotMetadata metadata;
		public byte[] snapshotData;
	}

	public enum GPGLeaderboardTimeScope { Today, Week, AllTime }

	public class GPGPlayerInfo
	{
		public string playerId;
		public string name;
	}

	public class GPGScore
	{
		public long rank;
		public string playerId;
		public string displayName;
		public long value;
	}

	public static class GPGManager
	{
		public static event Action<string> authenticationSucceededEvent;
		public static event Action<string> authenticationFailedEvent;
		public static event Action<List<GPGScore>> loadScoresSucceededEvent;
		public static event Action<string, string> loadScoresFailedEvent;
		public static event Action<GPGSnapshot> loadSnapshotSucceededEvent;
		public static event Action<string> loadSnapshotFailedEvent;
		public static event Action saveSnapshotSucceededEvent;
		public static event Action<string> saveSnapshotFailedEvent;

		internal static void AuthenticationSucceeded(string playerId) { if (authenticationSucceededEvent != null) authenticationSucceededEvent(playerId); }
		internal static void AuthenticationFailed(string error) { if (authenticationFailedEvent != null) authenticationFailedEvent(error); }
		internal static void LoadScoresSucceeded(List<GPGScore> scores) { if (loadScoresSucceededEvent != null) loadScoresSucceededEvent(scores); }
		internal static void LoadScoresFailed(string leaderboardId, string error) { if (loadScoresFailedEvent != null) loadScoresFailedEvent(leaderboardId, error); }
		internal static void LoadSnapshotSucceeded(GPGSnapshot snapshot) { if (loadSnapshotSucceededEvent != null) loadSnapshotSucceededEvent(snapshot); }
		internal static void LoadSnapshotFailed(string error) { if (loadSnapshotFailedEvent != null) loadSnapshotFailedEvent(error); }
		internal static void SaveSnapshotSucceeded() { if (saveSnapshotSucceededEvent != null) saveSnapshotSucceededEvent(); }
		internal static void SaveSnapshotFailed(string error) { if (saveSnapshotFailedEvent != null) saveSnapshotFailedEvent(error); }

		internal static void Reset()
		{
			authenticationSucceededEvent = null;
			authenticationFailedEvent = null;
			loadScoresSucceededEvent = null;
			loadScoresFailedEvent = null;
			loadSnapshotSucceededEvent = null;
			loadSnapshotFailedEvent = null;
			saveSnapshotSucceededEvent = null;
			saveSnapshotFailedEvent = null;
		}
	}

	public static class PlayGameServices
	{
		static string s_playerId;

		static Dictionary<string, Dictionary<string, GPGSnapshot>> s_snapshots;

		/// The device account's snapshots by name (read from the server folder at first use), for tests to read or set.
		public static Dictionary<string, GPGSnapshot> StubSnapshots
		{
			get
			{
				if (s_snapshots == null)
				{
					s_snapshots = StubEngine.LoadStore<Dictionary<string, Dictionary<string, GPGSnapshot>>>("playgames");
				}
				Dictionary<string, GPGSnapshot> snapshots;
				if (!s_snapshots.TryGetValue(StubAccountId ?? "", out snapshots))
				{
					s_snapshots[StubAccountId ?? ""] = snapshots = new Dictionary<string, GPGSnapshot>();
				}
				return snapshots;
			}
		}

		/// The events' totals by id, for tests to read.
		public static readonly Dictionary<string, int> StubEvents = new Dictionary<string, int>();
		public static int StubQuestListsShown;

		/// The best score of each player on each board (rank unset), for tests to read or seed with other players.
		public static readonly Dictionary<string, List<GPGScore>> StubScores = new Dictionary<string, List<GPGScore>>();
		/// Achievements unlocked, and the UIs shown ("leaderboards", "leaderboard:ID", "achievements"), in order.
		public static readonly List<string> StubUnlockedAchievements = new List<string>();
		public static readonly List<string> StubShownUIs = new List<string>();

		/// Tests and the player: the Google account on the device (null: none); authenticate() signs in as it, else fails.
		public static string StubAccountId;
		public static string StubAccountName;

		/// Tests: the player signs in; authentication succeeds on a later frame.
		public static void StubSignIn(string playerId)
		{
			StubAccountId = playerId;
			s_playerId = playerId;
			StubEngine.Post(() => GPGManager.AuthenticationSucceeded(playerId));
		}

		public static void StubReset()
		{
			s_playerId = null;
			StubAccountId = null;
			StubAccountName = null;
			s_snapshots = null;
			StubEvents.Clear();
			StubQuestListsShown = 0;
			StubScores.Clear();
			StubUnlockedAchievements.Clear();
			StubShownUIs.Clear();
			GPGManager.Reset();
		}

		public static void authenticate()
		{
			StubEngine.Post(() =>
			{
				if (StubAccountId == null)
				{
					GPGManager.AuthenticationFailed("no account signed in");
				}
				else
				{
					s_playerId = StubAccountId;
					GPGManager.AuthenticationSucceeded(s_playerId);
				}
			});
		}

		public static void signOut()
		{
			s_playerId = null;
		}

		public static GPGPlayerInfo getLocalPlayerInfo()
		{
			return s_playerId == null ? null : new GPGPlayerInfo { playerId = s_playerId, name = StubAccountName ?? s_playerId };
		}

		/// Google Play keeps each player's best; these boards all rank higher scores first. friendsOnly has no friends to
		/// narrow to, and the time scopes answer the kept bests.
		public static void submitScore(string leaderboardId, long score)
		{
			if (!isSignedIn())
			{
				return;
			}
			List<GPGScore> scores;
			if (!StubScores.TryGetValue(leaderboardId, out scores))
			{
				StubScores[leaderboardId] = scores = new List<GPGScore>();
			}
			GPGScore mine = scores.Find(s => s.playerId == s_playerId);
			if (mine == null)
			{
				scores.Add(new GPGScore { playerId = s_playerId, displayName = getLocalPlayerInfo().name, value = score });
			}
			else if (score > mine.value)
			{
				mine.value = score;
			}
		}

		public static void loadScores(string leaderboardId, GPGLeaderboardTimeScope timeScope, bool friendsOnly, bool forceReload)
		{
			StubEngine.Post(() =>
			{
				if (!isSignedIn())
				{
					GPGManager.LoadScoresFailed(leaderboardId, "not signed in");
					return;
				}
				List<GPGScore> kept;
				var rows = new List<GPGScore>();
				if (StubScores.TryGetValue(leaderboardId, out kept))
				{
					kept.ForEach(s => rows.Add(new GPGScore { playerId = s.playerId, displayName = s.displayName, value = s.value }));
				}
				rows.Sort((a, b) => b.value.CompareTo(a.value));
				for (int i = 0; i < rows.Count; i++)
				{
					rows[i].rank = i > 0 && rows[i].value == rows[i - 1].value ? rows[i - 1].rank : i + 1;
				}
				GPGManager.LoadScoresSucceeded(rows);
			});
		}

		public static void showLeaderboard(string leaderboardId)
		{
			StubShownUIs.Add("leaderboard:" + leaderboardId);
		}

		public static void showLeaderboards()
		{
			StubShownUIs.Add("leaderboards");
		}

		public static void showAchievements()
		{
			StubShownUIs.Add("achievements");
		}

		public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
		{
			if (isSignedIn() && !StubUnlockedAchievements.Contains(achievementId))
			{
				StubUnlockedAchievements.Add(achievementId);
			}
		}

		public static bool isSignedIn()
		{
			return s_playerId != null;
		}

		public static void loadSnapshot(string name)
		{
			StubEngine.Post(() =>
			{
				GPGSnapshot snapshot;
				if (!isSignedIn())
				{
					GPGManager.LoadSnapshotFailed("not signed in");
				}
				else
				{
					// Play Games opens a snapshot by name, creating an empty one when the account has none yet.
					GPGManager.LoadSnapshotSucceeded(StubSnapshots.TryGetValue(name, out snapshot) ? snapshot : new GPGSnapshot
					{
						snapshotData = new byte[0],
						metadata = new GPGSnapshotMetadata { name = name, lastModifiedTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
					});
				}
			});
		}

		public static void saveSnapshot(string name, bool createIfMissing, byte[] data, string description, GPGSnapshotConflictPolicy conflictPolicy)
		{
			StubEngine.Post(() =>
			{
				if (!isSignedIn())
				{
					GPGManager.SaveSnapshotFailed("not signed in");
				}
				else if (!createIfMissing && !StubSnapshots.ContainsKey(name))
				{
					GPGManager.SaveSnapshotFailed("snapshot not found: " + name);
				}
				else
				{
					StubSnapshots[name] = new GPGSnapshot
					{
						snapshotData = (byte[])data.Clone(),
						metadata = new GPGSnapshotMetadata { name = name, lastModifiedTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
					};
					StubEngine.SaveStore("playgames", s_snapshots);
					GPGManager.SaveSnapshotSucceeded();
				}
			});
		}

		public static void incrementEvent(string eventId, int steps)
		{
			int total;
			StubEvents.TryGetValue(eventId, out total);
			StubEvents[eventId] = total + steps;
		}

		public static void showQuestList()
		{
			Debug.Log("PlayGameServices: quest list shown");
			StubQuestListsShown++;
		}
	}
}
