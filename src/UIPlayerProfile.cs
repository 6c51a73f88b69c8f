/*
 * Shows the player's daily-challenge progress panel: name, picture, total stars, one counter per
 * star needed for the daily prize, and the prize icon. Show picks the mode. When a star is due,
 * the continue button appears disabled and the back button is hidden until the award animation
 * ends. AwardStar then starts a chain of delayed callbacks and tween-complete handlers:
 * StarAppear, TallyTotalStars, then UpdateTally and CheckForRollover, and, if a multi-day prize is
 * due, AwardPrize, SlideOutProgress and SlideInProgress. Every branch of the chain ends in
 * PopContinueButton, the only place the continue button is re-enabled.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using UnityEngine.UI;

public class UIPlayerProfile : MonoBehaviour
{
	float m_progressSwitchTime = 0.4f;

	// Setup references
	[SerializeField]
	private Text m_profileName;

	[SerializeField]
	private Text m_profileTotalStars;

	[SerializeField]
	private Text m_infoText;
	
	[SerializeField]
	private RawImage m_profilePic;

	[SerializeField]
	private RectTransform m_progressBacking;

	[SerializeField]
	private Image[] m_starCounters;

	[SerializeField]
	private GameObject[] m_arrows;

	[SerializeField]
	private UIButton m_backButton;

	[SerializeField]
	private UIButton m_continueButton;

	[SerializeField]
	private Image m_prizeIcon;

	internal void Show()
	{
		gameObject.SetActive(true);

		// Facebook pic
		m_profilePic.texture = Game.Backend.GetFriendPic(null);

		// Facebook name
		m_profileName.text = Game.Backend.PlayerDisplayName;

		SetupStars();

		// In this mode the continue button stays disabled until PopContinueButton runs at the end
		// of the AwardStar chain, so the player cannot leave mid-animation.
		if (Game.DailyChallengeManager.NeedToAwardStar)
		{
			m_continueButton.Init();
			m_continueButton.DisableButton();
			m_continueButton.transform.parent.gameObject.SetActive(true);
			m_backButton.transform.parent.gameObject.SetActive(false);
			m_profileTotalStars.text = Game.DailyChallengeManager.GetTotalStars().ToString();
			m_infoText.text = StringTable.Localise(TermDefines.DAILY_PROGRESS_HINT);
		}
		else
		{
			m_continueButton.transform.parent.gameObject.SetActive(false);
			m_backButton.transform.parent.gameObject.SetActive(true);

			// Stars
			m_profileTotalStars.text = Game.DailyChallengeManager.GetTotalStars().ToString();

			if (Game.DailyChallengeManager.IsCompleted())
			{
				m_infoText.text = StringTable.Localise(TermDefines.DAILY_PROGRESS_HINT_TOMORROW);
			}
			else
			{
				m_infoText.text = StringTable.Localise(TermDefines.DAILY_PROGRESS_HINT);
			}
		}
	}

	/// <summary>
	/// Entry point of the award animation. Show must have run first so that the counters and
	/// buttons are set up.
	/// </summary>
	public void AwardStar()
	{
		// Days completed is the index of the first dimmed star. With 2 days done, counters 0 and 1
		// are white, so index 2, the third star, gets the effect. The clamp keeps the index on the
		// last counter once days reach the array length.
		int starIndex = Game.DailyChallengeManager.GetDaysCompleted();
		starIndex = Mathf.Min(starIndex, m_starCounters.Length - 1);

		Game.Entities.SpawnParticle(ParticleDefines.DAILY_STAR_SMALL_BUILDUP, m_starCounters[starIndex].transform.position);
		// StarAppear recomputes the same index itself, one second later, after the buildup
		// particle.
		LeanTween.delayedCall(1, StarAppear);
		Sound.Play(SoundDefines.STAR_COLLECT_TOP, 0.75f);
	}

	void StarAppear()
	{
		int starIndex = Game.DailyChallengeManager.GetDaysCompleted();
		starIndex = Mathf.Min(starIndex, m_starCounters.Length - 1);

		Game.Entities.SpawnParticle(ParticleDefines.DAILY_STAR_SMALL, m_starCounters[starIndex].transform.position);
		// The star grows from zero to full size with an elastic ease. Its completion callback
		// drives the next step of the chain.
		LeanTween.scale(m_starCounters[starIndex].gameObject, Vector2.one, 1).setFrom(Vector2.zero).setOnComplete(TallyTotalStars).setEase(LeanTweenType.easeOutElastic);
		m_starCounters[starIndex].color = Color.white;
	}

	/// <summary>
	/// FinalizeDailyPrize runs at once, so UpdateTally (0.3 s later) and CheckForRollover (0.8 s
	/// later) read the state it leaves behind.
	/// </summary>
	void TallyTotalStars()
	{
		LeanTween.delayedCall(0.3f, UpdateTally);
		LeanTween.delayedCall(0.8f, CheckForRollover);
		Game.DailyChallengeManager.FinalizeDailyPrize();
		Game.Entities.SpawnParticle(ParticleDefines.STAR_TALLY, m_profileTotalStars.transform.position);
	}

	void UpdateTally()
	{
		m_profileTotalStars.text = Game.DailyChallengeManager.GetTotalStars().ToString();
		Sound.Play(SoundDefines.STAR_TALLY);
	}

	/// <summary>
	/// Given 5 required stars and 2 days completed: counters 0 and 1 are white, 2 to 4 are dimmed
	/// to alpha 0.2, and any further counters and their arrows are hidden. m_arrows needs at least
	/// as many entries as m_starCounters.
	/// </summary>
	void SetupStars()
	{
		int numStars = Game.Offers.StarsRequiredForDailyPrize;
		for (int i = 0; i < m_starCounters.Length; i++)
		{
			m_starCounters[i].gameObject.SetActive(i < numStars);
			m_arrows[i].SetActive(i < numStars);
			m_starCounters[i].color = i >= Game.DailyChallengeManager.GetDaysCompleted() ? new Color(1, 1, 1, 0.2f) : Color.white;
		}

		OfferManager.MultiDayPrize prize = Game.Offers.CurrentMultidayPrize;
		m_prizeIcon.sprite = prize.m_icon;
	}

	/// <summary>
	/// Either branch ends at PopContinueButton. The prize branch gets there only after its slide
	/// animations finish.
	/// </summary>
	void CheckForRollover()
	{
		if (Game.DailyChallengeManager.NeedToAwardMultidayPrize)
		{
			AwardPrize();
		}
		else
		{
			PopContinueButton();
		}
	}

	void AwardPrize()
	{
		Game.Offers.RewardMultidayOffer();
		Game.Inventory.ApplySessionCoins();

		// Ten ping-pong loops of 0.3 s pulse the prize icon while the coin tally runs. The 3 s
		// delay below lets it play before the panel slides away.
		LeanTween.scale(m_prizeIcon.gameObject, new Vector3(1.3f, 1.3f, 1), 0.3f).setLoopCount(10).setLoopPingPong().setEase(LeanTweenType.easeInOutSine);
		Game.UI.ChallengeTitle.TallyCoins();

		LeanTween.delayedCall(3, SlideOutProgress);
	}

	void SlideOutProgress()
	{
		// The panel leaves to the left. SlideInProgress brings it back from the right, so it
		// appears to pass through.
		LeanTween.move(m_progressBacking, new Vector2(-650, -20), 0.4f).setEase(LeanTweenType.easeInBack).setOnComplete(SlideInProgress);
		Sound.Play("menuWhoosh");
	}

	void SlideInProgress()
	{
		// Starting at x = 650 makes the panel enter from the opposite side. The stars are rebuilt
		// after FinalizeMultidayPrize so they show the new cycle.
		LeanTween.move(m_progressBacking, new Vector2(0, -20), 0.8f).setFrom(new Vector2(650, -20)).setEase(LeanTweenType.easeOutElastic).setOnComplete(PopContinueButton);
		m_infoText.text = StringTable.Localise(TermDefines.DAILY_PROGRESS_HINT_TOMORROW);
		Game.DailyChallengeManager.FinalizeMultidayPrize();
		SetupStars();

		Sound.Play("menuWhooshOut");
	}

	void PopContinueButton()
	{
		m_continueButton.EnableButton();
		// Two ping-pong loops shrink the button's parent to 0.75 and back once, a short pop.
		LeanTween.scale(m_continueButton.transform.parent.gameObject, new Vector2(0.75f, 0.75f), 0.15f)
			.setEase(LeanTweenType.easeOutQuad)
			.setLoopCount(2)
			.setLoopPingPong();
		Sound.Play("uiButtonPop");
	}
}
