using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>Base of the run tests: slings the player as a person at the player would.</summary>
public abstract class RunTest : PlayerTest
{
	/// <summary>Presses on the player, pulls by (dx, dy) and lets go.</summary>
	protected string Sling(float dx, float dy)
	{
		Vector2 p = Game.Player.Position;
		return Run(Drag(p.x, p.y), "wait 0.1", Drag(p.x + dx, p.y + dy), "wait 0.2", "release");
	}

	protected static string Drag(float x, float y)
	{
		return string.Format(CultureInfo.InvariantCulture, "drag {0} {1}", x, y);
	}

	/// <summary>From the title, a sling up to the first node, then one down: the player falls to its death.</summary>
	protected string ClimbAndFall()
	{
		Run("wait 4");
		Sling(0f, -2.2f);
		Run("wait 1.5");
		Sling(0f, 2.8f);
		return Run("wait 4", "screen");
	}

	/// <summary>Gives the player bonus items, as a prize would.</summary>
	protected static void Award(NonCharacterPrizes prize, int count)
	{
		typeof(Inventory).GetMethod("AwardNonCharacterPrize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Game.Inventory, new object[] { prize, count, null });
	}
}
