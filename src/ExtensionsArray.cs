using System.Collections.Generic;

public static class ExtensionsArray
{
	/// <summary>
	/// Clamps an index into the valid range of the array.
	/// </summary>
	public static int ClampRange<T>(this T[] array, int index)
	{
		return index < 0 ? 0 : index >= array.Length ? array.Length - 1 : index;
	}

	public static int ClampRange<T>(this List<T> list, int index)
	{
		return index < 0 ? 0 : index >= list.Count ? list.Count - 1 : index;
	}

	/// <summary>
	/// True when the index is a valid index of the array.
	/// </summary>
	public static bool InRange<T>(this T[] array, int index)
	{
		return index >= 0 && index < array.Length;
	}

	public static bool InRange<T>(this List<T> list, int index)
	{
		return index >= 0 && index < list.Count;
	}

	/// <summary>
	/// A random element; default(T) for an empty list.
	/// </summary>
	public static T PickRandom<T>(this List<T> list)
	{
		if (list.Count == 0)
		{
			return default(T);
		}
		return list[UnityEngine.Random.Range(0, list.Count)];
	}
}
