using System;
using System.Text;

public static class ExtensionsStringBuilder
{
	/// <summary>
	/// Units of a timer, smallest first. SPLITS is tenths of a second.
	/// </summary>
	public enum TimerComponent
	{
		SPLITS,
		SECONDS,
		MINUTES,
		HOURS,
		DAYS
	}

	/// <summary>
	/// string.Format that gives the pattern back unformatted, rather than throwing, when the pattern and
	/// the arguments do not match.
	/// </summary>
	public static string SafeFormat(string pattern, params object[] args)
	{
		if (pattern == null)
		{
			return string.Empty;
		}
		try
		{
			return string.Format(pattern, args);
		}
		catch (FormatException)
		{
			return pattern;
		}
	}

	/// <summary>
	/// Appends the digits of a number of zero or more without allocating.
	/// </summary>
	public static StringBuilder AppendPositiveInt(this StringBuilder builder, int value)
	{
		if (value < 0)
		{
			value = 0;
		}
		int divisor = 1;
		while (value / divisor >= 10)
		{
			divisor *= 10;
		}
		while (divisor > 0)
		{
			builder.Append((char)('0' + ((value / divisor) % 10)));
			divisor /= 10;
		}
		return builder;
	}

	/// <summary>
	/// Replaces the builder's text with the time, from the smallest unit up to the largest, or further up
	/// while the time has a larger unit. The first unit is not padded, the rest take two digits; splits
	/// follow a '.'. For example 61.5 s from SPLITS to SECONDS is "1:01.5", 42 s from SECONDS to HOURS
	/// is "0:00:42". A negative time shows as zero.
	/// </summary>
	public static StringBuilder FormatTimer(this StringBuilder builder, TimeSpan time, TimerComponent smallest, TimerComponent largest)
	{
		builder.Clear();
		if (time < TimeSpan.Zero)
		{
			time = TimeSpan.Zero;
		}

		TimerComponent lowest = smallest == TimerComponent.SPLITS ? TimerComponent.SECONDS : smallest;
		TimerComponent top = largest < lowest ? lowest : largest;
		while (top < TimerComponent.DAYS && GetUnitTotal(time, top + 1) > 0)
		{
			top++;
		}

		for (TimerComponent unit = top; unit >= lowest; unit--)
		{
			long amount = unit == top ? GetUnitTotal(time, unit) : GetUnitPart(time, unit);
			if (unit != top)
			{
				builder.Append(':');
				if (amount < 10)
				{
					builder.Append('0');
				}
			}
			builder.Append(amount);
		}

		if (smallest == TimerComponent.SPLITS)
		{
			builder.Append('.');
			builder.Append((char)('0' + (time.Milliseconds / 100)));
		}
		return builder;
	}

	private static long GetUnitTotal(TimeSpan time, TimerComponent unit)
	{
		switch (unit)
		{
			case TimerComponent.DAYS:
				return time.Days;
			case TimerComponent.HOURS:
				return (long)time.TotalHours;
			case TimerComponent.MINUTES:
				return (long)time.TotalMinutes;
			default:
				return (long)time.TotalSeconds;
		}
	}

	private static long GetUnitPart(TimeSpan time, TimerComponent unit)
	{
		switch (unit)
		{
			case TimerComponent.DAYS:
				return time.Days;
			case TimerComponent.HOURS:
				return time.Hours;
			case TimerComponent.MINUTES:
				return time.Minutes;
			default:
				return time.Seconds;
		}
	}
}
