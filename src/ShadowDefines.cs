/*
 * Holds one fixed 2D offset, 0.2 right and 0.3 down, named for shadows.
 */
using UnityEngine;

public class ShadowDefines
{
	public static readonly Vector2 SHADOW_OFFSET = new Vector2(0.2F, -0.3F);
}
