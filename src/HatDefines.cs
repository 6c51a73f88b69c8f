/*
 * Maps hats to short name strings and back, and packs owned hats into an int bitfield in which hat
 * value n sets bit 1 << n. The name table is indexed directly by enum value, so the id builders,
 * the name lookup and the bit helpers all depend on enum values and table order matching.
 * Bitfields move through CSV parsing, a diff of old and new bits, and an "unlocks" custom-data
 * entry stored as decimal text.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class HatDefines
{
	public enum HatId
	{
		NONE = 0,

		/// <summary>
		/// Alias for CHRISTMAS_HAT (1), the lowest value after NONE.
		/// </summary>
		FIRST_NON_NULL = CHRISTMAS_HAT,

		CHRISTMAS_HAT = 1,
		CARNIVAL      = 2,
		WEST          = 3,
		SUNNIES       = 4,
		PIRATE        = 5,
		CROWN         = 6,

		/// <summary>
		/// Equals the length of the name table, so real hats use bits 1 through 6.
		/// </summary>
		TOTAL         = 7,
	}

	public enum HatOccurence
	{
		NONE     = 0,
		REGULAR  = 1,
		SEASONAL = 2,
		PREMIUM  = 3
	}

	/// <summary>
	/// Index 0 is the empty name for NONE; a new hat needs its name at the index equal to its enum
	/// value.
	/// </summary>
	private static string[] m_characterHatIds
		= { "",
			"xmas",
			"carn",
			"west",
			"sun",
			"pirate",
			"crown" };

	private static StringBuilder m_idBuilder = new StringBuilder(16);

	private const string ID_BASE = "Base";
	private const string ID_LIMB = "Limb";

	/// <summary>
	/// For CHRISTMAS_HAT this yields "xmasBase"; NONE yields just "Base".
	/// </summary>
	public static string GetBaseId(HatId hat)
	{
		m_idBuilder.Clear();
		m_idBuilder.Append(m_characterHatIds[(int)hat]);
		m_idBuilder.Append(ID_BASE);
		return m_idBuilder.ToString();
	} // func

	public static string GetLimbId(HatId hat)
	{
		m_idBuilder.Clear();
		m_idBuilder.Append(m_characterHatIds[(int)hat]);
		m_idBuilder.Append(ID_LIMB);
		return m_idBuilder.ToString();
	} // func

	/// <summary>
	/// With field 10 (bits 1 and 3), WEST gives 10 &amp; 8 = 8, which is true; CARNIVAL gives 10
	/// &amp; 4 = 0, which is false.
	/// </summary>
	public static bool HasHatBit(int field, HatId hat)
	{
		return (field & (1 << (int)hat)) > 0;
	} // func

	public static void AddHatBit(ref int field, HatId hat)
	{
		field |= 1 << (int)hat;
	} // func

	/// <summary>
	/// Needs an exact, case-sensitive match; unknown names return NONE, and so does the empty
	/// string, which matches index 0.
	/// </summary>
	internal static HatId ToHatId(string id)
	{
		for (int a = 0; a < m_characterHatIds.Length; ++a)
			if (m_characterHatIds[a] == id)
				return (HatId)a;

		return HatId.NONE;
	} // func

	internal static string ToString(HatId id)
	{
		return m_characterHatIds[m_characterHatIds.ClampRange((int)id)];
	} // func

	/// <summary>
	/// Example: prevBits 6 and unlockBits 10 give ~6 &amp; 10 = 8, so only WEST is new.
	/// </summary>
	internal static int CalcAddedBits(int prevBits, int unlockBits)
	{
		// get inverse of current
		int needed = ~prevBits;

		// keep only the unlocked bits not yet held
		return needed & unlockBits;
	} // func

	/// <summary>
	/// Parts are not trimmed, so " west" is skipped like any unknown name; "xmas,west" gives 2 | 8
	/// = 10.
	/// </summary>
	internal static int GetBitsFromCSV(string hatsStr)
	{
		int bits = 0;

		string[] split = hatsStr.Split(new char[]{ ',' });

		for (int i = 0; i < split.Length; ++i)
		{
			HatId id = HatDefines.ToHatId(split[i]);
			if (id != HatId.NONE)
				AddHatBit(ref bits, id);
		} // for

		return bits;
	} // func

	/// <summary>
	/// A missing key or non-numeric text makes int.TryParse fail and leave 0; equipped is never
	/// assigned.
	/// </summary>
	internal static int GetBitsItemCustomData(Dictionary<string, string> customData, ref HatId equipped)
	{
		string bitsStr;
		int bits = 0;

		customData.TryGetValue("unlocks", out bitsStr);
		int.TryParse(bitsStr, out bits);

		return bits;
	} // func

	/// <summary>
	/// Values of 1 or less, including 0 and bit 0 alone, give null instead of a dictionary.
	/// </summary>
	internal static Dictionary<string, string> GetCustomDataFromBits(int bits)
	{
		if (bits > 1)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict["unlocks"] = bits.ToString();
			return dict;
		} // if

		return null;
	} // func

} // class
