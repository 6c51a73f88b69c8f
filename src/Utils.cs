using System;
using System.Collections.Generic;

/// <summary>
/// Shuffles and epoch time helpers.
/// </summary>
public static class Utils
{
	private static readonly DateTime s_epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// Fills the array with 0 .. Length-1 in random order.
	/// </summary>
	public static void RandomIndices(ref int[] indices)
	{
		for (int i = 0; i < indices.Length; i++)
		{
			indices[i] = i;
		}
		ShuffleArray(ref indices);
	}

	public static void ShuffleList<T>(ref List<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T tmp = list[i];
			list[i] = list[j];
			list[j] = tmp;
		}
	}

	public static void ShuffleArray<T>(ref T[] array)
	{
		for (int i = array.Length - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T tmp = array[i];
			array[i] = array[j];
			array[j] = tmp;
		}
	}

	/// <summary>
	/// A JavaScript time (milliseconds since 1970-01-01 UTC) as a UTC DateTime.
	/// </summary>
	public static DateTime GetDateTimeFromJSMillis(long millis)
	{
		return s_epoch.AddMilliseconds(millis);
	}

	/// <summary>
	/// The ticks from year 1 to 1970-01-01.
	/// </summary>
	public static long GetTotalTicksTillEpoch()
	{
		return s_epoch.Ticks;
	}
}
