/*
 * Holds keys for coin, ad, social and timer offers, plus one store product id.
 */
using UnityEngine;

public class OfferDefines {

	public const string COIN_DOUBLE_FOR_AD = "coinDoubleForAd";
	public const string COIN_TRIPLE_FOR_AD = "coinTripleForAd";
	public const string COINS_FOR_AD = "coinsForAd";
	public const string MORE_COINS_FOR_AD = "moreCoinsForAd";
	public const string COINS_FOR_CHALLENGE = "coinsForChallenge";
	public const string REVIVE_FOR_COINS = "reviveForCoins";
	public const string COINS_SHARE_REPLAY = "shareReplay";
	public const string COINS_APP_INVITE = "googleAppInvite";
	public const string COIN_PURCHASE_SPECIAL_0 = "purchaseCoins0Special";
	public const string COIN_PURCHASE_SPECIAL_1 = "purchaseCoins1Special";
	public const string FACEBOOK_CONNECT = "facebookConnect";
	/// <summary>
	/// The value "luckySlingTime" matches neither the constant's name nor
	/// TermDefines.NEXT_LUCKY_SLING, which holds "GAME/PUSH".
	/// </summary>
	public const string NEXT_LUCKY_SLING = "luckySlingTime";
	public const string GO_ONLINE = "goOnline";
	public const string GAMEPLAY_TIP = "gameplayTip";

	/// <summary>
	/// Unlike the camelCase offer keys, this is a dotted store product identifier.
	/// </summary>
	public const string PRODUCT_ID_RANDOM_CHARACTER = "com.torlavan.sling.random";
}
