/*
 * Tracks the player's best distance and a friends-only, all-time leaderboard. Init loads the best
 * from the save, resubmits it, subscribes to service and login changes, and starts a refresh.
 * OnScored sends every score to GameServicesNative, but only a new best goes to
 * GameServicesPlayfab and the save. Refreshes are throttled by m_refreshInterval, and a good load
 * stamps the time and raises OnScoresUpdated. After InitSession, GetNextScore hands out
 * leaderboard rows from last to first, skipping the player's own.
 */
using UnityEngine;

public class Scoreboard : MonoBehaviour
{
	const string BOARD_ID_PROGRESS = "progress";



    GameServices.LeaderboardBase m_scores;

    [SerializeField]
    private float m_refreshInterval;

	int m_myBestPrev;
	int m_myBest;
    

	int m_lastScoreSupplied;

	public System.Action OnScoresUpdated;

    string m_topBeatenFriendId;
    string m_topBeatenFriendDisplayName;


    [System.NonSerialized]
    private float m_lastRefreshTime = -1;


    public void OnPrimaryGameServicesChange()
    {
        m_scores = null;
        CreateLeaderboard();
    }

	public void Init()
	{
        m_myBestPrev = m_myBest = Game.Save.GetIntValue(GameSave.KeyInt.BEST_SCORE);

        Game.Instance.OnPrimaryGameServicesChange += OnPrimaryGameServicesChange;
        CreateLeaderboard();

		if (m_myBest > 0)
		{
			long timestamp;
            Game.GameServices.SubmitRecentScore(GameServicesDefines.Leaderboards.DISTANCE, m_myBest, out timestamp);
		}

		Game.GameServices.OnLoginChanged += GameServices_OnLoginChanged;

		// This first refresh skips the interval check in RefreshScores.
		m_scores.RefreshScores();
	}

    private void CreateLeaderboard()
    {
        m_scores = Game.GameServices.CreateLeaderboard();   
        m_scores.Init(GameServicesDefines.Leaderboards.DISTANCE,
                                  UnityEngine.SocialPlatforms.UserScope.FriendsOnly,
                                  UnityEngine.SocialPlatforms.TimeScope.AllTime);
        m_scores.OnRefreshResult += OnLoadStateChanged; 
    }

	void GameServices_OnLoginChanged(GameServices service)
	{
		if (gameObject.activeInHierarchy)
		{
			RefreshScores();
		}
	}

    public void RefreshScores()
    {
        // -1 marks that no load has succeeded yet; otherwise, with an interval of 30 and a last
        // load at 100, a refresh happens only once Time.time passes 130.
        if (m_lastRefreshTime == -1 || Time.time > (m_lastRefreshTime + m_refreshInterval))
        {
            m_scores.RefreshScores();
        }
    }

	void OnLoadStateChanged(GameServices.LeaderboardBase.LoadResult newState)
    {
        // && binds tighter than ||, so this accepts LOADED, or LOADED_CACHED with at least one
        // row; an empty cached result neither stamps the time nor notifies.
        if((m_scores.Loadstate == GameServices.LeaderboardBase.LoadResult.LOADED) ||
            m_scores.Loadstate == GameServices.LeaderboardBase.LoadResult.LOADED_CACHED && m_scores.GetNumRows() > 0) 
        {
            m_lastRefreshTime = Time.time;

            if(OnScoresUpdated != null)
            {
                OnScoresUpdated();
            }
             
        }
    }

	public bool IsNewBest()
	{
		return m_myBest > m_myBestPrev;
	}

	public int GetNewBestBonus()
	{
		return m_myBest - m_myBestPrev;
	}

	public int GetMyBest()
	{
		return m_myBest;
	}

	public int GetMyBestPrevious()
	{
		return m_myBestPrev;
	}

	internal void OnScored(int distance)
	{
        GameServices gameServices = Game.GameServicesNative;
        if(gameServices.NotNull())
        {
            gameServices.SubmitScore(distance, GameServicesDefines.Leaderboards.DISTANCE, null);
        }
		
		// The previous best is set to the current best before comparing, so IsNewBest and
		// GetNewBestBonus describe only this score: a best of 120 and a score of 150 give a bonus
		// of 30, and a following 100 gives 0.
		m_myBestPrev = m_myBest;
		if (distance > m_myBest)
		{
            gameServices = Game.GameServicesPlayfab;
            if(gameServices.NotNull())
            {
                gameServices.SubmitScore(distance, GameServicesDefines.Leaderboards.DISTANCE, null);
            }
            
			Game.Save.SetIntValue(GameSave.KeyInt.BEST_SCORE, distance);
			m_myBest = distance;
		}
	}

    internal void OnPassedFriend(string friendId, string display)
    {
        Game.Offers.OnBeatFriend();
        m_topBeatenFriendId = friendId;
        m_topBeatenFriendDisplayName = display;
    }

	internal void InitSession()
	{
        m_topBeatenFriendId = null;
        m_topBeatenFriendDisplayName = null;
		m_lastScoreSupplied = -1;
	}
    
    public bool GetNextScore(ref GameServices.LeaderboardBase.GameServicesLeaderboardRow row)
    {
        // InitSession sets the counter to -1, and rows are read from the end: with 5 rows, calls
        // return indices 4, 3, 2, 1, 0, then false, leaving row unchanged. The player's own row is
        // skipped by recursing, which still uses up a step.
        if (m_scores != null && m_lastScoreSupplied + 1 < m_scores.GetNumRows())
        {
            m_lastScoreSupplied++;
            row = m_scores.GetRow(m_scores.GetNumRows() - m_lastScoreSupplied - 1);

            if (row.PlayerId == Game.GameServices.PlayerId)
                return GetNextScore(ref row);
            
            return true;
        }
        return false;
    }

    public string TopFriendBeatenId
    {
        get { return m_topBeatenFriendId; }
    }

    public string TopFriendBeatenDisplay
    {
        get { return m_topBeatenFriendDisplayName; }
    }

    internal void ServerUpdateBestScore(int score)
    {
        // Both values take the server score, so no new-best bonus follows from it.
        m_myBest = m_myBestPrev = score;
        Game.Save.SetIntValue(GameSave.KeyInt.BEST_SCORE, score);
    }
}
