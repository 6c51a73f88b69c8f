/*
 * Animates a coin prize readout: Spin arms a timer, and Update calls UpdateText at each tick,
 * playing a sound whenever the eased tick index changes. On finishing it bounces the text and
 * hands the final value to the callback. m_spinTimer doubles as the state flag: negative means
 * idle, zero or more means spinning.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using UnityEngine.UI;

public class UIPrizeSpinner : MonoBehaviour
{
	[SerializeField]
	private Text m_text;

	// SFX
	[SerializeField, SoundGroup]
	string m_soundTick;

	[SerializeField, SoundGroup]
	string m_soundComplete;

	System.Action<int> OnComplete;
	int m_currentTick;
	float m_spinTimer = -1;
	float m_spinTime = 0.3f;
	int m_ticks = 20;

	void OnEnable()
	{
		m_text.transform.SetLocalScale(1f);
	}

	// Update is called once per frame
	void Update()
	{
		// A click after the first 0.1 s jumps the timer to the end, so the next check completes
		// the spin on this frame.
		if (m_spinTimer >= 0)
		{
			m_spinTimer += Time.deltaTime;
			if (Input.GetMouseButtonDown(0) && m_spinTimer > 0.1f)
			{
				m_spinTimer = m_spinTime;
			}

			float val = m_spinTimer / m_spinTime;
			if (val < 1)
			{
				// The 0.3 power front-loads the ticks. At 10% of m_spinTime the index is already
				// about 10 of 20, and at 50% about 16, so ticks slow toward the end.
				val = Mathf.Pow(val, 0.3f);

				int thisTick = (int)(val * m_ticks);
				if (thisTick != m_currentTick )
				{
					UpdateText();
					m_currentTick = thisTick;
					Sound.Play(m_soundTick);
				}
			}
			else
			{
				// Setting -1 first stops Update from re-entering, so completion fires only once
				// per Spin.
				m_spinTimer = -1;
				UpdateText();

				Sound.Play(m_soundComplete);
				m_text.transform.SetLocalScale(1.4f);
				LeanTween.scale(m_text.gameObject, new Vector3(1, 1, 1), 0.2f).setEase(LeanTweenType.easeOutBounce);

				if (OnComplete != null)
				{
					OnComplete(GetCurrentValue());
				}
			}
		}
	}

	int GetCurrentValue()
	{
		return Game.Level.PrizeSpinner.GetPrizeCoinsAmount();
	}

	void UpdateText()
	{
		int value = GetCurrentValue();
		m_text.text = "+" + value;
	}

	/// <summary>
	/// Calling Spin again during a spin restarts it and replaces the pending callback.
	/// </summary>
	internal void Spin(System.Action<int> onComplete = null)
	{
		OnComplete = onComplete;
		m_spinTimer = 0;
		m_currentTick = 0;
		UpdateText();
	}
}
