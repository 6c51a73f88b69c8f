// Stand-in for Prime31's Play Game Services plug-in (PlayGameServices, GPGManager, GPGSnapshot): not signed in unless a
// test signs in; snapshots are kept in memory; events are counted.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public enum GPGSnapshotConflictPolicy { LAST_KNOWN_GOOD }

	public class GPGSnapshotMetadata
	{
		public string name;
		public string description;
		public double lastModifiedTimestamp;
	}

	public class GPGSnapshot
	{
		public GPGSnapshotMetadata metadata;
		public byte[] snapshotData;
	}

	public static class GPGManager
	{
		public static event Action<string> authenticationSucceededEvent;
		public static event Action<GPGSnapshot> loadSnapshotSucceededEvent;
		public static event Action<string> loadSnapshotFailedEvent;
		public static event Action saveSnapshotSucceededEvent;
		public static event Action<string> saveSnapshotFailedEvent;

		internal static void AuthenticationSucceeded(string playerId) { if (authenticationSucceededEvent != null) authenticationSucceededEvent(playerId); }
		internal static void LoadSnapshotSucceeded(GPGSnapshot snapshot) { if (loadSnapshotSucceededEvent != null) loadSnapshotSucceededEvent(snapshot); }
		internal static void LoadSnapshotFailed(string error) { if (loadSnapshotFailedEvent != null) loadSnapshotFailedEvent(error); }
		internal static void SaveSnapshotSucceeded() { if (saveSnapshotSucceededEvent != null) saveSnapshotSucceededEvent(); }
		internal static void SaveSnapshotFailed(string error) { if (saveSnapshotFailedEvent != null) saveSnapshotFailedEvent(error); }

		internal static void Reset()
		{
			authenticationSucceededEvent = null;
			loadSnapshotSucceededEvent = null;
			loadSnapshotFailedEvent = null;
			saveSnapshotSucceededEvent = null;
			saveSnapshotFailedEvent = null;
		}
	}

	public static class PlayGameServices
	{
		static string s_playerId;

		/// The player's snapshots by name, and the events' totals by id, for tests to read or set.
		public static readonly Dictionary<string, GPGSnapshot> StubSnapshots = new Dictionary<string, GPGSnapshot>();
		public static readonly Dictionary<string, int> StubEvents = new Dictionary<string, int>();
		public static int StubQuestListsShown;

		/// Tests: the player signs in; authentication succeeds on a later frame.
		public static void StubSignIn(string playerId)
		{
			s_playerId = playerId;
			StubEngine.Post(() => GPGManager.AuthenticationSucceeded(playerId));
		}

		public static void StubReset()
		{
			s_playerId = null;
			StubSnapshots.Clear();
			StubEvents.Clear();
			StubQuestListsShown = 0;
			GPGManager.Reset();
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
				else if (StubSnapshots.TryGetValue(name, out snapshot))
				{
					GPGManager.LoadSnapshotSucceeded(snapshot);
				}
				else
				{
					GPGManager.LoadSnapshotFailed("snapshot not found: " + name);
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
						metadata = new GPGSnapshotMetadata { name = name, description = description, lastModifiedTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
					};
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
