using System;

/// <summary>
/// RegrowthSelectionParams as the server's live-event data writes them; a maxChance of 0 means "not set".
/// </summary>
[Serializable]
public class RegrowthSelectionParamsJSON
{
	public float maxChance;
	public float minChance;
	public int regrowthUpdates;
}
