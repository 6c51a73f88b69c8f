using System;
using UnityEngine;

/// <summary>
/// Shared settings for one kind of gib; a single instance is used by every gib spawned from it.
/// </summary>
public class GibTemplate: EntityTemplateBase
{
	public enum MoveType
	{
		PHYSICS,
        PHYSICS_STICKY,
        SPLAT
	}
    /// <summary>
    /// The ground sprite when splat
    /// </summary>
	public Sprite m_sprite;
    /// <summary>
    /// The style of movement
    /// </summary>
    public MoveType m_moveType;
	/// <summary>
    /// Normalised Distance to Scale output when splat
	/// </summary>
	[SerializeField]
    public RangeNormaliser m_distanceToScale;
    /// <summary>
    /// The spread of the splat
    /// </summary>
    [SerializeField]
	public RandomRange m_spread;
    /// <summary>
    /// The amount of parent velocity inherited
    /// </summary>
	public float m_velocityInherit;
    /// <summary>
    /// The tint
    /// </summary>
	public Color m_color = Color.white;
    /// <summary>
    /// The time before gib is despawned
    /// </summary>
	public float m_lifeTime = 3f;

	/// <summary>
    /// The maximum random fraction of the splat scale added on top of it
	/// </summary>
	public float m_scaleVariation = 0.4f;

	/// <summary>
	/// The random amount of rotation when spawned give value of 1 (rotate between -180 and 180)
	/// </summary>
	[SerializeField]
	public float m_randomRotation = 1f;

	/// <summary>
    /// Mass for the sake of collisions
    /// </summary>
	public float m_mass = 1f;

    /// <summary>
    /// Spawn counter kept only at runtime; Gib uses it to give colliders to every second spawn.
    /// </summary>
    [NonSerialized]
    public int m_spawnNum;
}
