using UnityEngine;

/// <summary>
/// A pooled particle effect, spawned by id (its prefab's name). It despawns itself m_lifeTime
/// seconds after its particle system stopped playing: a one-shot at the end of its duration, a
/// looping one once stopped.
/// </summary>
public class EntityParticle : EntityBase
{
	[SerializeField]
	float m_lifeTime = 2f;

	ParticleSystem m_particle;
	float m_ticker;

	public ParticleSystem Particle
	{
		get { return m_particle; }
	}

	public override void OnAllocate()
	{
		m_particle = GetComponentInChildren<ParticleSystem>();
	}

	internal override bool InitFromTemplate(EntityTemplateBase template)
	{
		m_ticker = 0f;
		return true;
	}

	void Update()
	{
		if (m_particle.NotNull() && m_particle.isPlaying)
		{
			m_ticker = 0f;
			return;
		}

		m_ticker += Time.deltaTime;
		if (m_ticker > m_lifeTime)
		{
			Despawn();
		}
	}
}
