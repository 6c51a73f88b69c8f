/*
 * Swaps a UI Image's sprite for the current theme's image of the configured type, and does so
 * again on each theme change. It subscribes to Game.Inventory.OnThemeChangedAction in Awake and
 * unsubscribes in OnDestroy. OnEnable applies the current theme, so an object that was disabled
 * during a change catches up.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>Adjusts an image for the theme</summary>
public class UIThemeImage : MonoBehaviour 
{
	[SerializeField] private Image m_image;
    [SerializeField] private ThemeTemplate.ImageType m_imageType;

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
        if(m_imageType == ThemeTemplate.ImageType.NONE)
        {
            return;
        }

        if (!m_onlyChangeIfLocked)
        {            
            if (m_image != null)
            {
                SetThemeImage(theme);
            }
        }
        else
        {   // Only adjust colors for characters that have special colors while the theme is locked
            // With m_onlyChangeIfLocked set, the swap happens only while the inventory's current
            // theme is not unlocked. The check uses the current theme, not the theme argument.
            if (!Game.Inventory.IsThemeUnlocked(Game.Inventory.CurrentTheme, false))
            {
                if (m_image != null)
                {
                    SetThemeImage(theme);
                }
            }
        }
    }

    void OnEnable()
    {
        if (m_imageType != ThemeTemplate.ImageType.NONE)
        {
            // Unlike OnThemeChanged, this path does not test m_image first, so a missing image is
            // reported by the error in SetThemeImage.
            SetThemeImage(Game.Inventory.CurrentTheme);
        }
    }


    private void SetThemeImage(ThemeTemplate theme)
    {
        if(m_image != null)
        {
            m_image.sprite = theme.GetImage(m_imageType);
        }
        else
        {
            Debug.LogError(name + " UIThemeImage is missing m_image");
        }
    }
}
