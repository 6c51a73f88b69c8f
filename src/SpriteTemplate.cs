using UnityEngine;

/// <summary>
/// A sprite object inside a template prefab, copied onto a live object's sprite. Not valid when the
/// template has no such object.
/// </summary>
public struct SpriteTemplate
{
	private Transform m_transform;

	public SpriteTemplate(Transform transform)
	{
		m_transform = transform;
	}

	public bool IsValid { get { return m_transform != null; } }

	public Transform Transform { get { return m_transform; } }

	/// <summary>
	/// Copies the sprite, sorting order and local placement onto target and shows it. The tint is
	/// copied only with applyColour; otherwise target keeps its own.
	/// </summary>
	public void ApplyTo(Transform target, bool applyColour)
	{
		SpriteRenderer source = m_transform.GetComponent<SpriteRenderer>();
		SpriteRenderer dest = target.GetComponent<SpriteRenderer>();
		if (source != null && dest != null)
		{
			dest.sprite = source.sprite;
			dest.sortingOrder = source.sortingOrder;
			if (applyColour)
			{
				dest.color = source.color;
			}
		}
		target.localPosition = m_transform.localPosition;
		target.localRotation = m_transform.localRotation;
		target.localScale = m_transform.localScale;
		target.gameObject.SetActive(true);
	}
}
