using UnityEngine;

/// <summary>
/// Lays out the daily challenge level: the same for every player on a day, as it comes from the
/// day's seed. The start node sits at LevelDefines.CHALLENGE_START_POS with the challenge start
/// node above it; the chunks get harder from the challenge's pointsStart by pointsChunk each, and
/// the finish node ends the level at the challenge's distance.
/// </summary>
public class LevelSpawnerChallenge : LevelSpawnerBase
{
	[SerializeField]
	string m_templateFinish = "tplFinish";
	[SerializeField]
	float m_challengeStartStep = 4f;
	/// <summary>
	/// The difficulty points at which every node is a fast one.
	/// </summary>
	[SerializeField]
	float m_pointsForAllFast = 200f;

	DailyChallengeManager.DailyChallengeServerInfo.DailyChallengeInfo m_challenge;
	int m_chunkIndex;
	bool m_finishSpawned;

	public void SetUpDailyChallenge(DailyChallengeManager.DailyChallengeServerInfo.DailyChallengeInfo challenge)
	{
		m_challenge = challenge;
	}

	/// <summary>
	/// Lays out the two start nodes; the fill goes on from the challenge start node once a run
	/// starts, if there is a challenge today.
	/// </summary>
	public override void InitSession()
	{
		Vector2 startPos = LevelDefines.CHALLENGE_START_POS;
		m_level.RegisterStartNode(SpawnNode(m_templateStart, startPos));

		var challengeStartPos = startPos + new Vector2(0f, m_challengeStartStep);
		m_level.RegisteChallengeStartNode(SpawnNode(m_templateNode, challengeStartPos));

		m_chunkIndex = 0;
		m_finishSpawned = false;
		if (m_challenge != null)
		{
			StartFill(challengeStartPos, m_challenge.seed);
		}
		else
		{
			StopFill(challengeStartPos);
		}
	}

	/// <summary>
	/// The chunks are spawned only during a run, so before it only the two start nodes are there
	/// and the run can start only from the challenge start node, which is extended only while a
	/// life is left; the state also takes the finish node then.
	/// </summary>
	protected override bool SpawnChunk(float baseY)
	{
		if (m_challenge == null || m_finishSpawned || !Game.State.IsPlaying)
		{
			return false;
		}

		float finishY = m_challenge.distance;
		if (baseY + m_chunkHeight < finishY)
		{
			float points = m_challenge.pointsStart + m_challenge.pointsChunk * m_chunkIndex;
			SpawnNodeChunk(baseY, Mathf.Clamp01(points / m_pointsForAllFast));
			m_chunkIndex++;
			return true;
		}

		float step = m_chunkHeight / m_nodesPerChunk;
		while (m_lastNodePos.y + step < finishY - step * 0.5f)
		{
			SpawnNextNode(m_lastNodePos.y + step, 0f);
		}
		var finish = SpawnNode(m_templateFinish, new Vector2(0f, finishY));
		m_finishSpawned = true;
		var state = Game.State.GetState<GameStateDailyChallenge>();
		state.FinishNode = finish;
		state.OnFinishNodeSpawned(finishY);
		return true;
	}
}
