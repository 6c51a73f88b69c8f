using UnityEngine;

public static class ExtensionsVector
{
	public static Vector2 ToVector2(this Vector3 v)
	{
		return new Vector2(v.x, v.y);
	}

	public static Vector3 ToVector3(this Vector2 v)
	{
		return new Vector3(v.x, v.y, 0f);
	}

	/// <summary>
	/// The vector's angle in degrees, counter-clockwise from +x, in (-180, 180].
	/// </summary>
	public static float ToDegrees(this Vector2 v)
	{
		return Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
	}
}
