/*
 * Names sound effects; the first group is const, and the group after the comment is static strings
 * read at run time. Several values differ from their constant names, and some are shared with
 * another constant here or with ParticleDefines, so search by value when tracing a sound.
 */
using UnityEngine;

public class SoundDefines {
	
	public const string DEATH_FALL = "deathFall";
	public const string UI_BUTTON_CLICK = "uiButtonClick";
	public const string UI_BUTTON_DOWN = "uiButtonDown";
	public const string UI_BUTTON_UP = "uiButtonUp";
	public const string UI_BUTTON_POP = "uiButtonPop";
	public const string PACHINKO_LAUNCH = "pachinkoLaunch";
	/// <summary>
	/// ROLLUP ("pachinkoRollUp") and DRUMROLL ("pachinkoRoll") differ only by the "Up" suffix.
	/// </summary>
	public const string PACHINKO_ROLLUP = "pachinkoRollUp";
	public const string PACHINKO_DRUMROLL = "pachinkoRoll";
	/// <summary>
	/// This is the only pachinko value here that carries the "ui" prefix.
	/// </summary>
	public const string PACHINKO_NOPRIZE = "uiPachinkoNoPrize";
	public const string LUCKY_SLING_WIN = "luckySlingWin";
	/// <summary>
	/// Points to "luckySlingSpawn", not to a prize-wheel name.
	/// </summary>
	public const string PRIZE_WHEEL_SPAWN = "luckySlingSpawn";
	public const string WHISTLE = "whistle";
	public const string MENU_FADER = "uiMenuFader";
	/// <summary>
	/// Holds the same "characterRollover" value as CHARACTER_ROLLOVER below.
	/// </summary>
	public const string SECRET = "characterRollover";
	public const string HEAD_START_LAUNCH = "headStartLaunch";
	public const string MENU_WHOOSH = "menuWhoosh";
	public const string MENU_WHOOSH_OUT = "menuWhooshOut";
	public const string MENU_BOUNCE = "menuBounce";
	public const string UI_GANK = "uiGank";
	public const string REVIVE_PRESS = "revivePress";
	public const string HEAD_START_ON = "headStartOn";
	/// <summary>
	/// The value "carnivalConfetti" does not match the constant's name; THEME_TRANSFORM uses a
	/// separate "themeTransform".
	/// </summary>
	public const string SEASONAL_TRANSFORM =  "carnivalConfetti";
	public const string WHOOSH_SHORT = "whooshShort";
	public const string MEGA_SLING = "megaSling";
	public const string BOOSTER = "booster";

	// KongGame Specific
	public static string HEAD_START_BURN = "headStartBurnLoop";
	public static string CHALLENGE_LIFE_INFLATE = "heartInflate";
	/// <summary>
	/// Holds the same "heartPop" string as ParticleDefines.CHALLENGE_LIFE_POP.
	/// </summary>
	public static string CHALLENGE_LIFE_POP = "heartPop";
	public static string CHARACTER_ROLLOVER = "characterRollover";
	public static string CHALLENGE_ROLLOVER = "challengeRollover";
	public static string CHALLENGE_ROLLOVER_TITLE = "challengeRolloverTitle";
	public static string STAR_COLLECT_TOP = "starCollectTop";
	public static string STAR_COLLECT_BOTTOM = "starCollectBottom";
	/// <summary>
	/// Holds the same "starTally" string as ParticleDefines.STAR_TALLY.
	/// </summary>
	public static string STAR_TALLY = "starTally";
	public static string BEAT_WORLD_TIME = "beatWorldTime";
	public static string UNLOCK_DAILY_STAR = "unlockDailyStar";
	public static string STAR_TRAVEL = "starTravel";
	public static string DAILY_STAR_FINISH = "dailyStarFinish";
	public static string RETURN_TO_BASE_WHOOSH = "returnToBaseWhoosh";
	public static string DAILY_STAR_OFF = "dailyStarOff";
	public static string DAILY_STAR_ON = "dailyStarOn";
	public static string DAILY_STAR_STING_0 = "dailyStarSting0";
	public static string BASIC_CONFETTI = "basicConfetti";
	/// <summary>
	/// Differs from the TermDefines constant of the same name, which holds the text key
	/// "GAME/EVENT_QUEST_COMPLETE".
	/// </summary>
	public static string EVENT_QUEST_COMPLETE = "eventQuestComplete";
	public static string SEASONAL_FANFARE = "seasonalFanfare";
	public static string THEME_TRANSFORM = "themeTransform";
}
