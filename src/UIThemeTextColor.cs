/*
 * Colours a UI Text with the current theme's colour of the configured type. It subscribes to theme
 * changes in Awake, unsubscribes in OnDestroy, and reapplies the colour in OnEnable. A NONE colour
 * type disables it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIThemeTextColor : MonoBehaviour 
{
	[SerializeField] private Text m_text;

    [SerializeField] private ThemeTemplate.ColorType m_colorType;
    [SerializeField] private bool m_onlyChangeIfLocked;
    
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
        if (m_colorType != ThemeTemplate.ColorType.NONE)
        {
            if (!m_onlyChangeIfLocked)
            {
                SetThemeColor(theme);
            }
            else
            {   // Only adjust colors for characters that have special colors while the theme is locked
                // When m_onlyChangeIfLocked is set, the text changes only while the inventory's
                // current theme is not unlocked.
                if (!Game.Inventory.IsThemeUnlocked(Game.Inventory.CurrentTheme, false))
                {
                    SetThemeColor(theme);
                }
            }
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
        if (m_text != null)
        {
            m_text.color = theme.GetColor(m_colorType);
        }
    }
}
