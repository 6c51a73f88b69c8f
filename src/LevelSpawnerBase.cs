using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fills the level above the player, a chunk at a time, with grab nodes, coins and extra
/// collectibles, keeping it filled to m_fillAhead above the camera while a run is played. Whatever
/// it spawns goes under the level's entity container.
/// </summary>
public abstract class LevelSpawnerBase : MonoBehaviour
{
	[SerializeField]
	protected string m_templateStart = "tplStart";
	[SerializeField]
	protected string m_templateNode = "tplNormal";
	[SerializeField]
	protected string m_templateNodeFast = "tplFast";
	[SerializeField]
	protected string m_templateCoin = "coin";

	[SerializeField]
	protected float m_chunkHeight = 12f;
	[SerializeField]
	protected int m_nodesPerChunk = 3;
	/// <summary>
	/// Nodes are placed within this distance of the level's centre line, and at most m_maxNodeStepX
	/// to the side of the node below.
	/// </summary>
	[SerializeField]
	protected float m_nodeRangeX = 3f;
	[SerializeField]
	protected float m_maxNodeStepX = 3.5f;
	[SerializeField]
	protected int m_coinsBetweenNodes = 2;
	/// <summary>
	/// The chance per chunk of one collectible other than coins, such as a hat or a revive.
	/// </summary>
	[SerializeField]
	protected float m_specialChance = 0.1f;
	[SerializeField]
	protected float m_fillAhead = 12f;
	/// <summary>
	/// How far above the start node the first fill of a session reaches.
	/// </summary>
	[SerializeField]
	protected float m_initialFill = 24f;

	protected Level m_level;
	protected System.Random m_random;
	protected Vector2 m_lastNodePos;

	float m_chunkSpawnHeight;
	bool m_filling;
	List<LevelPlaceholderCollectible> m_eventCollectibles = new List<LevelPlaceholderCollectible>();
	List<CollectibleTemplate> m_specialCollectibles = new List<CollectibleTemplate>();
	List<CollectibleTemplate> m_spawnedOnePerRound = new List<CollectibleTemplate>();

	/// <summary>
	/// Where the next chunk starts: everything the spawner laid out is below it.
	/// </summary>
	public float ChunkSpawnHeight
	{
		get { return m_chunkSpawnHeight; }
	}

	public void Init(Level level)
	{
		m_level = level;
	}

	/// <summary>
	/// Lays out the start of a new level. The fill runs from then on until paused.
	/// </summary>
	public abstract void InitSession();

	/// <summary>
	/// Spawns one chunk whose bottom is at baseY; returns false when the level has no more chunks
	/// for now, so the fill waits.
	/// </summary>
	protected abstract bool SpawnChunk(float baseY);

	public void CommenceLevelFill()
	{
		m_filling = true;
	}

	/// <summary>
	/// After a head start or boost the fill resumes around the height the player reached, leaving
	/// the height flown through empty.
	/// </summary>
	public void CommenceLevelFillPostHeadStart(float yPos)
	{
		float baseY = yPos - m_chunkHeight * 0.5f;
		if (baseY > m_chunkSpawnHeight)
		{
			m_chunkSpawnHeight = baseY;
			m_lastNodePos = new Vector2(0f, baseY);
		}
		m_filling = true;
		FillTo(Game.Camera.BoundNorth + m_fillAhead);
	}

	public void PauseLevelFill()
	{
		m_filling = false;
	}

	public void UpdateSpawner()
	{
		if (m_filling)
		{
			FillTo(Game.Camera.BoundNorth + m_fillAhead);
		}
	}

	/// <summary>
	/// Starts the fill of a new level from the start node, with the given random seed, and fills
	/// the first m_initialFill above it.
	/// </summary>
	protected void StartFill(Vector2 startNodePos, int seed)
	{
		m_random = new System.Random(seed);
		m_lastNodePos = startNodePos;
		m_chunkSpawnHeight = startNodePos.y + m_chunkHeight / m_nodesPerChunk * 0.5f;
		m_spawnedOnePerRound.Clear();
		InitCollectibles();
		for (int i = 0; i < m_eventCollectibles.Count; i++)
		{
			m_eventCollectibles[i].ResetChance();
		}
		m_filling = true;
		FillTo(startNodePos.y + m_initialFill);
	}

	/// <summary>
	/// Stops the fill and forgets the level laid out, as for a level that has no chunks.
	/// </summary>
	protected void StopFill(Vector2 startNodePos)
	{
		m_filling = false;
		m_lastNodePos = startNodePos;
		m_chunkSpawnHeight = startNodePos.y;
	}

	void FillTo(float height)
	{
		while (m_chunkSpawnHeight < height && SpawnChunk(m_chunkSpawnHeight))
		{
			m_chunkSpawnHeight += m_chunkHeight;
		}
	}

	/// <summary>
	/// The usual chunk: m_nodesPerChunk nodes one above the other, each a fast node with the given
	/// chance, coins on the way between each node and the one below, then the extra collectibles.
	/// </summary>
	protected void SpawnNodeChunk(float baseY, float fastChance)
	{
		float step = m_chunkHeight / m_nodesPerChunk;
		for (int i = 0; i < m_nodesPerChunk; i++)
		{
			SpawnNextNode(baseY + step * (i + 0.5f), fastChance);
		}

		var mid = new Vector2(0f, baseY + m_chunkHeight * 0.5f);
		if (m_random.NextDouble() < m_specialChance)
		{
			SpawnSpecialCollectible(new Vector2(-m_lastNodePos.x * 0.5f, mid.y));
		}
		for (int i = 0; i < m_eventCollectibles.Count; i++)
		{
			m_eventCollectibles[i].TrySpawn(new Vector2(Mathf.Lerp(-m_nodeRangeX, m_nodeRangeX, (float)m_random.NextDouble()), mid.y), m_level.LevelEntityContainer);
		}
	}

	/// <summary>
	/// A node at the height, within reach to the side of the last one, with coins on the way to it.
	/// </summary>
	protected void SpawnNextNode(float y, float fastChance)
	{
		float minX = Mathf.Max(-m_nodeRangeX, m_lastNodePos.x - m_maxNodeStepX);
		float maxX = Mathf.Min(m_nodeRangeX, m_lastNodePos.x + m_maxNodeStepX);
		var pos = new Vector2(Mathf.Lerp(minX, maxX, (float)m_random.NextDouble()), y);
		SpawnNode(m_random.NextDouble() < fastChance ? m_templateNodeFast : m_templateNode, pos);

		for (int c = 1; c <= m_coinsBetweenNodes; c++)
		{
			SpawnCollectible(m_templateCoin, Vector2.Lerp(m_lastNodePos, pos, (float)c / (m_coinsBetweenNodes + 1)));
		}
		m_lastNodePos = pos;
	}

	protected GrabNode SpawnNode(string templateId, Vector2 pos)
	{
		var node = Game.Entities.Spawn(EntityDefines.GRAB_NODE, templateId, pos) as GrabNode;
		if (node.NotNull())
		{
			node.Transform.SetParent(m_level.LevelEntityContainer);
		}
		return node;
	}

	protected Collectible SpawnCollectible(string templateId, Vector2 pos)
	{
		var collectible = Game.Entities.Spawn(EntityDefines.COLLECTIBLE, templateId, pos) as Collectible;
		if (collectible.NotNull())
		{
			collectible.SetSpawnStyle(false, 0f);
			collectible.Transform.SetParent(m_level.LevelEntityContainer);
		}
		return collectible;
	}

	/// <summary>
	/// Picks one of the other collectibles: a hat only while the player's character can wear it
	/// and has not got it, a one-per-round collectible only once a session.
	/// </summary>
	void SpawnSpecialCollectible(Vector2 pos)
	{
		var candidates = new List<CollectibleTemplate>();
		for (int i = 0; i < m_specialCollectibles.Count; i++)
		{
			var tpl = m_specialCollectibles[i];
			if (tpl.m_currency == Collectible.Currency.HAT
				&& (Game.Player.IsNullOrDespawned() || !Game.Player.Template.HasHatSupport(tpl.m_seasonalHat) || Game.Player.Template.HasGotHat(tpl.m_seasonalHat)))
			{
				continue;
			}
			if (tpl.m_onePerRound && m_spawnedOnePerRound.Contains(tpl))
			{
				continue;
			}
			candidates.Add(tpl);
		}

		if (candidates.Count > 0)
		{
			var tpl = candidates[m_random.Next(candidates.Count)];
			if (tpl.m_onePerRound)
			{
				m_spawnedOnePerRound.Add(tpl);
			}
			var collectible = Game.Entities.Spawn(EntityDefines.COLLECTIBLE, tpl, pos) as Collectible;
			if (collectible.NotNull())
			{
				collectible.SetSpawnStyle(false, 0f);
				collectible.Transform.SetParent(m_level.LevelEntityContainer);
			}
		}
	}

	public void AddEventCollectible(LevelPlaceholderCollectible collectible)
	{
		collectible.ResetChance();
		m_eventCollectibles.Add(collectible);
	}

	public void ClearEventCollectibles()
	{
		for (int i = 0; i < m_eventCollectibles.Count; i++)
		{
			Destroy(m_eventCollectibles[i].gameObject);
		}
		m_eventCollectibles.Clear();
	}

	/// <summary>
	/// Takes the other collectibles from the registered collectible templates: all but coins and
	/// live-event collectibles, which come from their own placeholders.
	/// </summary>
	public void InitCollectibles()
	{
		m_specialCollectibles.Clear();
		var templates = Game.Entities.GetTemplateList(EntityDefines.COLLECTIBLE);
		for (int i = 0; i < templates.Count; i++)
		{
			var tpl = templates[i] as CollectibleTemplate;
			if (tpl.m_currency != Collectible.Currency.COIN && tpl.m_currency != Collectible.Currency.LIVE_EVENT_COLLECTIBLE)
			{
				m_specialCollectibles.Add(tpl);
			}
		}
	}

	/// <summary>
	/// Despawns the hats in the level that the player's character has got since they spawned.
	/// </summary>
	public void RefreshActiveCollectibles()
	{
		if (Game.Player.IsNullOrDespawned())
		{
			return;
		}

		var owned = new List<Collectible>();
		List<EntityBase>.Enumerator iter;
		Game.Entities.GetActiveEntities(EntityDefines.COLLECTIBLE, out iter);
		while (iter.MoveNext())
		{
			var collectible = iter.Current as Collectible;
			if (collectible.Template.m_currency == Collectible.Currency.HAT && Game.Player.Template.HasGotHat(collectible.Template.m_seasonalHat))
			{
				owned.Add(collectible);
			}
		}
		for (int i = 0; i < owned.Count; i++)
		{
			owned[i].Despawn();
		}
	}
}
