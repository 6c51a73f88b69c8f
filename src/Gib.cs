/*
 * Pooled debris piece driven by a shared GibTemplate. InitTemplate resets physics, scale, tint and
 * rotation on each spawn. Send then either sets a velocity or, for SPLAT, raycasts against level
 * geometry to place the gib and derive a splat delay and target scale. Update despawns after the
 * template lifetime and animates splats: they grow to the target scale over 0.2 s after the delay,
 * then shrink toward zero over the final second.
 */
using UnityEngine;

public class Gib: EntityTemplated<GibTemplate>
{
	private SpriteRenderer m_sprite;
	private Rigidbody2D m_body;
	private Collider2D m_col;
	private bool m_hasSplat = false;
	private float m_delay = 0f;
	/// <summary>
	/// Built from the Level and Bounds layers and used only by the splat raycast in Send.
	/// </summary>
	private int m_levelMask = 0;
	private float m_ticker = 0f;
    private float m_targetScale = 1f;

	private void Awake()
	{
		m_sprite = gameObject.GetComponent<SpriteRenderer>();
		m_body = gameObject.GetComponent<Rigidbody2D>();
		m_col = gameObject.GetComponent<Collider2D>();

		string[] maskParams = new string[]
		{
			"Level", "Bounds"
		};

		m_levelMask = LayerMask.GetMask( maskParams );
	}

	public override bool InitTemplate()
	{
		m_body.gravityScale = 1f;
		m_body.mass = Template.m_mass;
		m_sprite.sprite = Template.m_sprite;
		m_hasSplat = false;
		m_body.isKinematic = false;
		m_body.velocity = Vector2.zero;
		m_delay = 0f;
        m_ticker = 0f;
        m_targetScale = 1f;
        m_sprite.color = Template.m_color;

        // Splats start invisible at scale 0, kinematic and without a collider. Update grows them
        // once the delay has passed.
        if ( Template.m_moveType == GibTemplate.MoveType.SPLAT )
        {
            m_body.isKinematic = true;
            m_col.enabled = false;
            Transform.SetLocalScale( 0f );
        }
        else
        {
            Transform.SetLocalScale( 1f );
        }

		// The template factor scales the range: 1 gives -180 to 180 degrees, and 0.5 gives -90 to
		// 90.
		Transform.SetLocalRotZ( Random.Range( - 180f * Template.m_randomRotation, 180f * Template.m_randomRotation ) );

        // The counter lives on the shared template, so only every second gib of that template gets
        // a collider; splats never do.
        Template.m_spawnNum++;

        m_col.enabled = Template.m_moveType != GibTemplate.MoveType.SPLAT && ( Template.m_spawnNum % 2 ) == 0;

		return true;
	}

	private void Update()
	{
		// Measured from spawn: with a lifetime of 3 and a spawn at 10 s, the gib despawns after 13
		// s.
		if( Time.timeSinceLevelLoad - Template.m_lifeTime > SpawnTime )
		{
			Despawn();
		}
		else if( Template.m_moveType == GibTemplate.MoveType.SPLAT )
		{
            // The ticker counts from the splat, not from spawn. With a lifetime of 3, shrinking
            // starts 2 s after the splat.
            float outTime = Template.m_lifeTime - SPLAT_FADE_TIME;
			if( !m_hasSplat )
			{
				if( Time.timeSinceLevelLoad > SpawnTime + m_delay )
				{
                    Splat();
				}
			}
			else
			{
				m_ticker += Time.deltaTime;

				if( m_ticker < SPLAT_SCALE_TIME )
				{
                    // Linear growth: at a ticker of 0.1 the scale is half the target.
                    Transform.SetLocalScale( m_targetScale * ( ( m_ticker / SPLAT_SCALE_TIME ).ClampToCeiling( 1f ) ) );
				}
				else if( m_ticker > outTime )
				{
					// With a lifetime of 3 and a ticker of 2.5, (2.5 - 2) / 1 gives 0.5, so the
					// scale is half the target.
					Transform.SetLocalScale( ExtensionsFloat.Lerp( m_targetScale, 0f, ( ( m_ticker - outTime ) / SPLAT_FADE_TIME ).ClampToFloor( 0f ) ) );
				}
			}
		}
	} 

    private const float SPLAT_SCALE_TIME = 0.2f;
    private const float SPLAT_FADE_TIME = 1f;
	/// <summary>
	/// Splat delay at full spread distance. Nearer splats appear proportionally sooner.
	/// </summary>
	private const float SPLAT_TIME = 0.1f;
    /// <summary>
    /// Sends this gib in a direction
    /// </summary>
    /// <param name="direction">Direction.</param>
    /// <param name="inheritedVelocity">Inherited velocity.</param>
    public void Send( Vector2 direction, Vector2 inheritedVelocity )
	{
		if( Template.m_moveType == GibTemplate.MoveType.SPLAT )
		{
			// The distance is drawn from the spread range. The direction adds the parent's
			// velocity scaled by the inherit factor.
			float rand = Random.Range( 0f, 1f );
			float value = Template.m_spread.GetValue( rand );
			Vector2 condensedDirection = direction + ( inheritedVelocity * Template.m_velocityInherit );
			RaycastHit2D hit = Physics2D.Raycast( Position, condensedDirection, value, m_levelMask );

			if( hit.collider != null )
			{
				Transform.position = hit.point;
                // Hitting geometry at 2 units with a spread maximum of 4 gives 0.1 × 0.5 = 0.05 s.
                m_delay = SPLAT_TIME * ( hit.distance / Template.m_spread.Max );
			}
			else
			{
				// With no hit, the gib moves the full drawn distance along the normalised
				// direction.
				Vector2 unitVector = condensedDirection.normalized * value;
                Transform.position = Transform.position.ToVector2() + unitVector;
                m_delay = SPLAT_TIME * unitVector.magnitude / Template.m_spread.Max;
			}

            // Scale follows the drawn distance, and the variation adds up to that fraction on top:
            // 0.4 allows up to 1.4 times.
            m_targetScale = Template.m_distanceToScale.GetOutput( value );

            if( Template.m_scaleVariation > 0f )
            {
                m_targetScale += m_targetScale * Random.Range( 0f, Template.m_scaleVariation );
            }
		}
		else
		{
			// Physics gibs use the direction itself as velocity, and the inherited velocity is
			// ignored.
			m_body.velocity = direction;
		}
	}

	//Use collisions because late physics callbacks ended up attaching to legs
	public void OnCollisionEnter2D( Collision2D collision )
    {
        // Only sticky physics gibs react, and only on their first contact.
        if( !m_hasSplat && Template.m_moveType == GibTemplate.MoveType.PHYSICS_STICKY )
		{
			m_body.velocity = Vector2.zero;
			m_body.angularVelocity = 0f;
			m_body.gravityScale = 0f;
			Splat();
		}
	}

	private void Splat()
	{
		m_sprite.sprite = Template.m_sprite;
		m_body.isKinematic = true;
		m_hasSplat = true;
	}
}
