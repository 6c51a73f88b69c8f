/*
 * Holds level width, unspawn threshold, prize slot count and challenge start position.
 */
using UnityEngine;

public class LevelDefines
{
	public const float LEVEL_WIDTH = 4.425f;
	public const float UNSPAWN_THRESHOLD = 10;
	public const int NUM_PRIZE_SLOTS = 5;

	public static Vector3 CHALLENGE_START_POS = new Vector3(0.0f, 0.92f, 0.0f);
}
