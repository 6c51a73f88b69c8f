/*
 * Each time it is enabled, shows one set of objects and hides another when a coin sale is active,
 * reversing this otherwise, and refreshes the bonus-coin labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISaleSwitch : MonoBehaviour
{
	[SerializeField]
	private GameObject[] m_objectsToShow;

	[SerializeField]
	private GameObject[] m_objectsToHide;

	[SerializeField]
	private Text[] m_extraCoinValues;

	private void OnEnable()
	{
		bool isCoinSaleActive = Game.LiveOps.IsCoinSaleActive();
		for (int i = 0; i < m_objectsToShow.Length; i++)
		{
			m_objectsToShow[i].SetActive(isCoinSaleActive);
		}
		for (int j = 0; j < m_objectsToHide.Length; j++)
		{
			m_objectsToHide[j].SetActive(!isCoinSaleActive);
		}
		SetupBonusCoinText();
	}

	/// <summary>
	/// Label i shows the reward of the coin-screen offer with id "coins" plus i, so index 2 reads
	/// offer coins2. The value is formatted with group separators, such as "+1,000", followed by
	/// the localised free word.
	/// </summary>
	private void SetupBonusCoinText()
	{
		for (int i = 0; i < m_extraCoinValues.Length; i++)
		{
			m_extraCoinValues[i].text = "+" + Game.Offers.GetCoinScreenOffer("coins" + i.ToString()).RewardAmount.ToString("n0") + " " + StringTable.Localise("GAME/FREE");
		}
	}
}
