using System;
using System.Globalization;

public static class ExtensionsString
{
	public static bool NotNullOrEmpty(this string str)
	{
		return !string.IsNullOrEmpty(str);
	}

	public static bool IsNullOrEmpty(this string str)
	{
		return string.IsNullOrEmpty(str);
	}

	/// <summary>
	/// Upper-cases the first letter of each word, in the current culture.
	/// </summary>
	public static string ToTitleCase(this string str)
	{
		if (string.IsNullOrEmpty(str))
		{
			return str;
		}
		return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(str);
	}

	/// <summary>
	/// True when the string starts with prefix (ordinal comparison).
	/// </summary>
	public static bool ComparePrefix(this string str, string prefix)
	{
		return str != null && str.StartsWith(prefix, StringComparison.Ordinal);
	}
}
