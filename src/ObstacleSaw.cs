/// <summary>
/// A saw obstacle; the results screen shows its own death layout for it.
/// </summary>
public class ObstacleSaw : LevelEntity
{
}
