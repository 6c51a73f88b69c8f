using UnityEngine;

/// <summary>
/// Shared data for one kind of entity. The EntityManager finds a template by its Id, which is the
/// template object's name, so a template named "tplStart" is found as "tplStart".
/// </summary>
public class EntityTemplateBase : MonoBehaviour
{
	public string Id
	{
		get { return name; }
	}
}
