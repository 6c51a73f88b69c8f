using System;
using UnityEngine;

/// <summary>
/// A look for the game: colours, images and songs, a hat that goes with it, and the larger art
/// (logos, background blur) loaded from Resources only while the theme is in use.
/// </summary>
public class ThemeTemplate : ScriptableObject
{
	/// <summary>
	/// The values index m_colors.
	/// </summary>
	public enum ColorType
	{
		NONE,
		THEME_NAME,
		CHALLENGE_BACKING
	}

	/// <summary>
	/// The values index m_buttonColors.
	/// </summary>
	public enum ButtonColorType
	{
		NONE,
		STRIKING,
		NAVIGATION,
		NEGATIVE,
		SUBTLE,
		EVENT
	}

	/// <summary>
	/// The values index m_images.
	/// </summary>
	public enum ImageType
	{
		NONE
	}

	/// <summary>
	/// The art the theme holds only while loaded.
	/// </summary>
	public class LoadedResources
	{
		public Sprite m_logo;
		public Sprite m_logoLuckySling;
		public Texture m_backgroundBlur;
	}

	[SerializeField]
	private string m_id;
	[SerializeField]
	private string m_displayName;
	[SerializeField]
	private string m_displayDescription;
	[SerializeField]
	private HatDefines.HatId m_themeHat;
	[SerializeField]
	private CharacterDisposition m_dispositionOverride;
	/// <summary>
	/// The Id of the prize character that unlocks this theme when won.
	/// </summary>
	[SerializeField]
	private string m_prizeCharacter;

	[SerializeField]
	private Color[] m_colors;
	[SerializeField]
	private Color[] m_buttonColors;
	[SerializeField]
	private Sprite[] m_images;

	[SerializeField]
	private string m_musicMain = "songMain";
	[SerializeField]
	private string m_musicAmbient = "songAmbient";

	[SerializeField]
	private string m_logoPath;
	[SerializeField]
	private string m_logoLuckySlingPath;
	[SerializeField]
	private string m_backgroundBlurPath;

	[NonSerialized]
	private LoadedResources m_loaded;

	public string Id { get { return m_id; } }
	public string DisplayName { get { return m_displayName; } }
	public string DisplayDescription { get { return m_displayDescription; } }
	/// <summary>
	/// Characters wearing this hat take the theme's DispositionOverride.
	/// </summary>
	public HatDefines.HatId ThemeHat { get { return m_themeHat; } }
	public CharacterDisposition DispositionOverride { get { return m_dispositionOverride; } }

	/// <summary>
	/// White when the theme sets no colour of that type.
	/// </summary>
	public Color GetColor(ColorType type)
	{
		return m_colors.InRange((int)type) ? m_colors[(int)type] : Color.white;
	}

	public Color GetButtonColor(ButtonColorType type)
	{
		return m_buttonColors.InRange((int)type) ? m_buttonColors[(int)type] : Color.white;
	}

	/// <summary>
	/// Null when the theme sets no image of that type.
	/// </summary>
	public Sprite GetImage(ImageType type)
	{
		return m_images.InRange((int)type) ? m_images[(int)type] : null;
	}

	public string GetMusicMain()
	{
		return m_musicMain;
	}

	public string GetMusicAmbient()
	{
		return m_musicAmbient;
	}

	public CharacterTemplate GetPrizeCharacter()
	{
		if (m_prizeCharacter.IsNullOrEmpty())
		{
			return null;
		}
		return Game.Entities.GetTemplate<CharacterTemplate>("character", m_prizeCharacter);
	}

	/// <summary>
	/// Null while the theme is not loaded.
	/// </summary>
	public LoadedResources GetLoadedResources()
	{
		return m_loaded;
	}

	public void LoadAssets()
	{
		if (m_loaded != null)
		{
			return;
		}
		m_loaded = new LoadedResources();
		m_loaded.m_logo = Resources.Load<Sprite>(m_logoPath);
		m_loaded.m_logoLuckySling = Resources.Load<Sprite>(m_logoLuckySlingPath);
		m_loaded.m_backgroundBlur = Resources.Load<Texture>(m_backgroundBlurPath);
	}

	public void UnloadAssets()
	{
		if (m_loaded == null)
		{
			return;
		}
		Resources.UnloadAsset(m_loaded.m_logo);
		Resources.UnloadAsset(m_loaded.m_logoLuckySling);
		Resources.UnloadAsset(m_loaded.m_backgroundBlur);
		m_loaded = null;
	}
}
