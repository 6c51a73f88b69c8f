using DarkTonic.MasterAudio;
using UnityEngine;

/// <summary>
/// The prize wheel of the lucky sling level. A drumroll, then a spin that picks one of the wheel's
/// coin prizes; the prize under the pointer when the player reaches the prize node is won.
/// </summary>
public class LevelPrizeSpinner : LevelEntity
{
	public enum SpinnerPrizeTypes
	{
		NONE,
		COINS,
	}

	enum SpinState
	{
		IDLE,
		DRUMROLL,
		SPINNING,
		STOPPED,
		WON,
	}

	/// <summary>
	/// The coin prizes round the wheel, clockwise from the pointer at the top.
	/// </summary>
	[SerializeField]
	int[] m_prizeCoins = new int[] { 10, 25, 50, 15, 100, 20, 40, 30 };
	[SerializeField]
	Transform m_wheel;
	[SerializeField]
	float m_spinTime = 3f;
	[SerializeField]
	int m_spinTurns = 4;
	[SerializeField, SoundGroup]
	string m_soundDrumroll = SoundDefines.PACHINKO_DRUMROLL;
	[SerializeField, SoundGroup]
	string m_soundWin = SoundDefines.LUCKY_SLING_WIN;

	SpinState m_state;
	float m_angle;
	float m_spinFrom;
	float m_spinTo;
	float m_spinTicker;
	GrabNode m_prizeNode;

	public bool IsIdle
	{
		get { return m_state == SpinState.IDLE; }
	}

	internal override bool InitFromTemplate(EntityTemplateBase template)
	{
		m_state = SpinState.IDLE;
		m_prizeNode = null;
		SetAngle(0f);
		Game.Level.OnPrizeSpinnerSpawn(this);
		return true;
	}

	public override void OnDespawn()
	{
		base.OnDespawn();
		Game.Level.OnPrizeSpinnerDespawn(this);
	}

	public void StartDrumroll()
	{
		m_state = SpinState.DRUMROLL;
		Sound.Play(m_soundDrumroll);
	}

	/// <summary>
	/// Picks the prize now; the wheel then turns m_spinTurns times and slows to a stop on it.
	/// </summary>
	public void StartSpin()
	{
		if (m_state == SpinState.WON)
		{
			return;
		}
		int prize = Random.Range(0, m_prizeCoins.Length);
		m_spinFrom = m_angle;
		m_spinTo = m_angle - Mathf.Repeat(m_angle, 360f) + 360f * m_spinTurns + prize * SegmentAngle;
		m_spinTicker = 0f;
		m_state = SpinState.SPINNING;
	}

	void Update()
	{
		if (m_state == SpinState.SPINNING)
		{
			m_spinTicker += Time.deltaTime;
			float t = Mathf.Clamp01(m_spinTicker / m_spinTime);
			// Eases out, so the wheel slows down to the picked prize.
			SetAngle(Mathf.Lerp(m_spinFrom, m_spinTo, 1f - (1f - t) * (1f - t) * (1f - t)));
			if (t >= 1f)
			{
				m_state = SpinState.STOPPED;
			}
		}
	}

	/// <summary>
	/// The player has reached the prize node: the wheel stops where it is and its prize is won.
	/// </summary>
	public void OnPlayerAttached(GrabNode node)
	{
		m_prizeNode = node;
		m_state = SpinState.WON;
	}

	/// <summary>
	/// The prize under the pointer: the won one once the player has reached the prize node.
	/// </summary>
	public int GetPrizeCoinsAmount()
	{
		int index = Mathf.RoundToInt(Mathf.Repeat(m_angle, 360f) / SegmentAngle) % m_prizeCoins.Length;
		return m_prizeCoins[index];
	}

	public SpinnerPrizeTypes GetWonPrize()
	{
		return m_state == SpinState.WON ? SpinnerPrizeTypes.COINS : SpinnerPrizeTypes.NONE;
	}

	public void GivePrizeEffects()
	{
		Vector3 pos = m_prizeNode.NotNullOrDespawned() ? m_prizeNode.Transform.position : m_transform.position;
		Game.Entities.SpawnParticle(ParticleDefines.LUCKY_SLING_COINS, pos);
		Sound.Play(m_soundWin);
	}

	float SegmentAngle
	{
		get { return 360f / m_prizeCoins.Length; }
	}

	void SetAngle(float angle)
	{
		m_angle = angle;
		m_wheel.SetLocalRotZ(angle);
	}
}
