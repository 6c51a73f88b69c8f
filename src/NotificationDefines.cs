/*
 * Holds local notification settings: the push hour window, a distinct id per notification kind,
 * and sound and icon names. DailyChallengeManager schedules its rollover reminder with id 4 and
 * the prizes sound.
 */
using UnityEngine;

public class NotificationDefines
{
	public const int MIN_PUSH_HOUR = 8;		// 8am
	public const int MAX_PUSH_HOUR = 21;	// 9pm

	public const int NOTIFY_ID_LUCKY_SLING = 1;
	public const int NOTIFY_ID_PRIZES = 2;
	public const int NOTIFY_ID_LUCKY_SLING_WEEKLY = 3;
	public const int NOTIFY_ID_DAILY_CHALLENGE_ROLLOVER = 4;
	public const int NOTIFY_ID_LIVE_EVENTS = 5;

	public const string NOTIFY_SOUND_LUCKY_SLING = "notify_sling";
	public const string NOTIFY_SOUND_PRIZES = "notify_prizes";
	public const string NOTIFY_ICON = "notify_icon";
}
