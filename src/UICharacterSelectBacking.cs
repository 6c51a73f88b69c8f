/*
 * Sets a character-select backing from a CharacterSet: the background sprite, plus a detail
 * pattern whose size, twinkle particles, sprite and tint follow the set. Transform exposes the
 * RectTransform that Awake caches.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICharacterSelectBacking : MonoBehaviour
{
	[SerializeField] Image m_tex;
	[SerializeField] Image m_detail;
	[SerializeField] ParticleSystem m_rareTwinkles;
	RectTransform m_trans;

	CharacterSet m_currentSet;

	public RectTransform Transform{ get{ return m_trans; } }

	void Awake()
	{
		m_trans = GetComponent<RectTransform>();
	}

	public void SetBacking(CharacterSet charSet)
	{
		if(charSet != m_currentSet)
		{
			if(m_tex.NotNull())
			{
				m_tex.sprite = charSet.BgTex;
			}

			if(m_detail.NotNull())
			{
				// Rare, premium and seasonal sets get the larger detail size with twinkles on. Any
				// other occurrence type gets the regular size with twinkles off. The twinkles are
				// only switched when m_detail is assigned.
				if(charSet.Occurence == CharacterTemplate.OccurenceType.RARE || 
					charSet.Occurence == CharacterTemplate.OccurenceType.PREMIUM ||
					charSet.Occurence == CharacterTemplate.OccurenceType.SEASONAL )
				{
					m_detail.rectTransform.sizeDelta = UIDefines.m_detailSizeRare;
					m_rareTwinkles.gameObject.SetActive(true);
				}
				else
				{
					m_detail.rectTransform.sizeDelta = UIDefines.m_detailSizeRegular;
					m_rareTwinkles.gameObject.SetActive(false);
				}

				m_detail.sprite = UIResourceTextures.GetPatternSprite(charSet.Id);
				m_detail.color = charSet.DetailColor;
			}
		}
	}
}
