/*
 * Connects the shared service layer to Google Play Games through the Prime31 plugin. Init hooks
 * the plugin's sign-in and score events, and their handlers finish the log in or leaderboard load
 * that the base class started. A load begins when UpdateService hands the requesting board to
 * PlatformLoadScores and ends in OnLoadScoresSucceeded or OnLoadScoresFailed. Both clear the
 * request so the next board can load. The player's id and name are cached here on sign-in and
 * cleared on sign-out.
 */
using System.Collections.Generic;
using Prime31;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Google Play Games: sign-in, leaderboards and achievements. Sign-in follows the saved preference.
/// </summary>
public class GameServicesGPGS : GameServices
{
	private string m_playerId;
	private string m_playerName;

	public GameServicesGPGS() : base()
	{
		m_provider = GameServicesProvider.GOOGLE_PLAY;
	}

	public override void Init()
	{
		base.Init();

		GPGManager.authenticationSucceededEvent += OnAuthenticationSucceeded;
		GPGManager.authenticationFailedEvent += OnAuthenticationFailed;
		GPGManager.loadScoresSucceededEvent += OnLoadScoresSucceeded;
		GPGManager.loadScoresFailedEvent += OnLoadScoresFailed;

		if (EnabledPreference == GameServicesPreference.ENABLED)
		{
			LogIn();
		}
	}

	public override void LogIn()
	{
		// NotifyLoginChanged or NotifyLoginError from the authentication handlers clears this
		// again, so IsBusy covers the whole sign-in.
		m_busy = true;
		PlayGameServices.authenticate();
	}

	public override void LogOut()
	{
		PlayGameServices.signOut();
		m_playerId = null;
		m_playerName = null;
		// Notifies at once, with the cached id and name already cleared, instead of waiting for a
		// plugin event.
		NotifyLoginChanged();
	}

	public override bool IsLoggedIn()
	{
		return PlayGameServices.isSignedIn();
	}

	public override string Username { get { return m_playerName; } }
	public override string PlayerDisplayName { get { return m_playerName; } }
	public override string PlayerId { get { return m_playerId; } }

	void OnAuthenticationSucceeded(string playerId)
	{
		GPGPlayerInfo info = PlayGameServices.getLocalPlayerInfo();
		m_playerId = info.playerId;
		m_playerName = info.name;
		NotifyLoginChanged();
	}

	void OnAuthenticationFailed(string error)
	{
		NotifyLoginError(error);
	}

	public override LeaderboardBase CreateLeaderboard()
	{
		return AllocateLeaderboard(new RowsLeaderboard(this));
	}

	protected override void PlatformLoadScores(LeaderboardBase leaderboard)
	{
		GPGLeaderboardTimeScope timeScope = GPGLeaderboardTimeScope.AllTime;
		// Any other time scope stays AllTime, and the last-but-one argument asks for the player's
		// friends only when the board's UserScope is FriendsOnly.
		if (leaderboard.TimeScope == TimeScope.Today)
		{
			timeScope = GPGLeaderboardTimeScope.Today;
		}
		else if (leaderboard.TimeScope == TimeScope.Week)
		{
			timeScope = GPGLeaderboardTimeScope.Week;
		}

		PlayGameServices.loadScores(leaderboard.PlatformLeaderboardId, timeScope, leaderboard.UserScope == UserScope.FriendsOnly, false);
	}

	void OnLoadScoresSucceeded(List<GPGScore> scores)
	{
		RowsLeaderboard leaderboard = GetRequestingLeaderboard() as RowsLeaderboard;
		// The request is cleared before SetRows raises OnRefreshResult. A listener that refreshes
		// this same board is then marked LOADING instead of being skipped by LoadScores, and
		// UpdateService can start the next board.
		LoadScoresComplete();
		if (leaderboard != null)
		{
			// Play Games rows carry no avatar, and each rank is cast from the plugin's value to
			// int.
			leaderboard.SetRows(scores.ConvertAll(score => new LeaderboardBase.GameServicesLeaderboardRow((int)score.rank, score.playerId, score.displayName, score.value, null)));
		}
	}

	void OnLoadScoresFailed(string leaderboardId, string error)
	{
		// The leaderboard id is not checked; the failure goes to whichever board is requesting.
		LoadScoresFailed();
	}

	/// <summary>
	/// Boards without a Play Games id (the daily ones) are not sent.
	/// </summary>
	protected override bool SubmitScoreInternal(long score, string boardId, ulong playerData = 0)
	{
		// Returning false keeps SubmitScore from recording the score as recent, so the same score
		// is tried again on a later submission.
		if (string.IsNullOrEmpty(boardId) || !IsLoggedIn())
		{
			return false;
		}

		PlayGameServices.submitScore(boardId, score);
		return true;
	}

	public override void ShowNativeLeaderboardUI(string boardId = null)
	{
		if (string.IsNullOrEmpty(boardId))
		{
			PlayGameServices.showLeaderboards();
		}
		else
		{
			PlayGameServices.showLeaderboard(boardId);
		}
	}

	public override void ShowNativeAchievementUI()
	{
		PlayGameServices.showAchievements();
	}

	protected override void ReportAchievement(string achievementId)
	{
		if (IsLoggedIn())
		{
			PlayGameServices.unlockAchievement(achievementId, true);
		}
	}
}
