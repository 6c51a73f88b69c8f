/*
 * Runs the prize machine screen: it sets up the play button, charges for a play or for a prize
 * refresh, starts the machine through Game.State.StartPachinko, then lays out a win or a loss and
 * counts the round's coins into the total. A round goes OnClickPlay, then ShowResults, then
 * OnContinue or OnEquipCharacter. Both of those run TallyCoins and end in PackinkoResultsFinish or
 * Game.UI.PachinkoBack. Most staging uses LeanTween delayed calls, so the delays in ShowResults
 * set the order of drop, shine and button unlock. The free respin fields carry state from one
 * result to the next play.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using DarkTonic.MasterAudio;


public class UIPachinko : UIScreen
{
	[SoundGroup]
	public string m_soundInsufficientFunds = "uiGank";

	[SerializeField]
	private UIButton m_backButton;

	[SerializeField]
	private UIButton m_playButton;

	[SerializeField]
	private GameObject m_playButtonContainer;

	[SerializeField]
	private GameObject m_playHint;

	[SerializeField]
	private Text m_playButtonText;

	[SerializeField]
	private GameObject m_pachinkoForeground;

	[SerializeField]
	private UITallyText m_coinsSession;	//Left

	[SerializeField]
	private UITallyText m_totalCoins;	//Right

	[SerializeField]
	private UIButton m_equipButton;

	[SerializeField]
	private Text m_pachinkoCost;

	[SerializeField]
	private Text m_noPrizesLeft;

	[SerializeField]
	private RectTransform m_controls;

	[SerializeField]
	private RectTransform m_continueHolder;

	[SerializeField]
	private GameObject m_prizeWindow;

	[SerializeField]
	private UIButton m_continueButton;
	
	[SerializeField]
	private UIButton m_shareButton;

	[SerializeField]
	private CanvasGroup m_darkness;

	[SerializeField]
	private GameObject m_newPrizes;

	[SerializeField]
	private GameObject m_finalPrizes;

	[SerializeField]
	private RectTransform m_resultsPanel;

	[SerializeField]
	private Text m_resultText;

	[SerializeField]
	private Text m_resultCharacterText;

	[SerializeField]
	private GameObject m_sessionCoinsHolder;

	[SerializeField]
	private RectTransform m_characterRender;

	[SerializeField]
	private RectTransform m_characterShines;

	[SerializeField]
	private GameObject m_retakeIcon;

	[SerializeField]
	private GameObject m_characterWinUI;
	[SerializeField]
	private Text m_bonusWinUI;

	[SerializeField][SoundGroup]
	private string m_soundStart = "uiPachinkoStart";

	[SerializeField][SoundGroup]
	private string m_soundHurryPachinko = "pachinkoWin";

	[SerializeField][SoundGroup]
	private string m_soundWin = "pachinkoWin";

	/// <summary>
	/// Y positions for m_continueHolder: -512 when a prize is shown with the prize window, -110 on
	/// a loss when that window is hidden.
	/// </summary>
	private float m_continueWinPos = -512;
	private float m_continueLosePos = -110;

	/// <summary>
	/// Reused share message buffer: OnClickedShareButton clears and fills it, and OnScreenieTaken
	/// reads it when the screenshot arrives.
	/// </summary>
	private StringBuilder m_textBuild = new StringBuilder(128);

	/// <summary>
	/// Captured in Awake so OnEnable, ShowControls, ShowResults and OnContinue place these panels
	/// relative to their layout positions.
	/// </summary>
	private Vector2 m_resultsPanelInitialPos;
	private Vector2 m_controlsInitialPos;

	/// <summary>
	/// Null means no drumroll is remembered; StartDrumroll creates one only then, and StopDrumroll
	/// stops that same instance.
	/// </summary>
	private PlaySoundResult m_drumroll = null;
	/// <summary>
	/// Set by SetUpPlayButton; true when no prizes are left, so OnClickPlay buys a prize refresh
	/// instead of a play.
	/// </summary>
	private bool m_playButtonIsHurry;

	/// <summary>
	/// Coins from a coin-type prize, kept apart from m_sessionCoins; the two are summed for the
	/// analytics report.
	/// </summary>
	private int m_prizeCoins = 0;
	private int m_sessionCoins = 0;

	/// <summary>
	/// A loss during the event arms the flag and counts it, and both reset once the count passes
	/// the modifier value. With a value of 2, the first and second losses each grant a free play
	/// and the third resets to paid play; with 0 no free play is granted.
	/// </summary>
	private bool m_eventGiveFreeRespin = false;
	private int m_eventFreeRespinCounter = 0;

	void Awake()
	{
		m_controlsInitialPos = m_controls.anchoredPosition;
		m_resultsPanelInitialPos = m_resultsPanel.anchoredPosition;

		// Both handlers check activeInHierarchy, so events raised while the screen is closed
		// change nothing here.
		Game.Offers.OnNewPrizes += OnNewPrizes;
		Game.Offers.OnOfferCompleted += OnOfferComplete;
	}

	void OnOfferComplete(bool success, OfferManager.OfferBase offer)
	{
		if (gameObject.activeInHierarchy)
		{
			if (success)
			{
				// Only on success: the total counter is retargeted to the inventory and counts
				// when it differs.
				m_totalCoins.SetTargetValue(Game.Inventory.TotalCoins);
				if (m_totalCoins.NeedsToTally())
				{
					m_totalCoins.StartTally(Game.UI.CoinTallyProps);
				}
			}
		}
	}

	void OnNewPrizes()
	{
		if (gameObject.activeInHierarchy)
		{
			if (m_newPrizes.activeInHierarchy)
			{
				ShowPrizeTimer();
			}

			// Re-checking prize availability turns a hurry button back into a play button once new
			// prizes exist.
			SetUpPlayButton();
		}
	}

	public override void Hide()
	{
		base.Hide();

		// ShowResults shows Game.UI.PrizeRender, so it is hidden together with this screen.
		Game.UI.PrizeRender.Hide();
	}

	public override void Show()
	{
		base.Show();
	}

	public void OnEnable()
	{
		// Resets the idle layout on every open: darkness on, controls at their start position,
		// total at x 0 with both tally values at TotalCoins, session counter at x -550, results
		// and shines hidden.
		m_darkness.alpha = 1;
		m_pachinkoForeground.SetActive(true);

		m_controls.gameObject.SetActive(true);
		m_controls.anchoredPosition = m_controlsInitialPos;

		m_totalCoins.transform.parent.SetLocalPosX(0);

		m_totalCoins.SetTargetValue(Game.Inventory.TotalCoins, Game.Inventory.TotalCoins);
		SetPachinkoCost();

		m_backButton.ProtrudeButton();
		m_playButton.ProtrudeButton();

		SetHeadingVisible(false);

		m_characterShines.gameObject.SetActive(false);

		HideResultsPanel();

		m_sessionCoinsHolder.transform.SetLocalPosX(-550);

		SetUpPlayButton();
		ShowPrizeTimer();

		ShowRetakeIcon(false);

		// The hint stays until OnClickPlay registers seenPachinko.
		if (!Game.Save.FirstTimeEvents.IsTutorialEventRegistered("seenPachinko"))
		{
			m_playHint.SetActive(true);
			Game.UI.Title.PachinkoHint.SetActive(false);
		}
	}

	/// <summary>
	/// Picks one of three button states: play at PachinkoCost, free respin at cost 0 when the event
	/// is active and a loss armed it, or hurry at PachinkoHurryCost when no prizes are left. It
	/// also re-enables the play button that OnClickPlay disabled.
	/// </summary>
	private void SetUpPlayButton()
	{
		m_playButton.interactable = true;
		m_noPrizesLeft.gameObject.SetActive(false);
		m_playButtonContainer.SetActive(false);

		if (Game.Offers.IsPrizesAvailable)
		{
			m_playButtonText.SetLocalisionTerm("GAME/PLAY");
			float eventModifierValue;
			// While the flag is set, the counter is at or below the modifier value, because
			// ShowResults resets both once the count passes it.
			if (Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.PRIZE_MACHINE_FREE_RESPIN, out eventModifierValue) 
				&& m_eventGiveFreeRespin 
				&& m_eventFreeRespinCounter <= (int)eventModifierValue)
			{
				m_playButtonText.SetLocalisionTerm("GAME/EVENT_PRIZE_MACHINE_FREE_RESPIN");
				m_pachinkoCost.text = "0";
			}
			else
			{
				m_pachinkoCost.text = Game.Offers.PachinkoCost.ToString();
			}
			m_playButtonIsHurry = false;
			m_playButtonContainer.SetActive(true);
		}
		else
		{
			m_playButtonText.SetLocalisionTerm("GAME/HURRY_PRIZES");
			m_pachinkoCost.text = Game.Offers.PachinkoHurryCost.ToString();
			m_playButtonIsHurry = true;
			m_playButtonContainer.SetActive(true);
		}
	}

	/// <summary>
	/// Showing the results heading hides both prize labels; hiding the heading brings the
	/// new-prizes label back.
	/// </summary>
	private void SetHeadingVisible(bool showHeading = true)
	{
		m_resultText.transform.parent.gameObject.SetActive(showHeading);

		if (showHeading)
		{
			m_newPrizes.SetActive(false);
			m_finalPrizes.SetActive(false);
		}
		else
		{
			ShowPrizeTimer();
		}
	}

	private void ShowPrizeTimer()
	{
		m_newPrizes.SetActive(true);
	}
	private void SetPachinkoCost()
	{
		// SetUpPlayButton may overwrite this text with the free or hurry cost.
		m_pachinkoCost.text = Game.Offers.PachinkoCost.ToString();
	}

	public void OnDisable()
	{
		m_pachinkoForeground.SetActive(false);
	}

	public void OnClickPlay()
	{
		Game.Save.FirstTimeEvents.RegisterTutorialEvent("seenPachinko");
		m_playHint.SetActive(false);
		// A free respin armed by a loss lapses with the event, as the button's cost shows.
		m_eventGiveFreeRespin &= Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.PRIZE_MACHINE_FREE_RESPIN);

		// Hurry path: buys a prize refresh and counts the spend down. The button stays disabled
		// for 0.1 s, until SetUpPlayButton rebuilds and re-enables it.
		if (m_playButtonIsHurry)
		{
			if (Game.Offers.CanAffordPachinkoHurry())
			{
				Game.Offers.BuyHurryNewPrizes();
				
				m_totalCoins.SetTargetValue(Game.Inventory.TotalCoins, Game.Inventory.TotalCoinsPrev);
				if (m_totalCoins.NeedsToTally())
				{
					m_totalCoins.StartTally(Game.UI.CoinSpendProps, null);
				}

				m_playButton.interactable = false;
				Sound.Play(m_soundHurryPachinko);
				LeanTween.delayedCall(.1f, SetUpPlayButton);
			}
			else
			{
				Game.UI.ShowPurchases(false);
				Sound.Play(m_soundInsufficientFunds);
			}
		}
		else if(Game.Offers.CanAffordPachinko() || m_eventGiveFreeRespin)
		{
			m_backButton.interactable = false;
			m_playButton.interactable = false;
			
			// Cancelling tweens on m_darkness stops a fade-in queued by PackinkoResultsFinish from
			// fighting this fade-out when play is pressed soon after a result.
			LeanTween.cancel(this.gameObject);
			LeanTween.cancel(m_darkness.gameObject);
			LeanTween.alphaCanvas(m_darkness, 0, .25f);

			// A free respin buys nothing and leaves the total counter's target unchanged.
			if (!m_eventGiveFreeRespin)
			{
				Game.Offers.BuyPachinko();
				m_totalCoins.SetTargetValue(Game.Inventory.TotalCoins, Game.Inventory.TotalCoinsPrev);
			}
			
			// The machine starts only after the spend has counted down, or at once when nothing
			// needs counting.
			if (m_totalCoins.NeedsToTally())
			{
				m_totalCoins.StartTally(Game.UI.CoinSpendProps, () => Game.State.StartPachinko());
			}
			else
			{
				Game.State.StartPachinko();
			}
			
			// The controls hide after 2 s; ShowControls brings them back from
			// PackinkoResultsFinish.
			LeanTween.delayedCall(2.0f, HideControls);
			Game.MusicManager.StopMusic();
			Sound.Play(m_soundStart);

			DisableResultsButtons();
		}
		else
		{
			Game.UI.ShowPurchases(false);
			Sound.Play(m_soundInsufficientFunds);
		}
	}

	void HideControls()
	{
		m_controls.gameObject.SetActive(false);
	}

	private void OnEquipCharacterComplete()
	{
		Game.UI.PachinkoBack();
	}

	internal void ShowResults()
	{
		// The total counter is set between TotalCoins and TotalCoins plus the session coins, and
		// the session counter between 0 and the session count, so TallyCoins can count the session
		// coins across. A win stages the prize on delays: drop at 1 s, shine at 1.25 s, and for a
		// playable character a photo at 2.25 s and buttons at 2.4 s. A loss unlocks the buttons at
		// once.
		m_sessionCoins = Game.Inventory.SessionCoins;
		m_resultsPanel.gameObject.SetActive(true);

		//Need to set this up because there is an animation conflict
		m_resultsPanel.anchoredPosition = m_resultsPanelInitialPos;

		// Places the counters side by side for results (x -158 and 162); PackinkoResultsFinish
		// slides them back.
		m_sessionCoinsHolder.transform.SetLocalPosX(-158);
		m_totalCoins.transform.parent.SetLocalPosX(162);
		m_totalCoins.SetTargetValue(Game.Inventory.TotalCoins + m_sessionCoins, Game.Inventory.TotalCoins);
		m_coinsSession.SetTargetValue(0, m_sessionCoins);

		m_bonusWinUI.gameObject.SetActive(false);
		m_prizeCoins = 0;

		SetHeadingVisible(true);

		if (Game.Offers.RecentPrizeUnlock != null)
		{
			Game.UI.PrizeRender.Show();
			LeanTween.delayedCall(1.0f, DropCharacter);

			CharacterTemplate recentChar = Game.Entities.GetTemplate<CharacterTemplate>("character", Game.Offers.RecentPrizeUnlock);
			if(recentChar.NotNull())
			{
				if (m_resultText.NotNull())
				{
					m_resultText.SetLocalisionTerm("GAME/YOU_WON");
					m_resultText.alignment = TextAnchor.MiddleCenter;
				}
				
				if (m_resultCharacterText.NotNull())
				{
					m_resultCharacterText.gameObject.SetActive(false);
					m_resultCharacterText.SetLocalisionTerm(recentChar.DisplayName);
				}

				// For a coin prize with m_prizeBonusCount 50, m_prizeCoins becomes 50, and
				// DropCharacter later shows it counting onto the session counter.
				if (recentChar.m_prizeBonus == NonCharacterPrizes.COINS)
				{
					m_prizeCoins = recentChar.m_prizeBonusCount;
				}
				
				if(recentChar.IsPlayable)
				{
					LeanTween.delayedCall(2.25f, OnClickedShareButton);
					LeanTween.delayedCall(2.4f, EnableResultsButtons);
				}
				else
				{
					EnableResultsButtons();
				}


				// Added after m_sessionCoins was captured, so m_sessionCoins excludes the prize
				// coins.
				Game.Inventory.AddSessionCoins(m_prizeCoins);
			}

			if (m_characterRender.NotNull())
			{
				m_characterRender.gameObject.SetActive(true);
			}

			if (m_characterShines.NotNull())
			{
				m_characterShines.gameObject.SetActive(false);
				LeanTween.delayedCall(1.25f, ShowCharacterEffects);
			}

			// A character prize shows the character banner. Any other prize shows the bonus text,
			// parked at x 530 until ShowDescription slides it to x 172.
			if (Game.Offers.RecentPrizeIsCharacter)
			{
				m_characterWinUI.SetActive(true);
				m_bonusWinUI.gameObject.SetActive(false);
			}
			else
			{
				m_characterWinUI.SetActive(false);
				m_bonusWinUI.gameObject.SetActive(true);

				if (recentChar.NotNull())
				{
					// The localised description is a format string filled with the bonus count; an
					// empty result leaves the text unchanged.
					string text = StringTable.Localise(recentChar.m_prizeBonusDescription);
					if (text.NotNullOrEmpty())
					{
						m_bonusWinUI.SetTextNonLocalised(string.Format(text, recentChar.m_prizeBonusCount));
					}

					m_bonusWinUI.rectTransform.anchoredPosition = new Vector2(530.0f, 188.0f);
				}
			}

			Sound.Play("pachinkoRollUp");
			m_continueHolder.anchoredPosition = new Vector2(m_continueHolder.anchoredPosition.x, m_continueWinPos);
			m_prizeWindow.SetActive(true);

			// A win clears an armed free respin and its count, so the next loss streak starts from
			// zero.
			if (Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.PRIZE_MACHINE_FREE_RESPIN) && m_eventGiveFreeRespin)
			{
				m_eventFreeRespinCounter = 0;
				m_eventGiveFreeRespin = false;
			}
		}
		else
		{
			float eventModifierValue;
			// A loss during the event arms a free respin and counts it; the reset rule is at the
			// free respin fields.
			if (Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.PRIZE_MACHINE_FREE_RESPIN, out eventModifierValue))
			{
				m_eventGiveFreeRespin = true;
				++m_eventFreeRespinCounter;

				if(m_eventFreeRespinCounter > (int)eventModifierValue)
				{
					m_eventGiveFreeRespin = false;
					m_eventFreeRespinCounter = 0;
				}
			}

			m_resultCharacterText.gameObject.SetActive(false);
			m_characterWinUI.SetActive(false);
			m_bonusWinUI.gameObject.SetActive(false);

			if (m_resultText.NotNull())
			{
				m_resultText.SetLocalisionTerm("GAME/BAD_LUCK");
				m_resultText.alignment = TextAnchor.MiddleCenter;
			}

			if (m_characterRender.NotNull())
			{
				m_characterRender.gameObject.SetActive(false);
			}

			if (m_characterShines.NotNull())
			{
				m_characterShines.gameObject.SetActive(false);
			}

			m_continueHolder.anchoredPosition = new Vector2(m_continueHolder.anchoredPosition.x, m_continueLosePos);
			m_prizeWindow.SetActive(false);
			EnableResultsButtons();
		}

		// Runs on both outcomes, after any prize coins have joined the session.
		Game.Inventory.ApplySessionCoins();
	}

	/// <summary>
	/// Runs 1.25 s into a win: the shine scales up from 0 over 0.8 s, the bonus text slides in 0.3
	/// s later, and music resumes after 2 s.
	/// </summary>
	void ShowCharacterEffects()
	{
		Sound.Play(m_soundWin);

		m_characterShines.gameObject.SetActive(true);
		m_characterShines.transform.SetLocalScale(0);
		LeanTween.scale(m_characterShines.gameObject, Vector3.one, .8f).setEase(LeanTweenType.easeOutElastic);

		LeanTween.delayedCall(2.0f, RestartMusic);
		LeanTween.delayedCall(.3f, ShowDescription);
	}

	void ShowDescription()
	{
		LeanTween.move(m_bonusWinUI.rectTransform, new Vector2(172.0f, 188.0f), .3f).setEase(LeanTweenType.easeOutQuart);
		Game.UI.PlayWhooshSound();
	}

	void RestartMusic()
	{
		Game.MusicManager.PlayMusic("songPachinko");
	}

	/// <summary>
	/// Selects the won character if there is one, then tallies and leaves through
	/// OnEquipCharacterComplete. An active photo dialog is still running its exit, so the tally
	/// waits 0.5 s.
	/// </summary>
	public void OnEquipCharacter()
	{
		Game.UI.PhotoDialog.Hide();

		if (Game.Offers.RecentPrizeUnlock != null)
		{
			Game.Instance.SetSelectedCharacter(Game.Offers.RecentPrizeUnlock);
		}

		if (Game.UI.PhotoDialog.gameObject.activeSelf)
		{
			LeanTween.delayedCall(0.5f, TallyToEquip);
		}
		else
		{
			TallyCoins(OnEquipCharacterComplete);
		}

		DisableResultsButtons();
	}

	/// <summary>
	/// The session counter counts to 0 while the total counts to its target, and onComplete fires
	/// when the total finishes. When the total is already at its target, onComplete runs at once
	/// and the session counter does not count. Analytics get m_sessionCoins plus m_prizeCoins on
	/// every call, for example 40 + 50 = 90.
	/// </summary>
	private void TallyCoins(System.Action onComplete)
	{
		m_coinsSession.SetTargetValue(0);

		if (m_totalCoins.NeedsToTally())
		{
			m_coinsSession.StartTally(Game.UI.CoinTallyProps, null);
			m_totalCoins.StartTally(Game.UI.CoinTallyProps, onComplete);
		}
		else
		{
			onComplete();
		}

		AnalyticsEvents.FinishedPachinko(m_sessionCoins + m_prizeCoins, (int)Game.State.SessionTime, Game.Offers.RecentPrizeUnlock != null, Game.Offers.NumPrizesAvailable);
	}

	/// <summary>
	/// Started from DropCharacter once the session counter's target includes the prize coins.
	/// </summary>
	private void TallyPrizeCoins()
	{
		if (m_coinsSession.NeedsToTally())
		{
			m_coinsSession.StartTally(Game.UI.CoinTallyProps, null);
		}
	}

	/// <summary>
	/// Drops the results panel 700 units over 0.5 s and then hides it, retargets the total, and
	/// tallies on to PackinkoResultsFinish. PhotoDialog.Hide only starts a 0.6 s exit, so an active
	/// dialog means one was open, and the tally waits 0.5 s.
	/// </summary>
	public void OnContinue()
	{
		DisableResultsButtons();
		Game.UI.PhotoDialog.Hide();
		ShowRetakeIcon(false);

		LeanTween.move(m_resultsPanel, new Vector2(m_resultsPanelInitialPos.x, m_resultsPanelInitialPos.y - 700), .5f).setEase(LeanTweenType.easeInQuint).setOnComplete(HideResultsPanel);

		m_totalCoins.SetTargetValue(Game.Inventory.TotalCoins);

		if (Game.UI.PhotoDialog.gameObject.activeSelf)
		{
			LeanTween.delayedCall(0.5f, TallyToRetry);
		}
		else
		{
			TallyCoins(PackinkoResultsFinish);
		}

		Game.UI.PlayWhooshOutSound();
	}

	/// <summary>
	/// Delayed-call targets used by OnContinue and OnEquipCharacter while the photo dialog leaves.
	/// </summary>
	public void TallyToRetry()
	{
		TallyCoins(PackinkoResultsFinish);
	}

	public void TallyToEquip()
	{
		TallyCoins(OnEquipCharacterComplete);
	}

	public void ShowRetakeIcon( bool visible = true )
	{
		m_retakeIcon.SetActive( visible );
	}

	/// <summary>
	/// Returns to the idle layout of OnEnable, now animated: the counters slide back to x -550 and
	/// 0, the controls bounce in after 0.35 s, and the darkness fades in after 0.5 s.
	/// SetUpPlayButton runs last, so its cost text wins.
	/// </summary>
	private void PackinkoResultsFinish()
	{
		Game.State.ResetPachinko();
		SetPachinkoCost();

		SetHeadingVisible(false);

		m_backButton.interactable = true;
		m_playButton.interactable = true;

		LeanTween.moveLocalX(m_sessionCoinsHolder, -550, .5f).setEase(LeanTweenType.easeInQuart);
		LeanTween.moveLocalX(m_totalCoins.transform.parent.gameObject, 0, .5f).setEase(LeanTweenType.easeInQuart);
		LeanTween.delayedCall(.35f, ShowControls);
		LeanTween.alphaCanvas(m_darkness, 1, .5f).setDelay(.5f);

		SetUpPlayButton();
	}

	void ShowControls()
	{
		m_controls.gameObject.SetActive(true);
		// Starts 300 units below the stored position and bounces up into place over 0.5 s.
		m_controls.anchoredPosition = new Vector2(m_controlsInitialPos.x, m_controlsInitialPos.y - 300);
		LeanTween.move(m_controls, m_controlsInitialPos, .5f).setEase(LeanTweenType.easeOutBounce);
		LeanTween.delayedCall(.1f, Game.UI.PlayBounceSound);
	}

	void HideResultsPanel()
	{
		m_resultsPanel.gameObject.SetActive(false);
	}

	public void DropCharacter()
	{
		if (m_resultCharacterText.NotNull())
		{
			// Reveals the character name and right-aligns the heading beside it.
			m_resultCharacterText.gameObject.SetActive(true);
			m_resultText.alignment = TextAnchor.MiddleRight;
		}
		
		Game.UI.PrizeRender.Drop(Game.Offers.RecentPrizeUnlock);

		// Coin prizes raise the session counter's target by m_prizeCoins and count after 1 s.
		if(m_prizeCoins > 0)
		{			
			m_coinsSession.SetTargetValue(m_sessionCoins + m_prizeCoins);
			LeanTween.delayedCall(1f, TallyPrizeCoins);
		}
	}

	public void StartDrumroll()
	{
		// A second start while one is remembered only resets the volume to full.
		if (m_drumroll == null)
		{
			m_drumroll = Sound.PlayAndRemember("pachinkoRoll");
		}
		
		if (m_drumroll != null && m_drumroll.ActingVariation != null)
		{
			m_drumroll.ActingVariation.VarAudio.volume = 1.0f;
		}
	}

	public void PlayLoseSounds()
	{
		Sound.Play("uiPachinkoNoPrize");

		// Music resumes 1 s after the no-prize sound.
		LeanTween.delayedCall(1f, RestartMusic);
	}

	public void StopDrumroll()
	{
		if (m_drumroll != null && m_drumroll.ActingVariation != null)
		{
			m_drumroll.ActingVariation.Stop();
		}

		// Cleared even when nothing played, so the next StartDrumroll creates a new instance.
		m_drumroll = null;
	}

	/// <summary>
	/// If the localised message is empty or no character is rendered, the message holds only a
	/// space and the fixed suffix. OnScreenieTaken opens the photo dialog with that message once
	/// the screenshot is taken.
	/// </summary>
	public void OnClickedShareButton()
	{
		Game.UI.DoPhotoFlash();
		Game.UI.PrizeRender.OnTakePhoto();

		string socialText = StringTable.Localise("GAME/SHARE_CHARACTER_MSG");
		m_textBuild.Clear();
		
		if (socialText.NotNullOrEmpty() && Game.UI.PrizeRender.Character.NotNull())
		{
			m_textBuild.AppendFormat(socialText, StringTable.Localise(Game.UI.PrizeRender.Character.Template.DisplayName).ToTitleCase());
		}

		m_textBuild.Append(' ');
		m_textBuild.Append("http://onelink.to/slingkong");

		Game.UI.PrizeRender.TakeScreenie((RenderTexture tex) =>
		{
			OnScreenieTaken(tex);
		});
	}

	private void OnScreenieTaken( RenderTexture tex )
	{
		Game.UI.PhotoDialog.Show(tex, m_textBuild.ToString(), UI.ShareLocation.PACHINKO );
		ShowRetakeIcon( true );
	}

	/// <summary>
	/// Share, equip and continue unlock together; every action that leaves the results locks them
	/// again.
	/// </summary>
	void EnableResultsButtons()
	{
		m_shareButton.interactable = true;
		m_equipButton.interactable = true;
		m_continueButton.interactable = true;
	}

	void DisableResultsButtons()
	{
		m_shareButton.interactable = false;
		m_equipButton.interactable = false;
		m_continueButton.interactable = false;
	}
}
