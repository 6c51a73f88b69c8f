/*
 * Daily challenge HUD. It initialises its score display once in Awake, and each frame shows the
 * daily challenge state's time; Score exposes that display to other code.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIInGameChallenge : UIScreen
{
	[SerializeField]
	private UIScore m_score;

	public UIScore Score
	{
		get
		{
			return m_score;
		}
	}

	private void Awake()
	{
		m_score.Init();
	}

	private void Update()
	{
		m_score.SetScore(Game.State.GetState<GameStateDailyChallenge>().Score.Time);
	}
}
