using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// The daily challenge board on the challenge screen: the world row, then the friends' best times
/// of today's challenge. Its panel gives way to the login incentive, the player's or a friend's
/// profile, or the world info.
/// </summary>
public class UILeaderboard : MonoBehaviour
{
	[SerializeField] private GameObject m_leaderboardPanel;
	[SerializeField] private RectTransform m_content;
	[SerializeField] private UILeaderboardEntry m_entryPrefab;
	[SerializeField] private UILoginIncentive m_loginIncentive;
	[SerializeField] private UIPlayerProfile m_playerProfile;
	[SerializeField] private UIFriendProfile m_friendProfile;
	[SerializeField] private UIGeneralInfo m_generalInfo;
	[SerializeField] private GameObject m_generalInfoButton;
	[SerializeField] private Sprite m_worldBeatenIcon;
	[SerializeField] private Sprite m_unknownIcon;
	[SerializeField] private Sprite m_crownIcon;

	/// <summary>
	/// Seconds between fetches of the world stats while this board shows.
	/// </summary>
	[SerializeField] private float m_worldScoreRefreshInterval = 60f;

	private GameServices.LeaderboardBase m_scores;
	private List<UILeaderboardEntry> m_entries = new List<UILeaderboardEntry>();
	private bool m_needsRebuild;
	private float m_worldScoreRefreshTicker;

	private static StringBuilder s_timeBuild = new StringBuilder(16);

	public UIPlayerProfile PlayerProfile { get { return m_playerProfile; } }
	public Sprite WorldBeatenIcon { get { return m_worldBeatenIcon; } }
	public Sprite UnknownIcon { get { return m_unknownIcon; } }
	public Sprite CrownIcon { get { return m_crownIcon; } }

	/// <summary>
	/// Time towards the next world stats fetch; play time away from this screen is added to it.
	/// </summary>
	public float WorldScoreRefreshTicker
	{
		get { return m_worldScoreRefreshTicker; }
		set { m_worldScoreRefreshTicker = value; }
	}

	/// <summary>
	/// A time in milliseconds as seconds and hundredths.
	/// </summary>
	public static string FormatTime(int time)
	{
		s_timeBuild.Clear();
		s_timeBuild.FormatTimer(new TimeSpan(time * 10000L), ExtensionsStringBuilder.TimerComponent.SPLITS, ExtensionsStringBuilder.TimerComponent.SECONDS);
		return s_timeBuild.ToString();
	}

	public void Init()
	{
		m_scores = Game.GameServicesPlayfab.CreateLeaderboard();
		m_scores.Init(GameServicesDefines.Leaderboards.DAILY_CHALLENGE, UserScope.FriendsOnly, TimeScope.Today);
		m_scores.OnRefreshResult += OnScoresLoaded;

		Game.DailyChallengeManager.OnWorldScoreUpdated += OnWorldScoreUpdated;
		Game.Backend.m_onFacebookLoginComplete += OnFacebookLogin;

		m_needsRebuild = true;
	}

	/// <summary>
	/// Run each frame while the challenge screen shows.
	/// </summary>
	public void UpdateLeaderboard()
	{
		m_worldScoreRefreshTicker += Time.deltaTime;
		if (m_worldScoreRefreshTicker > m_worldScoreRefreshInterval)
		{
			m_worldScoreRefreshTicker = 0f;
			Game.Backend.FetchChallengeStats();
		}

		if (m_needsRebuild && m_leaderboardPanel.activeInHierarchy)
		{
			m_needsRebuild = false;
			BuildRows();
		}
	}

	public void ResetLeaderboardScroller()
	{
		m_content.anchoredPosition = Vector2.zero;
	}

	/// <summary>
	/// Shows the board, or first the login incentive when allowed and the player is not on
	/// Facebook and has not seen it. A profile awarding a star stays up.
	/// </summary>
	public void SetUpScreen(bool allowLoginIncentive)
	{
		bool showIncentive = allowLoginIncentive
							 && !Game.Backend.IsLoggedInAndOnFacebook()
							 && !Game.Save.FirstTimeEvents.IsTutorialEventRegistered(HintDefines.FACEBOOK_INCENTIVE);

		m_friendProfile.gameObject.SetActive(false);
		m_generalInfo.Hide();
		if (!Game.DailyChallengeManager.NeedToAwardStar)
		{
			m_playerProfile.gameObject.SetActive(false);
		}

		m_loginIncentive.gameObject.SetActive(showIncentive);
		m_leaderboardPanel.SetActive(!showIncentive && !m_playerProfile.gameObject.activeSelf);

		if (!showIncentive)
		{
			m_scores.RefreshScores();
			m_needsRebuild = true;
		}
	}

	public void ToPlayerProfile()
	{
		m_leaderboardPanel.SetActive(false);
		m_playerProfile.Show();
	}

	public void ShowFriendProfile(string playfabId, int score, UIFriendProfile.ModeType mode)
	{
		m_leaderboardPanel.SetActive(false);
		m_friendProfile.Show(playfabId, score, mode);
	}

	public void ToWorldInfo()
	{
		m_leaderboardPanel.SetActive(false);
		m_generalInfo.SetFirstTime(false);
		m_generalInfo.UpdateStats();
		m_generalInfo.Show();
	}

	public void PulseGeneralInfo()
	{
		LeanTween.scale(m_generalInfoButton, new Vector3(1.2f, 1.2f, 1f), 0.3f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong(2);
	}

	public void OnPressFacebookConnect()
	{
		Game.Backend.LoginWithFacebook();
		SetUpScreen(false);
	}

	void OnFacebookLogin(BackendManager.FacebookLoginResult result)
	{
		if (result == BackendManager.FacebookLoginResult.SUCCESS)
		{
			m_scores.RefreshScores();
		}
	}

	void OnScoresLoaded(GameServices.LeaderboardBase.LoadResult result)
	{
		if (result == GameServices.LeaderboardBase.LoadResult.LOADED || result == GameServices.LeaderboardBase.LoadResult.LOADED_CACHED)
		{
			Game.DailyChallengeManager.UpdateBestScoreFromLeaderboard(m_scores);
		}
		m_needsRebuild = true;
	}

	void OnWorldScoreUpdated()
	{
		Game.DailyChallengeManager.UpdateWorldScore();
		m_generalInfo.UpdateStats();
		m_needsRebuild = true;
	}

	/// <summary>
	/// The world row first, then the friends' rows; the player gets a row of their own best when
	/// missing from the board. Scores are packed as the board keeps them.
	/// </summary>
	void BuildRows()
	{
		for (int i = 0; i < m_entries.Count; i++)
		{
			Destroy(m_entries[i].gameObject);
		}
		m_entries.Clear();

		int worldScore = Game.DailyChallengeManager.GetCurrentWorldScore();
		long worldRowScore = worldScore > 0 ? CharacterDefines.EncodeScore(worldScore, 0, HatDefines.HatId.NONE) : GameServicesDefines.SCORE_UNSET;
		AddEntry(new GameServices.LeaderboardBase.GameServicesLeaderboardRow(0, null, StringTable.Localise(TermDefines.WORLD_AVERAGE), worldRowScore, null), false, true);

		bool playerListed = false;
		if (m_scores.Loadstate == GameServices.LeaderboardBase.LoadResult.LOADED || m_scores.Loadstate == GameServices.LeaderboardBase.LoadResult.LOADED_CACHED)
		{
			for (int i = 0; i < m_scores.GetNumRows(); i++)
			{
				GameServices.LeaderboardBase.GameServicesLeaderboardRow row = m_scores.GetRow(i);
				bool isPlayer = row.PlayerId == Game.Backend.UserId;
				playerListed |= isPlayer;
				AddEntry(row, isPlayer, false);
			}
		}

		if (!playerListed)
		{
			AddEntry(new GameServices.LeaderboardBase.GameServicesLeaderboardRow(0, Game.Backend.UserId, Game.Backend.PlayerDisplayName, Game.DailyChallengeManager.GetBestScore(), Game.Backend.GetFriendPic(null)), true, false);
		}
	}

	void AddEntry(GameServices.LeaderboardBase.GameServicesLeaderboardRow row, bool isPlayer, bool isWorld)
	{
		UILeaderboardEntry entry = Instantiate<UILeaderboardEntry>(m_entryPrefab);
		entry.transform.SetParent(m_content, false);
		entry.SetInfo(this, row, isPlayer, isWorld);
		m_entries.Add(entry);
	}
}
