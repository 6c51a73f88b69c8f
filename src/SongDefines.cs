/*
 * Names music tracks; DAILY_CHALLENGE reuses MAIN's "songMain" value.
 */
using UnityEngine;

public class SongDefines {

	public const string MAIN = "songMain";
	public const string AMBIENT = "songAmbient";
	public const string PACHINKO = "songPachinko";
	public const string DAILY_CHALLENGE = "songMain";
}
