using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Base of the run tests: slings the player as a person at the player would, climbs node to node and falls to the results.</summary>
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

	/// <summary>Slings the player at the lowest grab node well above it, pulling 2 units away from it, and waits for the landing.</summary>
	protected void SlingUp()
	{
		Vector2 p = Game.Player.Position;
		Vector2 target = new Vector2(p.x, float.MaxValue);
		foreach (GrabNode node in StubEngine.ActiveObjects().Select(g => g.GetComponent<GrabNode>()).Where(n => n != null))
		{
			Vector2 q = node.transform.position;
			if (q.y > p.y + 2.5f && q.y < target.y)
			{
				target = q;
			}
		}
		Vector2 pull = (p - target).normalized * 2f;
		Sling(pull.x, pull.y);
		Run("wait 1.5");
	}

	/// <summary>From the title, climbs until the height is reached (at most 30 slings).</summary>
	protected void Climb(int distance)
	{
		Run("wait 4");
		for (int i = 0; i < 30 && Game.State.Score.Distance < distance && Game.Player.IsAttached; i++)
		{
			SlingUp();
		}
	}

	/// <summary>Slings down to a death and waits for the results.</summary>
	protected string FallToResults()
	{
		Sling(0f, 2.8f);
		return Run("wait 4", "screen");
	}

	/// <summary>Makes the prize wheel due and plays it from the title: launch, land on the prize, back to the normal game's title.</summary>
	protected void PlayPrizeWheel()
	{
		Game.Offers.DebugHurryPrizeWheel();
		Game.UI.ToTitle();
		Assert.Equal(GameStateLuckySling.ID, Game.State.CurrentStateID);
		Run("wait 3", "drag 0 -0.3", "wait 0.1", "drag 0 -2.3", "wait 0.3", "release", "wait 4", "drag 0 4.9", "wait 0.1", "drag 0 2.9", "wait 0.3", "release", "wait 6");
		Assert.Equal(GameStateNormalGame.ID, Game.State.CurrentStateID);
	}
}
