using UnityEngine;

/// <summary>
/// The scenery behind the level. Its panels scroll with the camera at m_parallax of its speed;
/// the challenge colour bands, the passage to the challenge and the base are parts of it.
/// </summary>
public class LevelBackground : MonoBehaviour
{
	[SerializeField]
	Transform m_panels;
	[SerializeField]
	float m_parallax = 0.5f;
	[SerializeField]
	Transform m_challengeColorTop;
	[SerializeField]
	Transform m_challengeColorMiddle;
	[SerializeField]
	GameObject m_bottom;
	[SerializeField]
	GameObject m_passage;
	/// <summary>
	/// Restarted on each grab by the player.
	/// </summary>
	[SerializeField]
	GameObject m_grabEffect;
	[SerializeField]
	GameObject m_persistentParticles;

	float m_panelsBaseY;
	float m_shift;

	public Transform ChallengeColorTop
	{
		get { return m_challengeColorTop; }
	}

	public Transform ChallengeColorMiddle
	{
		get { return m_challengeColorMiddle; }
	}

	public GameObject Bottom
	{
		get { return m_bottom; }
	}

	public void Init()
	{
		m_panelsBaseY = m_panels.position.y;
	}

	public void InitSession()
	{
		m_shift = 0f;
		SetupPassage();
		ResetPersistentParticles();
		UpdateBackground();
	}

	public void UpdateBackground()
	{
		m_panels.SetAbsolutePosY(m_panelsBaseY + m_shift + Game.Camera.Position.y * m_parallax);
	}

	/// <summary>
	/// Moves the panels by the amount the camera was moved, so they stay where they were on screen.
	/// </summary>
	public void Shift(float amount)
	{
		m_shift += amount * (1f - m_parallax);
	}

	public void OnGrabNode()
	{
		m_grabEffect.SetActive(false);
		m_grabEffect.SetActive(true);
	}

	public void ResetPersistentParticles()
	{
		// Turned off first so the particle emission restarts when it is switched back on.
		m_persistentParticles.SetActive(false);
		m_persistentParticles.SetActive(true);
	}

	public void SetupPassage()
	{
		m_passage.SetActive(Game.Level.IsPassageVisible);
	}
}
