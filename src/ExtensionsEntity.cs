/// <summary>
/// Tests for a live entity: not null, not destroyed and currently spawned.
/// </summary>
public static class ExtensionsEntity
{
	public static bool NotNullOrDespawned(this EntityBase entity)
	{
		return entity != null && entity.IsSpawned;
	}

	public static bool IsNullOrDespawned(this EntityBase entity)
	{
		return !entity.NotNullOrDespawned();
	}
}
