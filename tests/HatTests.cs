using UnityEngine;
using Xunit;

/// <summary>Collecting a hat in a run and cycling the hats worn.</summary>
public class HatTests : RunTest
{
	static bool HatWorn()
	{
		return System.Array.Exists(Game.Player.GetComponentsInChildren<Transform>(true), t => t.name == "HatSprite" && t.gameObject.activeSelf);
	}

	[Fact]
	public void TouchedHatIsOwnedAndWornNextHatCyclesOwnedHatsAndTheHatIsSaved()
	{
		Start();
		Run("wait 4", "call Title OnClickedHatCycle");
		Assert.False(HatWorn(), "no hat owned: next hat changes nothing");

		// A hat lies in the way of the first sling.
		Game.Entities.Spawn(EntityDefines.COLLECTIBLE, "hatXmas", new Vector2(0f, 2.5f));
		Sling(0f, -2.2f);
		Run("wait 1.5");
		Assert.True(Game.Player.Template.HasGotHat(HatDefines.HatId.CHRISTMAS_HAT));
		Assert.True(HatWorn());

		Run("call Title OnClickedHatCycle");
		Assert.False(HatWorn());
		Run("call Title OnClickedHatCycle", "focus off", "quit");
		Assert.True(HatWorn());

		Start();
		Run("wait 4");
		Assert.True(HatWorn(), "the hat worn is read back on the next start");
		AssertNoExceptions();
	}

	[Fact]
	public void HatBesideTheHangingPlayerWaitsForItsBody()
	{
		Start();
		Run("wait 4");
		Sling(0f, -2.2f);
		Run("wait 1.5");
		// Within the reach of the grab handle, not of the body: no one has touched the hat.
		EntityBase hat = Game.Entities.Spawn(EntityDefines.COLLECTIBLE, "hatXmas", Game.Player.Position + new Vector2(2.5f, 0f));
		Run("wait 1");
		Assert.True(hat.NotNullOrDespawned());
		Assert.False(Game.Player.Template.HasGotHat(HatDefines.HatId.CHRISTMAS_HAT));
		AssertNoExceptions();
	}
}
