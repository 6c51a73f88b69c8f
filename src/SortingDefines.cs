/*
 * Holds Unity sorting layer names, with separate even and odd player layers beside back, shadow,
 * primary and front ones.
 */
using UnityEngine;

public class SortingDefines
{
	public const string BACKGROUND = "Background";
	public const string PLAYER_BACK = "PlayerBack";
	public const string PLAYER_SHADOW = "PlayerShadow";
	public const string PLAYER_EVEN = "Player";
	public const string PLAYER_ODD = "PlayerOdd";
	public const string PLAYER_PRIMARY = "PlayerPrimary";
	public const string PLAYER_FRONT = "PlayerFront";
	public const string DEFAULT = "Default";
}
