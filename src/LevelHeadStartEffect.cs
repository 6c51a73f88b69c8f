using DarkTonic.MasterAudio;
using UnityEngine;

/// <summary>
/// The flames under the start node that show head start is on for the next run. They show only
/// while the head start bonus is active; stopping lets them burn out over m_stopTime.
/// </summary>
public class LevelHeadStartEffect : MonoBehaviour
{
	[SerializeField]
	GameObject m_effect;
	[SerializeField]
	float m_stopTime = 0.5f;
	[SerializeField, SoundGroup]
	string m_soundStart = SoundDefines.HEAD_START_ON;

	float m_stopTimer = -1f;

	void Awake()
	{
		m_effect.SetActive(false);
	}

	public void StartEffect()
	{
		if (!Game.Inventory.IsBonusActive(GameBonus.HEAD_START))
		{
			return;
		}
		m_stopTimer = -1f;
		if (!m_effect.activeSelf)
		{
			m_effect.SetActive(true);
			Sound.Play(m_soundStart);
		}
	}

	public void StopEffect()
	{
		if (m_effect.activeSelf && m_stopTimer < 0f)
		{
			m_stopTimer = m_stopTime;
		}
	}

	public void StopEffectImmediately()
	{
		m_stopTimer = -1f;
		m_effect.SetActive(false);
	}

	void Update()
	{
		if (m_stopTimer >= 0f)
		{
			m_stopTimer -= Time.deltaTime;
			if (m_stopTimer < 0f)
			{
				m_effect.SetActive(false);
			}
		}
	}
}
