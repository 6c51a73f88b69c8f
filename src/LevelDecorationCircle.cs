/// <summary>
/// A decoration that follows the level entity it is linked to, and stays where it is once unlinked.
/// </summary>
public class LevelDecorationCircle : LevelEntity
{
	LevelEntity m_linkedEnt;

	public LevelEntity GetLinkedEnt()
	{
		return m_linkedEnt;
	}

	public void LinkToLevelEnt(LevelEntity ent)
	{
		m_linkedEnt = ent;
	}

	public override void OnDespawn()
	{
		base.OnDespawn();
		m_linkedEnt = null;
	}

	void LateUpdate()
	{
		if (m_linkedEnt.NotNullOrDespawned())
		{
			m_transform.position = m_linkedEnt.Transform.position;
		}
	}
}
