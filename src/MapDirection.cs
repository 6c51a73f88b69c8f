using System;
using UnityEngine;

/// <summary>
/// Compass directions on the map: +y is NORTH, +x is EAST.
/// </summary>
public class MapDirection
{
	public enum Id
	{
		NORTH,
		EAST,
		SOUTH,
		WEST
	}

	[Flags]
	public enum Bits
	{
		NONE = 0,
		WEST = 1 << 0,
		EAST = 1 << 1,
		SOUTH = 1 << 2,
		NORTH = 1 << 3
	}

	/// <summary>
	/// The direction nearest to the vector; a diagonal goes to the vertical direction.
	/// </summary>
	public static Id ToDirection(Vector2 dir)
	{
		if (Mathf.Abs(dir.x) > Mathf.Abs(dir.y))
		{
			return dir.x > 0f ? Id.EAST : Id.WEST;
		}
		return dir.y >= 0f ? Id.NORTH : Id.SOUTH;
	}
}
