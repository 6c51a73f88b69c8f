using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// The game's layer over one leaderboard and achievement service. Leaderboards ask for their scores
/// through the service, which loads one board at a time, outside play.
/// </summary>
public abstract class GameServices
{
	public enum GameServicesProvider
	{
		GOOGLE_PLAY,
		PLAYFAB,
		PROTONET
	}

	public enum GameServicesPreference
	{
		DISABLED,
		ENABLED
	}

	/// <summary>
	/// A list of scores as the service last loaded it.
	/// </summary>
	public abstract class LeaderboardBase
	{
		public enum LoadResult
		{
			NONE,
			LOADING,
			FAILED,
			LOADED,
			LOADED_CACHED
		}

		public struct GameServicesLeaderboardRow
		{
			private int m_rank;
			private string m_playerId;
			private string m_playerName;
			private long m_score;
			private Texture2D m_avatar;

			public GameServicesLeaderboardRow(int rank, string playerId, string playerName, long score, Texture2D avatar)
			{
				m_rank = rank;
				m_playerId = playerId;
				m_playerName = playerName;
				m_score = score;
				m_avatar = avatar;
			}

			public int Rank { get { return m_rank; } }
			public string PlayerId { get { return m_playerId; } }
			public string PlayerName { get { return m_playerName; } }
			public long Score { get { return m_score; } }
			public Texture2D Avatar { get { return m_avatar; } }
		}

		public event Action<LoadResult> OnRefreshResult;

		private GameServicesDefines.Leaderboards m_leaderboardId;
		private UserScope m_userScope;
		private TimeScope m_timeScope;
		private LoadResult m_loadState = LoadResult.NONE;

		public void Init(GameServicesDefines.Leaderboards leaderboardId, UserScope userScope, TimeScope timeScope)
		{
			m_leaderboardId = leaderboardId;
			m_userScope = userScope;
			m_timeScope = timeScope;
		}

		public GameServicesDefines.Leaderboards LeaderboardId { get { return m_leaderboardId; } }
		public UserScope UserScope { get { return m_userScope; } }
		public TimeScope TimeScope { get { return m_timeScope; } }
		public LoadResult Loadstate { get { return m_loadState; } }

		public abstract string PlatformLeaderboardId { get; }

		public abstract void RefreshScores();
		public abstract int GetNumRows();
		public abstract GameServicesLeaderboardRow GetRow(int index);

		/// <summary>
		/// The local player's row index, or -1 when the player is not on the board.
		/// </summary>
		public abstract int GetPlayerIndex();

		/// <summary>
		/// A player missing from the board gives an empty row (null PlayerId).
		/// </summary>
		public GameServicesLeaderboardRow GetRowByPlayerId(string playerId)
		{
			for (int i = 0; i < GetNumRows(); i++)
			{
				GameServicesLeaderboardRow row = GetRow(i);
				if (row.PlayerId == playerId)
				{
					return row;
				}
			}
			return default(GameServicesLeaderboardRow);
		}

		/// <summary>
		/// Listeners hear of the new state unless silent.
		/// </summary>
		public void SetLoadState(LoadResult state, bool silent)
		{
			m_loadState = state;

			if (!silent && OnRefreshResult != null)
			{
				OnRefreshResult(state);
			}
		}
	}

	/// <summary>
	/// A leaderboard loaded through its service; the subclass holds the rows.
	/// </summary>
	public abstract class LeaderboardInternal : LeaderboardBase
	{
		protected GameServices m_parentService;

		public LeaderboardInternal(GameServices parent)
		{
			m_parentService = parent;
		}

		public override string PlatformLeaderboardId
		{
			get { return GameServicesDefines.GetPlatformLeaderboardId(LeaderboardId, m_parentService.Provider); }
		}

		public override void RefreshScores()
		{
			m_parentService.LoadScores(this);
		}

		public override int GetNumRows()
		{
			return GetNumRowsInternal();
		}

		public override GameServicesLeaderboardRow GetRow(int index)
		{
			return GetRowInternal(index);
		}

		public override int GetPlayerIndex()
		{
			return GetPlayerIndexInternal();
		}

		protected abstract GameServicesLeaderboardRow GetRowInternal(int index);
		protected abstract int GetNumRowsInternal();
		protected abstract int GetPlayerIndexInternal();

		protected void BaseSetLoaded(bool cached)
		{
			SetLoadState(cached ? LoadResult.LOADED_CACHED : LoadResult.LOADED, false);
		}
	}

	/// <summary>
	/// Rows of the last scores the service loaded for this board.
	/// </summary>
	protected class RowsLeaderboard : LeaderboardInternal
	{
		private List<GameServicesLeaderboardRow> m_rows = new List<GameServicesLeaderboardRow>();

		public RowsLeaderboard(GameServices parent) : base(parent) { }

		public void SetRows(List<GameServicesLeaderboardRow> rows)
		{
			m_rows = rows;
			BaseSetLoaded(false);
		}

		protected override GameServicesLeaderboardRow GetRowInternal(int index)
		{
			return m_rows[index];
		}

		protected override int GetNumRowsInternal()
		{
			return m_rows.Count;
		}

		protected override int GetPlayerIndexInternal()
		{
			for (int i = 0; i < m_rows.Count; i++)
			{
				if (m_rows[i].PlayerId == m_parentService.PlayerId)
				{
					return i;
				}
			}
			return -1;
		}
	}

	private struct RecentScore
	{
		public long m_score;
		public long m_timestamp;
	}

	protected GameServicesProvider m_provider;

	public event Action<GameServices> OnLoginChanged;
	public event Action<string> OnLoginError;

	private List<LeaderboardBase> m_leaderboards = new List<LeaderboardBase>();
	private LeaderboardBase m_requestingLeaderboard;
	private Dictionary<GameServicesDefines.Leaderboards, RecentScore> m_recentScores = new Dictionary<GameServicesDefines.Leaderboards, RecentScore>();
	protected bool m_busy;

	public GameServices()
	{
	}

	public GameServicesProvider Provider { get { return m_provider; } }

	/// <summary>
	/// Saved; turning the service on logs in, turning it off logs out.
	/// </summary>
	public GameServicesPreference EnabledPreference
	{
		get
		{
			return Game.Save.GetIntValue(GameSave.KeyInt.OPTION_ENABLED_GAME_SERVICES) > 0 ? GameServicesPreference.ENABLED : GameServicesPreference.DISABLED;
		}
		set
		{
			Game.Save.SetIntValue(GameSave.KeyInt.OPTION_ENABLED_GAME_SERVICES, value == GameServicesPreference.ENABLED ? 1 : 0);

			if (value == GameServicesPreference.ENABLED)
			{
				if (!IsLoggedIn())
				{
					LogIn();
				}
			}
			else if (IsLoggedIn())
			{
				LogOut();
			}
		}
	}

	public virtual void Init()
	{
	}

	public abstract void LogIn();
	public abstract void LogOut();
	public abstract bool IsLoggedIn();

	/// <summary>
	/// True while a log in or out is under way.
	/// </summary>
	public bool IsBusy()
	{
		return m_busy;
	}

	public abstract string Username { get; }
	public abstract string PlayerDisplayName { get; }
	public abstract string PlayerId { get; }

	public virtual Texture2D GetCurrentPlayerAvatar()
	{
		return null;
	}

	protected void NotifyLoginChanged()
	{
		m_busy = false;

		if (OnLoginChanged != null)
		{
			OnLoginChanged(this);
		}
	}

	protected void NotifyLoginError(string error)
	{
		m_busy = false;

		if (OnLoginError != null)
		{
			OnLoginError(error);
		}
	}

	/// <summary>
	/// Starts the next leaderboard load, one at a time and never during play. A service that is
	/// not logged in fails the board at once.
	/// </summary>
	public virtual void UpdateService(bool inGame)
	{
		if (inGame || m_requestingLeaderboard != null)
		{
			return;
		}

		for (int i = 0; i < m_leaderboards.Count; i++)
		{
			LeaderboardBase leaderboard = m_leaderboards[i];
			if (leaderboard.Loadstate == LeaderboardBase.LoadResult.LOADING)
			{
				if (IsLoggedIn())
				{
					m_requestingLeaderboard = leaderboard;
					PlatformLoadScores(leaderboard);
				}
				else
				{
					leaderboard.SetLoadState(LeaderboardBase.LoadResult.FAILED, false);
				}
				return;
			}
		}
	}

	public abstract LeaderboardBase CreateLeaderboard();

	protected LeaderboardBase AllocateLeaderboard(LeaderboardBase leaderboard)
	{
		m_leaderboards.Add(leaderboard);
		return leaderboard;
	}

	internal void LoadScores(LeaderboardBase leaderboard)
	{
		if (leaderboard != m_requestingLeaderboard)
		{
			leaderboard.SetLoadState(LeaderboardBase.LoadResult.LOADING, true);
		}
	}

	protected LeaderboardBase GetRequestingLeaderboard()
	{
		return m_requestingLeaderboard;
	}

	protected void LoadScoresComplete()
	{
		m_requestingLeaderboard = null;
	}

	/// <summary>
	/// The requesting board's load failed: the request ends and the board says so.
	/// </summary>
	protected void LoadScoresFailed()
	{
		LeaderboardBase leaderboard = GetRequestingLeaderboard();
		LoadScoresComplete();
		if (leaderboard != null)
		{
			leaderboard.SetLoadState(LeaderboardBase.LoadResult.FAILED, false);
		}
	}

	protected abstract void PlatformLoadScores(LeaderboardBase leaderboard);

	protected abstract bool SubmitScoreInternal(long score, string boardId, ulong playerData = 0);

	/// <summary>
	/// A score no better than the last one sent to the board (by the board's comparison) is not
	/// sent again. platformId names the board on the platform when it is not the usual one.
	/// </summary>
	public void SubmitScore(long score, GameServicesDefines.Leaderboards leaderboard, string platformId = null, ulong playerData = 0)
	{
		RecentScore recent;
		if (m_recentScores.TryGetValue(leaderboard, out recent))
		{
			bool better = GameServicesDefines.GetLeaderboardComparison(leaderboard) == ComparisonType.GREATER ? score > recent.m_score : score < recent.m_score;
			if (!better)
			{
				return;
			}
		}

		if (platformId == null)
		{
			platformId = GameServicesDefines.GetPlatformLeaderboardId(leaderboard, m_provider);
		}

		if (SubmitScoreInternal(score, platformId, playerData))
		{
			recent.m_score = score;
			recent.m_timestamp = DateTime.UtcNow.Ticks;
			m_recentScores[leaderboard] = recent;
		}
	}

	/// <summary>
	/// Submits the score and gives the time (UTC ticks) of the score now kept as the board's
	/// latest.
	/// </summary>
	public void SubmitRecentScore(GameServicesDefines.Leaderboards leaderboard, int score, out long timestamp)
	{
		SubmitScore(score, leaderboard);

		RecentScore recent;
		m_recentScores.TryGetValue(leaderboard, out recent);
		timestamp = recent.m_timestamp;
	}

	public void ClearRecentScores()
	{
		m_recentScores.Clear();
	}

	public virtual void ShowNativeLeaderboardUI(string boardId = null)
	{
	}

	public virtual void ShowNativeAchievementUI()
	{
	}

	protected virtual void ReportAchievement(string achievementId)
	{
	}

	public static void ReportAchievementCombined(string achievementId)
	{
		Game.GameServicesNative.ReportAchievement(achievementId);
		Game.GameServicesPlayfab.ReportAchievement(achievementId);
	}

	public static void SubmitScoreCombined(int score, GameServicesDefines.Leaderboards leaderboard)
	{
		Game.GameServicesNative.SubmitScore(score, leaderboard);
		Game.GameServicesPlayfab.SubmitScore(score, leaderboard);
	}
}
