/*
 * In-game HUD. Each frame it shows the distance in normal mode or the session time in daily
 * challenge mode, and it tallies the session coins. InitSession prepares a new run: it shows the
 * best score, resets the coins, shows or hides the collectible counter for the live event, and
 * shows the frenzy timer in place of the pause button while a frenzy is active. Init resets both
 * score displays and hides the screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIInGame : UIScreen
{
	[SerializeField]
	private UIScore m_score;

	[SerializeField]
	private UIScore m_scoreBest;

	[SerializeField]
	private UITallyText m_coins;

	[SerializeField]
	private UITallyText m_collectableCount;

	[SerializeField]
	private Image m_collectableIcon;

	[SerializeField]
	private GameObject m_megaText;

	[SerializeField]
	private GameObject m_reviveText;

	[SerializeField]
	private GameObject m_bonusSlingText;

	[SerializeField]
	private GameObject m_frenzyTimer;

	[SerializeField]
	private GameObject m_pauseButton;

	public override void Show()
	{
		base.Show();
	}

	public override void Hide()
	{
		base.Hide();
	}

	private void Update()
	{
		// When neither mode is active, the score display keeps its last value.
		if (Game.State.NormalMode)
		{
			m_score.SetScore(Game.State.Score.Distance);
		}
		else if (Game.State.DailyChallengeMode)
		{
			m_score.SetScore((int)Game.State.SessionTime);
		}
		m_coins.SetTargetValue(Game.Inventory.SessionCoins);
	}

	public void UpdateCollectibleCount(int count)
	{
		m_collectableCount.SetTargetValue(count);
	}

	public void Init()
	{
		m_score.Init();
		m_scoreBest.Init();
		Hide();
	}

	public void OnPause()
	{
		Game.UI.ShowPauseScreen();
	}

	public void HideCollectableCounter()
	{
		if (m_collectableCount.NotNull())
		{
			m_collectableCount.gameObject.SetActive(false);
		}
		if (m_collectableIcon.NotNull())
		{
			m_collectableIcon.gameObject.SetActive(false);
		}
	}

	public void InitSession()
	{
		m_scoreBest.SetScore(Game.Scoreboard.GetMyBest());
		m_coins.SetTargetValue(0, 0);
		if (Game.LiveEvents.ShouldShowCollectibleCount())
		{
			m_collectableCount.gameObject.SetActive(true);
			m_collectableIcon.sprite = Game.LiveEvents.GetCollectibleLogo();
			int numCollectiblesGot = Game.LiveEvents.GetNumCollectiblesGot();
			// The counter is set straight to the current collectible total, so it does not tally
			// up from an earlier value.
			m_collectableCount.SetTargetValue(numCollectiblesGot, numCollectiblesGot);
		}
		else
		{
			m_collectableCount.gameObject.SetActive(false);
		}
		bool isFrenzyActive = Game.LiveEvents.IsFrenzyActive();
		m_frenzyTimer.SetActive(isFrenzyActive);
		// The pause button is hidden for as long as the frenzy timer is shown.
		m_pauseButton.SetActive(!isFrenzyActive);
	}

	internal void ShowBonusSlingText(bool show)
	{
		// These show/hide calls do nothing if the label is not assigned.
		if (m_bonusSlingText != null)
		{
			m_bonusSlingText.SetActive(show);
		}
	}

	internal void ShowReviveText(bool show)
	{
		if (m_reviveText != null)
		{
			m_reviveText.SetActive(show);
		}
	}

	internal void ShowMegaSling(bool show)
	{
		if (m_megaText != null)
		{
			m_megaText.SetActive(show);
		}
	}
}
