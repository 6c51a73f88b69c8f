/// <summary>
/// Bonuses bought or won ahead of a run. The values index Inventory's bonus records, so the order is fixed.
/// </summary>
public enum GameBonus
{
	AUTO_REVIVE = 0,
	HEAD_START = 1,
	TOTAL = 2
}
