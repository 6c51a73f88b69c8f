/*
 * Holds Unity tag names; the two transition tags are mutable static fields, while the rest are
 * constants.
 */
using UnityEngine;

public class TagDefines
{
	public static string TRANSITION_TO_CHALLENGE = "TransitionToChallenge";
    public static string TRANSITION_TO_MAIN = "TransitionToMain";
	public const string UNTAGGED = "Untagged";
	public const string DEATH = "Death";
	public const string DEATH_SQUASH = "DeathSquash";
	public const string CULL = "Cull";
	public const string GRAB = "Grab";
	public const string PLAYER = "Player";
}
