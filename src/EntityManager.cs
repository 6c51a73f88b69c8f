using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes and reuses every entity of the game. Each entity type ("character", "grabNode", "gib",
/// "collectible", ... see EntityDefines) has one prefab and its templates; a spawn takes a despawned
/// instance of the type from its pool, or makes one from the prefab, and sets it up from the template.
/// Particles are spawned by id, the name of their prefab.
/// </summary>
public class EntityManager : MonoBehaviour
{
	[Serializable]
	public class EntityType
	{
		public string m_type;
		public EntityBase m_prefab;
		public List<EntityTemplateBase> m_templates = new List<EntityTemplateBase>();
	}

	public List<EntityType> m_entityTypes = new List<EntityType>();
	public List<EntityParticle> m_particlePrefabs = new List<EntityParticle>();

	const string PARTICLE_POOL_PREFIX = "particle:";
	const string PREFAB_POOL_PREFIX = "prefab:";

	Dictionary<string, EntityType> m_types = new Dictionary<string, EntityType>();
	Dictionary<string, EntityParticle> m_particles = new Dictionary<string, EntityParticle>();
	Dictionary<string, List<EntityBase>> m_active = new Dictionary<string, List<EntityBase>>();
	Dictionary<string, Stack<EntityBase>> m_pools = new Dictionary<string, Stack<EntityBase>>();
	List<EntityBase> m_noEntities = new List<EntityBase>();
	Transform m_transform;

	public void Init()
	{
		m_transform = transform;
		for (int i = 0; i < m_entityTypes.Count; i++)
		{
			m_types[m_entityTypes[i].m_type] = m_entityTypes[i];
		}
		for (int i = 0; i < m_particlePrefabs.Count; i++)
		{
			m_particles[m_particlePrefabs[i].name] = m_particlePrefabs[i];
		}
	}

	/// <summary>
	/// Logs an error and returns null when the type or the template is unknown. Without a
	/// templateId the entity gets no template.
	/// </summary>
	public EntityBase Spawn(string type, string templateId, Vector3 position, Quaternion? rotation = null)
	{
		EntityType entityType;
		if (!m_types.TryGetValue(type, out entityType))
		{
			Debug.LogError("EntityManager: no prefab for entity type " + type);
			return null;
		}

		EntityTemplateBase template = null;
		if (templateId != null)
		{
			template = FindTemplate(entityType.m_templates, templateId);
			if (template == null)
			{
				Debug.LogError("EntityManager: no " + type + " template " + templateId);
				return null;
			}
		}
		return Spawn(type, entityType.m_prefab, template, position, rotation);
	}

	/// <summary>
	/// Spawns an entity of the type with a template that need not be registered (see
	/// LoadResourceTemplate).
	/// </summary>
	internal EntityBase Spawn(string type, EntityTemplateBase template, Vector3 position)
	{
		EntityType entityType;
		if (!m_types.TryGetValue(type, out entityType))
		{
			Debug.LogError("EntityManager: no prefab for entity type " + type);
			return null;
		}
		return Spawn(type, entityType.m_prefab, template, position, null);
	}

	/// <summary>
	/// Spawns from a prefab that is not registered with a type, such as the level's own pieces;
	/// instances are pooled by the prefab's name.
	/// </summary>
	internal EntityBase SpawnPrefab(EntityBase prefab, Vector3 position)
	{
		return Spawn(PREFAB_POOL_PREFIX + prefab.name, prefab, null, position, null);
	}

	/// <summary>
	/// Returns null, quietly, for an id without a particle prefab.
	/// </summary>
	public EntityParticle SpawnParticle(string id, Vector3 position, Quaternion? rotation = null)
	{
		EntityParticle prefab;
		if (id == null || !m_particles.TryGetValue(id, out prefab))
		{
			return null;
		}
		return (EntityParticle)Spawn(PARTICLE_POOL_PREFIX + id, prefab, null, position, rotation);
	}

	EntityBase Spawn(string poolKey, EntityBase prefab, EntityTemplateBase template, Vector3 position, Quaternion? rotation)
	{
		EntityBase entity = Allocate(poolKey, prefab);
		Transform t = entity.Transform;
		t.SetParent(m_transform);
		t.position = position;
		t.rotation = rotation ?? prefab.transform.rotation;
		entity.gameObject.SetActive(true);
		entity.SetSpawned(true);
		GetActiveList(poolKey).Add(entity);

		if (!entity.InitFromTemplate(template))
		{
			entity.Despawn();
			return null;
		}
		return entity;
	}

	EntityBase Allocate(string poolKey, EntityBase prefab)
	{
		Stack<EntityBase> pool;
		if (m_pools.TryGetValue(poolKey, out pool) && pool.Count > 0)
		{
			return pool.Pop();
		}

		EntityBase entity = Instantiate(prefab);
		entity.name = prefab.name;
		entity.Allocate(poolKey);
		return entity;
	}

	/// <summary>
	/// Called by EntityBase.Despawn.
	/// </summary>
	internal void Despawn(EntityBase entity)
	{
		entity.SetSpawned(false);
		GetActiveList(entity.PoolKey).Remove(entity);
		entity.OnDespawn();

		entity.gameObject.SetActive(false);
		entity.Transform.SetParent(m_transform);

		Stack<EntityBase> pool;
		if (!m_pools.TryGetValue(entity.PoolKey, out pool))
		{
			pool = new Stack<EntityBase>();
			m_pools[entity.PoolKey] = pool;
		}
		pool.Push(entity);
	}

	public void DespawnAll()
	{
		var all = new List<EntityBase>();
		foreach (var list in m_active.Values)
		{
			all.AddRange(list);
		}
		for (int i = 0; i < all.Count; i++)
		{
			all[i].Despawn();
		}
	}

	/// <summary>
	/// The enumerator is always valid, empty when nothing of the type is active; the result says
	/// whether anything is. Despawning while walking it breaks the walk.
	/// </summary>
	public bool GetActiveEntities(string type, out List<EntityBase>.Enumerator entities)
	{
		List<EntityBase> list;
		if (!m_active.TryGetValue(type, out list))
		{
			list = m_noEntities;
		}
		entities = list.GetEnumerator();
		return list.Count > 0;
	}

	/// <summary>
	/// The templates of a type, in the order the start scene registered them; empty when unknown.
	/// </summary>
	public List<EntityTemplateBase> GetTemplateList(string type)
	{
		EntityType entityType;
		if (m_types.TryGetValue(type, out entityType))
		{
			return entityType.m_templates;
		}
		return new List<EntityTemplateBase>();
	}

	/// <summary>
	/// Null when the type, the id or the template's class does not match.
	/// </summary>
	public T GetTemplate<T>(string type, string id) where T : EntityTemplateBase
	{
		return FindTemplate(GetTemplateList(type), id) as T;
	}

	/// <summary>
	/// A template kept in Resources rather than registered with a type.
	/// </summary>
	public T LoadResourceTemplate<T>(string path) where T : EntityTemplateBase
	{
		return Resources.Load<T>(path);
	}

	EntityTemplateBase FindTemplate(List<EntityTemplateBase> templates, string id)
	{
		for (int i = 0; i < templates.Count; i++)
		{
			if (templates[i].Id == id)
			{
				return templates[i];
			}
		}
		return null;
	}

	List<EntityBase> GetActiveList(string poolKey)
	{
		List<EntityBase> list;
		if (!m_active.TryGetValue(poolKey, out list))
		{
			list = new List<EntityBase>();
			m_active[poolKey] = list;
		}
		return list;
	}
}
