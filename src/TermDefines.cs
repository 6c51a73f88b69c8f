/*
 * Maps constant names to text term keys, mostly "GAME/..." with a few under "SET/" and "THEME/",
 * plus three strings without a prefix. Consts are compiled into calling code, while the static
 * strings are read at run time and may be reassigned. Many values differ from their names and some
 * keys are used by two constants, so search by value when tracing a piece of text.
 */
using UnityEngine;

public class TermDefines {

	public const string SLING_KONG = "GAME/SLING_KONG";

	/// <summary>
	/// The purchase pair uses "DEFERRED_BUY_" keys and the completion pair uses
	/// "DEFERRED_COMPLETE_".
	/// </summary>
	public const string DEFERRED_PURCHASE_TITLE = "GAME/DEFERRED_BUY_TITLE";
	public const string DEFERRED_PURCHASE_MSG = "GAME/DEFERRED_BUY_MSG";
	public const string DEFERRED_COMPLETE_TITLE = "GAME/DEFERRED_COMPLETE_TITLE";
	public const string DEFERRED_COMPLETE_MSG = "GAME/DEFERRED_COMPLETE_MSG";
	public const string PLEASE_WAIT = "GAME/PLEASE_WAIT";
	/// <summary>
	/// This is the store connection key; the Facebook one is CONNECTING further down.
	/// </summary>
	public const string CONNECTING_TO_STORE = "GAME/CONNECTING_TO_STORE";

	public const string UPDATE = "GAME/UPDATE";
	public const string BACK = "GAME/BACK";

	public const string BUY_FAIL_TITLE = "GAME/BUY_FAIL_TITLE";
	public const string BUY_FAIL_MSG = "GAME/BUY_FAIL_MSG";
	/// <summary>
	/// Restore success uses "RESTORE_OK_" keys, not "RESTORE_COMPLETE_".
	/// </summary>
	public const string RESTORE_COMPLETE_TITLE = "GAME/RESTORE_OK_TITLE";
	public const string RESTORE_COMPLETE_MSG = "GAME/RESTORE_OK_MSG";
	public const string RESTORE_FAIL_TITLE = "GAME/RESTORE_FAIL_TITLE";
	public const string RESTORE_FAIL_MSG = "GAME/RESTORE_FAIL_MSG";
	public const string STORE_NOT_CONNECTED = "GAME/STORE_NOT_CONNECTED";
	public const string HOW_TO_NOTIFICATIONS_TITLE = "GAME/HOW_TO_NOTIFICATIONS_TITLE";
	/// <summary>
	/// Always the "_ANDROID" variant of the message key; nothing here picks a key by platform.
	/// </summary>
	public const string HOW_TO_NOTIFICATIONS_MSG = "GAME/HOW_TO_NOTIFICATIONS_MSG_ANDROID";
	/// <summary>
	/// Title, message, OK and NO keys that share the NOTIFICATION_REQ_ prefix.
	/// </summary>
	public const string NOTIFICATION_REQ_TITLE = "GAME/NOTIFICATION_REQ_TITLE";
	public const string NOTIFICATION_REQ_MSG = "GAME/NOTIFICATION_REQ_MSG";
	public const string NOTIFICATION_REQ_OK = "GAME/NOTIFICATION_REQ_OK";
	public const string NOTIFICATION_REQ_NO = "GAME/NOTIFICATION_REQ_NO";

	/// <summary>
	/// The pachinko keys have no PACHINKO prefix: "GAME/YOU_WON", "GAME/BAD_LUCK" and "GAME/PLAY".
	/// </summary>
	public const string PACHINKO_YOU_WON = "GAME/YOU_WON";
	public const string PACHINKO_BAD_LUCK = "GAME/BAD_LUCK";
	public const string PACHINKO_PLAY = "GAME/PLAY";
	/// <summary>
	/// Free play uses the event prize machine's free-respin key.
	/// </summary>
	public const string PACHINKO_PLAY_FREE = "GAME/EVENT_PRIZE_MACHINE_FREE_RESPIN";
	public const string PACHINKO_HURRY = "GAME/HURRY_PRIZES";
	/// <summary>
	/// The key is the singular "NEW_PRIZE_IN", although the constant's name is plural.
	/// </summary>
	public const string NEW_PRIZES_IN = "GAME/NEW_PRIZE_IN";
	public const string FINAL_PRIZES = "GAME/FINAL_PRIZES";
	
	public const string SHARE_CHARACTER_MSG = "GAME/SHARE_CHARACTER_MSG";
	public const string SHARE_CHARACTERSET_MSG = "GAME/SHARE_CHARACTERSET_MSG";
	public const string SHARE_RESULTS_MSG = "GAME/SHARE_RESULTS_MSG";

	public const string BEST = "GAME/BEST";
	public const string NEW_BEST = "GAME/NEW_BEST";

	/// <summary>
	/// The value "GAME/PUSH" is unrelated to the "luckySlingTime" held by
	/// OfferDefines.NEXT_LUCKY_SLING.
	/// </summary>
	public const string NEXT_LUCKY_SLING = "GAME/PUSH";
	public const string NOTE_LUCKY_SLING_TITLE = "GAME/NOTE_LUCKY_SLING_TITLE";
	public const string NOTE_LUCKY_SLING_MSG = "GAME/NOTE_LUCKY_SLING_MSG";

	public const string NOTE_PRIZES_TITLE = "GAME/NOTE_PRIZES_TITLE";
	public const string NOTE_PRIZES_MSG = "GAME/NOTE_PRIZES_MSG";
	public const string NOTE_PRIZES_MSG_INCLUDING = "GAME/NOTE_PRIZES_MSG_INCLUDING";
	public const string NOTE_PRIZES_MSG_RARE = "GAME/NOTE_PRIZES_MSG_RARE";
	public const string NOTE_PRIZES_MSG_RARE_SPECIAL = "GAME/NOTE_MYSTERY_RARE"; //mystery kong

	/// <summary>
	/// The theme variant of the prizes note sits under GAME/, unlike the THEME/ bundle keys further
	/// down.
	/// </summary>
	public const string NOTE_PRIZES_MSG_THEME = "GAME/NOTE_PRIZES_MSG_THEME";

	public const string PERCENT_EXTRA = "GAME/PERCENT_EXTRA";
	public const string UNLOCK_CHALLENGE_REQUIREMENT = "GAME/UNLOCK_CHALLENGE_REQUIREMENT";
	public const string UNLOCK_CHALLENGE_REMAINING = "GAME/UNLOCK_CHALLENGE_REMAINING";
	public const string CHALLENGE_WINNING = "GAME/CHALLENGE_WINNING";
	public const string TRY_BEAT_FRIEND = "GAME/TRY_BEAT_FRIEND";

	/// <summary>
	/// These two use the "SET/" prefix, unlike SET at the end, which is "GAME/SET".
	/// </summary>
	public static string RARE = "SET/RARE";
	public static string SET_SPECIAL = "SET/SPECIAL";

	public static string DAILY_FB_CHALLENGE_MSG = "GAME/DAILY_FB_CHALLENGE_MSG";
	public static string DAILY_FB_CHALLENGE_BEATEN_MSG = "GAME/DAILY_FB_CHALLENGE_BEATEN_MSG";
	public static string LOADING_LEADERBOARD	= "GAME/LOADING_LEADERBOARD";
	/// <summary>
	/// The value is the Facebook connect text, separate from CONNECTING_TO_STORE above.
	/// </summary>
	public static string CONNECTING = "GAME/CONNECTING_TO_FACEBOOK";

	public static string NEWS_TITLE = "GAME/NEWS";
	/// <summary>
	/// Same key as BUNDLE_PROMPT_ACCEPT.
	/// </summary>
	public static string NEWS_CHECK_IT = "GAME/CHECK_IT_OUT";
	public static string NEWS_GENERIC = "GAME/GENERIC_NEWS_FACEBOOK";

	public const string YES = "GAME/YES";
	public const string NO = "GAME/NO";
	public const string OK = "GAME/OK";
	public const string NOT_NOW = "GAME/NOT_NOW";
	/// <summary>
	/// Plain "ME" with no prefix, a different key from DEFAULT_PLAYER_NAME ("GAME/ME").
	/// </summary>
	public const string ME = "ME";

	public static string CHALLENGE_LIVES = "GAME/LIVES";
	public static string CHALLENGE_REFILL = "GAME/REFILL_LIVES";
	public static string WORLD_AVERAGE = "GAME/WORLD_AVERAGE";
	public static string CHALLENGE_END_TIME = "GAME/CHALLENGE_END_TIME";
	public static string FETCHING_CHALLENGE = "GAME/FETCHING_CHALLENGE";

	/// <summary>
	/// Holds "GAME/ME", not the bare "ME" held by ME above.
	/// </summary>
	public static string DEFAULT_PLAYER_NAME = "GAME/ME";

	/// <summary>
	/// QUIT_MSG uses the "QUIT_CONFIRM" key.
	/// </summary>
	public const string QUIT_TITLE = "GAME/QUIT";
	public const string QUIT_MSG = "GAME/QUIT_CONFIRM";
	
	public static string CHALLENGE_RECEIVED = "GAME/CHALLENGE_RECEIVED";
	public static string CHALLENGE_PUSH_TITLE = "GAME/CHALLENGE_PUSH_TITLE";
	public static string CHALLENGE_PUSH_BODY = "GAME/CHALLENGE_PUSH_BODY";

	/// <summary>
	/// Three world challenge states: unbeaten, beat and beaten.
	/// </summary>
	public static string WORLD_CHALLENGE_UNBEATEN = "GAME/WORLD_CHALLENGE_UNBEATEN";
	public static string WORLD_CHALLENGE_BEAT = "GAME/WORLD_CHALLENGE_BEAT";
	public static string WORLD_CHALLENGE_BEATEN = "GAME/WORLD_CHALLENGE_BEATEN";

	public static string DAILY_PROGRESS_HINT = "GAME/DAILY_PROGRESS_HINT";
	public static string DAILY_PROGRESS_HINT_TOMORROW = "GAME/DAILY_PROGRESS_HINT_TOMORROW";
	public static string NEW_STAR_INFO = "GAME/NEW_STAR_INFO";
	public static string ONGOING_STAR_INFO = "GAME/ONGOING_STAR_INFO";
	public static string LOCKED = "GAME/LOCKED";
	public static string CHALLENGE_HOW_TO_PLAY = "GAME/CHALLENGE_HOW_TO_PLAY";

	/// <summary>
	/// These are not term keys: "_Color" is the standard color property name on Unity materials,
	/// and "_Color2" follows the same form.
	/// </summary>
	public static string COLOR1 = "_Color";
	public static string COLOR2 = "_Color2";

	/// <summary>
	/// The replay prompt title key is just "GAME/REPLAYS".
	/// </summary>
	public const string REPLAY_PROMPT_TITLE = "GAME/REPLAYS";
	public const string REPLAY_PROMPT_MSG = "GAME/REPLAY_PROMPT_MSG";
	public const string REPLAY_PROMPT_ENABLE = "GAME/REPLAY_PROMPT_ENABLE";

	public const string FREE_THEME = "GAME/FREE_THEME";
	public const string FREE = "GAME/FREE";
	/// <summary>
	/// This is a text key, not the symbol itself.
	/// </summary>
	public const string INFINITY_SYMBOL = "GAME/INFINITY_SYMBOL";
	public const string THEME_LOCKED = "GAME/THEME_LOCKED";

	/// <summary>
	/// The title key is "MAGIC_ORB_COMBO", and the accept key reuses NEWS_CHECK_IT's
	/// "GAME/CHECK_IT_OUT".
	/// </summary>
	public const string BUNDLE_PROMPT_TITLE = "GAME/MAGIC_ORB_COMBO";
	public const string BUNDLE_PROMPT_MSG = "GAME/BUNDLE_PROMPT_MSG";
	public const string BUNDLE_PROMPT_ACCEPT = "GAME/CHECK_IT_OUT";

	/// <summary>
	/// The theme bundle keys sit under "THEME/" rather than "GAME/".
	/// </summary>
	public const string THEME_BUNDLE_PROMPT_TITLE = "THEME/BUNDLE";
	public const string THEME_BUNDLE_PROMPT_MSG = "THEME/BUNDLE_PROMPT_MSG";

	public const string APP_INVITE_TITLE = "GAME/OFFER_APP_INVITE";
	public const string APP_INVITE_ACTION = "GAME/APP_INVITE_ACTION";
	public const string APP_INVITE_MESSAGE = "GAME/APP_INVITE_MESSAGE";

	public const string FREE_THEME_HINT = "GAME/FREE_THEME_HINT";
	public const string THEME_HINT = "GAME/THEME_HINT";

	/// <summary>
	/// Maps to "GAME/FACEBOOK_ERROR".
	/// </summary>
	public const string FACEBOOK_LOGIN_ERROR = "GAME/FACEBOOK_ERROR";
	
	public const string DAILY_LB_ERROR = "GAME/DAILY_LB_ERROR";
	/// <summary>
	/// The version variant of the daily leaderboard error.
	/// </summary>
	public const string DAILY_LB_ERROR_VERSION = "GAME/DAILY_LB_ERROR_VERSION";
	/// <summary>
	/// Maps to "DAILY_FETCH_ERROR".
	/// </summary>
	public const string DAILY_ERROR_GETTING_CHALLENGE = "GAME/DAILY_FETCH_ERROR";
	public const string DAILY_OFFLINE = "GAME/DAILY_OFFLINE";
	public const string SCORE_UNSET = "GAME/SCORE_UNSET";
	public const string CALCULATING = "GAME/CALCULATING";

	public static string FACEBOOK_LOGOUT = "GAME/FACEBOOK_LOGOUT";
	/// <summary>
	/// The login constants use "CONNECTED" and "CONNECT" keys: LOGGED_IN_NO_SAVE maps to
	/// "FACEBOOK_CONNECTED_NO_SAVE" and LOGIN maps to "FACEBOOK_CONNECT".
	/// </summary>
	public static string FACEBOOK_LOGGED_IN_NO_SAVE = "GAME/FACEBOOK_CONNECTED_NO_SAVE";
	public static string FACEBOOK_LOGGED_IN = "GAME/FACEBOOK_CONNECTED";
	public static string FACEBOOK_LOGIN = "GAME/FACEBOOK_CONNECT";
	public static string FACEBOOK_LINK = "GAME/FACEBOOK_LINK";
	public static string FACEBOOK_LOGIN_INCENTIVE_CHALLENGE = "GAME/FACEBOOK_INCENTIVE_CHALLENGE";
	public static string FACEBOOK_INCENTIVE_OPTIONS = "GAME/FACEBOOK_INCENTIVE_OPTIONS";
	public static string ERROR_LOGGING_IN_TITLE = "GAME/ERROR_LOGGING_IN_TITLE";
	/// <summary>
	/// The GPGS message variant that goes under the shared login error title above.
	/// </summary>
	public static string ERROR_LOGGING_IN_GPGS_MSG = "GAME/ERROR_LOGGING_IN_GPGS_MSG";

	public static string CLOUD_INV_GIFT_TITLE = "GAME/CLOUD_INV_GIFT_TITLE";
	/// <summary>
	/// The value "CLOUD_INV_PRIZE_TITLE" carries a _TITLE suffix that the constant's name lacks.
	/// </summary>
	public static string CLOUD_INV_GIFT_PRIZE = "GAME/CLOUD_INV_PRIZE_TITLE";

	/// <summary>
	/// Restore has a Facebook message variant and a plain one.
	/// </summary>
	public static string CLOUD_ACCOUNT_RESTORE_TITLE = "GAME/CLOUD_ACCOUNT_RESTORE_TITLE";
	public static string CLOUD_ACCOUNT_RESTORE_FB_MSG = "GAME/CLOUD_ACCOUNT_RESTORE_FB_MSG";
	public static string CLOUD_ACCOUNT_RESTORE_MSG = "GAME/CLOUD_ACCOUNT_RESTORE_MSG";
	/// <summary>
	/// A login prompt title, a Facebook message and three answer keys: no, new game and restore.
	/// </summary>
	public static string CLOUD_ACCOUNT_LOGIN_TITLE = "GAME/CLOUD_ACCOUNT_LOGIN_TITLE";
	public static string CLOUD_ACCOUNT_FB_LOGIN_MSG = "GAME/CLOUD_ACCOUNT_FB_LOGIN_MSG";
	public static string CLOUD_ACCOUNT_LOGIN_NO = "GAME/CLOUD_ACCOUNT_LOGIN_NO";
	public static string CLOUD_ACCOUNT_LOGIN_NEW_GAME = "GAME/CLOUD_ACCOUNT_LOGIN_NEW_GAME";
	public static string CLOUD_ACCOUNT_LOGIN_RESTORE = "GAME/CLOUD_ACCOUNT_LOGIN_RESTORE";

	public static string SORRY = "GAME/SORRY";
	public static string CLOUD_ACCOUNT_NONE_FOUND = "GAME/CLOUD_ACCOUNT_NONE_FOUND";

	/// <summary>
	/// Facebook cloud login errors: a title, a user-changed message and a general message.
	/// </summary>
	public static string CLOUD_FB_LOGIN_ERR_TITLE = "GAME/CLOUD_FB_LOGIN_ERR_TITLE";
	public static string CLOUD_FB_LOGIN_ERR_USER_CHANGED = "GAME/CLOUD_FB_LOGIN_ERR_USER_CHANGED";
	public static string CLOUD_FB_LOGIN_ERR = "GAME/CLOUD_FB_LOGIN_ERR";
	/// <summary>
	/// Generic decline and cancel button keys.
	/// </summary>
	public static string NO_THANKS = "GAME/NO_THANKS";
	public static string CANCEL = "GAME/CANCEL";

	/// <summary>
	/// Title and message for changing the cloud account.
	/// </summary>
	public static string CLOUD_CHANGE_ACCOUNT_TITLE = "GAME/CLOUD_CHANGE_ACCOUNT_TITLE";
	public static string CLOUD_CHANGE_ACCOUNT_MSG = "GAME/CLOUD_CHANGE_ACCOUNT_MSG";

	/// <summary>
	/// Event status, reminder, notification, quest and reward keys.
	/// </summary>
	public static string EVENT_NONE = "GAME/EVENT_NONE";
	public static string EVENT_OFFLINE = "GAME/EVENT_OFFLINE";
	public static string EVENT_UPDATE = "GAME/EVENT_UPDATE";
	public static string EVENT_TITLE = "GAME/EVENT_TITLE";
	public static string SET_REMINDER = "GAME/SET_REMINDER";
	public static string EVENT_REMINDER = "GAME/EVENT_REMINDER";
	public static string EVENT_ANNOUNCE = "GAME/EVENT_ANNOUNCE";
	public static string EVENT_START_NOTIFICATION = "GAME/EVENT_START_NOTIFICATION";
	public static string EVENT_ENDING_NOTIFICATION = "GAME/EVENT_ENDING_NOTIFICATION";
	public static string EVENT_TIME_UP = "GAME/EVENT_TIME_UP";
	/// <summary>
	/// Differs from SoundDefines.EVENT_QUEST_COMPLETE, which holds "eventQuestComplete".
	/// </summary>
	public static string EVENT_QUEST_COMPLETE = "GAME/EVENT_QUEST_COMPLETE";
	public static string EVENT_PRIZE_THEME = "GAME/EVENT_PRIZE_THEME";
	public static string EVENT_REWARD = "GAME/EVENT_REWARD";

	public static string COINS = "GAME/COINS";
	/// <summary>
	/// BOOSTS maps to "GAME/SUPER_SLING".
	/// </summary>
	public static string BOOSTS = "GAME/SUPER_SLING";
	public static string REVIVE = "GAME/REVIVE";
	public static string MORE = "GAME/MORE";
	public static string READY = "GAME/READY";
	/// <summary>
	/// Holds "GAME/SET", unlike the "SET/" prefix used by RARE and SET_SPECIAL.
	/// </summary>
	public static string SET = "GAME/SET";
}
