/*
 * Routes the shared service layer to PlayFab. Login and logout are handed to the game's backend,
 * and the backend's successful-login event raises OnLoginChanged. Each leaderboard loads as the
 * friend leaderboard of the statistic named by the board's platform id. Rows come back through the
 * same request cycle the base class runs: PlatformLoadScores starts it, and OnLoadScores or
 * OnLoadScoresError ends it.
 */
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
		// m_busy is not set here, so IsBusy stays false during this login.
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
		return AllocateLeaderboard(new RowsLeaderboard(this));
	}

	protected override void PlatformLoadScores(LeaderboardBase leaderboard)
	{
		// The board's UserScope and TimeScope are not sent. Every board loads friends, Facebook
		// friends included, up to 100 entries from the first position.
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
		RowsLeaderboard leaderboard = GetRequestingLeaderboard() as RowsLeaderboard;
		LoadScoresComplete();
		if (leaderboard != null)
		{
			// Positions are zero-based, so position 0 becomes rank 1. Each avatar is the backend's
			// picture for that player id.
			leaderboard.SetRows(result.Leaderboard.ConvertAll(entry => new LeaderboardBase.GameServicesLeaderboardRow(entry.Position + 1, entry.PlayFabId, entry.DisplayName, entry.StatValue, Game.Backend.GetFriendPic(entry.PlayFabId))));
		}
	}

	void OnLoadScoresError(PlayFabError error)
	{
		LoadScoresFailed();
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
		// True means only that the request was sent. SubmitScore then records the score as recent,
		// and an error that comes back later is only logged.
		return true;
	}
}
