using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Base of the ads, photo, music and analytics tests: climbs node to node and falls to the results.</summary>
public abstract class JobsGTest : RunTest
{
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
