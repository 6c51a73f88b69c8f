/*
 * Lights arrow images one at a time in a repeating sweep, with an optional extra step where none
 * is lit, and fades or hides the group through its CanvasGroup. Flashing stops by itself once the
 * player is on the start node, unless m_frenzyArrows is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIArrows : MonoBehaviour
{
	[SerializeField] private Sprite m_unlitArrow;
	[SerializeField] private Sprite m_litArrow;

	[SerializeField] private Image[] m_arrows;

	[SerializeField] private bool m_frenzyArrows;

	private CanvasGroup canvasGroup;
	private float m_timer;
	private bool m_isFlashing;
	private int m_extraSteps;
	private float m_cycleTime = 2f;


	void Awake()
	{
		canvasGroup = GetComponent<CanvasGroup>();
	}

	public void StartFlashing(float cycleTime, bool includeOffStep = false)
	{
		gameObject.SetActive(true);

		if(includeOffStep)
		{
			m_extraSteps = 1;
		}
		else
		{
			m_extraSteps = 0;
		}

		m_cycleTime = cycleTime;
		m_timer = 0;
		m_isFlashing = true;
	}

	public void StopFlashing()
	{
		m_isFlashing = false;

		for(int i = 0; i < m_arrows.Length; ++i)
		{
			m_arrows[i].sprite = m_unlitArrow;
		}
	}

	void Update()
	{
		if(m_isFlashing)
		{
			// The fraction of the cycle is multiplied by the step count. For example, with 3
			// arrows, an off step and a 2 s cycle, a timer of 1.6 s gives 0.8*4=3.2, which is step
			// 3; no arrow matches it, so all are unlit.
			int step = (int)((m_timer / m_cycleTime) % 1f * (m_arrows.Length + m_extraSteps));

			for(int i = 0; i < m_arrows.Length; ++i)
			{
				if(step == i)
				{
					m_arrows[i].sprite = m_litArrow;
				}
				else
				{
					m_arrows[i].sprite = m_unlitArrow;
				}
			}

			m_timer += Time.deltaTime;

			if(Game.Player != null && Game.Player.IsOnStartNode() && !m_frenzyArrows)
			{
				StopFlashing();
			}
		}
	}

	public void FadeOut()
	{
		LeanTween.alphaCanvas(canvasGroup, 0, 0.2f).setOnComplete(Hide);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void Show()
	{
		gameObject.SetActive(true);
		// Resets all arrows to unlit and full opacity, undoing an earlier FadeOut; flashing needs
		// its own StartFlashing call.
		StopFlashing();
		canvasGroup.alpha = 1;
	}


}
