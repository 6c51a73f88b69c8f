/*
 * Settings popup for the platform game services. It slides its panel up over a darkening backdrop
 * and keeps a slider and the Google Play buttons in step with the native service. Moving the
 * slider writes the enabled preference and raises a switching flag. Update waits until the service
 * is no longer busy, then reads the stored preference back into the slider. The leaderboard and
 * achievement actions log in first when the player is not logged in, and otherwise open the native
 * UI.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGameServices : UIScreen
{
	[SerializeField]
	private RectTransform m_darkness;

	[SerializeField]
	private GameObject m_panel;

	[SerializeField]
	private Slider m_gameServiceToggle;

	[SerializeField]
	private UIButton m_googlePlayLeaderboards;

	[SerializeField]
	private UIButton m_googlePlayAchievements;

	private bool m_switchingGameServicesState;

	/// <summary>
	/// The panel's resting local Y, captured in Awake before any tween moves it. Show and Dismiss
	/// animate between this value and 200 units below it.
	/// </summary>
	private float m_originalPos;

	private void Awake()
	{
		m_originalPos = m_panel.transform.localPosition.y;
	}

	public override void Show()
	{
		base.Show();
		// Example: with a resting Y of 0, the panel starts at -200 and eases out to 0 over 0.3 s.
		// Meanwhile the backdrop fades from clear to 0.5 alpha over 0.2 s.
		m_panel.transform.SetLocalPosY(m_originalPos - 200f);
		m_darkness.GetComponent<Image>().color = Color.clear;
		LeanTween.moveLocalY(m_panel, m_originalPos, 0.3f).setEase(LeanTweenType.easeOutExpo);
		LeanTween.alpha(m_darkness, 0.5f, 0.2f).setRecursive(false);
		InternalSetGameServicesToggle();
	}

	private void Update()
	{
		// On Google Play only, the two buttons are usable just while the player is logged in; this
		// is checked again every frame.
		if (Game.GameServicesNative.NotNull() && Game.GameServicesNative.Provider == GameServices.GameServicesProvider.GOOGLE_PLAY)
		{
			bool interactable = Game.GameServicesNative.IsLoggedIn();
			m_googlePlayLeaderboards.ButtonEnabled = interactable;
			m_googlePlayAchievements.ButtonEnabled = interactable;
		}
		// While the flag is set, OnChangeGameService ignores slider moves. Once the service is
		// idle, the slider is resynced from the stored preference, so the slider shows whatever
		// the service actually kept.
		if (m_switchingGameServicesState && !Game.GameServicesNative.IsBusy())
		{
			m_switchingGameServicesState = false;
			InternalSetGameServicesToggle();
		}
	}

	public void Dismiss()
	{
		// Hide runs only when the slide-out tween completes.
		LeanTween.moveLocalY(m_panel, m_originalPos - 200f, 0.3f).setEase(LeanTweenType.easeInQuad).setOnComplete(Hide);
		LeanTween.alpha(m_darkness, 0f, 0.3f).setRecursive(false);
	}

	private void InternalSetGameServicesToggle()
	{
		// Any preference other than DISABLED shows as 1, meaning on.
		m_gameServiceToggle.value = ((Game.GameServicesNative.EnabledPreference == GameServices.GameServicesPreference.DISABLED) ? 0 : 1);
	}

	public void OnChangeGameService()
	{
		if (!m_switchingGameServicesState)
		{
			// The cast truncates, so any slider value below 1 counts as disabled.
			int toggleValue = (int)m_gameServiceToggle.value;
			Game.GameServicesNative.EnabledPreference = ((toggleValue <= 0) ? GameServices.GameServicesPreference.DISABLED : GameServices.GameServicesPreference.ENABLED);
			Sound.Play("uiButtonDown");
			m_switchingGameServicesState = true;
		}
	}

	public void OnPressedGameCenter()
	{
		// Taps are ignored while the service is busy. ShowLeaderboards and ShowAchievements below
		// make no such check.
		if (!Game.GameServicesNative.IsBusy())
		{
			if (!Game.GameServicesNative.IsLoggedIn())
			{
				Game.GameServicesNative.LogIn();
			}
			else
			{
				Game.GameServicesNative.ShowNativeLeaderboardUI();
			}
		}
	}

	public void ShowLeaderboards()
	{
		if (!Game.GameServicesNative.IsLoggedIn())
		{
			Game.GameServicesNative.LogIn();
		}
		else
		{
			Game.GameServicesNative.ShowNativeLeaderboardUI();
		}
	}

	public void ShowAchievements()
	{
		if (!Game.GameServicesNative.IsLoggedIn())
		{
			Game.GameServicesNative.LogIn();
		}
		else
		{
			Game.GameServicesNative.ShowNativeAchievementUI();
		}
	}
}
