/*
 * Holds the daily challenge unlock threshold and its theme key.
 */
using UnityEngine;

public class DailyChallengeDefines
{
	public const int MIN_CHARACTERS_TO_UNLOCK = 5;
	
	public const string CHALLENGE_THEME = "themeChallenge";
}
