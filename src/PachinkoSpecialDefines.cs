/*
 * Groups the strings for a special pachinko case: the character id "dragon", two hint keys, two
 * GAME/ prompt terms and two sound names; the last four are static, not const.
 */
using UnityEngine;

public class PachinkoSpecialDefines {
	
	public const string CHARACTER_DRAGON = "dragon";
	public const string HINT_DRAGON_IN_PACHINKO = "pachinkoDragon";
	public const string HINT_PACHINKO_SPECIAL = "pachinkoSpecial";

	public static string SPECIAL_PACHINKO_PROMPT_TITLE = "GAME/DRAGON_PROMPT_TITLE";
	public static string SPECIAL_PACHINKO_PROMPT_MSG = "GAME/DRAGON_PROMPT_BODY";

	public static string SOUND_RARE_WIN = "dragonWin";
	public static string SOUND_RARE_SMALL_BUMPER = "dragonGong";
}
