/*
 * Holds character and spawn constants, and packs a score, a character index and a hat id into one
 * long, with the score above 8 character bits and 4 hat bits.
 */
using UnityEngine;

public class CharacterDefines {
	public const string STARTING_CHARACTER = "monkey";

	// Dynamically Unlockable Characters
	public const string DEAN = "dean";
	public const string MATT = "matt";

	public static readonly Vector2 NODE = 			new Vector2(0.0F, -1.2F);
	
	public static readonly Vector2 BELOW = 			new Vector2(0.0F, -6.0F);
	public static readonly Vector2 LEFT = 			new Vector2(-9.0F, 2.0F);
	public static readonly Vector2 RIGHT = 			new Vector2(9.0F, 2.0F);
	
	public enum SpawnLocations {
		NODE,
	
		BELOW,
		LEFT,
		RIGHT,
	}

	private const int CHARACTER_BITS = 8;
	private const int HAT_BITS = 4;

	public static void DecodeScore (long rawScore, out int score, out int characterIndex, out HatDefines.HatId hat)
	{
		// The low 4 bits are the hat; a value not below HatId.TOTAL decodes as NONE instead of an
		// undefined enum value.
		long hatInt = rawScore & 0xf;
		if(hatInt >= (int)HatDefines.HatId.TOTAL)
		{
			hat = HatDefines.HatId.NONE;
		}
		else
		{
			hat = (HatDefines.HatId)hatInt;
		}
		rawScore >>= HAT_BITS; 
		characterIndex = (int)(rawScore & 0xff);
		score = (int)(rawScore >> CHARACTER_BITS);
	}

	/// <summary>
	/// Drops the 12 low bits and keeps only the score, so 20530 gives 5.
	/// </summary>
	public static int DecodeScore (long rawScore)
	{
		return (int)(rawScore >> (CHARACTER_BITS+HAT_BITS));
	}

	/// <summary>
	/// Example: score 5, character 3, hat 2 gives (5&lt;&lt;12)|(3&lt;&lt;4)|2 = 20530.
	/// </summary>
	public static long EncodeScore (int score, int characterIndex, HatDefines.HatId hat)
	{
		// Masking wraps instead of rejecting: index 256 encodes as 0, and the hat is cut to 4 bits
		// the same way.
		characterIndex &= 0xff; // check make sure isn't too big
		int hatInt = (int)hat & 0xf;
		return ((long)score << (CHARACTER_BITS + HAT_BITS)) | (characterIndex << HAT_BITS) | hatInt;
	}
}
