/*
 * Names particle effects; the first group is const, and the group after the comment is static
 * strings read at run time. A few values differ from their constant names, and some match sound
 * names in SoundDefines.
 */
using UnityEngine;

public class ParticleDefines {

	public const string PACHINKO_FLASH = "pachinkoFlash";
	public const string BUMPER_FLASH = "bumperFlash";
	public const string BUMPER_WIN = "bumperWin";
	public const string BUMPER_BIG_WIN = "bumperBigWin";
	public const string NODE_DUST = "nodeDust";
	public const string LEVEL_BUMP_BIG = "levelBumpBig";
	public const string LEVEL_BUMP_SMALL = "levelBumpSmall";
	public const string LUCKY_SLING_COINS = "luckySlingCoins";
	/// <summary>
	/// This value carries a "UI" suffix, while REVIVE below is plain "revive".
	/// </summary>
	public const string REVIVE_START = "reviveStartUI";
	public const string REVIVE = "revive";
	/// <summary>
	/// The value "coinPurchase0" does not follow the constant's name.
	/// </summary>
	public const string BONUS_COINS_PARTICLE = "coinPurchase0";

	// KongGame specific
	public static string HEAD_START_FLAME = "headStartFire";
	public static string MAGIC_ORB_TRAIL = "magicOrbTrail";
	public static string HEAD_START_BONUS_FLAME = "headStartBonusFire";
	public static string BUMPER_RARE = "bumperRare";
	public static string BUMPER_RARE_FINAL = "bumperRareFinal";
	public static string BOOSTER_FLAME = "boosterFire";
	/// <summary>
	/// Holds the same "heartPop" string as SoundDefines.CHALLENGE_LIFE_POP, so the effect and the
	/// sound share a name.
	/// </summary>
	public static string CHALLENGE_LIFE_POP = "heartPop";
	public static string NEW_PRIZE_EFFECT = "newPrizeEffect";
	public static string DAILY_STAR_GET = "dailyStarGet";
	public static string DAILY_NEW_BEST = "dailyNewBest";
	public static string DAILY_STAR_SMALL = "dailyStarSmall";
	public static string DAILY_STAR_SMALL_BUILDUP = "dailyStarSmallBuildup";
	public static string DAILY_STAR_BUILDUP = "dailyStarBuildup";
	public static string LOCK_BUILDUP = "lockBuildup";
	public static string ROLLOVER_FLASH = "rolloverFlash";
	/// <summary>
	/// Holds the same "starTally" string as SoundDefines.STAR_TALLY.
	/// </summary>
	public static string STAR_TALLY = "starTally";
	public static string NEW_EVENT_CONFETTI = "newEventConfetti";
	public static string UPDATE_COUNTER = "updateCounter";

}
