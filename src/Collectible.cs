/*
 * A pooled level pickup set up from a CollectibleTemplate. InitTemplate applies the template's
 * animation or a random sprite, the scales, the beams and an attached particle, then makes the
 * sprite visible. Each frame, Update moves the pickup through UpdateLevelEntity, and a flying
 * pickup despawns once it is far above the player. On trigger contact with the sprite visible, it
 * grants the reward for its currency, spawns the collect effect, plays the sound and despawns.
 * SetSpawnStyle only takes effect if called after InitTemplate, because InitTemplate zeroes the
 * flying speed and re-enables the sprite.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class Collectible : EntityTemplated<CollectibleTemplate>
{
	public enum Currency
	{
		COIN,
		LIVE_EVENT_COLLECTIBLE,
		HAT,
		REVIVE,
		HEAD_START,
		BOOSTER,
	}

	[SerializeField]
	private SpriteRenderer m_spriteRender = null;
	[SerializeField]
	private Animator m_animator = null;

	[SerializeField]
	private GameObject m_beams = null;
	[SerializeField]
	private GameObject m_wings = null;

	/// <summary>
	/// When true, the sprite stays hidden until the player has climbed past this pickup.
	/// </summary>
	private bool m_pachinkoStyleSpawn = false;

	private const float UNSPAWN_THRESHOLD = 5.0f;

	private float m_offset = 0f;
	private float m_flyingSpeed = 0f;

	EntityParticle m_particlePersistent = null;
	private void Awake()
	{

	}

	public override bool InitTemplate()
	{
		// Clears the controller left by a previous template, so a reused instance with a
		// sprite-only template does not keep the old animation.
		m_animator.runtimeAnimatorController = null;

		m_flyingSpeed = 0f;

		// An animation controller takes precedence over sprites; the sprite is set only when there
		// is no animation.
		if (Template.m_animation != null)
		{
			m_animator.runtimeAnimatorController = Template.m_animation;
		}
		else if (Template.GetSprite().NotNull())
		{
			m_spriteRender.sprite = Template.GetSprite();
		}

		m_spriteRender.transform.SetLocalScale(Template.m_spriteScale);

		//beams
		if (m_beams != null)
		{
			m_beams.SetActive(Template.m_beams);
			m_beams.transform.SetLocalScale(Template.m_beamsScale);
		}

		if (Template.m_persistantParticle.NotNullOrEmpty()) 
		{
			// The particle is parented to the pickup so it moves with it, and OnDespawn releases
			// it.
			m_particlePersistent = Game.Entities.SpawnParticle(Template.m_persistantParticle, this.transform.position);
			if (m_particlePersistent != null)
			{
				m_particlePersistent.transform.parent = this.transform;
			}
		}

		m_offset = 0.0f;

		Reset();

		return true;
	}

	void Reset()
	{
		m_spriteRender.enabled = true;
	}

	private void Update ()
	{
		// Templates with m_useMoveParameters off pass MoveOption.NONE; other templates fly only
		// when SetSpawnStyle gave a positive speed.
		if (!Template.m_useMoveParameters)
		{
			UpdateLevelEntity(MoveOption.NONE, Game.State.PachinkoMode, 0);
		}
		else
		{
			if (m_flyingSpeed > 0)
			{
				UpdateLevelEntity(MoveOption.FLYING, Game.State.PachinkoMode, m_flyingSpeed);
				if (!Game.Player.IsNullOrDespawned())
				{
					float playerHeight = Game.Player.Position.y;
					float height = transform.position.y-playerHeight;

					// A flying pickup more than 35 units above the player despawns uncollected,
					// for example at y 50 with the player at y 10.
					if (height > 35.0f)
					{
						Despawn();
					}
				}
			}
			else
			{
				UpdateLevelEntity(MoveOption.NORMAL, Game.State.PachinkoMode, 0);
			}
		}

		if (m_pachinkoStyleSpawn && Game.Player.NotNull())
		{
			// Shows the hidden sprite once its y plus 2 is below the player's y: at y 7.5 with the
			// player at 10, 9.5 < 10, so it appears.
			if (Transform.position.y+2 < Game.Player.transform.position.y)
			{
				m_spriteRender.enabled = true;
			}
		}
	}

	public void OnTriggerEnter2D(Collider2D other)
	{
		// A hidden sprite blocks collection, so pachinko-style pickups cannot be taken before they
		// are revealed.
		if (m_spriteRender.enabled)
		{
			switch (Template.m_currency)
			{
				case Currency.COIN:
					Game.Inventory.AddSessionCoins(Template.m_value);
					break;
				case Currency.LIVE_EVENT_COLLECTIBLE:
					Game.LiveEvents.AddSeasonalCollectible(Template.Id, Template.m_value);
					break;
				case Currency.HAT:
				{
					// The hat is given only if the touching object has a Character component;
					// Collected still runs if it does not.
					Character charController = other.gameObject.GetComponent<Character>();
					if (charController.NotNull())
					{
						charController.GotHat(Template.m_seasonalHat);
						charController.DoCheer();
					}
				} break;
				case Currency.REVIVE:
					Game.Inventory.AwardNonCharacterPrize(NonCharacterPrizes.AUTO_REVIVE, 1);
					break;
				case Currency.HEAD_START:
					Game.Inventory.AwardNonCharacterPrize(NonCharacterPrizes.HEAD_START, 1);
					break;
				case Currency.BOOSTER:
					Game.Player.DoBoost();
					break;
			}
			Collected();
		}
	}

	private void Collected()
	{
		Game.Entities.SpawnParticle(Template.m_collectParticle, m_transform.position);

		Sound.Play(Template.m_soundCollect);

		//Despawn
		Despawn();
	}

	/// <summary>
	/// Replaces any current particle with a new one and rejects a particle that does not loop,
	/// logging an error and despawning it.
	/// </summary>
	private void CreatePersistentParticle()
	{
		if (m_particlePersistent.NotNullOrDespawned()) 
		{
			m_particlePersistent.Despawn();
			m_particlePersistent = null;
		}

		if (Template.m_persistantParticle.NotNullOrEmpty())
		{
			m_particlePersistent = Game.Entities.SpawnParticle(Template.m_persistantParticle, Transform.position);
			if (m_particlePersistent.NotNull())
			{
				if (m_particlePersistent.Particle.NotNull() && !m_particlePersistent.Particle.loop)
				{
					Debug.LogError("Collectable particle "+Template.m_persistantParticle+" on "+Template.Id+"doesnt loop.");
					m_particlePersistent.Despawn();
					m_particlePersistent = null;
				}
				else
				{
					m_particlePersistent.Transform.SetParent(this.Transform);
				}
			}
		}
	}

	public override void OnDespawn ()
	{
		// Releases the attached particle so it does not stay parented to a pooled object that is
		// no longer in use.
		base.OnDespawn ();
		if (m_particlePersistent.NotNullOrDespawned())
		{
			m_particlePersistent.Despawn();
			m_particlePersistent = null;
		}
	
	}
	

	/// <summary>
	/// A positive speed makes the pickup fly and shows its wings; zero or a negative speed keeps
	/// normal movement.
	/// </summary>
	internal void SetSpawnStyle(bool m_pachinkoSpawn, float speed)
	{
		m_pachinkoStyleSpawn = m_pachinkoSpawn;
		if (m_pachinkoStyleSpawn)
		{
			m_spriteRender.enabled = false;
		}

		m_flyingSpeed = speed;

		if (m_wings != null)
		{
			m_wings.SetActive(m_flyingSpeed > 0);
		}
	}
}
