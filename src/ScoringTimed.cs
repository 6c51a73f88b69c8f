/*
 * Adds up elapsed seconds per session; Time reports milliseconds capped at 59999, so 75.2 seconds
 * reads as 59999.
 */
using UnityEngine;

public class ScoringTimed
{
    private float m_time = 0;

    public int Time { get { return (int)Mathf.Min(m_time*1000, 59999); } }

    public void Init()
    {
        m_time = 0;
    }

    internal void InitSession()
    {
        m_time = 0;
    }

    internal void AddTime(float time)
    {
        m_time += time;
    }

	internal void Submit()
	{

	}
}
