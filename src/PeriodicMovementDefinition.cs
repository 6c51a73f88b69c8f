using UnityEngine;

/// <summary>
/// A to-and-fro movement for level entities: a sine of the given amplitude and period.
/// </summary>
public class PeriodicMovementDefinition : ScriptableObject
{
	public Vector2 m_amplitude = new Vector2(1f, 0f);
	public float m_period = 2f;

	internal Vector2 GetOffset(float time)
	{
		return m_amplitude * Mathf.Sin(time * Mathf.PI * 2f / m_period);
	}
}
