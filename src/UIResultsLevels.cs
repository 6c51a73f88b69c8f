/*
 * Level-mode results. OnEnable hides the prize spinner at zero scale. DoLevelCompleteReward shows
 * it, and if a prize was won it spins and scales the spinner in. The won coins are then added to
 * session coins and tallied, and the offer and retry panels follow. With no prize it goes straight
 * to offer and retry.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIResultsLevels : UIResults
{
	[SerializeField]
	private Text m_levelNumber;

	[SerializeField]
	private Text m_resultText;

	[SerializeField]
	private UIPrizeSpinner m_prizeSpinner;

	private void Start()
	{
	}

	public override void OnEnable()
	{
		base.OnEnable();
		if (m_prizeSpinner != null)
		{
			m_prizeSpinner.gameObject.SetActive(false);
			// Zero scale lets DoLevelCompleteReward scale the spinner up to full size.
			m_prizeSpinner.transform.SetLocalScale(0f);
		}
	}

	protected override void OnCoinsTallied()
	{
	}

	private void DoLevelCompleteReward()
	{
		m_prizeSpinner.gameObject.SetActive(true);
		if (Game.Level.PrizeSpinner.GetWonPrize() != LevelPrizeSpinner.SpinnerPrizeTypes.NONE)
		{
			m_prizeSpinner.Spin(new Action<int>(OnLevelCompleteRewardComplete));
			LeanTween.scale(m_prizeSpinner.gameObject, Vector3.one, 0.25f).setEase(LeanTweenType.easeOutBounce).setOnComplete(new Action(OnLevelCompleteRewardIn));
		}
		else
		{
			ShowOfferAndRetry();
		}
	}

	private void OnLevelCompleteRewardComplete(int coins)
	{
		Game.Inventory.AddSessionCoins(coins);
		m_coinsSession.SetTargetValue(Game.Inventory.SessionCoins, (int?)null);
		m_coinsSession.StartTally(Game.UI.CoinTallyProps, null);
		ShowOfferAndRetry();
	}

	private void OnLevelCompleteRewardIn()
	{
	}
}
