/*
 * Matches a stored sequence of map directions one input at a time; a wrong input restarts the
 * sequence.
 */
using UnityEngine;

[System.Serializable]
public class EasterEggCode
{
	[SerializeField]
	private MapDirection.Id[] m_conditions;

	private int m_progress;
	
	public EasterEggCode()
	{}

	public bool Test(MapDirection.Id cond)
	{
		// Once complete, the next input starts a fresh attempt.
		if (IsComplete())
		{
			Reset();
		}

		// With an empty sequence, Test always returns false.
		if (m_conditions.Length > 0 && cond == m_conditions[m_progress])
		{
			m_progress++;
			return (true);
		}

		m_progress = 0;
		return (false);
	}

	public void Reset()
	{
		m_progress = 0;
	}

	public bool IsComplete()
	{
		return m_progress >= m_conditions.Length;
	}
}
