/*
 * Drives a particle system from the Character found among this object's parents, checked each
 * frame in Update. Depending on the visibility mode, it fades the particle alpha or switches
 * emission while the character is attached. It can also align particle rotation with the character
 * and scale emission by the character's speed against the rate captured in Awake.
 */
using UnityEngine;

public class ParticleInheritRotation : MonoBehaviour 
{
	[SerializeField] private ParticleSystem m_particle;
	[SerializeField] private bool m_inheritRotation = true;

	[SerializeField] private bool m_trailStyle;
	[SerializeField] private bool m_fadeTrailWithVelocity;

	[SerializeField] private Visibility m_visibility;
	[SerializeField] private float m_fadeInTime = 0.1f;
	[SerializeField] private float m_fadeOutTime = 0.25f;
	private float m_timer;

	private float m_originalEmissionRate;
	private Character m_character;

	private enum Visibility
	{
		ALWAYS_ON,
		FADE_ON_ATTACH,
		STOP_ON_ATTACH,
	}

	void Awake()
	{
		// Base rate for the speed scaling, read once so that each frame multiplies the original
		// rate and scaling never compounds.
		m_originalEmissionRate = m_particle.emissionRate;
	}

	void OnEnable()
	{
		m_timer = 0;
	}

	void OnDisable()
	{
		m_character = null;
	}

	void Update () 
	{
		// The character is looked up lazily once this object has a parent, and OnDisable clears it
		// so a re-enabled object searches again. Resetting the timer restarts the fade from
		// transparent.
		if(m_character == null && transform.parent != null)
		{
			m_character = GetComponentInParent<Character>();
			m_timer = 0;
		}

		if(m_particle.NotNull() && m_character != null)
		{
			if(m_visibility == Visibility.FADE_ON_ATTACH)
			{
				if (m_character.IsAttached)
				{
					// The timer serves as alpha measured in units of the fade duration: with
					// m_fadeOutTime at 0.25, each second subtracts 4, so going from full to zero
					// takes a quarter second.
					m_timer -= Time.deltaTime / m_fadeOutTime;
				}
				else
				{
					m_timer += Time.deltaTime / m_fadeInTime;
				}

				m_timer = m_timer.Clamp(0, 1);

				m_particle.startColor = new Color(1,1,1,m_timer);
			}


			if(m_visibility == Visibility.STOP_ON_ATTACH)
			{
				if (m_character.IsAttached)
				{
					m_particle.enableEmission = false;
				}
				else
				{
					m_particle.enableEmission = true;
				}
			}

			if(m_trailStyle)
			{
				if(m_inheritRotation)
				{
					m_particle.startRotation = -m_character.GetRigidbodyVelocity().ToDegrees().ToRadians();
				}
			}
			else if(m_inheritRotation)
			{
				m_particle.transform.rotation = m_character.transform.rotation;
				m_particle.startRotation = -transform.rotation.eulerAngles.z.ToRadians();
			}

			if(m_fadeTrailWithVelocity)
			{
				// The scale is squared speed over 1000, kept between 0.2 and 1: speed 20 gives
				// 400/1000 = 0.4 of the base rate, above about 31.6 gives the full rate, and below
				// about 14.1 sits at the 0.2 floor.
				m_particle.emissionRate = m_originalEmissionRate * Mathf.Clamp(m_character.Velocity.sqrMagnitude / 1000, 0.2f, 1);
			}
		}
	}
}
