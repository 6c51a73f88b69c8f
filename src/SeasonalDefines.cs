/*
 * Holds three GAME/ text keys for a live event's end text and its default push title and body.
 */
using UnityEngine;

public class SeasonalDefines
{
	public const string LIVE_EVENT_ENDS = "GAME/LIVE_EVENT_ENDS";
	public const string LIVE_EVENT_PUSH_DEFAULT_TITLE = "GAME/LIVE_EVENT_PUSH_DEFAULT_TITLE";
	public const string LIVE_EVENT_PUSH_DEFAULT_BODY = "GAME/LIVE_EVENT_PUSH_DEFAULT_BODY";
}
