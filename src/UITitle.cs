/*
 * Drives the main title screen by subscribing in Awake to offer, inventory, theme, live-event and
 * login events, then refreshing coin tallies, prize glows, the head-start slider and event icons
 * as those events fire. OnHeadingToTitle does a refresh before the title settles, and
 * OnTitleSettled runs after it settles: it rebuilds button visibility, then either shows an
 * interstitial or picks one prompt through HandlePrompts' priority chain. A frenzy live event
 * swaps the main buttons for a frenzy panel, and DoFrenzyIntro chains one-second LeanTween calls
 * through ready, set and go before input returns. The m_buttonsActivated flag makes EnableButtons
 * and DisableButtons act only when the state actually changes.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Extends UIScreen's Show and Hide to set the camera passage offset and the frenzy or normal
/// layout.
/// </summary>
public class UITitle : UIScreen
{
	[SerializeField] UIButton                   m_options;
	[SerializeField] RectTransform              m_charactersHolder;
	[SerializeField] UIButton                   m_prizes;
	[SerializeField] UIButton                   m_characters;
	[SerializeField] UIButton                   m_purchases;
	[SerializeField] UIButton                   m_hatCycle;
	[SerializeField] UIButton                   m_gameServices;
	[SerializeField] UIScreen                   m_gameServicesScreen;
	[SerializeField] UIButton                   m_gameCenter;
	[SerializeField] UITallyText                m_coins;
	[SerializeField] UIButtonFlash              m_prizeGlow;
	[SerializeField] UIButtonFlash              m_characterGlow;
	[SerializeField] UIButtonFlash              m_hatGlow;
	[SerializeField] GameObject                 m_buttons;			// main buttons, not frenzy
	[SerializeField] CanvasGroup                m_challengeButton;
	[SerializeField] Text                       m_newPrizes;
	[SerializeField] GameObject					m_newPrizesTimer;
	[SerializeField] GameObject                 m_tutorial;
	[SerializeField] GameObject                 m_charactersDisabled;
	[SerializeField] GameObject                 m_prizesDisabled;
	// SUPERSLING
	[SerializeField] Image                      m_logoMain;
	[SerializeField] GameObject                 m_logoPrizeWheel;
	[SerializeField] Image                      m_logoPrizeWheelSprite;
	/// <summary>
	/// Particle name passed to Game.Entities.SpawnParticle in OnNewPrizes; the inspector can
	/// replace this default.
	/// </summary>
	[SerializeField] string                     m_newPrizeEffect = "newPrizeEffect";
	[SerializeField] GameObject                 m_logoSuperSling;
	[SerializeField] Slider                     m_headStartToggle;
	[SerializeField] Text                       m_superSlingCount;
	[SerializeField] UIButton                   m_eventButton;
	[SerializeField] GameObject					m_eventNotification;
	[SerializeField] Image 						m_collectable;
	[SerializeField] Image 						m_collectableShadow;
	[SerializeField] Text 						m_collectableCount;
    // FRENZY
	[SerializeField] GameObject					m_frenzyHolder;
    [SerializeField] Text                       m_frenzyCountdown;
    [SerializeField] Text                       m_frenzyTitle;
    [SerializeField] GameObject					m_frenzyTimer;
    [SerializeField] Image                      m_frenzyIcon;
    [SerializeField] Image                      m_frenzyIconShadow;
	[SerializeField] GameObject 				m_frenzyInputBlocker;
    /// <summary>
    /// EnableFrenzyArrows toggles these as a group: they flash while the frenzy is live and stop
    /// during the ready/set countdown.
    /// </summary>
    [SerializeField] UIArrows[]                 m_frenzyArrows;
	[SerializeField] string 					m_appearSound = "characterRollover";
	[SerializeField] GameObject 				m_newsNotification;
	[SerializeField] UIArrows                   m_characterSelectArrows;
	[SerializeField] GameObject                 m_challengeIndicator;
	[SerializeField] Image                      m_challengeIndicatorSprite;
	[SerializeField] Text                       m_challengeText;
	[SerializeField] Sprite                     m_challengeIndicatorOn;
	[SerializeField] Sprite                     m_challengeIndicatorOff;
	[SerializeField] Texture2D                  m_seasonalPromptImage;
	[SerializeField] GameObject                 m_challengeEffects;
	[SerializeField] UIAlphaPulse[]             m_challengePulses;

	[SerializeField] UITimeTillPrizeWheel       m_prizeWheelTimer;
	[SerializeField] Text                       m_timerText;
	[SerializeField] UIArrows         			m_prizeWheelArrows;
	[SerializeField] GameObject         		m_pachinkoHint;
	[SerializeField] GameObject 				m_nameGroup;
	[SerializeField] GameObject 				m_hatButtonHolder;
	[SerializeField] Text 						m_characterName;

	public UIScreen						GameServicesScreen  { get { return m_gameServicesScreen; } }
	public UIArrows               		CharacterSelectArrows { get { return m_characterSelectArrows; } }
	public UIArrows               		PrizeWheelArrows { get { return m_prizeWheelArrows; } }
	public GameObject             		PachinkoHint { get { return m_pachinkoHint; } }
	public GameObject             		NameGroup { get { return m_nameGroup; } }
	public Text                   		CharacterName { get { return m_characterName; } }

	/// <summary>
	/// Both flags are stored at the end of SetUpPrizesButton. The next call uses them to tell a
	/// newly gained free spin, or a newly affordable spin, which gets StartGlow, from an ongoing
	/// one, which gets LoopGlow.
	/// </summary>
	bool m_hadFreePachinkoPrev;
	bool m_canAffordPachinkoPrev;
	/// <summary>
	/// When true, UpdateTotalCoins passes TotalCoinsPrev as the second value instead of the current
	/// total. SetCountUpCoins sets it, and OnTitleSettled clears it after starting the tally.
	/// </summary>
	bool m_countUpCoins;
	/// <summary>
	/// Starts true, so EnableButtons does nothing until DisableButtons has run at least once.
	/// </summary>
	bool m_buttonsActivated = true;

	/// <summary>
	/// GetFrenzyIntroTime returns this value. The intro's three chained one-second delays (intro to
	/// ready, ready to set, set to go) add up to these 3 seconds.
	/// </summary>
	const float m_frenzyIntroTime = 3f;
	/// <summary>
	/// Countdown in seconds for Update's news poll. It is reset to 1 only when the poll conditions
	/// pass, so while they fail it stays negative and the conditions are rechecked every frame.
	/// </summary>
	float m_newsCheckTimer = 1f;
	int m_titleSettleCounter = 0;
	const int FEEDBACK_INTERVAL = 50;

	public void SetCountUpCoins()
	{
		m_countUpCoins = true;
	}

	void Awake()
	{
		// These handlers are subscribed in Awake, so they also fire while the screen is hidden.
		// That is why OnNewPrizes and OnOfferComplete check activeInHierarchy.
		Game.Offers.OnNewPrizes += OnNewPrizes;
		// Seeds the previous-affordability flag from the state at load, so the first
		// SetUpPrizesButton does not treat an already affordable spin as new.
		m_canAffordPachinkoPrev = Game.Offers.CanAffordPachinko();
		Game.Offers.OnOfferCompleted += OnOfferComplete;
		m_pachinkoHint.SetActive( false );
		m_nameGroup.SetActive( false );
		Game.Inventory.OnThemeChangedAction += OnThemeChanged;
		// Called once directly so both logos match the current theme before any change event
		// arrives.
		OnThemeChanged( Game.Inventory.CurrentTheme );
		Game.LiveEvents.OnLiveEventUpdated += OnEventUpdated;
		Game.LiveEvents.OnNewLiveEvent += OnNewEvent;
		Game.GameServicesNative.OnLoginError += OnLoginError;
		Game.Inventory.OnCurrenciesUpdated += OnCurrenciesUpdated;
		// Starts with the default event icon and no shadow; OnEventUpdated swaps in a non-frenzy
		// live event's icon.
		m_collectable.sprite = Game.UI.DefaultEventIcon;
		m_collectableShadow.gameObject.SetActive( false );
    }

    /// <summary>
    /// Refreshes all counters on any currency change. The gift prompt appears only while this
    /// screen is showing, a pending gift exists and the backend is connected.
    /// </summary>
    void OnCurrenciesUpdated()
    {
    	UpdateCollectableCount();
    	UpdateTotalCoins();
		UpdateBonuses();
		if( IsShowing() && NeedsGiftPrompt() ) {
			ShowGiftPrompt();
		}
    }

	void OnNewEvent()
	{
		if( CanShowDialog() ) {
			Game.LiveEvents.TriggerEventPrompts( false );
		}
	}

    /// <summary>
    /// True when no dialog is open and either there is no player or the player is on the start
    /// node; a null player short-circuits to true.
    /// </summary>
    static bool CanShowDialog()
    {
		return !Game.UI.Dialog.IsShowingDialog() && (Game.Player == null || Game.Player.IsOnStartNode());
    }

	/// <summary>
	/// onStartUp suppresses only the event prompt; button setup and the notification refresh still
	/// run while the screen is showing. The icon and infinite-boost handling below run even when
	/// the screen is hidden.
	/// </summary>
	void OnEventUpdated( bool onStartUp )
	{
		if( IsShowing() ) {
			if( !onStartUp ) {
				if( CanShowDialog() ) {
					Game.LiveEvents.TriggerEventPrompts( false );
				}
			}
			SetupEventButtons();

			UpdateEventNotification();
		}
		if( Game.LiveEvents.IsEventLive() ) {
			Sprite sprite = Game.LiveEvents.GetEventIcon();
            // A frenzy event shows its icon on the frenzy panel, so the collectable falls back to
            // the default icon with no shadow.
            if( Game.LiveEvents.IsFrenzyEvent() ) {
            	m_frenzyIcon.sprite = sprite;
                m_frenzyIconShadow.sprite = sprite;
                m_collectable.sprite = Game.UI.DefaultEventIcon;
                m_collectableShadow.gameObject.SetActive( false );
            } else {
				m_collectable.sprite = sprite;
				m_collectableShadow.gameObject.SetActive( true );
				m_collectableShadow.sprite = sprite;
				m_eventButton.SetStickerColor( Game.LiveEvents.GetEventColor() );
            }
		} else {
			m_collectable.sprite = Game.UI.DefaultEventIcon;
			m_collectableShadow.gameObject.SetActive( false );
			m_eventButton.SetStickerColor( Game.Inventory.CurrentTheme.GetButtonColor( ThemeTemplate.ButtonColorType.SUBTLE ) );
		}
		UpdateCollectableCount();
		// Infinite boost awards one head start when the count is 0. It forces the super-sling logo
		// on, moves the characters holder to the lowered position, switches the slider and the
		// inventory setting on, and shows an infinity symbol instead of a count. UpdateBonuses
		// skips its count and logo updates while this modifier is active, so it does not undo any
		// of this.
		if( Game.LiveEvents.IsModifierActive( LiveEventManager.EventDefinition.EventModifierType.INFINITE_BOOST ) ) {
			if( Game.Inventory.GetBonusCount( GameBonus.HEAD_START ) == 0 ) {
				Game.Inventory.AwardNonCharacterPrize( NonCharacterPrizes.HEAD_START, 1, null );
			}
			m_logoSuperSling.gameObject.SetActive( true );
			m_charactersHolder.anchoredPosition = new Vector2( 250f, -98f );
			m_headStartToggle.value = 1f;
			Game.Inventory.SetHeadStartEnabled( true );
			Game.Level.HeadStartLevelEffect.StartEffect();
			m_superSlingCount.text = StringTable.Localise( "GAME/INFINITY_SYMBOL" );
		}
	}

	public void UpdateEventNotification()
	{
		m_eventNotification.SetActive( Game.LiveEvents.NeedToShowAnnounce() );
	}

	void OnLoginError( string error )
	{
		// The error text is formatted into the message here. The flags then ask the dialog to
		// localise only the title and buttons.
		string Msg = string.Format( StringTable.Localise( TermDefines.ERROR_LOGGING_IN_GPGS_MSG ), error );
		Game.UI.Dialog.ShowDialog( TermDefines.ERROR_LOGGING_IN_TITLE, Msg, OnLoginErrorButtonPress, "GAME/OK", null, null, UIDialog.LocaliseFlags.TITLE | UIDialog.LocaliseFlags.BUTTONS, false, UIResourceTextures.GetKongSprite( UIResourceTextures.KongSprites.stickerMonkeyHurt ), UIResourceTextures.GetResourceSprite( UIResourceTextures.Texture.googlePlayLoginHelp ).texture, false, false );
	}

	void OnLoginErrorButtonPress( UIDialog.ButtonPressed button )
	{
	}

    public override void Show()
	{
		// When not playing, the camera gets the RIGHT offset, using the current state's settle
		// condition as the second argument. ShowFrenzy then lays out frenzy or normal mode.
		base.Show();

		if( !Game.State.IsPlaying ) {
			Game.Camera.SetupPassageOffset( GameCamera.OffsetType.RIGHT, Game.State.CurrentState.SettleConditionMet() );
		}
		ShowFrenzy( Game.LiveEvents.IsFrenzyActive() );
		// ShowFrenzy deactivates the frenzy timer, so it is switched back on after that call.
		m_frenzyTimer.SetActive( true );
	}

	public override void Hide()
	{
		// Reverses Show's camera layout: the passage is hidden and the NORMAL offset is applied
		// with true.
		base.Hide();
		Game.Level.ShowPassage( false );
		Game.Camera.SetupPassageOffset( GameCamera.OffsetType.NORMAL, true );
	}

	void OnThemeChanged( ThemeTemplate theme )
	{
		// Both the main and the prize-wheel logo are refreshed, so switching modes later still
		// shows the current theme.
		m_logoMain.sprite = theme.GetLoadedResources().m_logo;
		m_logoPrizeWheelSprite.sprite = theme.GetLoadedResources().m_logoLuckySling;
	}

	void OnOfferComplete( bool success, OfferManager.OfferBase offer )
	{
		// Coins are tallied only for a successful offer while the screen is active in the
		// hierarchy, and they are tallied to the inventory's current total.
		if( gameObject.activeInHierarchy ) {
			if( success ) {
				TallyCoins( Game.Inventory.TotalCoins );
			}
		}
	}

	public void TallyCoins( int newTotal )
	{
		// The tally starts only if the display differs from the new target. It uses the purchase
		// timing, while OnTitleSettled uses the settle tally properties.
		m_coins.SetTargetValue( newTotal );
		if( m_coins.NeedsToTally() ) {
			m_coins.StartTally( Game.UI.CoinPurchaseTiming );
		}
	}

	public void OnHeadingToTitle()
	{
		// Pre-settle refresh of the coin target, the "new prize in" label, the news badge, the
		// head-start count and the slider position taken from the saved setting. Glow and button
		// setup wait for OnTitleSettled.
		UpdateTotalCoins();

		SetUpPrizesButtonPreSettle();
		if( m_newsNotification != null ) {
			m_newsNotification.SetActive( Game.Instance.News.IsNewNews() );
		}
		UpdateBonuses();
		m_headStartToggle.value = Game.Inventory.IsHeadStartEnabled() ? 1f : 0f;
		UpdateCollectableCount();
	}

	public void UpdateCollectableCount()
	{
		if( Game.LiveEvents.ShouldShowCollectibleCount() ) {
			string counterText = Game.LiveEvents.GetCollectibleCounterText();
	        bool hasText = counterText.NotNullOrEmpty();
	        // The counter's parent is toggled, so the whole badge disappears when the event
	        // returns empty text or should show no count.
	        m_collectableCount.transform.parent.gameObject.SetActive( hasText );
	        if( hasText && m_collectableCount != null ) {
	            m_collectableCount.text = counterText;
	        }
		} else {
            m_collectableCount.transform.parent.gameObject.SetActive( false );
		}
	}

	void UpdateTotalCoins()
	{
		if( m_countUpCoins ) {
			// Only after SetCountUpCoins does the previous total go in as the second value;
			// otherwise both values are the current total.
			m_coins.SetTargetValue( Game.Inventory.TotalCoins, Game.Inventory.TotalCoinsPrev );
		} else {
			m_coins.SetTargetValue( Game.Inventory.TotalCoins, Game.Inventory.TotalCoins );
		}
	}

	void UpdateBonuses()
	{
		int Count = Game.Inventory.GetBonusCount( GameBonus.HEAD_START );
		// Both blocks are skipped while infinite boost is active, leaving OnEventUpdated's
		// infinity symbol and forced layout in place.
		if( m_superSlingCount != null && !Game.LiveEvents.IsModifierActive( LiveEventManager.EventDefinition.EventModifierType.INFINITE_BOOST ) ) {
			// The text is reassigned only when the number changes.
			if( m_superSlingCount.text != Count.ToString() ) {
				m_superSlingCount.text = Count.ToString();
			}
		}

		if( m_logoSuperSling != null && !Game.LiveEvents.IsModifierActive( LiveEventManager.EventDefinition.EventModifierType.INFINITE_BOOST ) ) {
			// For example, a count of 0 hides the super-sling logo and places the characters
			// holder at y 2.5, while any count above 0 shows the logo and places the holder at y
			// -98.
			m_logoSuperSling.gameObject.SetActive( Count > 0 );
			// activeSelf is read right after SetActive, so it reflects Count > 0.
			if( m_logoSuperSling.activeSelf ) {
				m_charactersHolder.anchoredPosition = new Vector2( 250f, -98f );
			} else {
				m_charactersHolder.anchoredPosition = new Vector2( 250f, 2.5f );
			}
		}
	}

	public void OnOptions()
	{
		// HideEntities is handed to SwitchScreen. InMenus is set right away, and ShowEntities
		// clears it again.
		Game.UI.SwitchScreen( this, Game.UI.Options, HideEntities );
		Game.UI.InMenus = true;
	}

	public void OnShowEvent()
	{
		Game.LiveEvents.TriggerEventPrompts( true );
	}

	public void ShowEntities()
	{
		// Restores the player, the level and the head-start effect that HideEntities removed, and
		// marks the game as out of the menus.
		Game.Player.Show();
		Game.Level.Show();
		Game.Level.HeadStartLevelEffect.StartEffect();
		Game.UI.InMenus = false;
	}

	void HideEntities()
	{
		// Unity's object truth test also skips a destroyed player; only the player is guarded
		// here.
		if( Game.Player ) {
			Game.Player.Hide();
		}
		Game.Level.Hide();
		Game.Level.HeadStartLevelEffect.StopEffectImmediately();
	}

	public void SetupEventButtons()
	{
		// The event button is enabled only when the player is ready for events and the state is
		// IN_GAME. The timer then shows either the live event's end countdown (seconds up to days)
		// or the prize-wheel countdown (seconds up to hours).
		if( Game.LiveEvents.IsPlayerReadyForEvents() && Game.State.CurrentStateID == "IN_GAME" ) {
			if( Game.LiveEvents.IsEventLive() ) {
				m_timerText.SetLocalisionTerm( "GAME/LIVE_EVENT_ENDS" );
				m_prizeWheelTimer.SetCurrentTimerType( UITimerText.TIMER_TYPE.EVENTS, ExtensionsStringBuilder.TimerComponent.SECONDS, ExtensionsStringBuilder.TimerComponent.DAYS );
			} else {
				m_timerText.SetLocalisionTerm( "GAME/PUSH" );
				m_prizeWheelTimer.SetCurrentTimerType( UITimerText.TIMER_TYPE.PRIZE_WHEEL, ExtensionsStringBuilder.TimerComponent.SECONDS, ExtensionsStringBuilder.TimerComponent.HOURS );
			}
			m_eventButton.EnableButton();
		} else {
			m_eventButton.DisableButton();
		}
	}

	void SetupHatButton()
	{
		// The hat button is hidden during a frenzy, with no player, or when the player's character
		// has no other hats.
		m_hatButtonHolder.SetActive( !Game.LiveEvents.IsFrenzyActive() && Game.Player != null && Game.Inventory.HasOtherHats( Game.Player.Template ) );
	}

    public void ShowFrenzy( bool isFrenzy )
    {
    	// Switches between the normal and frenzy layouts. The countdown and frenzy timer are
    	// always hidden here; Show, DoFrenzyIntro and DoFrenzyGo turn them back on later.
    	m_buttons.SetActive( !isFrenzy );
		SetupHatButton();
		m_frenzyHolder.SetActive( isFrenzy );
		m_frenzyCountdown.gameObject.SetActive( false );
		m_frenzyTimer.SetActive( false );
		m_frenzyIcon.sprite = Game.LiveEvents.GetEventIcon();
		m_frenzyTitle.text = Game.LiveEvents.GetTitle();
		m_gameServices.transform.parent.gameObject.SetActive( !isFrenzy );
		m_challengeIndicator.SetActive( !isFrenzy );
		Game.Level.ShowPassage( !isFrenzy );
		if( isFrenzy ) {
			Game.Camera.SetupPassageOffset( GameCamera.OffsetType.NORMAL, false );
			// Entering a frenzy forces the IN_GAME state if another state is current.
			if( Game.State.CurrentStateID != "IN_GAME" ) {
				Game.State.SwitchState("IN_GAME");
			}
		    // Arrows start flashing here; DoFrenzyIntro stops them again right after this call for
		    // the countdown.
		    EnableFrenzyArrows(true);
		    Game.Level.HeadStartLevelEffect.StopEffect();
		}
    }

	public void DoFrenzyIntro()
	{
		// After the frenzy layout, the same items are hidden again, including the hat holder even
		// if the frenzy is not yet marked active. Input is then blocked. Timeline: READY shows at
		// 0 s, DoFrenzyReady pulses it at 1 s, DoFrenzySet shows SET at 2 s, and DoFrenzyGo starts
		// the frenzy at 3 s.
		Game.UI.Title.ShowFrenzy( true );
		m_gameServices.transform.parent.gameObject.SetActive( false );
		m_challengeIndicator.SetActive( false );
		m_hatButtonHolder.SetActive( false );
		EnableFrenzyArrows(false);
		LeanTween.delayedCall( 1.0f, DoFrenzyReady );
		m_frenzyInputBlocker.SetActive( true );
		m_frenzyCountdown.gameObject.SetActive( true );
		m_frenzyCountdown.text = StringTable.Localise(TermDefines.READY);
	}

	void DoFrenzyReady()
	{
		// Scales the text from 1.2 down to 1 over one second for a pop on the READY text that
		// DoFrenzyIntro already set.
		LeanTween.scale( m_frenzyCountdown.gameObject, Vector3.one, 1.0f).setFrom(new Vector3(1.2f, 1.2f, 1f));
		Sound.Play("uiPachinkoNoPrize");
		LeanTween.delayedCall(1.0f, DoFrenzySet);
	}

	void DoFrenzySet()
	{
		LeanTween.scale( m_frenzyCountdown.gameObject, Vector3.one, 1.0f).setFrom(new Vector3(1.2f, 1.2f, 1f));
		m_frenzyCountdown.text = StringTable.Localise(TermDefines.SET);
		Sound.Play("uiPachinkoNoPrize");
		LeanTween.delayedCall(1.0f, DoFrenzyGo);
	}

	void DoFrenzyGo()
	{
		// The frenzy start is recorded only here, after the countdown; the timer, input and arrows
		// come back at the same time.
		Game.LiveEvents.SetFrenzyStart();
		m_frenzyCountdown.gameObject.SetActive( false );
		m_frenzyTimer.SetActive( true );
		Sound.Play("whistle");
		m_frenzyInputBlocker.SetActive( false );
		EnableFrenzyArrows(true);
		Game.MusicManager.PlayMusic("songMain");
	}

    void EnableFrenzyArrows(bool animate)
    {
        // true starts every arrow flashing; false stops all of them.
        if( animate ) {
            for( int i = 0; i < m_frenzyArrows.Length; i++ ) {
                m_frenzyArrows[i].StartFlashing( 0.5f, false );
            }
        } else {
            for( int i = 0; i < m_frenzyArrows.Length; i++ ) {
                m_frenzyArrows[i].StopFlashing();
            }
        }
    }

	internal float GetFrenzyIntroTime()
	{
		return m_frenzyIntroTime;
	}

	public void OnTitleSettled()
	{
		SetUpPrizesButton();
		SetupEventButtons();

		// With exactly one unlocked character, the disabled characters placeholder replaces the
		// real button. With two or more, the button's parent shows. A count of 0 would hide both.
		m_characters.transform.parent.gameObject.SetActive( Game.Inventory.UnlockedCharacters.Count > 1);
		m_charactersDisabled.SetActive(Game.Inventory.UnlockedCharacters.Count == 1);
		// The prizes button appears only once the firstPrizeWheel tutorial event is registered;
		// until then the disabled version shows. HandlePrompts uses the same flag for the pachinko
		// hint.
		bool showPrizeButton = Game.Save.FirstTimeEvents.IsTutorialEventRegistered( "firstPrizeWheel" );
		m_prizes.transform.parent.gameObject.SetActive( showPrizeButton );
		m_prizesDisabled.SetActive( !showPrizeButton );

		// Every ad check must pass and no event intro may be pending. When this branch runs,
		// HandlePrompts is skipped for this settle.
		if( Game.State.IsComingFromLuckySling() && AdsDefines.ReadyToShowAds() && Game.AdManager.IsReadyToShowInterstitial() && ShouldShowInterstitials() && 
			!Game.LiveEvents.NeedToShowIntro() ) {
			Game.AdManager.ShowInterstitial();
		} else if ( Game.State.NormalMode) {
			HandlePrompts( showPrizeButton );
        }
		// Both hint checks are delayed 0.2 seconds.
		LeanTween.delayedCall( 0.2f, m_characterGlow.CheckHint );
		LeanTween.delayedCall( 0.2f, m_hatGlow.CheckHint );

		// Starts the tally that OnHeadingToTitle set up, if the display still differs from the
		// target.
		if( m_coins.NeedsToTally() ) {
			m_coins.StartTally( Game.UI.CoinTallyProps );
		}
		Game.UI.CharacterSelect.Hide();
		Game.Level.CharSelect.ReleaseSession();

		// Prevent rate us prompt from appearing if user goes into pachinko.
		if( !Game.UI.Dialog.IsShowingDialog() && Game.Player != null && Game.Player.IsAttached && !Game.Player.IsGrabbed && Game.Save.GetIntValue( GameSave.KeyInt.RATE_US_STATUS ) == 3 && NativeUtils.IsTimeForRateUs() ) {
			NativeUtils.ShowRateAppDialog( Game.Instance.RateUsStrings );
		}

		// The scoreboard appears only after at least one persistent session.
		if( Game.Stats.GetStatPersistent( "sessions" ) > 0 ) {
			Game.UI.Scoreboard.Show();
		}
		SetCharacterName();
		m_countUpCoins = false;
		if( Game.DailyChallengeManager.IsModeAccessible() && !Game.LiveEvents.IsFrenzyActive() ) {
			Game.Camera.SetCollisionMainTitle();
		}
		UpdateEventNotification();
		Game.Level.HeadStartLevelEffect.StartEffect();

		// Buttons stay disabled while the player is grabbed; EnableButtons also checks the settle
		// condition and the main tutorial.
		if( Game.Player == null || !Game.Player.IsGrabbed ) {
			EnableButtons();
		}

		// Preloads an interstitial for later when ads apply, none is ready yet, and it is
		// prize-wheel time.
		if( ShouldShowInterstitials() && !Game.AdManager.IsReadyToShowInterstitial() && Game.Offers.IsPrizeWheelTime() ) {
			Game.AdManager.PrepareInterstitial();
		}
		GoogleSaveManager.SaveIfNeccessary();
		m_titleSettleCounter++;
	}

	public void SetupChallengeLight()
	{
		// The indicator shows only when challenge mode is accessible outside a frenzy. It is lit
		// (on sprite, white text, effects and pulses) only when the mode is enabled, ready and not
		// completed; otherwise it shows dimmed.
		if( Game.DailyChallengeManager.IsModeAccessible() && !Game.LiveEvents.IsFrenzyActive() ) {
			m_challengeIndicator.SetActive( true );
			bool isEnabled = Game.DailyChallengeManager.IsModeEnabled() && Game.DailyChallengeManager.IsModeReady() && !Game.DailyChallengeManager.IsCompleted();
			m_challengeIndicatorSprite.sprite = isEnabled ? m_challengeIndicatorOn : m_challengeIndicatorOff;
			m_challengeText.color = isEnabled ? Color.white : UIDefines.CHALLENGE_DISABLED;
			m_challengeEffects.SetActive( isEnabled );
			for( int i = 0; i < m_challengePulses.Length; i++ ) {
				m_challengePulses[i].enabled = isEnabled;
			}
		} else {
			m_challengeIndicator.SetActive( false );
		}
	}

	void HandlePrompts( bool showPrizeButton )
	{
		// An unseen pachinko hint ends the method before any dialog, and an open dialog also ends
		// it. After that, only the first matching branch runs, so this chain shows at most one
		// prompt.
		if(showPrizeButton && !Game.Save.FirstTimeEvents.IsTutorialEventRegistered( "seenPachinko" )) {
			m_pachinkoHint.SetActive( true );
			return;
		} else {
			m_pachinkoHint.SetActive( false );
		}
		if( Game.UI.Dialog.IsShowingDialog() ) {
			return;
		}
		// A true result takes this empty branch and so skips every later prompt.
		if( Game.LiveEvents.TriggerEventPrompts( false ) ) {
		} else if( Game.State.IsComingFromLuckySling() && NeedsNotificationsRequest() ) {
			ShowNotificationsRequest();
		} else if( Game.Backend.IsTimeForFirstLoginPrompt() ) {
			Game.Backend.DoFirstLogin();
		} else if( NeedsGiftPrompt() ) {
			ShowGiftPrompt();
		} else if( NeedsReplayPrompt() ) {
			ShowReplaysPrompt();
		} else if( NeedsBundlePrompt() ) {
			ShowBundlePrompt();
		} else if ( NeedsThemeBundlePrompt() ) {
			ShowThemeBundlePrompt();
		} else if ( Game.Inventory.NeedsPachinkoSpecialPrompt() ) {
			ShowPachinkoSpecialPrompt();
		} else if( Game.Instance.News.IsImportantNewNews() ) {
			ShowNews();
		} else if( !Game.State.IsComingFromCharacterSelect() && NeedsInterstitialAd() 
				   && Game.AdManager.IsReadyToShowInterstitial() && ShouldShowInterstitials()) {
			Game.AdManager.ShowInterstitial();
		} else if( !Game.State.IsComingFromCharacterSelect() && NeedsInterstitialAd() 
			&& !Game.AdManager.IsReadyToShowInterstitial() && ShouldShowInterstitials()) {
		}
	}

	static bool NeedsGiftPrompt()
	{
		return Game.Inventory.GetPendingGift() != null && Game.Backend.IsConnected();
	}

	void ShowGiftPrompt()
	{
		// The gift is fetched and checked again before showing; acknowledging it applies it
		// through OnAcknowledgeGift.
		BackendManager.CloudGiftInfo giftInfo = Game.Inventory.GetPendingGift();
		if( giftInfo.NotNull() ) {
			Game.UI.Dialog.ShowDialogOk( TermDefines.CLOUD_INV_GIFT_TITLE, giftInfo.GetDescription(), OnAcknowledgeGift, UIDialog.LocaliseFlags.TITLE | UIDialog.LocaliseFlags.BUTTONS, null, false, false );
		}
	}

	void OnAcknowledgeGift( UIDialog.ButtonPressed obj )
	{
		// Any button applies the gift, then bonuses and coins are refreshed to show it.
		Game.Inventory.ApplyCloudGift();
		UpdateBonuses();
		UpdateTotalCoins();
	}

	void ShowPachinkoSpecialPrompt()
	{
		Game.UI.Dialog.ShowDialogOk( PachinkoSpecialDefines.SPECIAL_PACHINKO_PROMPT_TITLE, 
			PachinkoSpecialDefines.SPECIAL_PACHINKO_PROMPT_MSG, OnSpecialPachinkoPromptMsgOk, UIDialog.LocaliseFlags.ALL, 
			UIResourceTextures.GetKongSprite(UIResourceTextures.KongSprites.stickerMonkeyCurious), false, false );
	}

	void ShowNews()
	{
		NewsClient.NewsUpdate.LocalNews newsItem = Game.Instance.News.GetNews();
		Sprite stickerSprite = null;
		// The sticker stays null when the news has no sticker.
		if( Game.Instance.News.GetSticker().NotNull() ) {
			stickerSprite = UIResourceTextures.GetKongSprite( Game.Instance.News.GetSticker() );
		}
		// A news item with a url gets a two-button dialog whose first button follows the link; one
		// without gets a single OK.
		if( newsItem.url.NotNullOrEmpty() ) {
			Game.UI.Dialog.ShowDialog( StringTable.Localise( TermDefines.NEWS_TITLE ), 
				newsItem.txt, OnNewsPromptWithLink, TermDefines.NEWS_CHECK_IT, "GAME/OK", 
				null, UIDialog.LocaliseFlags.BUTTONS, false, 
				stickerSprite, Game.Instance.News.NewsImage, false, false );
		}	else {
			Game.UI.Dialog.ShowDialog( StringTable.Localise( TermDefines.NEWS_TITLE ), 
				newsItem.txt, OnNewsPromptWithNoLink, "GAME/OK", 
				null, null, UIDialog.LocaliseFlags.BUTTONS, false, 
				stickerSprite, Game.Instance.News.NewsImage, false, false );
		}
	}

	void OnNewsPromptWithNoLink( UIDialog.ButtonPressed obj )
	{
		Game.Instance.News.Acknowledge();
	}

	void OnNewsPromptWithLink( UIDialog.ButtonPressed obj )
	{
		switch( obj ) {
		case UIDialog.ButtonPressed.BUTTON_0:
			ExecuteNewsLink();
			break;
		case UIDialog.ButtonPressed.BUTTON_1:
			break;
		case UIDialog.ButtonPressed.BUTTON_2:
			break;
		}
		// Every button acknowledges the news; only BUTTON_0 follows the link first.
		Game.Instance.News.Acknowledge();
	}

	static void ExecuteNewsLink()
	{
		NewsClient.NewsUpdate.LocalNews newsItem = Game.Instance.News.GetNews();
		if( newsItem.url.NotNullOrEmpty() ) {
			// For example, "sling:setTheme.X" splits into ["setTheme", "X"] and sets theme X if it
			// is unlocked, and "sling:openPurchases" opens purchases. Unknown commands do nothing,
			// and urls without the prefix are opened externally, with url2 also passed.
			string[] commandType = newsItem.url.Substring( "sling:".Length ).Split( '.' );
			if( newsItem.url.Substring( 0, "sling:".Length ) == "sling:" ) {
				if( commandType.Length > 0 ) {
					switch( commandType[0] ) {
					case "setTheme":				
						if( commandType.Length > 1 && Game.Inventory.IsThemeUnlocked( commandType[1] )) {
							Game.Inventory.SetTheme( commandType[1] );
						}
						break;
					case "openPurchases":				
						Game.UI.ShowPurchases();
						break;
					}
				}
			} else {
				NativeUtils.OpenUrl( newsItem.url, newsItem.url2 );
			}
		}
	}

	void OnSpecialPachinkoPromptMsgOk( UIDialog.ButtonPressed button )
	{
		Game.Save.FirstTimeEvents.RegisterTutorialEvent( "pachinkoSpecial" );
	}

	static bool NeedsInterstitialAd()
	{
		// Needs to be outside prize-wheel mode, either coming from lucky sling or with at least
		// one contiguous session, and more than one minute since the last ad closed.
		return !Game.State.PrizeWheelMode && (Game.State.IsComingFromLuckySling() || Game.Stats.GetStatPersistent( "sessionsContiguous" ) > 0)
			       && Game.AdManager.GetTimeSinceLastAdClose().TotalMinutes > 1;
	}

	bool ShouldShowInterstitials()
	{
		// Interstitials apply only while the highestPurchasedTier stat is 0.
		return AdsDefines.ReadyToShowAds() && Game.Stats.GetStatPersistent("highestPurchasedTier") == 0;
	}

	void ShowReplaysPrompt()
	{
		Game.UI.Dialog.ShowDialog( "GAME/REPLAYS", "GAME/REPLAY_PROMPT_MSG", OnReplayRequestDialog, "GAME/REPLAY_PROMPT_ENABLE",
			"GAME/NOT_NOW", null, UIDialog.LocaliseFlags.ALL );
	}

	void OnReplayRequestDialog( UIDialog.ButtonPressed button )
	{
		if( button == UIDialog.ButtonPressed.BUTTON_0 ) {
			Replays.SetReplaysEnabled( true );
		}
		// replaysPrompt is registered on any button, so NeedsReplayPrompt stops asking; only
		// BUTTON_0 turns recording on.
		Game.Save.FirstTimeEvents.RegisterTutorialEvent( "replaysPrompt" );
	}

	bool NeedsReplayPrompt()
	{
		// Asked only when recording is available but off, the prompt has not been answered, and
		// there have been 10 or more sessions.
		return Replays.IsRecordingAvailable() && !Replays.IsRecordingEnabled() && !Game.Save.FirstTimeEvents.IsTutorialEventRegistered( "replaysPrompt" ) &&
			Game.Stats.GetStatPersistent( "sessions" ) >= 10;
	}

	bool NeedsBundlePrompt()
	{
		// For example, magicOrb locked, 2 contiguous sessions, 4 unlocked characters and
		// prizeRefreshCount 2 all pass. One contiguous session or three characters would fail.
		return Game.Inventory.IsCharacterUnlocked( "magicOrb", false ) == false && !Game.Save.FirstTimeEvents.IsTutorialEventRegistered( "bundlePrompt" ) && Game.Stats.GetStatPersistent( "sessionsContiguous" ) > 1
			&& Game.Inventory.UnlockedCharacters.Count >= 4
			&& Game.Stats.GetStatPersistent( "prizeRefreshCount" ) > 1;
	}

	bool NeedsThemeBundlePrompt()
	{
		// Needs more than 3 contiguous sessions, more than 3 prize refreshes, at least 25 sessions
		// and a valid theme bundle offer.
		return !Game.Save.FirstTimeEvents.IsTutorialEventRegistered( "themeBundlePrompt" ) && Game.Stats.GetStatPersistent( "sessionsContiguous" ) > 3
				&& Game.Stats.GetStatPersistent( "prizeRefreshCount" ) > 3
				&& Game.Stats.GetStatPersistent( "sessions" ) >= 25
				&& Game.Offers.GetThemeBundle().IsOfferValid();
	}

	void ShowBundlePrompt()
	{
		OfferManager.OfferBundle bundle = Game.Offers.GetRandomBundle();
		// The dialog opens only when a random bundle exists. The bundle itself is not passed on;
		// accepting goes to character select with the premium skip.
		if( bundle.NotNull() ) {
			Game.UI.Dialog.ShowDialog( "GAME/MAGIC_ORB_COMBO", "GAME/BUNDLE_PROMPT_MSG", OnBundlePromptDialog, "GAME/CHECK_IT_OUT",
				null, null, UIDialog.LocaliseFlags.ALL, false, UIResourceTextures.GetKongSprite( UIResourceTextures.KongSprites.stickerMonkeyFriendly ) );
		}
	}

	void ShowThemeBundlePrompt()
	{
		OfferManager.ThemeOffer bundle = Game.Offers.GetThemeBundle();
		if( bundle.NotNull() ) {
			Game.UI.Dialog.ShowDialog( "THEME/BUNDLE", "THEME/BUNDLE_PROMPT_MSG", OnThemeBundlePromptDialog, "GAME/CHECK_IT_OUT",
				null, null, UIDialog.LocaliseFlags.ALL, false, UIResourceTextures.GetKongSprite( UIResourceTextures.KongSprites.stickerMonkeyFriendly ) );
		}
	}

	void OnThemeBundlePromptDialog( UIDialog.ButtonPressed button )
	{
		// Registered on any button, so NeedsThemeBundlePrompt fails from then on; only BUTTON_0
		// jumps to character select at the theme bundle.
		Game.Save.FirstTimeEvents.RegisterTutorialEvent( "themeBundlePrompt" );
		if( button == UIDialog.ButtonPressed.BUTTON_0 ) {
			Game.UI.CharacterSelect.SetSkipToThemeBundle();
			Game.UI.ToCharacterSelect();
		}
	}

	void OnBundlePromptDialog( UIDialog.ButtonPressed button )
	{
		// Registered on any button, so NeedsBundlePrompt fails from then on; only BUTTON_0 opens
		// character select skipping to premium.
		Game.Save.FirstTimeEvents.RegisterTutorialEvent( "bundlePrompt" );
		if( button == UIDialog.ButtonPressed.BUTTON_0 ) {
			Game.Level.CharSelect.SetSkipToPremium(true);
			Game.UI.ToCharacterSelect();
		}
	}

	void OnPressedFeedback( UIDialog.ButtonPressed button )
	{
		if( button == UIDialog.ButtonPressed.BUTTON_0 ) {
			Game.OpenFeedbackPage();
		}
	}

	public void OnShowGameServices()
	{
		m_gameServicesScreen.Show();
	}

	public void OnClickedCharacterSelect()
	{
		// Clears any premium skip that OnBundlePromptDialog set, so the manual path opens
		// normally.
		Game.Level.CharSelect.SetSkipToPremium(false);
		Game.UI.ToCharacterSelect();
	}

	void Update()
	{
		m_newsCheckTimer -= Time.deltaTime;
		// Polls once a second, and only in normal mode, when the state is ready, the player is on
		// the tplStart node and the badge exists. An important item opens the news dialog if no
		// dialog is open; otherwise the badge tracks whether any news is new.
		if( m_newsCheckTimer < 0f && Game.State.NormalMode && Game.State.IsReady && Game.Player != null && Game.Player.Node != null && Game.Player.Node.Template.Id == "tplStart" && m_newsNotification != null ) {
			m_newsCheckTimer = 1f;
			if( Game.Instance.News.IsImportantNewNews() && !Game.UI.Dialog.IsShowingDialog() ) {
				ShowNews();
			} else {
				m_newsNotification.SetActive( Game.Instance.News.IsNewNews() );
			}
		}
	}

	public void SetCharacterName()
	{
		// With no player nothing changes, so the name group stays as it was; Awake hides it.
		if( Game.Player != null ) {
			m_nameGroup.SetActive( true );
			m_characterName.SetLocalisionTerm( Game.Player.Template.DisplayName );
			SetupHatButton();
		}
	}

	public void OnPachinko()
	{
		Game.UI.SwitchScreen( this, Game.UI.Pachinko, Game.UI.ToPachinkoChangeover );
	}

	public void EnableButtons()
	{
		// Re-enables every main control only when the state has settled, the main tutorial is done
		// and the controls are currently disabled.
		if( Game.State.CurrentState.SettleConditionMet() == true
			&& Game.Save.FirstTimeEvents.IsTutorialEventRegistered( "mainTutorial" )
			&& !m_buttonsActivated ) {
			m_options.interactable = true;
			m_prizes.interactable = true;
			m_characters.interactable = true;
			m_purchases.interactable = true;
			m_hatCycle.interactable = true;
			m_gameServices.interactable = true;
			m_headStartToggle.interactable = true;
			m_challengeButton.interactable = true;
			m_eventButton.interactable = true;
			m_buttonsActivated = true;
		}
	}

	public void DisableButtons( bool withSound = true )
	{
		// Before the main tutorial is registered, neither this method nor EnableButtons changes
		// interactability.
		if( Game.Save.FirstTimeEvents.IsTutorialEventRegistered( "mainTutorial" )
			&& m_buttonsActivated ) {
			m_options.interactable = false;
			m_prizes.interactable = false;
			m_characters.interactable = false;
			m_purchases.interactable = false;
			m_hatCycle.interactable = false;
			m_gameServices.interactable = false;
			m_headStartToggle.interactable = false;
			m_challengeButton.interactable = false;
			m_eventButton.interactable = false;
			m_buttonsActivated = false;
		}
	}

	void OnNewPrizes()
	{
		if( gameObject.activeInHierarchy ) {
			SetUpPrizesButtonPreSettle();
			SetUpPrizesButton();
			// Spawns the effect 0.42 units below the prize button.
			Game.Entities.SpawnParticle( m_newPrizeEffect, new Vector3( m_prizes.transform.position.x, m_prizes.transform.position.y - 0.42f, 0f ) );
			Sound.Play( m_appearSound );
		}
	}

	void SetUpPrizesButtonPreSettle()
	{
		// The "new prize in" label shows only when no prizes are available and not every character
		// has been won.
		bool prizesAvailable = Game.Offers.NumPrizesAvailable > 0;
		if( prizesAvailable ) {
			m_newPrizes.gameObject.SetActive( false );
		} else {
			if( !Game.Inventory.AllCharactersWon() ) {
				m_newPrizes.SetLocalisionTerm( "GAME/NEW_PRIZE_IN" );
				m_newPrizes.gameObject.SetActive( true );
			} else {
				m_newPrizes.gameObject.SetActive( false );
			}
		}
	}

	void SetUpPrizesButton()
	{
		// Checks activeSelf, not activeInHierarchy. The early return also leaves the previous
		// flags untouched, so a change that happens while inactive still counts as new later.
		if( !gameObject.activeSelf ) {
			return;
		}
		// A free spin takes priority; otherwise the glow needs the spin to be affordable and at
		// least one prize available. For example, if a free spin appears and the last call had
		// none, the glow starts; if the spin was already free, the glow loops.
		if( Game.Offers.HasFreePachinko ) {
			ShowAttractGlow();
			if( !m_hadFreePachinkoPrev ) {
				m_prizeGlow.StartGlow();
			} else {
				m_prizeGlow.LoopGlow();
			}
		} else if( Game.Offers.CanAffordPachinko() && Game.Offers.NumPrizesAvailable > 0 ) {
			ShowAttractGlow();
			if( !m_canAffordPachinkoPrev ) {
				m_prizeGlow.StartGlow();
			} else {
				m_prizeGlow.LoopGlow();
			}
		} else {
			HideAttractGlow();
		}
		m_canAffordPachinkoPrev = Game.Offers.CanAffordPachinko();
		m_hadFreePachinkoPrev = Game.Offers.HasFreePachinko;
	}

	public void ShowTutorial( bool show = true )
	{
		// Ignored during a frenzy, so the tutorial cannot bring back the main buttons that
		// ShowFrenzy hid.
		if( !Game.LiveEvents.IsFrenzyActive() ) {
			m_tutorial.SetActive( show );
			m_buttons.SetActive( !show );
			m_gameServices.transform.parent.gameObject.SetActive( !show );
		}
	}

	void ShowAttractGlow()
	{
		if( m_prizeGlow != null ) {
			m_prizeGlow.gameObject.SetActive( true );
		}
	}

	void HideAttractGlow()
	{
		if( m_prizeGlow != null ) {
			m_prizeGlow.gameObject.SetActive( false );
		}
	}

	internal void SetPrizeWheelMode( bool prizeWheel )
	{
		// Swaps the main and prize-wheel logos. Leaving wheel mode fades the arrows and then hides
		// them; entering it stops the head-start effect and shows the arrows.
		m_logoMain.gameObject.SetActive( !prizeWheel );
		m_logoPrizeWheel.gameObject.SetActive( prizeWheel );
		if( !prizeWheel ) {
			m_prizeWheelArrows.FadeOut();
		} else {
			Game.Level.HeadStartLevelEffect.StopEffect();
		}
		if( prizeWheel ) {
			PrizeWheelArrows.Show();
		} else {
			PrizeWheelArrows.Hide();
		}
	}

	internal void SetHeadStartMode()
	{
		m_logoPrizeWheel.gameObject.SetActive( false );
		PrizeWheelArrows.Hide();
		m_logoSuperSling.gameObject.SetActive( true );
		// Same lowered characters position that UpdateBonuses uses when the super-sling logo is
		// visible.
		m_charactersHolder.anchoredPosition = new Vector2( 250f, -98f );
	}

	bool NeedsNotificationsRequest()
	{
		// Unless notifications were already accepted, a luckySessions value of 2, 5, 10 or 15
		// qualifies, while 3 or 7 does not; 0 also passes the modulo test.
		return Game.Save.GetNotificationState() != GameSave.NotificationState.ACCEPTED 
			&& (Game.Stats.GetStatPersistent( "luckySessions" ) == 2 || Game.Stats.GetStatPersistent( "luckySessions" ) % 5 == 0);
	}

	void ShowNotificationsRequest()
	{
		Game.UI.Dialog.ShowDialog( "GAME/NOTIFICATION_REQ_TITLE", "GAME/NOTIFICATION_REQ_MSG", OnNotificationRequestDialogContinue, "GAME/YES", "GAME/NO", 
			null, UIDialog.LocaliseFlags.BUTTONS, true );
	}

	void OnNotificationRequestDialogContinue( UIDialog.ButtonPressed button )
	{
		SetNotificationPrefs( button );
	}

	static void SetNotificationPrefs( UIDialog.ButtonPressed button )
	{
		// Any button other than BUTTON_0 records a decline.
		if( button == UIDialog.ButtonPressed.BUTTON_0 ) {
			Game.Save.SetNotificationState( GameSave.NotificationState.ACCEPTED );
			Game.Offers.RegisterForNotifications();
			AnalyticsEvents.NotificationPromptResult( true );
		} else {
			Game.Save.SetNotificationState( GameSave.NotificationState.DECLINED_NEVER_REQUESTED );
			AnalyticsEvents.NotificationPromptResult( false );
		}
	}

	public void OnChangeHeadStart()
	{
		// The slider value is truncated to int, so 0.9 becomes 0 and turns head start off; only 1
		// turns it and its effect on.
		int value = (int) m_headStartToggle.value;
		Sound.Play("uiButtonDown");
		Game.Inventory.SetHeadStartEnabled( value > 0 );
		if( value == 1 ) {
			Game.Level.HeadStartLevelEffect.StartEffect();
		} else {
			Game.Level.HeadStartLevelEffect.StopEffect();
		}
	}

	internal void OnPurchasedBundle()
	{
		// The next UpdateTotalCoins then passes the previous total as its second value.
		SetCountUpCoins();
		UpdateBonuses();
	}

	void UpdateCountersAfterPremiumPurchase()
	{
	}

	public void OnClickedHatCycle()
	{
		if( Game.Player.NotNullOrDespawned() ) {
			Game.Player.EquipNextHat();
			Sound.Play("whooshShort");
			if( Game.Level.GetStartNode() != null ) {
				// Each hat change fades the start node out when the level has one.
				Game.Level.GetStartNode().FadeOut();
			}
		}
	}

	internal void UpdateCharacterName()
	{
		// Skips the update while the title object itself is inactive.
		if( gameObject.activeSelf ) {
			SetCharacterName();
		}
	}

	public void OnChallengeMode()
	{
		// SwitchToChallenge is handed to SwitchScreen and enters the CHALLENGE state.
		Game.UI.SwitchScreen( this, Game.UI.ChallengeTitle, SwitchToChallenge );
	}

	public void SwitchToChallenge()
	{
		Game.State.SwitchState( "CHALLENGE" );
	}
}
