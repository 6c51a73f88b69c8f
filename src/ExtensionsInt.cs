public static class ExtensionsInt
{
	public static int Clamp(this int value, int min, int max)
	{
		return value < min ? min : value > max ? max : value;
	}

	public static int ClampToFloor(this int value, int min)
	{
		return value < min ? min : value;
	}

	public static int ClampToCeiling(this int value, int max)
	{
		return value > max ? max : value;
	}

	/// <summary>
	/// Wraps into [min, maxExclusive), e.g. 7.Wrap(0, 7) is 0 and -1.Wrap(0, 7) is 6.
	/// </summary>
	public static int Wrap(this int value, int min, int maxExclusive)
	{
		int range = maxExclusive - min;
		int offset = (value - min) % range;
		if (offset < 0)
		{
			offset += range;
		}
		return min + offset;
	}

	public static int Abs(this int value)
	{
		return value < 0 ? -value : value;
	}

	/// <summary>
	/// -1, 0 or 1.
	/// </summary>
	public static int Sign(this int value)
	{
		return value > 0 ? 1 : value < 0 ? -1 : 0;
	}

	public static bool IsOdd(this int value)
	{
		return (value & 1) != 0;
	}

	/// <summary>
	/// min and max both count as inside.
	/// </summary>
	public static bool IsInsideRange(this int value, int min, int max)
	{
		return value >= min && value <= max;
	}
}
