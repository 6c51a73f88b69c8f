using UnityEngine;

/// <summary>
/// A decaying 2D offset; the owner adds Offset to whatever it shakes after calling UpdateShake once a frame.
/// </summary>
public class CameraShake
{
	public enum ShakeFade
	{
		LINEAR
	}

	public enum ShakeMovement
	{
		/// <summary>
		/// Swings back and forth along one random axis, one full swing per period.
		/// </summary>
		COS,
		/// <summary>
		/// Jumps to a new random offset every period.
		/// </summary>
		STEPPED
	}

	private float m_magnitude;
	private float m_period;
	private float m_time;
	private float m_timer;
	private float m_stepTimer;
	private ShakeFade m_fade;
	private ShakeMovement m_movement;
	private Vector2 m_axis;
	private Vector2 m_offset;

	public Vector2 Offset { get { return m_offset; } }

	/// <summary>
	/// A new shake replaces the running one unless the running one is currently stronger.
	/// </summary>
	public void StartShake(float magnitude, float period, float time, ShakeFade fade, ShakeMovement movement)
	{
		if (m_timer > 0f && GetStrength() > magnitude)
		{
			return;
		}
		m_magnitude = magnitude;
		m_period = Mathf.Max(period, 0.001f);
		m_time = Mathf.Max(time, 0.001f);
		m_timer = m_time;
		m_stepTimer = 0f;
		m_fade = fade;
		m_movement = movement;
		m_axis = Random.insideUnitCircle.normalized;
		if (m_axis == Vector2.zero)
		{
			m_axis = Vector2.right;
		}
	}

	public void UpdateShake()
	{
		if (m_timer <= 0f)
		{
			m_offset = Vector2.zero;
			return;
		}

		m_timer -= Time.deltaTime;
		float strength = GetStrength();
		float elapsed = m_time - m_timer;

		switch (m_movement)
		{
			case ShakeMovement.COS:
				m_offset = m_axis * (Mathf.Cos(elapsed * Mathf.PI * 2f / m_period) * strength);
				break;
			case ShakeMovement.STEPPED:
				m_stepTimer -= Time.deltaTime;
				if (m_stepTimer <= 0f)
				{
					m_stepTimer += m_period;
					m_axis = Random.insideUnitCircle;
				}
				m_offset = m_axis * strength;
				break;
		}

		if (m_timer <= 0f)
		{
			m_offset = Vector2.zero;
		}
	}

	public void Clear()
	{
		m_timer = 0f;
		m_offset = Vector2.zero;
	}

	private float GetStrength()
	{
		switch (m_fade)
		{
			case ShakeFade.LINEAR:
			default:
				return m_magnitude * Mathf.Clamp01(m_timer / m_time);
		}
	}
}
