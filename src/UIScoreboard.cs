using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The score display of a run. In the normal game it shows the next friend's score to beat, and
/// passing it is recorded on the Scoreboard; in the daily challenge it shows the challenge
/// distance.
/// </summary>
public class UIScoreboard : UIScreen
{
	[SerializeField] private GameObject m_nextFriend;
	[SerializeField] private Text m_nextFriendName;
	[SerializeField] private Text m_nextFriendScore;
	[SerializeField] private Text m_challengeDistance;

	private Scoreboard m_scoreboard;
	private GameServices.LeaderboardBase.GameServicesLeaderboardRow m_nextRow;
	private bool m_hasNextFriend;
	private bool m_dailyMode;

	public void Init(Scoreboard scoreboard)
	{
		m_scoreboard = scoreboard;
		Hide();
	}

	public void InitSessionNormal()
	{
		m_dailyMode = false;
		m_scoreboard.InitSession();
		m_challengeDistance.gameObject.SetActive(false);
		NextFriend();
	}

	public void InitSessionDaily()
	{
		m_dailyMode = true;
		m_hasNextFriend = false;
		m_nextFriend.SetActive(false);
		Hide();
	}

	public void InitSessionLuckySling()
	{
		m_dailyMode = false;
		m_hasNextFriend = false;
		Hide();
	}

	public void StartDailyMode()
	{
		m_challengeDistance.gameObject.SetActive(true);
		Show();
	}

	/// <summary>
	/// The distance the server gives before the finish node is placed.
	/// </summary>
	public void SetApproximateChallengeDistance(int distance)
	{
		m_challengeDistance.text = "~" + distance;
	}

	public void SetExactChallengeDistance(float height)
	{
		m_challengeDistance.text = ((int)height).ToString();
	}

	void Update()
	{
		if (!m_dailyMode && m_hasNextFriend && Game.State.NormalMode && Game.State.IsPlaying && Game.State.Score.Distance > m_nextRow.Score)
		{
			m_scoreboard.OnPassedFriend(m_nextRow.PlayerId, m_nextRow.PlayerName);
			NextFriend();
		}
	}

	/// <summary>
	/// Friends come lowest score first; ones already passed this run are skipped.
	/// </summary>
	void NextFriend()
	{
		m_hasNextFriend = false;
		while (m_scoreboard.GetNextScore(ref m_nextRow))
		{
			if (m_nextRow.Score > Game.State.Score.Distance)
			{
				m_hasNextFriend = true;
				break;
			}
		}

		m_nextFriend.SetActive(m_hasNextFriend);
		if (m_hasNextFriend)
		{
			m_nextFriendName.text = m_nextRow.PlayerName;
			m_nextFriendScore.text = m_nextRow.Score.ToString();
		}
	}
}
