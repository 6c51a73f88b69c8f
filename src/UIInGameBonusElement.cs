/*
 * One bonus icon's small state machine. In IDLE it pulses the icon on a looping curve. OnConsume
 * enters DELAY, and once the delay elapses StartConsume plays the start sound and particle and
 * enters CONSUME. When the consume curve finishes, the count text updates, the icon dims to 0.3
 * alpha, the end effects play and the state becomes NONE. InitSession resets the element and hides
 * it when the count is zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIInGameBonusElement : MonoBehaviour
{
	private enum AnimationState
	{
		IDLE,
		DELAY,
		CONSUME,
		NONE
	}

	[SerializeField]
	private Image m_icon;

	[SerializeField]
	private Text m_count;

	[SerializeField]
	private CanvasGroup m_canvas;

	[SerializeField]
	private AnimationCurve m_scaleIdleAnimation;

	[SerializeField]
	private float m_scaleIdleTime = 1f;

	[SerializeField]
	private AnimationCurve m_scaleConsumeAnimation;

	[SerializeField]
	private float m_scaleConsumeDelay = 1f;

	[SerializeField]
	private float m_scaleConsumeTime = 1f;

	[SerializeField]
	private string m_consumeParticleStart;

	[SerializeField]
	private string m_consumeParticleEnd;

	[SerializeField]
	private string m_consumeStartSound;

	[SerializeField]
	private string m_consumeEndSound;

	/// <summary>
	/// The new count is held here and shown only when the consume animation finishes, not when
	/// OnConsume is called.
	/// </summary>
	private int m_countNumber;

	private AnimationState m_animationState;

	private float m_timer;

	public void OnConsume(int count)
	{
		// Calling this during an animation restarts the delay from zero.
		m_animationState = AnimationState.DELAY;
		m_countNumber = count;
		m_timer = 0f;
	}

	private void StartConsume()
	{
		m_animationState = AnimationState.CONSUME;
		m_timer = 0f;
		if (m_consumeStartSound != null)
		{
			Sound.Play(m_consumeStartSound);
		}
		if (m_icon != null && m_consumeParticleStart != null)
		{
			EntityBase entityBase = Game.Entities.SpawnParticle(m_consumeParticleStart, m_icon.transform.position);
			if (entityBase.NotNull())
			{
				// The particle is parented to the in-game UI, so it follows that screen's
				// transform.
				entityBase.transform.parent = Game.UI.InGame.gameObject.transform;
			}
		}
	}

	public void InitSession(int count)
	{
		// A zero count leaves the old text, but the element is deactivated below anyway.
		if (count > 0 && m_count.NotNull())
		{
			m_count.text = count.ToString();
		}
		if (m_canvas.NotNull())
		{
			m_canvas.alpha = 1f;
		}
		m_animationState = AnimationState.IDLE;
		base.gameObject.SetActive(count > 0);
		m_timer = 0f;
	}

	private void Update()
	{
		if (m_animationState == AnimationState.DELAY)
		{
			// The DELAY state runs even when no icon is assigned. The other states return early
			// without one.
			if (m_timer >= m_scaleConsumeDelay)
			{
				StartConsume();
			}
			else
			{
				m_timer += Time.deltaTime;
			}
		}
		else
		{
			if (!(m_icon != null))
			{
				return;
			}
			if (m_animationState == AnimationState.IDLE)
			{
				if (m_scaleIdleAnimation != null)
				{
					// The % 1f loops the curve. Example: with an idle time of 1 s and a timer of
					// 2.25, the curve is sampled at 0.25.
					float scale = m_scaleIdleAnimation.Evaluate(m_timer / m_scaleIdleTime % 1f);
					m_icon.transform.localScale = new Vector3(scale, scale, 1f);
				}
				m_timer += Time.deltaTime;
				return;
			}
			if (m_animationState != AnimationState.CONSUME)
			{
				return;
			}
			// Here the ratio stays below 1, so the modulo has no effect and the curve plays
			// exactly once.
			if (m_timer < m_scaleConsumeTime)
			{
				if (m_scaleConsumeAnimation != null)
				{
					float scale = m_scaleConsumeAnimation.Evaluate(m_timer / m_scaleConsumeTime % 1f);
					m_icon.transform.localScale = new Vector3(scale, scale, 1f);
				}
				m_timer += Time.deltaTime;
				return;
			}
			// The finishing step runs once, because the state then becomes NONE, which no branch
			// handles.
			if (m_consumeParticleEnd != null)
			{
				EntityBase entityBase = Game.Entities.SpawnParticle(m_consumeParticleEnd, m_icon.transform.position);
				if (entityBase.NotNull())
				{
					entityBase.transform.parent = Game.UI.InGame.gameObject.transform;
				}
			}
			if (m_count.NotNull())
			{
				m_count.text = m_countNumber.ToString();
			}
			if (m_canvas.NotNull())
			{
				m_canvas.alpha = 0.3f;
			}
			if (m_consumeEndSound != null)
			{
				Sound.Play(m_consumeEndSound);
			}
			m_animationState = AnimationState.NONE;
			m_icon.transform.localScale = Vector3.one;
		}
	}
}
