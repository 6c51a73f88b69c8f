using System.Globalization;
using UnityEngine;

public static class ExtensionsColor
{
	/// <summary>
	/// Reads "RRGGBB" or "RRGGBBAA", with or without a leading '#'. Anything unreadable gives white.
	/// </summary>
	public static Color HexToColor(string hex)
	{
		if (string.IsNullOrEmpty(hex))
		{
			return Color.white;
		}
		hex = hex.TrimStart('#');
		uint value;
		if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
		{
			return Color.white;
		}
		if (hex.Length == 6)
		{
			value = (value << 8) | 0xff;
		}
		return new Color(((value >> 24) & 0xff) / 255f, ((value >> 16) & 0xff) / 255f, ((value >> 8) & 0xff) / 255f, (value & 0xff) / 255f);
	}
}
