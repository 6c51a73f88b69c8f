using UnityEngine;

/// <summary>
/// One limb slot of a live character, jointed to the body or the face, showing a template limb's sprite.
/// </summary>
public class Limb : MonoBehaviour
{
	[SerializeField]
	private Joint2D m_joint;

	private CharacterTemplateLimb m_template;
	private SpriteRenderer m_sprite;

	public CharacterTemplateLimb Template { get { return m_template; } }
	public Joint2D Joint { get { return m_joint; } }
	public bool IsInUse { get { return m_template != null; } }
	public bool IsGrabbingLimb { get { return m_template != null && m_template.m_isGrabbingLimb; } }

	/// <summary>
	/// A null template leaves the slot unused and switched off.
	/// </summary>
	public void InitTemplate(CharacterTemplateLimb template, CharacterTemplate character)
	{
		m_template = template;
		if (template == null)
		{
			gameObject.SetActive(false);
			return;
		}
		new SpriteTemplate(template.transform).ApplyTo(transform, true);
		Show();
	}

	public void Show()
	{
		SetVisible(true);
	}

	public void Hide()
	{
		SetVisible(false);
	}

	private void SetVisible(bool visible)
	{
		if (m_sprite == null)
		{
			m_sprite = GetComponent<SpriteRenderer>();
		}
		if (m_sprite != null)
		{
			m_sprite.enabled = visible;
		}
	}
}
