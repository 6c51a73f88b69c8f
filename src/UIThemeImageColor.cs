/*
 * Tints a UI Image with the current theme's colour of the configured type. It listens to
 * Game.Inventory.OnThemeChangedAction from Awake to OnDestroy and reapplies the colour in
 * OnEnable. A NONE colour type turns it off.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIThemeImageColor : MonoBehaviour 
{
	[SerializeField] private Image m_image;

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
                // With m_onlyChangeIfLocked set, recolouring happens only while the inventory's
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
        // A missing image is skipped silently.
        if (m_image != null)
        {
            m_image.color = theme.GetColor(m_colorType);
        }
    }
}
