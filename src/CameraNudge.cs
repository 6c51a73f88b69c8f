using UnityEngine;

/// <summary>
/// A camera offset that eases back to rest; Clear drops it at once.
/// </summary>
public class CameraNudge
{
	const float RETURN_LERP = 0.1f;

	private Vector2 m_offset;

	public Vector2 Offset { get { return m_offset; } }

	public void UpdateNudge()
	{
		m_offset = Vector2.Lerp(m_offset, Vector2.zero, (RETURN_LERP * 60f * Time.deltaTime).ClampToCeiling(1f));
	}

	public void Clear()
	{
		m_offset = Vector2.zero;
	}
}
