/*
 * Holds string keys for one-time hints and prompts. The last two are static fields rather than
 * const, so callers read them at run time instead of compiling the value in, and code can reassign
 * them.
 */
using UnityEngine;

public class HintDefines {

	public const string FIRST_STARTUP = "firstStartup";
	public const string MAIN_TUTORIAL = "mainTutorial";
	public const string FIRST_PRIZE_WHEEL = "firstPrizeWheel";
	public const string SEEN_PACHINKO = "seenPachinko";
	public const string SEEN_OPTIONS = "seenOptions";
	public const string SEEN_CHARACTER_SELECT = "seenCharacterSelect";
	public const string GAVE_FEEDBACK = "gaveFeedback";
	public const string REPLAYS_PROMPT = "replaysPrompt";
	public const string BUNDLE_PROMPT = "bundlePrompt";
	public const string THEME_BUNDLE_PROMPT = "themeBundlePrompt";
	public const string HAS_VIEWED_REPLAY = "hasViewedReplay";
	public const string HAS_SEEN_THEMES = "seenThemes";
	public const string SEEN_HAT_CYCLE = "seenHatCycle";

	// KongGame Specific
	public static string SEEN_DAILY_TUTORIAL = "seenDailyTutorial";
	public static string FACEBOOK_INCENTIVE = "facebookIncentive";
}
