/*
 * Holds string identifiers for entity kinds, from grab nodes and collectibles to obstacles,
 * tracks, projectiles and gibs, so code shares one spelling of each.
 */
using UnityEngine;

public class EntityDefines
{
	public const string GRAB_NODE = "grabNode";
	public const string COLLECTIBLE = "collectible";
	public const string OBSTACLE = "obstacle";
	public const string BIG_BUMPER = "bumperBigPachinko";
	public const string CHARACTER = "character";
	public const string TRACK_LINEAR = "trackLinear";
	public const string TRACK_CIRCULAR = "trackCircular";
	public const string PROJECTILE = "projectile";
	public const string GIB = "gib";
}
