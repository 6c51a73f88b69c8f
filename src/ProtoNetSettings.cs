/*
 * Inspector-held configuration that ProtoNet reads: the server password, the submit, list and view
 * URLs, and the debug, submit-disable and five-minute-day switches.
 */
using UnityEngine;

public class ProtoNetSettings : MonoBehaviour 
{
	public string m_password = "YOUR_SCORE_SERVER_PASSWORD";
	public string m_highScoreURL;
	public string m_scoreListURL;
	public string m_viewLeaderboardsUrl = "http://games.example/protonet/sling/leaderboard.php";
	public bool m_debugMode = false;
	public bool m_disableScoreSubmit;
	public bool m_debug5MinDays;
}
