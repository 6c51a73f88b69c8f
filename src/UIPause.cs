/*
 * Hides itself on any frame where there is no player.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPause : UIScreen
{
	void Update()
	{
		if (Game.Player == null)
		{
			Hide();
		}
	}
}
