using UnityEngine;
using Xunit;

/// <summary>Slinging a credits character in its code's directions turns the player into it.</summary>
public class EasterEggTests : RunTest
{
	/// <summary>Options, then credits: "jordan" and "casey" hang from their nodes.</summary>
	void OpenCredits()
	{
		Start();
		Run("wait 4", "call Title OnOptions", "wait 0.5", "call Options OnClickCredits", "wait 3");
	}

	/// <summary>Slings the credits' "jordan": pulled up, right or left (NORTH, EAST, WEST) from where he hangs.</summary>
	void Pull(params MapDirection.Id[] directions)
	{
		foreach (MapDirection.Id direction in directions)
		{
			Character jordan = StubEngine.ActiveObjects().Find(go => go.GetComponent<Character>() != null && go.GetComponent<Character>().Template.Id == "jordan").GetComponent<Character>();
			Vector2 p = jordan.Position;
			Vector2 pull = direction == MapDirection.Id.NORTH ? new Vector2(0f, 2.7f) : direction == MapDirection.Id.EAST ? new Vector2(2.2f, 0f) : new Vector2(-2.2f, 0f);
			Run(Drag(p.x, p.y), "wait 0.1", Drag(p.x + pull.x, p.y + pull.y), "wait 0.2", "release", "wait 1");
		}
	}

	[Fact]
	public void SlingingTheCodeTurnsThePlayerIntoTheCodesCharacter()
	{
		OpenCredits();
		Assert.Equal("monkey", Game.Player.Template.Id);
		Pull(MapDirection.Id.NORTH, MapDirection.Id.EAST, MapDirection.Id.WEST);
		Assert.Equal("jordan", Game.Player.Template.Id);
		Assert.Equal("tplStart", Game.Player.Node.Template.Id);
		AssertNoExceptions();
	}

	[Fact]
	public void AWrongDirectionStartsTheCodeAgain()
	{
		OpenCredits();
		Pull(MapDirection.Id.NORTH, MapDirection.Id.EAST, MapDirection.Id.EAST, MapDirection.Id.WEST);
		Assert.Equal("monkey", Game.Player.Template.Id);
		Pull(MapDirection.Id.NORTH, MapDirection.Id.EAST, MapDirection.Id.WEST);
		Assert.Equal("jordan", Game.Player.Template.Id);
		AssertNoExceptions();
	}
}
