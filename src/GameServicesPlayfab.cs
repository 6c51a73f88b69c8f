using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// Leaderboards on the game's PlayFab backend: scores are player statistics, boards list the
/// player's friends. Logging in is the backend's own login.
/// </summary>
public class GameServicesPlayfab : GameServices
{
	/// <summary>
	/// Rows of the last friend leaderboard PlayFab sent for this board.
	/// </summary>
	private class PlayfabLeaderboard : LeaderboardInternal
	{
		private List<GameServicesLeaderboardRow> m_rows = new List<GameServicesLeaderboardRow>();

		public PlayfabLeaderboard(GameServices parent) : base(parent) { }

		public void SetRows(List<PlayerLeaderboardEntry> entries)
		{
			m_rows.Clear();
			for (int i = 0; i < entries.Count; i++)
			{
				PlayerLeaderboardEntry entry = entries[i];
				m_rows.Add(new GameServicesLeaderboardRow(entry.Position + 1, entry.PlayFabId, entry.DisplayName, entry.StatValue, Game.Backend.GetFriendPic(entry.PlayFabId)));
			}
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

	private const int MAX_ROWS = 100;

	public GameServicesPlayfab() : base()
	{
		m_provider = GameServicesProvider.PLAYFAB;
	}

	public override void Init()
	{
		base.Init();

		Game.Backend.OnLoggedInSuccessfully += NotifyLoginChanged;
	}

	public override void LogIn()
	{
		Game.Backend.ConnectToPlayfab();
	}

	public override void LogOut()
	{
		Game.Backend.LogoutFromFacebook();
	}

	public override bool IsLoggedIn()
	{
		return Game.Backend.IsConnected();
	}

	public override string Username { get { return Game.Backend.PlayerDisplayName; } }
	public override string PlayerDisplayName { get { return Game.Backend.PlayerDisplayName; } }
	public override string PlayerId { get { return Game.Backend.UserId; } }

	public override Texture2D GetCurrentPlayerAvatar()
	{
		return Game.Backend.GetFriendPic(Game.Backend.UserId);
	}

	public override LeaderboardBase CreateLeaderboard()
	{
		return AllocateLeaderboard(new PlayfabLeaderboard(this));
	}

	protected override void PlatformLoadScores(LeaderboardBase leaderboard)
	{
		GetFriendLeaderboardRequest request = new GetFriendLeaderboardRequest
		{
			StatisticName = leaderboard.PlatformLeaderboardId,
			StartPosition = 0,
			MaxResultsCount = MAX_ROWS,
			IncludeFacebookFriends = true
		};

		PlayFabClientAPI.GetFriendLeaderboard(request, OnLoadScores, OnLoadScoresError);
	}

	void OnLoadScores(GetLeaderboardResult result)
	{
		PlayfabLeaderboard leaderboard = GetRequestingLeaderboard() as PlayfabLeaderboard;
		LoadScoresComplete();
		if (leaderboard != null)
		{
			leaderboard.SetRows(result.Leaderboard);
		}
	}

	void OnLoadScoresError(PlayFabError error)
	{
		LeaderboardBase leaderboard = GetRequestingLeaderboard();
		LoadScoresComplete();
		if (leaderboard != null)
		{
			leaderboard.SetLoadState(LeaderboardBase.LoadResult.FAILED, false);
		}
	}

	/// <summary>
	/// Statistics hold ints, so the score is cut to int; playerData has no place on PlayFab.
	/// </summary>
	protected override bool SubmitScoreInternal(long score, string boardId, ulong playerData = 0)
	{
		if (string.IsNullOrEmpty(boardId) || !IsLoggedIn())
		{
			return false;
		}

		UpdatePlayerStatisticsRequest request = new UpdatePlayerStatisticsRequest
		{
			Statistics = new List<StatisticUpdate> { new StatisticUpdate { StatisticName = boardId, Value = (int)score } }
		};

		PlayFabClientAPI.UpdatePlayerStatistics(request, (result) => { }, (error) => Debug.LogError("GameServicesPlayfab: score not submitted to " + boardId));
		return true;
	}
}
