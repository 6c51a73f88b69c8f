using System;

/// <summary>
/// Sounds and timing of a coin tally: the tally period comes from the size of the change.
/// </summary>
[Serializable]
public class CoinTallyProps
{
	public string m_soundTick;
	public string m_soundComplete;
	public float m_endingDelay;
	public RangeNormaliser m_coinTallyTiming;
}
