/*
 * Holds stat key strings; AdsDefines passes LUCKY_SLINGS_PLAYED to the persistent stat lookup.
 * Values are often shorter than names, such as "prizeRefreshRare", so search by value when tracing
 * a stat.
 */
using UnityEngine;

public class StatDefines {

	public const string SESSIONS_PLAYED = "sessions";
	public const string SESSIONS_CONTIGUOUS = "sessionsContiguous";
	public const string PACHINKOS_PLAYED = "pachinkoSessions";
	/// <summary>
	/// AdsDefines allows ads once this persistent count is at least 3.
	/// </summary>
	public const string LUCKY_SLINGS_PLAYED = "luckySessions";
	public const string PRIZE_REFRESH_COUNT = "prizeRefreshCount";
	public const string PRIZE_REFRESH_SINCE_RARE = "prizeRefreshRare";
	public const string PRIZE_REFRESH_SINCE_THEME = "prizeRefreshTheme";
	public const string PRIZE_REFRESH_SINCE_APP_INVITE = "prizeRefreshInvite";
	public const string APP_INVITE_OFFER_SINCE_PRIZE_REFRESH = "inviteOffersSincePrizeRefresh";
	public const string SESSIONS_SINCE_PURCHASE_OFFER = "sessionsSincePurchaseOffer";
	public const string HIGHEST_PURCHASED_TIER = "highestPurchasedTier";
	public const string TOTAL_DISTANCE = "totalDist";
	public const string TOTAL_APP_INVITES = "appInvites";
}
