using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The head start bonus on the first sling of a run.</summary>
public class HeadStartTests : RunTest
{
	[Fact]
	public void FirstSlingDownConsumesAHeadStartAndLaunchesThePlayerHigh()
	{
		Start();
		Award(NonCharacterPrizes.HEAD_START, 2);
		Run("wait 4");
		Sling(0f, -2.2f);
		Run("wait 2.5");
		Assert.Equal(1, Game.Inventory.GetBonusCount(GameBonus.HEAD_START));
		Assert.True(Game.State.IsPlaying);
		Assert.True(Game.State.Score.Distance > 80, Game.State.Score.Distance.ToString());
		AssertNoExceptions();

		// The next start is of a new version: the count left is not migrated in a second time.
		Run("focus off", "quit");
		PlayerPrefs.SetString("LAST_PLAYED_VERSION", "0.9");
		PlayerPrefs.Save();
		Start();
		Assert.Equal(1, Game.Inventory.GetBonusCount(GameBonus.HEAD_START));
	}

	[Fact]
	public void SidewaysSlingOrHeadStartSwitchedOffKeepsTheBonus()
	{
		Start();
		Award(NonCharacterPrizes.HEAD_START, 1);
		Run("wait 4");
		// Not pulled straight down: no head start; the miss puts the player back on the start node.
		Sling(2.2f, 0f);
		Run("wait 4");
		Assert.Equal("tplStart", Game.Player.Node.Template.Id);
		Assert.Equal(1, Game.Inventory.GetBonusCount(GameBonus.HEAD_START));

		// The title's head-start slider moved to 0 (its wired event): the first sling is a plain one.
		StubEngine.ActiveObjects().Find(go => go.name == "HeadStartToggle").GetComponent<Slider>().value = 0f;
		Run("call Title OnChangeHeadStart");
		Sling(0f, -2.2f);
		Run("wait 2.5");
		Assert.True(Game.State.IsPlaying);
		Assert.True(Game.State.Score.Distance < 20, Game.State.Score.Distance.ToString());
		Assert.Equal(1, Game.Inventory.GetBonusCount(GameBonus.HEAD_START));
		Assert.Equal(0, Game.Save.GetIntValue(GameSave.KeyInt.OPTION_ENABLED_HEAD_START));
		AssertNoExceptions();
	}
}
