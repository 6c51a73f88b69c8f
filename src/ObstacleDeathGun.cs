/// <summary>
/// An obstacle that kills with flame; the results screen shows its own death layout for it.
/// </summary>
public class ObstacleDeathGun : LevelEntity
{
}
