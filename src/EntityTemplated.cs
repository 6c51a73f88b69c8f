/// <summary>
/// An entity made from a template. InitTemplate runs on every spawn and every SwitchTemplate, so it
/// must set everything the template decides.
/// </summary>
public abstract class EntityTemplated<T> : LevelEntity where T : EntityTemplateBase
{
	T m_template;

	public T Template
	{
		get { return m_template; }
	}

	/// <summary>
	/// Returns false when the entity cannot be used with this template; Spawn then despawns it.
	/// </summary>
	public abstract bool InitTemplate();

	public void SwitchTemplate(T template)
	{
		m_template = template;
		InitTemplate();
	}

	internal override bool InitFromTemplate(EntityTemplateBase template)
	{
		m_template = template as T;
		return InitTemplate();
	}
}
