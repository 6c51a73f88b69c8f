/*
 * Writes an integer score into the Text on the same object, either as prefix, number and postfix
 * or as a timer. The text is rebuilt only when the value changes or a write is forced. Init must
 * run before SetScore, because it fetches the Text and forces the first write.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class UIScore : MonoBehaviour
{
	private enum Format
	{
		NUMERIC,
		TIME
	}

	private Text m_text;

	[SerializeField]
	private Format m_format;

	[SerializeField]
	private string m_prefix = string.Empty;

	[SerializeField]
	private string m_postfix = string.Empty;

	private int m_lastScore;

	private StringBuilder m_textBuild = new StringBuilder(16);

	/// <summary>
	/// This returns the last formatted text, which is empty before the first update.
	/// </summary>
	public string GetString()
	{
		return m_textBuild.ToString();
	}

	public void Init()
	{
		m_text = base.GetComponent<Text>();
		SetScore(0, true);
	}

	public void SetScore(int score, bool force = false)
	{
		if (score != m_lastScore || force)
		{
			m_lastScore = score;
			UpdateText();
		}
	}

	private void UpdateText()
	{
		if (m_format == Format.NUMERIC)
		{
			m_textBuild.Clear();
			m_textBuild.Append(m_prefix);
			m_textBuild.AppendPositiveInt(m_lastScore);
			m_textBuild.Append(m_postfix);
		}
		else
		{
			// TIME treats the score as milliseconds, at 10,000 ticks each, so 1500 becomes 1.5 s.
			// The long literal keeps the multiply from overflowing int.
			TimeSpan span = new TimeSpan(m_lastScore * 10000L);
			m_textBuild.FormatTimer(span, ExtensionsStringBuilder.TimerComponent.SPLITS, ExtensionsStringBuilder.TimerComponent.SECONDS);
		}
		m_text.text = m_textBuild.ToString();
	}
}
