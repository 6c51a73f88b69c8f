/*
 * Holds a run flag and a benchmark that times 100000 draws each from UnityEngine.Random and
 * MTRandom, logging the elapsed TimeSpan ticks for each.
 */
using System;

public static class TestingArea
{
	public static bool m_hasRunTests = false;
	

	public static void RunTests()
	{
		m_hasRunTests = true;
	}

	private static void TestLeaderboards()
	{
		
	}

	private static void RandomVsMTRandom() // Mersenne Twister
	{
		DateTime time = DateTime.Now;
		for (int i = 0; i < 100000; ++i)
		{
			float newrnd = UnityEngine.Random.value;
			// Each loop does one draw and one addition, so the two timings cover the same work.
			newrnd = newrnd + 1f;
		}
		
		UnityEngine.Debug.Log("Test Random " + (DateTime.Now - time).Ticks);
		
		MTRandom mt = new MTRandom();
		
		time = DateTime.Now;
		for (int i = 0; i < 100000; ++i)
		{
			float newrnd = mt.value();
			newrnd = newrnd + 1f;
		}
		
		UnityEngine.Debug.Log("Test MTRandom " + (DateTime.Now - time).Ticks);
	}
}
