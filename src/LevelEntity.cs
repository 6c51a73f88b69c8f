using UnityEngine;

/// <summary>
/// An entity that can live in the level. The spawners put theirs under Level.LevelEntityContainer;
/// only those are despawned once the camera has left them behind.
/// </summary>
public class LevelEntity : EntityBase
{
	PeriodicMovementDefinition m_movement;
	Vector2 m_movementOrigin;
	float m_movementTime;

	/// <summary>
	/// Called by the level when the player is revived and this entity is below the camera's top.
	/// </summary>
	public virtual void OnRevive()
	{
	}

	/// <summary>
	/// The entity then moves around where it stands now, following the definition.
	/// </summary>
	internal void SetMovement(PeriodicMovementDefinition movement)
	{
		m_movement = movement;
		m_movementOrigin = Position;
		m_movementTime = 0f;
	}

	public override void OnDespawn()
	{
		base.OnDespawn();
		m_movement = null;
	}

	/// <summary>
	/// FLYING rises at speed units a second; NORMAL follows the periodic movement, if any. While
	/// playing, a level entity more than LevelDefines.UNSPAWN_THRESHOLD behind the camera is
	/// despawned: below it normally, above it in pachinko, where the player falls.
	/// </summary>
	public void UpdateLevelEntity(MoveOption move, bool pachinko, float speed)
	{
		switch (move)
		{
			case MoveOption.FLYING:
				m_transform.SetAbsolutePos2D(Position + Vector2.up * speed * Time.deltaTime);
				break;
			case MoveOption.NORMAL:
				if (m_movement.NotNull())
				{
					m_movementTime += Time.deltaTime;
					m_transform.SetAbsolutePos2D(m_movementOrigin + m_movement.GetOffset(m_movementTime));
				}
				break;
		}

		if (Game.State.IsPlaying && m_transform.parent == Game.Level.LevelEntityContainer)
		{
			bool leftBehind = pachinko
				? Position.y > Game.Camera.BoundNorth + LevelDefines.UNSPAWN_THRESHOLD
				: Position.y < Game.Camera.BoundSouth - LevelDefines.UNSPAWN_THRESHOLD;
			if (leftBehind)
			{
				Despawn();
			}
		}
	}
}
