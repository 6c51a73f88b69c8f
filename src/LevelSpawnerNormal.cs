using UnityEngine;

/// <summary>
/// Lays out the endless level, which gets harder with height, and the two bonus levels: the
/// pachinko drop above the prize rack and the prize wheel.
/// </summary>
public class LevelSpawnerNormal : LevelSpawnerBase
{
	[SerializeField]
	Vector2 m_startPos = new Vector2(0f, 0.92f);

	/// <summary>
	/// The chance of a fast node grows with height to m_fastChanceMax at m_fastChanceHeight.
	/// </summary>
	[SerializeField]
	float m_fastChanceMax = 0.5f;
	[SerializeField]
	float m_fastChanceHeight = 300f;

	[SerializeField]
	float m_pachinkoDropHeight = 14f;
	[SerializeField]
	int m_pachinkoCoinRows = 4;

	[SerializeField]
	string m_templateLaunch = "tplLuckySlingLaunch";
	[SerializeField]
	string m_templatePrize = "tplGamePrize";
	[SerializeField]
	LevelPrizeSpinner m_prizeSpinnerPrefab;
	[SerializeField]
	Vector2 m_launchOffset = new Vector2(0f, 5f);
	[SerializeField]
	Vector2 m_spinnerOffset = new Vector2(0f, 9.5f);
	[SerializeField]
	Vector2 m_prizeOffset = new Vector2(0f, 14f);

	public override void InitSession()
	{
		var start = SpawnNode(m_templateStart, m_startPos);
		m_level.RegisterStartNode(start);
		StartFill(m_startPos, Random.Range(int.MinValue, int.MaxValue));
	}

	protected override bool SpawnChunk(float baseY)
	{
		SpawnNodeChunk(baseY, Mathf.Clamp01(baseY / m_fastChanceHeight) * m_fastChanceMax);
		return true;
	}

	/// <summary>
	/// The start node high above the prize rack, and rows of coins on the way down to it.
	/// </summary>
	internal void InitSessionPachinko()
	{
		Vector2 rackPos = m_level.PrizeRack.transform.position;
		var startPos = rackPos + new Vector2(0f, m_pachinkoDropHeight);
		var start = SpawnNode(m_templateStart, startPos);
		m_level.RegisterStartNode(start);
		StopFill(startPos);

		for (int row = 1; row <= m_pachinkoCoinRows; row++)
		{
			float y = Mathf.Lerp(startPos.y, rackPos.y, (float)row / (m_pachinkoCoinRows + 1));
			float x = (row % 2 == 0) ? -m_nodeRangeX * 0.5f : m_nodeRangeX * 0.5f;
			SpawnCollectible(m_templateCoin, new Vector2(x, y));
			SpawnCollectible(m_templateCoin, new Vector2(-x, y));
		}
	}

	/// <summary>
	/// The start node, the launch node above it, the prize spinner and, above that, the prize node.
	/// </summary>
	internal void InitSessionPrizeWheel()
	{
		var start = SpawnNode(m_templateStart, m_startPos);
		m_level.RegisterStartNode(start);
		StopFill(m_startPos);

		SpawnNode(m_templateLaunch, m_startPos + m_launchOffset);
		var spinner = Game.Entities.SpawnPrefab(m_prizeSpinnerPrefab, m_startPos + m_spinnerOffset) as LevelPrizeSpinner;
		spinner.Transform.SetParent(m_level.LevelEntityContainer);
		SpawnNode(m_templatePrize, m_startPos + m_prizeOffset);
	}
}
