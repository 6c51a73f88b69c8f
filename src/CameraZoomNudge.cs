using UnityEngine;

/// <summary>
/// A short zoom in on a world point and back out. CamSizeMult multiplies the camera's size (1 at rest);
/// Target is the point the zoom centres on.
/// </summary>
public class CameraZoomNudge
{
	const float NUDGE_TIME = 0.4f;
	const float NUDGE_ZOOM = 0.08f;

	private float m_timer;
	private float m_camSizeMult = 1f;
	private Vector2 m_target;

	public float CamSizeMult { get { return m_camSizeMult; } }
	public Vector2 Target { get { return m_target; } }

	public void StartNudge(Vector2 target)
	{
		m_target = target;
		m_timer = NUDGE_TIME;
	}

	/// <summary>
	/// The size dips by NUDGE_ZOOM half way through and is back to 1 when the time is up.
	/// </summary>
	public void UpdateNudge()
	{
		if (m_timer <= 0f)
		{
			m_camSizeMult = 1f;
			return;
		}
		m_timer = (m_timer - Time.deltaTime).ClampToFloor(0f);
		float t = 1f - (m_timer / NUDGE_TIME);
		m_camSizeMult = 1f - (NUDGE_ZOOM * Mathf.Sin(t * Mathf.PI));
	}
}
