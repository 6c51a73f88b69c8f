/// <summary>
/// A projectile fired in the level; all of them are despawned when the player is revived.
/// </summary>
public class LevelProjectile : LevelEntity
{
}
