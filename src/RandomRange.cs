using System;
using UnityEngine;

/// <summary>
/// A value between Min and Max, picked at random or placed by a 0..1 position.
/// </summary>
[Serializable]
public class RandomRange
{
	[SerializeField]
	private float m_min = 0f;
	[SerializeField]
	private float m_max = 1f;

	public float Max { get { return m_max; } }

	public float GetValue()
	{
		return GetValue(UnityEngine.Random.Range(0f, 1f));
	}

	/// <summary>
	/// Min at 0, Max at 1.
	/// </summary>
	public float GetValue(float t)
	{
		return Mathf.Lerp(m_min, m_max, t);
	}
}
