using UnityEngine;

/// <summary>
/// Owns Time.timeScale: 0 while the game is paused, otherwise 1 unless a slow-motion moment is playing.
/// Game calls UpdateTimeScale every frame; the moment runs on unscaled time.
/// </summary>
public class SlowMoControl : MonoBehaviour
{
	private SlowMoDefines m_current;
	private float m_timer;

	public void Init()
	{
		m_current = null;
		m_timer = 0f;
		Time.timeScale = 1f;
	}

	/// <summary>
	/// Starts the moment from its beginning, replacing any moment still playing.
	/// </summary>
	public void DoSloMo(SlowMoDefines sloMo)
	{
		m_current = sloMo;
		m_timer = 0f;
	}

	public void UpdateTimeScale(bool paused)
	{
		if (paused)
		{
			Time.timeScale = 0f;
			return;
		}

		float timeScale = 1f;
		if (m_current != null)
		{
			m_timer += Time.unscaledDeltaTime;
			if (m_timer < m_current.m_holdTime)
			{
				timeScale = m_current.m_timeScale;
			}
			else if (m_timer < m_current.m_holdTime + m_current.m_recoverTime)
			{
				timeScale = Mathf.Lerp(m_current.m_timeScale, 1f, (m_timer - m_current.m_holdTime) / m_current.m_recoverTime);
			}
			else
			{
				m_current = null;
			}
		}
		Time.timeScale = timeScale;
	}
}
