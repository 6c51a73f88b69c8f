using System;
using UnityEngine;

/// <summary>
/// The weight of one choice in a RegrowthSelector: it starts at MaxChance, drops to MinChance when the
/// choice is picked and climbs back to MaxChance over RegrowthUpdates selector updates.
/// </summary>
[Serializable]
public class RegrowthSelectionParams
{
	[SerializeField]
	private float m_maxChance = 1f;
	[SerializeField]
	private float m_minChance = 1f;
	[SerializeField]
	private int m_regrowthUpdates = 0;

	public float MaxChance { get { return m_maxChance; } }
	public float MinChance { get { return m_minChance; } }
	public int RegrowthUpdates { get { return m_regrowthUpdates; } }

	public RegrowthSelectionParams()
	{
	}

	public RegrowthSelectionParams(float maxChance, float minChance, int regrowthUpdates)
	{
		m_maxChance = maxChance;
		m_minChance = minChance;
		m_regrowthUpdates = regrowthUpdates;
	}
}
