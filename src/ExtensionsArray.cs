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
}
