/*
 * Matches each GameBonus value to the element at the same array index. InitStart gives every
 * element its inventory count, and OnConsumed forwards a new count to a single element.
 */
using HeavyDutyInspector;
using UnityEngine;

public class UIInGameBonus : MonoBehaviour
{
	[SerializeField]
	[Comment("Order here is same as enum GameBonus", CommentType.None, 0)]
	private UIInGameBonusElement[] m_bonusElements;

	public void Init()
	{
	}

	public void InitStart()
	{
		for (int i = 0; i < m_bonusElements.Length; i++)
		{
			int bonusCount = Game.Inventory.GetBonusCount((GameBonus)i);
			m_bonusElements[i].InitSession(bonusCount);
		}
	}

	public void OnConsumed(GameBonus bonus, int resultCount)
	{
		// Bonus values outside the array's range are ignored.
		if ((int)bonus >= 0 && (int)bonus < m_bonusElements.Length)
		{
			m_bonusElements[(int)bonus].OnConsume(resultCount);
		}
	}
}
