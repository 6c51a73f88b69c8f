/*
 * Formats a TimeSpan into the Text component on the same object between two timer components,
 * reusing one StringBuilder; SetCurrentTimerType replaces the type and both bounds.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Writes a time left into the Text on its object, from the smallest to the largest component set.
/// </summary>
public class UITimerText : MonoBehaviour
{
	public enum TIMER_TYPE
	{
		PRIZE_WHEEL,
		EVENTS
	}

	[SerializeField] protected TIMER_TYPE m_currentTimerType;
	[SerializeField] private ExtensionsStringBuilder.TimerComponent m_smallest = ExtensionsStringBuilder.TimerComponent.SECONDS;
	[SerializeField] private ExtensionsStringBuilder.TimerComponent m_largest = ExtensionsStringBuilder.TimerComponent.HOURS;

	private Text m_text;
	private StringBuilder m_textBuild = new StringBuilder(16);

	public void SetCurrentTimerType(TIMER_TYPE type, ExtensionsStringBuilder.TimerComponent smallest, ExtensionsStringBuilder.TimerComponent largest)
	{
		m_currentTimerType = type;
		m_smallest = smallest;
		m_largest = largest;
	}

	public void Set(TimeSpan time)
	{
		// The Text is looked up on the first Set and reused afterwards.
		if (m_text == null)
		{
			m_text = GetComponent<Text>();
		}

		// The builder is reused, so it must be cleared or the old time would stay in front.
		m_textBuild.Clear();
		m_textBuild.FormatTimer(time, m_smallest, m_largest);
		m_text.text = m_textBuild.ToString();
	}
}
