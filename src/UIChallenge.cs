/*
 * Drives the daily challenge screen: the darkness overlay states, the once-per-second rollover
 * countdown, the life hearts and the coin or rewarded-video refill buttons. Init has to run first,
 * since it records the starting life count and subscribes to ad completion. When a life is lost,
 * SetUpScreen enlarges the heart holder and SetupLives starts a chain of delayed tweens,
 * InflateHeart then PopHeart then MoveHeartsBack, which ends by respawning the player and
 * refreshing the refill buttons. m_displayedNumLives holds the count the hearts currently show,
 * and comparing it with the manager's count decides whether to animate a loss.
 */
using System.Text;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

public class UIChallenge : UIScreen
{
	/// <summary>
	/// Anchored position of the heart holder while a lost life is animated; MoveHeartsBack tweens
	/// the holder back to zero.
	/// </summary>
	private static Vector2 m_lifeHolderBigPos = new Vector2(-243f,161f);
	/// <summary>
	/// Scale a single heart inflates to before it pops, and the scale it is reset to afterwards.
	/// </summary>
	private static Vector3 m_bigLifeScale = new Vector3(1.1f, 1.1f, 1f);
  private static Vector3 m_originalLifeScale = new Vector3(0.8f, 0.8f, 1f);

  [SerializeField]
  private CanvasGroup[] m_interactables;

  [SerializeField]
  private UILeaderboard m_leaderboard;
  public UILeaderboard Leaderboard { get { return m_leaderboard; } }
  [SerializeField]
  private ScrollRect m_leaderboardScroller;

  [SerializeField]
  private Image[] m_lives;

  [SerializeField]
  private RectTransform m_lifeHolder;
  [SerializeField]
  private Text m_livesText;

  [SerializeField]
  private Sprite m_heartFull;
  [SerializeField]
  private Sprite m_heartEmpty;

  [SerializeField]
  private UIButton m_retryCoinsButton;
  [SerializeField]
  private UIButton m_retryAdButton;
  [SerializeField]
  private GameObject m_livesPulse;

  [SerializeField]
  private UITallyText m_coins;
	[SerializeField]
	private Text m_timer;
  [SerializeField]
  private Text m_challengeName;

  [SerializeField]
  private Image m_starIndicator;

  [SerializeField]
  private CanvasGroup m_darkness;

  [SerializeField]
  private GameObject m_playerBlocker;

  [SerializeField]
  private RectTransform m_lowerDarkness;
  [SerializeField]
  private RectTransform m_noLivesDarkness;

	[SerializeField]
	private GameObject m_uiBlocker;

  [SerializeField]
  private GameObject m_videoIcon;
  [SerializeField]
  private GameObject m_videoLoadingIcon;
  private const float ADVERTISING_TIMEOUT_TIME_iOS_LONG = 40;
  private const float ADVERTISING_TIMEOUT_TIME_iOS_SHORT = 10f;
  private const float ADVERTISING_TIMEOUT_TIME_ANDROID = 5f;
  float m_AdvertisingTimeOutTimer = 0;
  /// <summary>
  /// Set by OnRetryAd, and cleared by OnAdComplete and OnEnable.
  /// </summary>
  bool m_AdvertisingWasStarted = false;

  /// <summary>
  /// Number of hearts currently drawn as full; it starts at 3 and is compared with the manager's
  /// life count to detect a life to animate away.
  /// </summary>
  private int m_displayedNumLives = 3;
  public int NumLivesDisplayed { get { return m_displayedNumLives; } }

  /// <summary>
  /// Seconds since the countdown text was last rebuilt; Show sets it to 0, so the first refresh
  /// waits a full second.
  /// </summary>
  float m_secondsTimer = 1f;

	/// <summary>
	/// Reused builders, so the per-second countdown refresh creates no new builders.
	/// </summary>
	private StringBuilder m_tempTimerText = new StringBuilder(128);
	private StringBuilder m_tempTimer = new StringBuilder(8);

	// Use this for initialization
	void Awake ()
	{
	}

  private bool IsSettled()
  {
    // True when the camera's y is within one unit of its start position; for example, y 10.4
    // against a start of 10 gives true.
    return Mathf.Abs( Game.Camera.Position.y - Game.Camera.StartPos) < 1f;
  }

  public override void Show()
  {
		m_secondsTimer = 0;
    base.Show();
		m_timer.gameObject.SetActive(false);
		Game.Level.ShowPassage (true);
    m_videoIcon.SetActive(true);
    m_videoLoadingIcon.SetActive(false);
    // All of this setup is skipped while a run is in progress. Darkness is shown in its grabbable
    // form when the mode is disabled, not ready or offline, and the tutorial appears only the
    // first time the challenge is seen while ready.
    if (!Game.State.IsPlaying)
    {
      // The camera offset is left untouched while a star is still to be awarded.
      if(!Game.DailyChallengeManager.NeedToAwardStar)
      {
        Game.Camera.SetupPassageOffset (GameCamera.OffsetType.LEFT, IsSettled());
      }
      
			if (!Game.DailyChallengeManager.IsModeEnabled ()) 
			{
				// if no cm for some reason or disabled, we need to show darkness as ready state
				TurnOnDarkness(true);
			}
			else if (!Game.DailyChallengeManager.HasSeenChallenge ()) 
			{
				if (Game.DailyChallengeManager.IsModeReady ()) 
				{
					ShowTutorial ();
					Game.DailyChallengeManager.NotifyHasSeenChallenge ();
				}
				else 
				{
					TurnOnDarkness (true);
				}
			} 
			else if(!Game.DailyChallengeManager.IsModeReady() || !Game.IsOnline())
				// challenge has been seen, and not ready
			{
				TurnOnDarkness(true);
			}
			else {
				TurnOffDarkness ();
			}
    }
  }

  public override void Hide()
  {
    base.Hide();
		Game.Level.ShowPassage (false);
    // Input is restored on hide, so a blocker left on by DisableUIInput does not carry over to the
    // next show.
    EnableUIInput();
  }

	void Update () 
	{
		
		// The countdown runs only once the mode is enabled and ready and the daily tutorial has
		// been seen; otherwise the timer text is hidden every frame.
		if(Game.DailyChallengeManager.IsModeEnabled() && Game.DailyChallengeManager.IsModeReady() && Game.Save.FirstTimeEvents.IsTutorialEventRegistered(HintDefines.SEEN_DAILY_TUTORIAL))
		{
			
			//Set time only once a second.
			if(m_secondsTimer >= 1.0f)
			{
				m_timer.gameObject.SetActive(true);
				m_challengeName.gameObject.SetActive(true);
				m_tempTimer.Clear();
				m_tempTimerText.Clear();
				// Formats the remaining time, from seconds up to hours, into the small builder,
				// which is then inserted into the localised end-time pattern.
				m_tempTimer.FormatTimer(Game.DailyChallengeManager.GetTimeTillRollover(), ExtensionsStringBuilder.TimerComponent.SECONDS, ExtensionsStringBuilder.TimerComponent.HOURS);
				m_tempTimerText.AppendFormat(StringTable.Localise(TermDefines.CHALLENGE_END_TIME),m_tempTimer);
				m_timer.text = m_tempTimerText.ToString();
				m_secondsTimer = 0f;
			}
		}
		else
		{
			m_timer.gameObject.SetActive(false);
		}

		// The accumulator keeps growing while the timer is hidden, so the text refreshes on the
		// first frame the conditions hold once a second has passed.
		m_secondsTimer +=Time.deltaTime;

		// The leaderboard updates every frame, whatever the challenge state.
		m_leaderboard.UpdateLeaderboard();
	}

  public void ShowChallengeName()
  {
    m_challengeName.gameObject.SetActive(true);
    m_challengeName.text = Game.DailyChallengeManager.CurrentChallengeName;
  }

	public void SetUpScreen()
	{
		// The coin display gets the current total for both values, whereas OnRetryCoins passes the
		// previous total as the second.
		m_coins.SetTargetValue(Game.Inventory.TotalCoins,Game.Inventory.TotalCoins);

    ShowChallengeName();

		// The star shows only for a ready, completed challenge whose star has already been
		// awarded; a star still to be awarded is revealed later by CollectStar.
		m_starIndicator.gameObject.SetActive(Game.DailyChallengeManager.IsModeReady() && Game.DailyChallengeManager.IsCompleted() 
      && !Game.DailyChallengeManager.NeedToAwardStar);

		// reset the leaderboard to go back to native view
		m_leaderboard.ResetLeaderboardScroller();
		m_leaderboard.SetUpScreen(true);

    int numLives = Game.DailyChallengeManager.NumberOfLives;
    // A life was lost since the hearts were last drawn. For example, with 3 shown and 2 now, the
    // holder jumps to the big position at double scale and heart 2, the one about to pop, is drawn
    // on top. With 0 displayed, no animation is prepared.
    if (m_displayedNumLives > 0 && m_displayedNumLives > numLives)
    {
      // set it to the hearts current scaled up
      m_lifeHolder.anchoredPosition = m_lifeHolderBigPos;
      m_lifeHolder.localScale = new Vector3(2, 2, 1);
      m_lives[numLives].transform.SetAsLastSibling();
    }
    else
    {
      // set it to origin, and reset scale
      m_lifeHolder.anchoredPosition = Vector2.zero;
      m_lifeHolder.localScale = Vector3.one;
    }
	}

	public void Init()
	{
    // Capturing the count here means the first SetupLives finds no loss to animate.
    m_displayedNumLives = Game.DailyChallengeManager.NumberOfLives;
		m_leaderboard.Init();
		m_retryCoinsButton.Init();
    m_retryAdButton.Init();
    // Subscribed once here; OnAdComplete filters callbacks by visibility and by the started flag.
    Game.AdManager.OnRewardedVideoComplete += OnAdComplete;
		m_timer.gameObject.SetActive(false);
	}

  public void OnEnable()
  {
    // A video flag from before the screen was disabled is dropped, so a late callback for it
    // rewards nothing.
    m_AdvertisingWasStarted = false;
    m_AdvertisingTimeOutTimer = 0f;
  }

	public void SetupLives()
	{
    int numLives = Game.DailyChallengeManager.NumberOfLives;

    // Same loss test as in SetUpScreen. When it holds, the refill buttons are refreshed at the end
    // of the heart animation instead of here.
    if(m_displayedNumLives > 0 && m_displayedNumLives > numLives)
    {
      LeanTween.delayedCall(0.05f, InflateHeart);
    }
    else
    {
      // Full hearts move to the end of the sibling order and empty ones to the start, so full
      // hearts draw over empty ones; for example, 2 lives gives hearts 0 and 1 full and heart 2
      // empty.
      for (int i = 0; i < m_lives.Length; ++i)
      {
        if (i < numLives)
        {
          m_lives[i].sprite = m_heartFull;
          m_lives[i].transform.SetAsLastSibling();
        }
        else
        {
          m_lives[i].sprite = m_heartEmpty;
          m_lives[i].transform.SetAsFirstSibling();
        }
        m_displayedNumLives = Game.DailyChallengeManager.NumberOfLives;
      }

      SetupRefillButtons();
    }
	}

  private void InflateHeart()
  {
    // The heart index follows the current life count, so a drop from 3 to 2 lives inflates heart
    // 2.
    int lifeToChange = Game.DailyChallengeManager.NumberOfLives.ClampToCeiling(2);
    LeanTween.scale(m_lives[lifeToChange].gameObject, m_bigLifeScale, 0.6f).setOnComplete(PopHeart).setEase(LeanTweenType.easeOutQuart);
    Sound.Play(SoundDefines.CHALLENGE_LIFE_INFLATE);
  }

  private void PopHeart()
  {
    int lifeToChange = Game.DailyChallengeManager.NumberOfLives.ClampToCeiling(2);
    // The popped heart turns empty and shrinks back, the heart below it is raised to the top, and
    // the displayed count becomes the new count, for example 2.
    m_lives[lifeToChange].sprite = m_heartEmpty;
    m_lives[lifeToChange].gameObject.transform.localScale = m_originalLifeScale;
    m_lives[(lifeToChange - 1).ClampToFloor(0)].transform.SetAsLastSibling();
    Sound.Play(SoundDefines.CHALLENGE_LIFE_POP);
    Game.Entities.SpawnParticle(ParticleDefines.CHALLENGE_LIFE_POP, m_lives[lifeToChange].transform.position);
    m_displayedNumLives = lifeToChange;
    LeanTween.delayedCall(0.3f, MoveHeartsBack);
  }

  private void MoveHeartsBack()
  {
    float time = 0.6f;
    LeanTween.move(m_lifeHolder, Vector2.zero, time).setOnComplete(SetupRefillButtons).setEase(LeanTweenType.easeInOutCubic);
    LeanTween.scale(m_lifeHolder, Vector3.one, time).setEase(LeanTweenType.easeInOutCubic);
    Sound.Play("menuWhooshOut");
    // The player respawns 0.3 seconds into the 0.6-second move back, before the hearts finish
    // returning.
    LeanTween.delayedCall(time - 0.3f, Game.State.GetState<GameStateDailyChallenge>().RespawnPlayer);

    // With no lives left, the star-off sound plays as the move back ends.
    if(Game.DailyChallengeManager.NumberOfLives == 0)
    {
      LeanTween.delayedCall(time, PlayStarOffSound);
    }
  }

  private void PlayStarOffSound()
  {
    Sound.Play(SoundDefines.DAILY_STAR_OFF);
  }
  

  private void SetupRefillButtons()
  {
    // Retry buttons are disabled while lives remain or the mode isn't ready. With no lives in a
    // ready mode they are enabled, and the refill prompt, pulse and no-lives overlay are shown.
    if (Game.DailyChallengeManager.NumberOfLives > 0 || !Game.DailyChallengeManager.IsModeReady())
    {
      EnableRetryButtons(false);
      m_livesText.SetLocalisionTerm(TermDefines.CHALLENGE_LIVES);
      m_livesPulse.SetActive(false);
      m_noLivesDarkness.gameObject.SetActive(false);
    }
    else
    {
      EnableRetryButtons(true);
      m_livesText.SetLocalisionTerm(TermDefines.CHALLENGE_REFILL);
      m_livesPulse.SetActive(true);
      m_noLivesDarkness.gameObject.SetActive(true);
    }

    // Decides which retry containers show: the ad one only when a rewarded video is ready, and the
    // coin one when every non-rare character is unlocked or no video is ready. With lives left
    // both are hidden; when the mode isn't ready they keep their previous state.
    bool show = false;

    bool showCoinRevive = false;

    if (Game.DailyChallengeManager.IsModeReady())
    {
      if(Game.DailyChallengeManager.NumberOfLives <= 0)
      {
        if (Game.Inventory.UnlockedCharacters.Count >= Game.Inventory.TotalCharactersNonRare)
        {
          showCoinRevive = true;
        }

        if (Game.AdManager.IsReadyToShowRewardedVideo())
        {
          show = true;
          m_retryAdButton.EnableButton();
        }
        else
        {
          showCoinRevive = true;
        }
      }

      m_retryAdButton.transform.parent.gameObject.SetActive(show);
      m_retryCoinsButton.transform.parent.gameObject.SetActive(showCoinRevive);
    }
  }

  private void EnableRetryButtons(bool value = true)
  {
    if (value)
    {
      m_retryCoinsButton.EnableButton();
      m_retryAdButton.EnableButton();
    }
    else
    {
      m_retryCoinsButton.DisableButton();
      m_retryAdButton.DisableButton();
    }
  }

  public void OnRetryCoins()
  {
    // A revive costs 25 coins. ResetLives is passed only as the tally's completion callback, so
    // lives reset when the counter finishes running down from the previous total.
    if (Game.Inventory.TotalCoins >= 25)
    {
      Game.Inventory.SpendCoins(25, null);
      m_coins.SetTargetValue(Game.Inventory.TotalCoins, Game.Inventory.TotalCoinsPrev);
      if (m_coins.NeedsToTally())
      {
        m_coins.StartTally(Game.UI.CoinSpendProps, Game.DailyChallengeManager.ResetLives);
      }

      EnableRetryButtons(false);
      AnalyticsEvents.ReportDailyChallengeRevive(false);
    }
    else
    {
      // Not enough coins: an error sound plays and the purchase screen opens.
      Sound.Play("uiGank");
      Game.UI.ShowPurchases(false);
    }
  }

  public void OnRetryAd()
  {
    if (Game.AdManager.IsReadyToShowRewardedVideo())
    {
      // The video icon swaps to a loading icon until OnAdComplete swaps it back, and the buttons
      // stay disabled in the meantime.
      m_videoIcon.SetActive(false);
      m_videoLoadingIcon.SetActive(true);
      Game.AdManager.ShowRewardedVideo();
      EnableRetryButtons(false);
      m_AdvertisingWasStarted = true;
    }
  }

  private void OnAdComplete(bool success)
  {
    // Only rewards a video this screen started while it is visible; the flag is cleared either
    // way, so a late or stray callback gives nothing. A skipped or failed video refills no lives
    // and gives the refill buttons back.
    if(gameObject.activeInHierarchy && m_AdvertisingWasStarted)
    {
      m_videoLoadingIcon.SetActive(false);
      m_videoIcon.SetActive(true);

      if (success)
      {
        Game.DailyChallengeManager.ResetLives();
        AnalyticsEvents.ReportDailyChallengeRevive(true);
      }
      else
      {
        SetupRefillButtons();
      }
    }

    m_AdvertisingWasStarted = false;
  }
  
  public void ResetLives()
  {
    // The refilled count is stored first, so SetupLives finds no loss and redraws all hearts
    // without animation; while hidden, only the count is updated.
    m_displayedNumLives = Game.DailyChallengeManager.NumberOfLives;
    if (gameObject.activeInHierarchy)
    {
      SetupLives();
      Sound.Play(SoundDefines.DAILY_STAR_ON);
    }
  }

	public void OnBack()
	{
		Game.UI.SwitchScreen(this, Game.UI.Title, Game.UI.ToTitle);
	}

	internal void OnChallengeRollover()
	{
		if (gameObject.activeInHierarchy) 
		{
			// The new count is stored before SetUpScreen, so the rollover is not shown as a lost
			// life.
			m_displayedNumLives = Game.DailyChallengeManager.NumberOfLives;
			SetUpScreen();
			SetupRefillButtons ();
			Show ();
			// The flash spawns at the camera's x and y, with z set to 1.
			Game.Entities.SpawnParticle (ParticleDefines.ROLLOVER_FLASH, new Vector3(Game.Camera.Position.x,Game.Camera.Position.y,1));
		}
	}


	public Vector3 GetStarIndicatorPosition()
	{
		return m_starIndicator.transform.position;

	}

	internal void CollectStar ()
	{
		// Reveals the star indicator, awards the profile star half a second later and returns the
		// camera to the level's start node.
		m_starIndicator.gameObject.SetActive(true);
		Game.Entities.SpawnParticle(ParticleDefines.DAILY_STAR_SMALL,m_starIndicator.transform.position);
		LeanTween.delayedCall(0.5f,Leaderboard.PlayerProfile.AwardStar);
		Game.Camera.ResetMinHeight ();
		Game.Camera.SetTarget (Game.Level.GetStartNode().Transform);
	}

  public void ShowDarkness()
  {
    // Fades in from zero only when the overlay was hidden; an overlay that is already visible
    // tweens from its current alpha.
    if(!m_darkness.gameObject.activeSelf)
    {
      m_darkness.alpha = 0f;
    }
		m_darkness.gameObject.SetActive(true);
    LeanTween.alphaCanvas(m_darkness, 1f, 0.5f);
  }

	public void HideDarkness()
	{
		float prevAlpha = m_darkness.alpha;
		// The overlay deactivates only when the fade ends, while the camera offset and the player
		// respawn happen at once.
		LeanTween.alphaCanvas (m_darkness, 0f, 0.5f).setOnComplete (TurnOffDarkness);
		Game.Camera.SetupPassageOffset (GameCamera.OffsetType.LEFT, false);
		Game.State.GetState<GameStateDailyChallenge>().RespawnPlayer();
	}

	public void TurnOnDarkness(bool allowPlayerGrabbing = false)
	{
		// With grabbing allowed, the player blocker is off and the lower panel sits at -500.
		// Otherwise the blocker is on, a player held mid-touch is respawned with UI input
		// restored, and the panel sits at -274.
		if (allowPlayerGrabbing) 
		{
			m_playerBlocker.SetActive(false);
			m_lowerDarkness.anchoredPosition = new Vector2 (0, -500);
		} else 
		{
			m_playerBlocker.SetActive(true);
			if(Game.Player != null && Game.Player.Touching)
			{
				EnableUIInput();
				Game.State.GetState<GameStateDailyChallenge>().RespawnPlayer();
			}
			m_lowerDarkness.anchoredPosition = new Vector2 (0, -274);
		}
		// The overlay appears at full alpha straight away, without a fade.
		m_darkness.alpha = 1f;
		m_darkness.gameObject.SetActive(true);
	}

	public void TurnOffDarkness()
	{
		m_darkness.gameObject.SetActive(false);
	}

	internal void TallyCoins()
	{
		m_coins.SetTargetValue(Game.Inventory.TotalCoins);
		if (m_coins.NeedsToTally())
		{
			m_coins.StartTally(Game.UI.CoinTallyProps);
		}
	}

	internal void ShowLockedInfo(bool allowPlayerGrabbing = true)
	{
    	// The locked label goes in before the darkness, which allows grabbing by default.
    	m_challengeName.text = StringTable.Localise(TermDefines.LOCKED);
		TurnOnDarkness(allowPlayerGrabbing);
	}

	internal void ShowTutorial(){
		m_challengeName.text = StringTable.Localise (TermDefines.CHALLENGE_HOW_TO_PLAY);
		m_timer.gameObject.SetActive(false);
    // Storing the count here keeps a later SetupLives from treating this first view as a lost
    // life.
    m_displayedNumLives = Game.DailyChallengeManager.NumberOfLives;
		TurnOnDarkness (false);
	}

	public void EnableUIInput()
	{
		SetInteractable(true);
	}

	public void DisableUIInput()
	{
		SetInteractable(false);
	}

	public void SetInteractable( bool value )
	{
		// An active blocker is what stops input, so interactable means the blocker is inactive.
		m_uiBlocker.SetActive( !value );
  }

	public bool IsInteractable()
	{
		bool retVal = true;
		// The screen counts as interactable only when neither the input blocker nor the darkness
		// overlay is active in the hierarchy.
		if (m_uiBlocker.activeInHierarchy || m_darkness.gameObject.activeInHierarchy) 
		{
			retVal = false;
		}
		return retVal;
	}

	internal void ShowError()
	{
		m_challengeName.gameObject.SetActive(true);
		m_challengeName.text = StringTable.Localise("GAME/BUY_FAIL_TITLE");
	}

	internal void ShowWait()
	{
		m_challengeName.gameObject.SetActive(true);
		m_challengeName.text = StringTable.Localise("GAME/PLEASE_WAIT");
	}
}
