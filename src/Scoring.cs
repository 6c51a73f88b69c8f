/*
 * Keeps the run's distance as the highest height reported, truncated to an int and reset to 0 each
 * session, and passes it to the scoreboard on Submit.
 */
using UnityEngine;

public class Scoring
{
    private int m_distance = 0;

    public int Distance { get { return m_distance; } }

	public void Init()
    {
        
    }

    internal void InitSession()
    {
        SetScore(0);
    }

    private void SetScore(int p)
    {
        m_distance = p;
    }

    internal void SetHeight(float p)
    {
        if (p > m_distance)
        {
            m_distance = (int)p;
        }
    }

	internal void Submit()
	{
		Game.Scoreboard.OnScored(m_distance);
	}
}
