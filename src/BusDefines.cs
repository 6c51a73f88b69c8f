/*
 * Holds a single string constant, "Level", for callers that refer to it by name.
 */
using UnityEngine;

public class BusDefines {
	
	public const string LEVEL = "Level";
	
}
