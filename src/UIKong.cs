/*
 * Assigns the configured character sprite to the image on enable and clears it on disable. The
 * sprite is therefore referenced only while the object is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIKong : MonoBehaviour
{
	[SerializeField]
	private Image m_image;

	[SerializeField]
	private UIResourceTextures.KongSprites m_kong;

	private void OnEnable()
	{
		if (m_image != null)
		{
			m_image.sprite = UIResourceTextures.GetKongSprite(m_kong);
		}
	}

	private void OnDisable()
	{
		if (m_image != null)
		{
			m_image.sprite = null;
		}
	}
}
