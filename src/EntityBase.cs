using UnityEngine;

/// <summary>
/// A pooled object made and reused by the EntityManager. Spawn makes it live; Despawn hands it back
/// to its pool, where it waits inactive until the next Spawn of its kind.
/// </summary>
public class EntityBase : MonoBehaviour
{
	protected Transform m_transform;

	bool m_isSpawned;
	float m_spawnTime;
	string m_poolKey;

	public Transform Transform
	{
		get { return m_transform; }
	}

	public Vector2 Position
	{
		get { return m_transform.position; }
	}

	public bool IsSpawned
	{
		get { return m_isSpawned; }
	}

	/// <summary>
	/// Time.timeSinceLevelLoad at the last Spawn.
	/// </summary>
	public float SpawnTime
	{
		get { return m_spawnTime; }
	}

	internal string PoolKey
	{
		get { return m_poolKey; }
	}

	/// <summary>
	/// Called once, when the EntityManager makes this instance, before its first template.
	/// </summary>
	public virtual void OnAllocate()
	{
	}

	/// <summary>
	/// Called on Despawn, while the object is still active.
	/// </summary>
	public virtual void OnDespawn()
	{
	}

	/// <summary>
	/// Despawning twice does nothing the second time.
	/// </summary>
	public void Despawn()
	{
		if (m_isSpawned)
		{
			Game.Entities.Despawn(this);
		}
	}

	/// <summary>
	/// Protected so that calls on another entity from outside (x.IsNullOrDespawned()) reach the
	/// null-safe extension instead.
	/// </summary>
	protected bool IsNullOrDespawned()
	{
		return !m_isSpawned;
	}

	internal void Allocate(string poolKey)
	{
		m_transform = transform;
		m_poolKey = poolKey;
		OnAllocate();
	}

	internal void SetSpawned(bool spawned)
	{
		m_isSpawned = spawned;
		if (spawned)
		{
			m_spawnTime = Time.timeSinceLevelLoad;
		}
	}

	/// <summary>
	/// Entities without a template ignore it.
	/// </summary>
	internal virtual bool InitFromTemplate(EntityTemplateBase template)
	{
		return true;
	}
}
