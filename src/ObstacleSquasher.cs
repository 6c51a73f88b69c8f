using DarkTonic.MasterAudio;
using UnityEngine;

/// <summary>
/// An obstacle that kills a character caught between it and something else.
/// </summary>
public class ObstacleSquasher : LevelEntity
{
	[SerializeField, SoundGroup]
	string m_soundKill = "";

	/// <summary>
	/// Called by the character it has just squashed.
	/// </summary>
	public void OnPlayerKill()
	{
		Sound.Play(m_soundKill);
	}
}
