/*
 * Holds backend stat and item keys; "unlocks" is the same literal key that HatDefines reads and
 * writes in item custom data.
 */
using UnityEngine;

public class BackendDefines
{
	public const string PLAYER_STAT_NORMAL_SCORE = "easy";
	public const string PLAYER_STAT_DAILY_SCORE = "dailyChallengeTime";
	public const string PLAYER_STAT_TOTAL_CHARACTERS = "kongs";

	public const int NUM_KONGS_FOR_LOGIN = 4;

	public const string ITEM_CUSTOM_DATA_KEY_UNLOCK_BITS = "unlocks";
}
