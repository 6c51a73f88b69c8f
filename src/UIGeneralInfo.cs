/*
 * Info screen for the current daily challenge, showing the top time, a swinging difficulty gauge
 * and an entries counter that creeps upward. UpdateStats and SetUpPanel read the challenge stats,
 * and Update animates the arrow toward m_difficulty and ticks the shown count each frame. The
 * count's growth rate comes from the real entry count divided by the time elapsed since the daily
 * rollover. SetFirstTime switches the text and buttons between the first-time and ongoing
 * variants.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class UIGeneralInfo : UIScreen
{
	[SerializeField]
	private Transform m_difficultyArrow;

	[SerializeField]
	private GameObject m_difficultyUnknown;

	[SerializeField]
	private Text m_infoText;

	[SerializeField]
	private Text m_topScore;

	[SerializeField]
	private Text m_numberOfEntries;

	[SerializeField]
	private GameObject m_backButton;

	[SerializeField]
	private GameObject m_continueButton;

	private StringBuilder m_timeBuilder = new StringBuilder();

	/// <summary>
	/// Null means the difficulty is unknown: the arrow is hidden and the unknown marker is shown. A
	/// value of 0.5 points the arrow straight, and 0 and 1 point it to +16 and -16 degrees.
	/// </summary>
	private float? m_difficulty;

	private float m_maxDifficultyAngle = 16f;

	private float m_difficultyArrowVelocity;

	private float m_fakeEntriesCount;

	private float m_fakeEntriesIncreaseRate;

	private int m_entries;

	private void Update()
	{
		UpdateDifficultyArrow();
		UpdateFakeEntries();
	}

	private void UpdateFakeEntries()
	{
		if (m_entries > 0)
		{
			// Each frame, the chance of adding one entry equals m_fakeEntriesIncreaseRate, so on
			// average the count grows by that rate per frame.
			if (global::UnityEngine.Random.value < m_fakeEntriesIncreaseRate)
			{
				m_fakeEntriesCount += 1f;
			}
			m_numberOfEntries.text = ((int)m_fakeEntriesCount).ToString();
		}
		else
		{
			m_numberOfEntries.text = "?";
		}
	}

	public void UpdateStats()
	{
		DailyChallengeManager.DailyChallengeStats currentChallengeStats = Game.DailyChallengeManager.GetCurrentChallengeStats();
		if (Game.DailyChallengeManager.IsModeReady() && currentChallengeStats != null && currentChallengeStats.entries > 0)
		{
			m_entries = currentChallengeStats.entries;
			// Entries per second divided by 60, which gives a per-frame chance at 60 fps. Example:
			// 3600 entries after 3600 s gives 1/60, or about one extra entry per second.
			m_fakeEntriesIncreaseRate = (float)m_entries / ElapsedSeconds() / 60f;
			// Since rate × elapsed × 60 equals m_entries again, the count restarts at the real
			// entry count.
			m_fakeEntriesCount = global::UnityEngine.Mathf.Max((float)m_entries, m_fakeEntriesIncreaseRate * ElapsedSeconds() * 60f);
			if (base.gameObject.activeInHierarchy)
			{
				// The panel is refreshed only while it is visible. The sound check reads
				// m_difficulty after SetUpPanel has updated it.
				OnEnable();
				if (!m_difficulty.HasValue)
				{
					Sound.Play(SoundDefines.STAR_TALLY);
				}
			}
		}
		else
		{
			m_entries = 0;
			m_fakeEntriesIncreaseRate = 0f;
			m_fakeEntriesCount = 0f;
		}
	}

	private void UpdateDifficultyArrow()
	{
		if (m_difficulty.HasValue)
		{
			m_difficultyArrow.gameObject.SetActive(true);
			m_difficultyUnknown.SetActive(false);
			float to = m_difficultyArrow.localRotation.z.ToDegrees() * 2f;
			// Example: a difficulty of 0.75 gives -(0.25) × 16 × 2 = -8 degrees.
			float targetAngle = (0f - (m_difficulty.Value - 0.5f)) * m_maxDifficultyAngle * 2f;
			// A jittery spring: the velocity gains 6% of the angle error plus a random ±0.05. The
			// angle moves by half the velocity and then lerps 4% toward the target. Past ±16
			// degrees the velocity reverses at 40% strength, which makes the arrow bounce back.
			m_difficultyArrowVelocity += (targetAngle - to) * 0.06f;
			m_difficultyArrowVelocity += global::UnityEngine.Random.Range(-0.05f, 0.05f);
			to += m_difficultyArrowVelocity * 0.5f;
			to = global::UnityEngine.Mathf.Lerp(to, targetAngle, 0.04f);
			if (global::UnityEngine.Mathf.Abs(to) > m_maxDifficultyAngle)
			{
				m_difficultyArrowVelocity = 0f - m_difficultyArrowVelocity * 0.4f;
			}
			m_difficultyArrow.SetLocalRotZ(to);
		}
		else
		{
			m_difficultyArrow.gameObject.SetActive(false);
			m_difficultyUnknown.SetActive(true);
		}
	}

	public void SetDifficulty(float? difficulty)
	{
		m_difficulty = difficulty;
	}

	private float ElapsedSeconds()
	{
		// Seconds since the daily rollover. Example: with 6 hours left, this is 86400 - 21600 =
		// 64800.
		return 86400f - (float)Game.DailyChallengeManager.GetTimeTillRollover().TotalSeconds;
	}

	private void OnEnable()
	{
		SetUpPanel();
	}

	public void SetUpPanel()
	{
		DailyChallengeManager.DailyChallengeStats currentChallengeStats = Game.DailyChallengeManager.GetCurrentChallengeStats();
		// The panel needs a positive top score and at least one entry; any other case shows "?"
		// and an unknown difficulty.
		if (Game.DailyChallengeManager.IsModeReady() && currentChallengeStats != null && currentChallengeStats.top > 0 && currentChallengeStats.entries > 0)
		{
			int score = CharacterDefines.DecodeScore(currentChallengeStats.top);
			int bestScore = CharacterDefines.DecodeScore(Game.DailyChallengeManager.GetBestScore());
			// The player's own best replaces the top time when it is smaller. A decoded value of
			// -1 is skipped.
			if (bestScore != -1 && bestScore < score)
			{
				score = bestScore;
			}
			// The score counts milliseconds, and a TimeSpan tick is 100 ns, so one millisecond is
			// 10000 ticks.
			System.TimeSpan time = new System.TimeSpan(score * 10000L);
			m_timeBuilder.FormatTimer(time, ExtensionsStringBuilder.TimerComponent.SPLITS, ExtensionsStringBuilder.TimerComponent.SECONDS);
			m_topScore.text = m_timeBuilder.ToString();
			SetDifficulty(currentChallengeStats.difficulty);
		}
		else
		{
			m_topScore.text = "?";
			m_numberOfEntries.text = "?";
			m_entries = 0;
			SetDifficulty(null);
		}
		// This runs in both branches. With m_entries set to 0, the count becomes rate × elapsed ×
		// 60, using whatever rate UpdateStats last stored.
		m_fakeEntriesCount = global::UnityEngine.Mathf.Max((float)m_entries, m_fakeEntriesIncreaseRate * ElapsedSeconds() * 60f);
	}

	internal void SetFirstTime(bool firstTime)
	{
		// A first visit shows Continue in place of Back.
		m_backButton.SetActive(!firstTime);
		m_continueButton.SetActive(firstTime);
		if (firstTime)
		{
			m_infoText.text = StringTable.Localise(TermDefines.NEW_STAR_INFO);
		}
		else
		{
			m_infoText.text = StringTable.Localise(TermDefines.ONGOING_STAR_INFO);
		}
	}
}
