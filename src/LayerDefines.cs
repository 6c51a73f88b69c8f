/*
 * Holds Unity layer names for the player, level, death zones, grab nodes, collectibles, prize
 * rendering, grab handles and bounds.
 */
using UnityEngine;

public class LayerDefines
{
	public const string PLAYER = "Player";
	public const string LEVEL = "Level";
	public const string DEATH = "Death";
	public const string NODE = "GrabNode";
	public const string COLLECTIBLE = "Collectible";
	public const string PRIZE_RENDER = "PrizeRender";
	public const string GRAB_HANDLE = "GrabHandle";
	public const string BOUNDS = "Bounds";
}
