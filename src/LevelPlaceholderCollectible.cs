using UnityEngine;

/// <summary>
/// An extra collectible a spawner may put in each chunk it fills, such as a live event's pickups.
/// Its chance drops to the minimum when it spawns and climbs back to the maximum over the given
/// number of chunks.
/// </summary>
public class LevelPlaceholderCollectible : MonoBehaviour
{
	[SerializeField]
	RegrowthSelectionParams m_chance = new RegrowthSelectionParams(0.2f, 0f, 5);

	CollectibleTemplate m_collectible;
	PeriodicMovementDefinition m_movement;
	float m_flyingSpeed;
	float m_currentChance;

	public float FlyingSpeed
	{
		set { m_flyingSpeed = value; }
	}

	public void SetCollectible(CollectibleTemplate collectible)
	{
		m_collectible = collectible;
	}

	public void SetMovement(PeriodicMovementDefinition movement)
	{
		m_movement = movement;
	}

	public void SetChanceParams(RegrowthSelectionParamsJSON chance)
	{
		m_chance = new RegrowthSelectionParams(chance.maxChance, chance.minChance, chance.regrowthUpdates);
		ResetChance();
	}

	internal void ResetChance()
	{
		m_currentChance = m_chance.MaxChance;
	}

	/// <summary>
	/// Rolls the chance for one chunk; on success the collectible is spawned at the position, under
	/// the container.
	/// </summary>
	internal void TrySpawn(Vector2 position, Transform container)
	{
		if (Random.value < m_currentChance)
		{
			m_currentChance = m_chance.MinChance;
			var collectible = Game.Entities.Spawn(EntityDefines.COLLECTIBLE, m_collectible, position) as Collectible;
			if (collectible.NotNull())
			{
				collectible.SetSpawnStyle(false, m_flyingSpeed);
				collectible.Transform.SetParent(container);
				if (m_movement.NotNull())
				{
					collectible.SetMovement(m_movement);
				}
			}
		}
		else if (m_chance.RegrowthUpdates > 0)
		{
			m_currentChance = Mathf.Min(m_currentChance + (m_chance.MaxChance - m_chance.MinChance) / m_chance.RegrowthUpdates, m_chance.MaxChance);
		}
		else
		{
			m_currentChance = m_chance.MaxChance;
		}
	}
}
