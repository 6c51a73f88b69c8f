using UnityEngine;

/// <summary>
/// Twitches a held character: the face asks for a twitch and the next physics step kicks the body's spin
/// by a random amount up to that strength.
/// </summary>
public class CharacterTwitchControl
{
	private float m_pendingStrength;

	internal void RequestTwitch(float strength)
	{
		m_pendingStrength = Mathf.Max(m_pendingStrength, strength);
	}

	public void ApplyTwitch(Rigidbody2D body)
	{
		if (m_pendingStrength > 0f)
		{
			body.angularVelocity += Random.Range(-m_pendingStrength, m_pendingStrength);
			m_pendingStrength = 0f;
		}
	}

	public void Cancel()
	{
		m_pendingStrength = 0f;
	}
}
