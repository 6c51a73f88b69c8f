using Xunit;

public class CharacterSelectTests : PlayerTest
{
	/// <summary>Two characters won, then the character select opened from the title: the player drops into the first slot of its set.</summary>
	void OpenSelect(params string[] won)
	{
		Start();
		foreach (string id in won)
		{
			Game.Inventory.UnlockCharacter(id);
		}
		Run("wait 3", "call Title OnClickedCharacterSelect", "wait 3");
	}

	/// <summary>Slings the character hanging at (x, y) straight up.</summary>
	void SlingUp(float x, float y)
	{
		Run($"drag {x} {y}", "wait 0.1", $"drag {x} {y - 2}", "wait 0.3", "release", "wait 1");
	}

	[Fact]
	public void CharacterLandedOnTheStartNodeBecomesThePlayer()
	{
		OpenSelect("alex", "sam");
		Assert.Equal(GameStateCharSelect.ID, Game.State.CurrentStateID);

		// "sam" hangs in the middle slot, below the start node.
		SlingUp(0f, -3.5f);
		Assert.Equal(GameStateNormalGame.ID, Game.State.CurrentStateID);
		Assert.Equal("sam", Game.Player.Template.Id);
		Assert.Equal("sam", Game.Save.GetStringValue(GameSave.KeyString.SELECTED_CHAR));
		Assert.Contains("Text: 150", Run("wait 2", "screen"));
		AssertNoExceptions();

		Run("focus off", "quit");
		Start();
		Run("wait 3");
		Assert.Equal("sam", Game.Player.Template.Id);
	}

	[Fact]
	public void LockedCharacterStaysAndPagesTurnWithTheirSets()
	{
		OpenSelect("alex", "dragon");
		// "kim" is locked: pulled and let go, it stays on its node.
		SlingUp(1.4f, -5.1f);
		Assert.Equal(GameStateCharSelect.ID, Game.State.CurrentStateID);
		Assert.Equal("", Game.Save.GetStringValue(GameSave.KeyString.SELECTED_CHAR));

		Game.UI.CharacterSelect.m_buttonRight.onClick.Invoke();
		Assert.Contains("RareText: Rare", Run("wait 2", "screen"));
		Game.UI.CharacterSelect.m_buttonLeft.onClick.Invoke();
		Assert.DoesNotContain("RareText", Run("wait 2", "screen"));

		// Back returns to the title with the same character.
		Run("key back", "wait 2");
		Assert.Equal(GameStateNormalGame.ID, Game.State.CurrentStateID);
		Assert.Equal("monkey", Game.Player.Template.Id);
		AssertNoExceptions();
	}
}
