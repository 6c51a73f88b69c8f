/// <summary>
/// How a level entity moves in LevelEntity.UpdateLevelEntity.
/// </summary>
public enum MoveOption
{
	NONE,
	FLYING,
	NORMAL,
}
