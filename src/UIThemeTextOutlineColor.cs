/*
 * Sets a text Outline's effect colour from the current theme. It follows theme changes from Awake
 * to OnDestroy and reapplies the colour on enable. A NONE colour type leaves the outline
 * untouched.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIThemeTextOutlineColor : MonoBehaviour 
{
	[SerializeField] private Outline m_outline;

	[SerializeField] private ThemeTemplate.ColorType m_colorType;
    
	private void Awake()
    {
        Game.Inventory.OnThemeChangedAction += OnThemeChanged;
	}

	private void OnDestroy()
    {
        Game.Inventory.OnThemeChangedAction -= OnThemeChanged;
	}

    private void OnThemeChanged(ThemeTemplate theme)
    {
        // Unlike the image and text colour variants, there is no locked-only option, so every
        // theme change recolours the outline.
        if (m_colorType != ThemeTemplate.ColorType.NONE)
        {
            SetThemeColor(theme);
        }
    }


    void OnEnable()
    {
        if (m_colorType != ThemeTemplate.ColorType.NONE)
        {
            SetThemeColor(Game.Inventory.CurrentTheme);
        }
    }

    private void SetThemeColor(ThemeTemplate theme)
    {
        if (m_outline != null)
        {
            m_outline.effectColor = theme.GetColor(m_colorType);
        }
    }
}
