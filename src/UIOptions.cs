/*
 * Options screen that copies the current music, sound, replay and notification settings onto
 * sliders when shown, and writes them back when the player moves a slider. It also keeps the login
 * button text in step with the backend, shows news or a generic follow message, and routes buttons
 * to other screens or external pages. Sliders hold 0 for off and 1 for on, and each change handler
 * reads the value through an int cast.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIOptions : UIScreen
{
	[SerializeField] private Slider m_musicToggle;
	[SerializeField] private Slider m_sfxToggle;
	[SerializeField] private Slider m_notificationsToggle;
	[SerializeField] private Slider m_replaysToggle;
	[SerializeField] private GameObject m_replaysToggleContainer;
	[SerializeField] private GameObject m_notificationsButtonContainer;
	[SerializeField] private Text m_facebookButtonText;
	[SerializeField] private Text m_facebookText;
	[SerializeField] private GameObject m_facebookTick;
	[SerializeField] private RawImage m_newsImage = null;
	[SerializeField] private Text m_newsText = null;
	[SerializeField] private GameObject m_newsButtonContainer = null;

	private float m_facebookCheckTimer;

	/// <summary>
	/// True only while OnEnable sets slider values, so OnChangeNotifications can ignore those
	/// assignments as player input.
	/// </summary>
	private bool m_enabling;

	public void OnEnable()
	{
		m_enabling = true;
		bool music = Game.MusicManager.MusicEnabled;
		bool sfx = Sound.IsSFXEnabled();
		m_musicToggle.value = music == false ? 0 : 1;
		m_sfxToggle.value = sfx == false ? 0 : 1;
		// The replay toggle is optional; when present, it is shown only if recording is available.
		if (m_replaysToggleContainer != null)
		{
			if (Replays.IsRecordingAvailable() == true)
			{
				m_replaysToggleContainer.SetActive(true);
				m_replaysToggle.value = Replays.IsRecordingEnabled() == false ? 0 : 1;
			}
			else
			{
				m_replaysToggleContainer.SetActive(false);
			}
		}

		if (Game.Offers.SupportsNotifications())
		{
			// The notifications toggle is hidden when notifications are unsupported or switched
			// off entirely; otherwise it shows as on only for ACCEPTED.
			if (Game.Save.GetNotificationState() == GameSave.NotificationState.NOTIFICATIONS_OFF)
			{
				m_notificationsButtonContainer.gameObject.SetActive(false);
			}
			else
			{
				m_notificationsButtonContainer.gameObject.SetActive(true);
				bool notifications = Game.Save.GetNotificationState() == GameSave.NotificationState.ACCEPTED;
				m_notificationsToggle.value = notifications == false ? 0 : 1;
			}
		}
		else
		{
			m_notificationsButtonContainer.gameObject.SetActive(false);
		}

		SetFacebookButton();
		SetUpNews();

		m_enabling = false;
	}

	private void SetFacebookButton()
	{
		if (Game.Backend.IsLoggedInAndOnFacebook())
		{
			m_facebookButtonText.text = StringTable.Localise(TermDefines.FACEBOOK_LOGOUT);
			m_facebookText.text = StringTable.Localise(TermDefines.FACEBOOK_LOGGED_IN);
			m_facebookTick.SetActive(true);
		}
		else
		{
			m_facebookButtonText.text = StringTable.Localise(TermDefines.FACEBOOK_LOGIN);
			m_facebookText.text = StringTable.Localise(TermDefines.FACEBOOK_INCENTIVE_OPTIONS);
			m_facebookTick.SetActive(false);
		}
	}

	private void Update()
	{
		// The timer starts at zero, so the first frame only counts down and the next one
		// refreshes; after that, the button text refreshes about once per second.
		if (m_facebookCheckTimer < 0)
		{
			SetFacebookButton();
			m_facebookCheckTimer = 1.0f;
		}
		else
		{
			m_facebookCheckTimer -= Time.deltaTime;
		}
	}

	private void SetUpNews()
	{
		NewsClient.NewsUpdate.LocalNews news = Game.Instance.News.GetNews();

		// Acknowledge is called only when there is news, after it has been shown.
		if (news.NotNull() == true)
		{
			m_newsText.text = news.txt;

			if (m_newsButtonContainer.NotNull() == true)
			{
				// The link button appears only when the news has a link.
				m_newsButtonContainer.SetActive(news.url.NotNullOrEmpty());
			}

			if (Game.Instance.News.NewsImage != null)
			{
				m_newsImage.gameObject.SetActive(true);
				m_newsImage.texture = Game.Instance.News.NewsImage;
			}
			else
			{
				m_newsImage.gameObject.SetActive(false);
			}

			Game.Instance.News.Acknowledge();
		}
		else // No news so just display "Get the latest" And Follow facebook
		{
			m_newsText.text = StringTable.Localise(TermDefines.NEWS_GENERIC);
			m_newsButtonContainer.SetActive(true);

			m_newsImage.gameObject.SetActive(false);
		}
	}

	public void OnClickedNews()
	{
		NewsClient.NewsUpdate.LocalNews news = Game.Instance.News.GetNews();

		// News with a link opens it, passing its second link too; otherwise the page follow is
		// used, matching the generic text that SetUpNews shows.
		if (news.NotNull() == true && news.url.NotNullOrEmpty() == true)
		{
			NativeUtils.OpenUrl(news.url, news.url2);
		}
		else
		{
			string uri = "YOUR_FACEBOOK_PAGE_ID";
			NativeUtils.FollowFacebook(uri);
		}
	}

	public void OnClickedRestorePurchases()
	{
		Game.StoreManager.RestorePurchases();
		Game.StoreManager.ConsumeUnconsumedProducts();
	}

	public void LeaveFeedback()
	{
		Game.OpenFeedbackPage();
	}

	public void OnChangeMusic()
	{
		// Casting truncates, so only a value of 1 or more counts as on.
		int val = (int)m_musicToggle.value;
		Game.MusicManager.MusicEnabled = val > 0;

		Sound.Play("uiButtonDown");
	}

	public void OnReminders()
	{
		Game.UI.SwitchScreen(this, Game.UI.Reminders);
	}

	public void OnChangeSFX()
	{
		int val = (int)m_sfxToggle.value;
		Sound.SetSFXEnabled(val > 0);
		Sound.Play("uiButtonDown");
	}

	public void OnChangeReplaysOption()
	{
		int val = (int)m_replaysToggle.value;
		Replays.SetReplaysEnabled(val > 0);
		Sound.Play("uiButtonDown");
	}

	public void OnBack()
	{
		Game.UI.SwitchScreen(this, Game.UI.Title, Game.UI.Title.ShowEntities);
	}

	public void OnChangeNotifications()
	{
		if (!m_enabling)
		{
			bool notifications = m_notificationsToggle.value > 0;
			GameSave.NotificationState state = Game.Save.GetNotificationState();

			// Switching on saves accepted when permission is already granted; otherwise a player
			// who never saw the request is asked first.
			if (notifications && state != GameSave.NotificationState.ACCEPTED)
			{
				if (!Game.Offers.NotificationPermissionsGranted())
				{
					// Only the never-requested case registers with the platform. A player who
					// declined after being asked is marked accepted without registering again. Any
					// other state stays unchanged, though the sound still plays.
					if (Game.Save.GetNotificationState() == GameSave.NotificationState.DECLINED_NEVER_REQUESTED)
					{
						Game.Offers.RegisterForNotifications();
						Game.Save.SetNotificationState(GameSave.NotificationState.ACCEPTED);
					}
					else if (Game.Save.GetNotificationState() == GameSave.NotificationState.DECLINED_REQUESTED)
					{
						Game.Save.SetNotificationState(GameSave.NotificationState.ACCEPTED);
					}
				}
				else
				{
					Game.Save.SetNotificationState(GameSave.NotificationState.ACCEPTED);
				}

				Sound.Play("uiButtonDown");
			}
			else if (!notifications && state == GameSave.NotificationState.ACCEPTED)
			{
				Game.Save.SetNotificationState(GameSave.NotificationState.DECLINED_REQUESTED);
				Sound.Play("uiButtonDown");
			}
		}
	}

	public void OnClickPrivacy()
	{
		NativeUtils.OpenUrl("http://studio.example/legal/privacy.html");
	}

	public void OnClickSupport()
	{
		NativeUtils.OpenSupportLink();
	}

	public void OnClickCredits()
	{
		Game.UI.SwitchScreen(this, Game.UI.Credits);
	}

	public void OnClickLanguageSelect()
	{
		Game.UI.SwitchScreen(this, Game.UI.LanguageSelect);
	}

	public void OnFacebookButton()
	{
		// The button logs out when already logged in and logs in otherwise; its text catches up
		// within about a second through Update.
		if (Game.Backend.IsLoggedInAndOnFacebook())
		{
			Game.Backend.LogoutFromFacebook();
		}
		else
		{
			Game.Backend.LoginWithFacebook();
		}
	}

	public void OnRestoreAccountsButton()
	{
		Game.Backend.TriggerManualRestore();
	}
}
