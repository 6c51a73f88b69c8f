/*
 * Runs the end-of-run results screen. OnEnable moves the panels offscreen and requests a
 * screenshot. After a fixed delay, SetupScreen shows the screenshot, sets the session and bank
 * coin counters and slides the score panel in. Once the session coins have tallied, the abstract
 * OnCoinsTallied lets a subclass run its own steps, and it then calls ShowOfferAndRetry to bring
 * in an optional offer panel followed by the retry panel. Retry, offers, rewarded ads and revive
 * items all re-target the shared coin counters or start a revive. Most steps are chained through
 * LeanTween delays and tally callbacks, so the order of those callbacks is the control flow.
 */
using DarkTonic.MasterAudio;
using Prime31;
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The offer and retry panels appear only after a subclass calls ShowOfferAndRetry, because nothing
/// else starts ShowRetryPanel.
/// </summary>
public abstract class UIResults : UIScreen
{
	[SerializeField]
	protected UITallyText m_coinsSession;
	[SerializeField]
	protected UITallyText m_coinsBank;
	[SerializeField]
	private RectTransform m_fader;
	[SerializeField]
	private RectTransform m_retryPanel;
	[SerializeField]
	private RectTransform m_scorePanel;
	[SerializeField]
	private RectTransform m_offerPanel;
	/// <summary>
	/// This field is public, unlike its neighbours, and subclasses null-check it before animating
	/// the new-best badge.
	/// </summary>
	public RectTransform m_newBest;
	[SerializeField]
	private GameObject m_itemRevive;
	[SerializeField]
	private UIButton m_itemReviveButton;
	[SerializeField]
	private Text m_reviveCount;
	[SerializeField]
	private UIOffer m_offerButton;
	[SerializeField]
	private UIButton m_shareButton;
	[SerializeField]
	private UIButton m_continueButton;
	[SerializeField]
	private RawImage m_displayImage;
	[SerializeField]
	private GameObject m_replayViewHint;
	[SerializeField]
	private Image m_reviveIcon;
	[SerializeField]
	private Sprite m_reviveIconEnabled;
	[SerializeField]
	private Sprite m_reviveIconDisabled;
	/// <summary>
	/// This is a MasterAudio sound group name, played by subclasses when a new best is shown.
	/// </summary>
	[SerializeField]
	[SoundGroup]
	protected string m_soundNewBest = "uiPachinkoPrize";

	[SerializeField]
	[SoundGroup]
	protected string m_soundRevive = "uiRevive";

	protected StringBuilder m_newBestBuilder = new StringBuilder(8);

	/// <summary>
	/// These resting positions are captured in Awake. Every slide-in tweens back to them, and every
	/// offscreen placement is an offset from them.
	/// </summary>
	private Vector2 m_scorePanelInitialPos;

	private Vector2 m_retryPanelInitialPos;

	private Vector2 m_offerPanelInitialPos;

	private bool m_firstPanelFinished;

	/// <summary>
	/// This is the duration of the offer and retry panel slide-ins.
	/// </summary>
	private float m_transitionTime = 0.5f;

	/// <summary>
	/// This is the delay between OnEnable and SetupScreen, which copies the screenshot render
	/// texture requested in OnEnable.
	/// </summary>
	public const float TIME_TILL_RESULTS_IN = 1.2f;

	/// <summary>
	/// This flag makes OnClickedRetry run its banking and analytics only once per showing, and
	/// SetupScreen clears it.
	/// </summary>
	private bool m_clickedRetry;

	/// <summary>
	/// The texture is created once and reused across showings. It receives the screenshot in
	/// SetupScreen and is what gets shared.
	/// </summary>
	private Texture2D m_image;

	private const float CONTINUE_BUTTON_REENABLE_TIMEOUT = 10f;

	private const float AD_AWARD_TIMEOUT = 35f;

	protected abstract void OnCoinsTallied();

	/// <summary>
	/// The handlers are subscribed here rather than in OnEnable, so they fire while the screen is
	/// hidden too. That is why the offer and ad handlers check activeInHierarchy.
	/// </summary>
	private void Awake()
	{
		m_scorePanelInitialPos = m_scorePanel.anchoredPosition;
		m_retryPanelInitialPos = m_retryPanel.anchoredPosition;
		m_offerPanelInitialPos = m_offerPanel.anchoredPosition;
		m_offerPanel.gameObject.SetActive(false);
		Game.Offers.OnOfferCompleted += OnOfferComplete;
		Game.AdManager.OnRewardedVideoComplete += OnAdComplete;
	}

	/// <summary>
	/// This resets the screen for a new showing. Coins, screenshot and buttons are not filled in
	/// until SetupScreen runs TIME_TILL_RESULTS_IN seconds later.
	/// </summary>
	public virtual void OnEnable()
	{
		m_firstPanelFinished = false;
		m_fader.GetComponent<Image>().color = Color.clear;
		// Subtracting (0, -900) raises the score panel 900 units, and TransitionIn drops it back
		// to rest. The retry panel is parked 250 units below its spot.
		m_scorePanel.anchoredPosition = m_scorePanelInitialPos - new Vector2(0f, -900f);
		m_retryPanel.anchoredPosition = m_retryPanelInitialPos - new Vector2(0f, 250f);
		if (m_image == null)
		{
			m_image = new Texture2D(UI.SCREENSHOT_RESOLUTION, UI.SCREENSHOT_RESOLUTION, TextureFormat.RGB24, false);
		}
		Game.UI.ResultsRender.Show();
		Game.UI.ResultsRender.TakeScreenie(new Action<RenderTexture>(OnScreenieTaken));
		// The revive item widget shows only when at least one auto-revive bonus is held, and its
		// label shows the count.
		int bonusCount = Game.Inventory.GetBonusCount(GameBonus.AUTO_REVIVE);
		if (bonusCount > 0)
		{
			m_itemRevive.SetActive(true);
			m_reviveCount.text = bonusCount.ToString();
		}
		else
		{
			m_itemRevive.SetActive(false);
		}
		if (m_replayViewHint != null)
		{
			m_replayViewHint.SetActive(false);
		}
		LeanTween.delayedCall(TIME_TILL_RESULTS_IN, new Action(SetupScreen));
	}

	private void OnScreenieTaken(RenderTexture renderTex)
	{
	}

	/// <summary>
	/// The session counter is targeted at SessionCoins and the bank at TotalCoins + SessionCoins.
	/// For example, 40 session coins with 100 banked gives targets of 40 and 140, with 0 and 100
	/// passed as the second argument.
	/// </summary>
	private void SetupScreen()
	{
		NativeUtils.RenderTexToTex(Game.UI.ScreenieRenderTex, ref m_image);
		// RenderTexToTex takes m_image by ref and may replace it, so it is re-checked before
		// Apply.
		if (m_image.NotNull())
		{
			m_image.Apply();
			m_displayImage.texture = m_image;
		}
		m_coinsSession.SetTargetValue(Game.Inventory.SessionCoins, 0);
		Game.Inventory.SaveSessionCoins();
		m_coinsBank.SetTargetValue(Game.Inventory.TotalCoins + Game.Inventory.SessionCoins, Game.Inventory.TotalCoins);
		m_continueButton.ButtonEnabled = true;
		SetUpPhotoShareButton(Game.Instance.AndroidAllowSharing());
		m_clickedRetry = false;
		TransitionIn();
		// The revive button state is set after the entrance starts, so a run that has already
		// revived shows it disabled.
		SetupReviveButton();
	}

	private void SetupReviveButton()
	{
		if (Game.State.HasRevived)
		{
			DisableReviveButton();
		}
		else
		{
			EnableReviveButton();
		}
	}

	private void EnableReviveButton()
	{
		m_itemReviveButton.ButtonEnabled = true;
		if (m_reviveIcon != null)
		{
			m_reviveIcon.sprite = m_reviveIconEnabled;
		}
	}

	private void DisableReviveButton()
	{
		m_itemReviveButton.ButtonEnabled = false;
		if (m_reviveIcon != null)
		{
			m_reviveIcon.sprite = m_reviveIconDisabled;
		}
	}

	/// <summary>
	/// This toggles the share button's parent container, not only the button itself.
	/// </summary>
	private void SetUpPhotoShareButton(bool show)
	{
		m_shareButton.transform.parent.gameObject.SetActive(show);
	}

	/// <summary>
	/// Only the texture reference on the image is dropped here. m_image is kept for the next
	/// showing.
	/// </summary>
	public virtual void OnDisable()
	{
		if (Game.UI.ResultsRender != null)
		{
			Game.UI.ResultsRender.Hide();
		}
		m_displayImage.texture = null;
	}

	/// <summary>
	/// This fades the backdrop to 40% alpha and bounces the score panel to rest. It then starts the
	/// coin sequence through OnScoreIn.
	/// </summary>
	private void TransitionIn()
	{
		LeanTween.alpha(m_fader, 0.4f, 0.1f).setRecursive(false);
		LeanTween.move(m_scorePanel, (Vector3)m_scorePanelInitialPos, 0.75f).setEase(LeanTweenType.easeOutElastic);
		Game.UI.PlayWhooshSound();
		m_shareButton.EnableButton();
		OnScoreIn();
	}

	/// <summary>
	/// The score and offer panels rise 1200 units offscreen, and Hide runs when the score panel
	/// tween ends. The buttons are disabled at once.
	/// </summary>
	public void TransitionOut()
	{
		LeanTween.alpha(m_fader, 0f, 0.5f).setRecursive(false);
		LeanTween.move(m_scorePanel, (Vector3)(m_scorePanelInitialPos - new Vector2(0f, -1200f)), 0.5f).setEase(LeanTweenType.easeInExpo).setOnComplete(new Action(Hide));
		LeanTween.move(m_offerPanel, (Vector3)(m_offerPanelInitialPos - new Vector2(0f, -1200f)), 0.5f).setEase(LeanTweenType.easeInExpo);
		LeanTween.delayedCall(0.2f, new Action(Game.UI.PlayWhooshOutSound));
		m_shareButton.DisableButton();
		m_continueButton.DisableButton();
		DisableReviveButton();
	}

	/// <summary>
	/// When the session counter needs no tally, this goes straight to the subclass step instead of
	/// waiting 0.2 s.
	/// </summary>
	private void OnScoreIn()
	{
		if (m_coinsSession.NeedsToTally())
		{
			LeanTween.delayedCall(0.2f, new Action(TallyCoins));
		}
		else
		{
			OnCoinsTallied();
		}
	}

	private void TallyCoins()
	{
		m_coinsSession.StartTally(Game.UI.CoinTallyProps, new Action(OnCoinsTallied));
	}

	/// <summary>
	/// If an end-of-session offer is current, its panel rises from 900 units below with a bounce
	/// and the retry panel follows 0.6 s later. Otherwise the retry panel comes in at once and the
	/// offer panel stays hidden.
	/// </summary>
	protected void ShowOfferAndRetry()
	{
		m_firstPanelFinished = true;
		Game.Offers.SelectOfferEndSession();
		m_offerButton.EnableButton(true);
		OfferManager.OfferBase currentOffer = Game.Offers.GetCurrentOffer();
		// The as-cast yields null for offers that are not OfferManager.Offer.
		m_offerButton.SetupButton(currentOffer as OfferManager.Offer);
		if (Game.Offers.GetCurrentOffer() != null)
		{
			m_offerPanel.gameObject.SetActive(true);
			m_offerPanel.anchoredPosition = m_offerPanelInitialPos - new Vector2(0f, 900f);
			LeanTween.move(m_offerPanel, (Vector3)m_offerPanelInitialPos, m_transitionTime).setEase(LeanTweenType.easeOutBounce);
			LeanTween.delayedCall(0.1f, new Action(Game.UI.PlayBounceSound));
			Game.UI.PlayWhooshSound();
			LeanTween.delayedCall(0.6f, new Action(ShowRetryPanel));
		}
		else
		{
			ShowRetryPanel();
			m_offerPanel.gameObject.SetActive(false);
		}
	}

	private void ShowRetryPanel()
	{
		LeanTween.move(m_retryPanel, (Vector3)m_retryPanelInitialPos, m_transitionTime).setEase(LeanTweenType.easeOutElastic);
		Game.UI.PlayWhooshSound();
	}

	/// <summary>
	/// This re-enables the continue and revive buttons that OnClickedOffer locked for a video
	/// offer, whatever the success flag.
	/// </summary>
	private void OnAdComplete(bool success)
	{
		if (base.gameObject.activeInHierarchy)
		{
			m_offerButton.ShowAdvertCompleteIcon();
			EnableContinueAndReviveButtons();
		}
	}

	/// <summary>
	/// This runs after the retry bank tally. Normal mode hands off to Game.UI.ResultsRetry, and
	/// daily challenge mode leaves the screen and switches state. Any other mode does nothing here.
	/// </summary>
	private void OnBankCounted()
	{
		if (Game.State.NormalMode)
		{
			Game.UI.ResultsRetry();
		}
		else if (Game.State.DailyChallengeMode)
		{
			TransitionOut();
			Game.State.SwitchState("CHALLENGE");
		}
	}

	/// <summary>
	/// An offer is accepted only if one exists and it is not yet completed. Video offers lock the
	/// offer, continue and revive buttons until OnAdComplete, and the offer with the checked id
	/// also locks continue and revive.
	/// </summary>
	public void OnClickedOffer()
	{
		if (Game.Offers.HasCurrentOffer() && !Game.Offers.IsCurrentOfferCompleted)
		{
			Game.Offers.AcceptCurrentOffer();
			if (Game.Offers.GetIsCurrentOfferVideoAdvertOffer())
			{
				m_offerButton.EnableButton(false);
				m_offerButton.ShowAdvertLoadingIcon();
				m_continueButton.ButtonEnabled = false;
				DisableReviveButton();
			}
			if (Game.Offers.GetCurrentOfferAccepted() != null && Game.Offers.GetCurrentOfferAccepted().Id == "reviveForCoins")
			{
				m_continueButton.ButtonEnabled = false;
				DisableReviveButton();
			}
		}
	}

	/// <summary>
	/// On the first press only, this reports the session and calls ApplySessionCoins. It then
	/// tallies the session counter to 0 alongside the bank to the new TotalCoins, and OnBankCounted
	/// follows the bank tally or runs at once if none is needed.
	/// </summary>
	public void OnClickedRetry()
	{
		if (!m_clickedRetry)
		{
			AnalyticsEvents.FinishedSession(Game.State.Score.Distance, Game.Inventory.SessionCoins, (int)Game.State.SessionTime, Game.Instance.GetSelectedCharacter());
			m_clickedRetry = true;
			Game.Inventory.ApplySessionCoins();
			m_coinsBank.SetTargetValue(Game.Inventory.TotalCoins, (int?)null);
			Game.Offers.DeclineCurrentOffer();
			if (Game.Offers.HasCurrentOffer())
			{
				m_offerButton.EnableButton(false);
			}
			if (m_coinsBank.NeedsToTally())
			{
				m_coinsSession.SetTargetValue(0, (int?)null);
				m_coinsSession.StartTally(Game.UI.CoinTallyProps, null);
				m_coinsBank.StartTally(Game.UI.CoinTallyProps, new Action(OnBankCounted));
			}
			else
			{
				OnBankCounted();
			}
			// This stops a slide-in still running on the retry panel, so the hide tween is not
			// fought.
			LeanTween.cancel(m_retryPanel.gameObject);
			HideRetryPanel();
			Game.UI.PlayWhooshOutSound();
			if (m_replayViewHint.NotNull() && m_replayViewHint.activeSelf)
			{
				m_replayViewHint.SetActive(false);
			}
			Replays.DiscardRecording();
			Game.Offers.ClearCurrentOffer();
		}
	}

	private void HideRetryPanel()
	{
		LeanTween.move(m_retryPanel, (Vector3)(m_retryPanelInitialPos - new Vector2(0f, 250f)), 0.3f).setEase(LeanTweenType.easeInQuint);
	}

	/// <summary>
	/// On success, this re-reads session and total coins and tallies whichever counter changed.
	/// With no prior offer, a SECOND_CHANCE reward retallies the bank with the spend timing and
	/// then revives through OnReviveCostTallied.
	/// </summary>
	private void OnOfferComplete(bool success, OfferManager.OfferBase currentOffer)
	{
		if (base.gameObject.activeInHierarchy)
		{
			if (success)
			{
				Game.Inventory.SaveSessionCoins();
				m_coinsSession.SetTargetValue(Game.Inventory.SessionCoins, (int?)null);
				if (m_coinsSession.NeedsToTally())
				{
					m_coinsSession.StartTally(Game.UI.CoinTallyProps, null);
				}
				m_coinsBank.SetTargetValue(Game.Inventory.TotalCoins, (int?)null);
				if (m_coinsBank.NeedsToTally())
				{
					m_coinsBank.StartTally(Game.UI.CoinPurchaseTiming, null);
				}
				if (Game.Offers.HasPriorOffer())
				{
					m_offerButton.EnableButton(true);
				}
				else
				{
					m_offerButton.EnableButton(false);
					if (currentOffer != null && currentOffer.Reward == OfferManager.OfferRewardType.SECOND_CHANCE)
					{
						m_coinsBank.SetTargetValue(Game.Inventory.TotalCoins, (int?)null);
						m_coinsBank.StartTally(Game.UI.CoinSpendProps, new Action(OnReviveCostTallied));
						HideRetryPanel();
					}
				}
			}
		}
	}

	/// <summary>
	/// This is the shared end of the bought-revive and item-revive paths: it records the revive,
	/// hands off to Game.UI.ResultsRevive and plays the revive sound.
	/// </summary>
	private void OnReviveCostTallied()
	{
		Game.State.RewardRevive();
		Game.UI.ResultsRevive();
		Sound.Play(m_soundRevive, 1f, null, 0f, null, false, false);
	}

	/// <summary>
	/// The revive button stays disabled once this run has revived.
	/// </summary>
	private void EnableContinueAndReviveButtons()
	{
		m_continueButton.ButtonEnabled = true;
		if (!Game.State.HasRevived)
		{
			EnableReviveButton();
		}
		else
		{
			DisableReviveButton();
		}
	}

	public void SharePhoto()
	{
		InternalSharePhoto();
	}

	/// <summary>
	/// The localised template gets the distance as {0}, then a space and a download link. An empty
	/// or missing template yields empty text, but the screenshot is still shared.
	/// </summary>
	private void InternalSharePhoto()
	{
		string text = StringTable.Localise("GAME/SHARE_RESULTS_MSG");
		StringBuilder stringBuilder = new StringBuilder(128);
		if (text.NotNullOrEmpty())
		{
			stringBuilder.Append(string.Format(text, Game.State.Score.Distance.ToString()));
			stringBuilder.Append(' ');
			stringBuilder.Append("http://download.example/game");
		}
		NativeUtils.ShareScreenie(stringBuilder.ToString(), m_image);
		AnalyticsEvents.ReportShareButtonPress(UI.ShareLocation.RESULTS);
	}

	/// <summary>
	/// This unsubscribes itself first, then shares only if write-storage permission is now held.
	/// </summary>
	private void OnPermissionsRequestCompleted(EtceteraAndroidManager.PermissionsResult res)
	{
		NativeUtils.ClearPermissionsRequestCallback(new Action<EtceteraAndroidManager.PermissionsResult>(OnPermissionsRequestCompleted));
		if (NativeUtils.CheckAndroidPermission(NativeUtils.AndroidPermission.WRITE_EXTERNAL_STORAGE))
		{
			Debug.Log("OnPermissionsRequestCompleted Got Permission");
			InternalSharePhoto();
		}
		else
		{
			Debug.Log("OnPermissionsRequestCompleted Failed to get Permission");
		}
	}

	public void ShareRecording()
	{
		Replays.ShowReplayUI();
		if (m_replayViewHint != null)
		{
			m_replayViewHint.SetActive(false);
		}
		Game.Save.FirstTimeEvents.RegisterTutorialEvent("hasViewedReplay");
	}

	/// <summary>
	/// This acts only when the game state has a revive node. It consumes one auto-revive bonus,
	/// locks the buttons, refreshes the count, and 0.5 s later hides retry and revives by the same
	/// path as a bought revive.
	/// </summary>
	public void OnClickedItemRevive()
	{
		if (Game.State.HasReviveNode())
		{
			Game.Inventory.ConsumeBonus(GameBonus.AUTO_REVIVE, false);
			DisableReviveButton();
			m_continueButton.DisableButton();
			m_offerButton.EnableButton(false);
			Sound.Play("revivePress", 1f, null, 0f, null, false, false);
			m_reviveCount.text = Game.Inventory.GetBonusCount(GameBonus.AUTO_REVIVE).ToString();
			LeanTween.delayedCall(0.5f, new Action(HideRetryPanel));
			LeanTween.delayedCall(0.5f, new Action(OnReviveCostTallied));
		}
	}
}
