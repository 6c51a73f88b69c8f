/*
 * Adds the endless-mode steps between the coin tally and the offer and retry panels. If the score
 * is a new best, the badge is celebrated and the new-best bonus is added to session coins. Then,
 * if a coin-multiplier live event is active and coins were earned, a multiplier label pops in and
 * session coins are scaled by it. ShowOfferAndRetry is reached through CheckEventMultiplication
 * either way, and each stage waits on a delayed call, tween or tally callback before the next.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIResultsEndless : UIResults
{
	[SerializeField]
	private Text m_newBestTitle;

	[SerializeField]
	protected Text m_newBestAmount;

	[SerializeField]
	private Text m_newBestIncrease;

	[SerializeField]
	private string m_newBestParticle;

	[SerializeField]
	private Text m_coinMultiplierText;

	/// <summary>
	/// The previous best is shown until DoNewBest replaces it. The multiplier label starts at zero
	/// scale so CheckEventMultiplication can pop it in.
	/// </summary>
	public override void OnEnable()
	{
		base.OnEnable();
		m_newBestTitle.SetLocalisionTerm("GAME/BEST");
		m_newBestAmount.text = Game.Scoreboard.GetMyBestPrevious().ToString();
		m_newBestIncrease.gameObject.SetActive(false);
		if (Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.MULTIPLY_GAME_COINS) && Game.Inventory.SessionCoins > 0 && m_coinMultiplierText != null)
		{
			m_coinMultiplierText.gameObject.SetActive(true);
			m_coinMultiplierText.gameObject.transform.SetLocalScale(0f);
		}
		else if (m_coinMultiplierText != null)
		{
			m_coinMultiplierText.gameObject.SetActive(false);
		}
	}

	protected override void OnCoinsTallied()
	{
		if (m_newBest != null && Game.Scoreboard.IsNewBest())
		{
			LeanTween.delayedCall(0.3f, new Action(DoNewBest));
		}
		else
		{
			LeanTween.delayedCall(0.3f, new Action(CheckEventMultiplication));
		}
	}

	/// <summary>
	/// The bonus text floats 200 units up over 2 s and shrinks away in its last 0.2 s. The coins
	/// themselves are added only after the badge bounce ends, through DelayTally.
	/// </summary>
	private void DoNewBest()
	{
		Sound.Play(m_soundNewBest, 1f, null, 0f, null, false, false);
		m_newBestTitle.SetLocalisionTerm("GAME/NEW_BEST");
		m_newBestAmount.text = Game.Scoreboard.GetMyBest().ToString();
		Game.Entities.SpawnParticle(m_newBestParticle, m_newBest.transform.position, null);
		LeanTween.scale(m_newBest.gameObject, Vector2.one, 0.5f).setFrom(new Vector2(1.5f, 1.5f)).setEase(LeanTweenType.easeOutBounce).setOnComplete(new Action(DelayTally));
		m_newBestIncrease.gameObject.SetActive(true);
		m_newBestIncrease.text = "+" + Game.Scoreboard.GetNewBestBonus();
		float riseTime = 2f;
		m_newBestIncrease.gameObject.transform.SetLocalScale(1f);
		LeanTween.moveLocalY(m_newBestIncrease.gameObject, 200f, riseTime).setFrom(0f);
		LeanTween.scale(m_newBestIncrease.gameObject, Vector3.zero, 0.2f).setDelay(riseTime - 0.2f).setFrom(Vector3.one);
	}

	private void DelayTally()
	{
		LeanTween.delayedCall(0.3f, new Action(TallyNewBest));
	}

	/// <summary>
	/// The new-best bonus goes into session coins, and the session counter tallies up to the new
	/// total before the multiplier check.
	/// </summary>
	private void TallyNewBest()
	{
		Game.Inventory.AddSessionCoins(Game.Scoreboard.GetNewBestBonus());
		Game.Inventory.SaveSessionCoins();
		m_coinsSession.SetTargetValue(Game.Inventory.SessionCoins, (int?)null);
		m_coinsSession.StartTally(Game.UI.CoinTallyProps, new Action(OnNewBestTallied));
	}

	private void OnNewBestTallied()
	{
		CheckEventMultiplication();
	}

	private void CheckEventMultiplication()
	{
		// Without m_coinMultiplierText, the multiplication still happens and only the animation is
		// skipped.
		float multiplier;
		if (Game.LiveEvents.IsModifierActive(LiveEventManager.EventDefinition.EventModifierType.MULTIPLY_GAME_COINS, out multiplier) && Game.Inventory.SessionCoins > 0)
		{
			if (m_coinMultiplierText != null)
			{
				m_coinMultiplierText.text = "x" + (int)multiplier;
				LeanTween.alpha(m_coinMultiplierText.gameObject.GetComponent<RectTransform>(), 1f, 0.2f).setFrom(0f);
				LeanTween.scale(m_coinMultiplierText.gameObject, new Vector3(1f, 1f, 1f), 1f).setFrom(new Vector3(0f, 0f, 0f)).setOnComplete(new Action(OnCoinMultiplierAnimationComplete))
					.setEase(LeanTweenType.easeOutElastic);
			}
			else
			{
				Debug.LogError("CheckEventMultiplication m_coinMultiplierText missing!");
				OnCoinMultiplierAnimationComplete();
			}
		}
		else
		{
			ShowOfferAndRetry();
		}
	}

	private void OnCoinMultiplierAnimationComplete()
	{
		// The product is truncated to int. For example, 45 coins times 1.5 gives 67.5, which
		// becomes 67, so 22 is added and SessionCoins ends at the multiplied total.
		int multipliedCoins = (int)(Game.Inventory.SessionCoins * Game.LiveEvents.GetModifierParam(LiveEventManager.EventDefinition.EventModifierType.MULTIPLY_GAME_COINS));
		Game.Inventory.AddSessionCoins(multipliedCoins - Game.Inventory.SessionCoins);
		Game.Inventory.SaveSessionCoins();
		m_coinsSession.SetTargetValue(Game.Inventory.SessionCoins, (int?)null);
		m_coinsSession.StartTally(Game.UI.CoinTallyProps, new Action(OnCoinMultiplierEventTallied));
	}

	private void OnCoinMultiplierEventTallied()
	{
		ShowOfferAndRetry();
	}
}
