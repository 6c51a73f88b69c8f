/*
 * Fills the coins and character labels from the session coin count and the latest prize unlock on
 * each enable, skipping unassigned labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPachinkoWin : UIScreen
{
	[SerializeField]
	Text m_coinsWon;
	[SerializeField]
	Text m_characterWon;

	public void OnEnable()
	{
		if (m_coinsWon.NotNull())
		{
			m_coinsWon.text = Game.Inventory.SessionCoins.ToString();
		}

		if (m_characterWon.NotNull())
		{
			m_characterWon.text = Game.Offers.RecentPrizeUnlock;
		}
	}

	internal void ShowResults()
	{
		
	}
}
