using UnityEngine;

public static class ExtensionsFloat
{
	public static float Abs(this float value)
	{
		return value < 0f ? -value : value;
	}

	/// <summary>
	/// -1 below 0, otherwise 1.
	/// </summary>
	public static float Sign(this float value)
	{
		return value < 0f ? -1f : 1f;
	}

	public static float Clamp(this float value, float min, float max)
	{
		return value < min ? min : value > max ? max : value;
	}

	public static float ClampToFloor(this float value, float min)
	{
		return value < min ? min : value;
	}

	public static float ClampToCeiling(this float value, float max)
	{
		return value > max ? max : value;
	}

	public static float Lerp(float from, float to, float t)
	{
		return from + ((to - from) * t.Clamp(0f, 1f));
	}

	public static int RoundToClosestInt(this float value)
	{
		return Mathf.FloorToInt(value + 0.5f);
	}

	/// <summary>
	/// The int part; NaN, infinities and values outside the int range give 0.
	/// </summary>
	public static int ToIntIgnoreError(float value)
	{
		if (float.IsNaN(value) || value >= int.MaxValue || value <= int.MinValue)
		{
			return 0;
		}
		return (int)value;
	}

	public static float ToRadians(this float degrees)
	{
		return degrees * Mathf.Deg2Rad;
	}

	public static float ToDegrees(this float radians)
	{
		return radians * Mathf.Rad2Deg;
	}

	/// <summary>
	/// The unit vector at this angle, counter-clockwise from +x.
	/// </summary>
	public static Vector2 DegreesToVector(this float degrees)
	{
		float radians = degrees * Mathf.Deg2Rad;
		return new Vector2(Mathf.Cos(radians), Mathf.Sin(radians));
	}

	/// <summary>
	/// The turn in degrees from one angle to another the short way round, in [-180, 180).
	/// </summary>
	public static float DegreesShortestArcTo(float from, float to)
	{
		float arc = (to - from) % 360f;
		if (arc < -180f)
		{
			arc += 360f;
		}
		else if (arc >= 180f)
		{
			arc -= 360f;
		}
		return arc;
	}
}
