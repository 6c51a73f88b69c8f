using System.Reflection;
using Prime31;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

/// <summary>The bundles the title offers, a character with extras and a theme bundle, bought and applied; one owned is offered no more.</summary>
public class OfferRewardTests : RunTest
{
	const string RANDOM = "com.torlavan.sling.random";

	[Fact]
	public void TheTitlesComboOfferSellsMagicOrbWithItsExtrasOnce()
	{
		Start();
		PlayFab.PlayFabStubServer.TitleData.Remove("liveEvent");
		Game.Stats.SetStat("sessionsContiguous", 2, true);
		Game.Stats.SetStat("prizeRefreshCount", 2, true);
		Game.Offers.RegisterPrizeWheelPlayed();
		Game.Save.FirstTimeEvents.RegisterTutorialEvent("seenPachinko");
		foreach (string id in new[] { "alex", "sam", "dragon" })
		{
			Game.Inventory.UnlockCharacter(id);
		}
		// The premium set before the rare one, so an available set follows it: the offer still opens on the premium set.
		CharacterSet premium = Game.Inventory.CharacterSets.Find(s => s.Id == "setPremium");
		Game.Inventory.CharacterSets.Remove(premium);
		Game.Inventory.CharacterSets.Insert(1, premium);
		// The first login prompt comes first (no saved game loaded); back on the title the combo is offered.
		Run("wait 4", "call Dialog OnClick BUTTON_1", "wait 2");
		Assert.Contains("Title: Combo offer", Run("call Title OnClickedCharacterSelect", "wait 3", "key back", "wait 4", "screen"));
		Assert.Contains("PremiumPrice: $", Run("call Dialog OnClick BUTTON_0", "wait 4", "screen"));
		int coins = Game.Inventory.TotalCoins;
		int revives = Game.Inventory.GetBonusCount(GameBonus.AUTO_REVIVE);
		Run("call CharacterSelect TakeScreenie", "wait 2");	// unpaid: nothing
		Assert.False(Game.Inventory.IsCharacterUnlocked("magicOrb"));

		GoogleIAB.StubSetNextPurchasePaid();
		Run("call CharacterSelect TakeScreenie", "wait 2");
		Assert.True(Game.Inventory.IsCharacterUnlocked("magicOrb"));
		Assert.Equal(coins + 1000, Game.Inventory.TotalCoins);
		Assert.Equal(revives + 1, Game.Inventory.GetBonusCount(GameBonus.AUTO_REVIVE));
		Assert.DoesNotContain("PremiumPrice", Run("wait 1", "screen"));
		AssertNoExceptions();

		// Owned, the bundle can no longer be applied: the store's record of it on the next start grants nothing more.
		Run("focus off", "quit");
		Start();
		GoogleIAB.StubOwned[RANDOM] = new GooglePurchase { productId = RANDOM, orderId = "GPA.stub-1", purchaseState = GooglePurchase.GooglePurchaseState.Purchased };
		Run("wait 3");
		Assert.Equal(coins + 1000, Game.Inventory.TotalCoins);
		Assert.Equal(revives + 1, Game.Inventory.GetBonusCount(GameBonus.AUTO_REVIVE));
		AssertNoExceptions();
	}

	[Fact]
	public void TheThemeBundleUnlocksAndAppliesItsThemeAndIsSkippedOnceOwned()
	{
		Start();
		PlayFab.PlayFabStubServer.TitleData.Remove("liveEvent");
		Game.Stats.SetStat("sessions", 25, true);
		Game.Stats.SetStat("sessionsContiguous", 4, true);
		Game.Stats.SetStat("prizeRefreshCount", 4, true);
		Assert.Contains("Title: Theme bundle", Run("wait 4", "screen"));
		Assert.Contains("ThemeTitle: Special", Run("call Dialog OnClick BUTTON_0", "wait 4", "screen"));
		GoogleIAB.StubSetNextPurchasePaid();
		Run("call CharacterSelect OnClickThemeUnlock", "wait 2");
		Assert.True(Game.Inventory.IsThemeUnlocked("themeBeach"));
		Assert.Equal("themeBeach", Game.Inventory.CurrentTheme.Id);
		Assert.Equal("themeBeach", Game.Save.GetStringValue(GameSave.KeyString.SELECTED_THEME));

		// Owned, the bundle is passed over in the theme shop.
		string shop = Run("call Title OnClickedCharacterSelect", "wait 3", "call CharacterSelect OnClickPrevTheme", "wait 1", "screen");
		Assert.DoesNotContain("ThemeTitle: Special", shop);
		Assert.Equal("themeNight", Game.Inventory.CurrentTheme.Id);
		AssertNoExceptions();
	}

	[Fact]
	public void InAFrenzyTheResultsShowTheFrenzyInsteadOfAnOffer()
	{
		Start();
		PlayFab.PlayFabStubServer.TitleData["liveEvent"] = "{\"id\":\"rush\",\"dateStart\":0,\"announcePeriodSeconds\":86400,\"periodSeconds\":604800,\"fixedDurationSeconds\":600," +
			"\"specialMode\":\"frenzy\",\"txtTitle\":[\"en\",\"Rush\"],\"txtIntro\":[\"en\",\"Go!\"],\"txtOutro\":[\"en\",\"Over.\"],\"endOnComplete\":false," +
			"\"quest\":{\"collectible\":\"star\",\"amount\":15,\"prizes\":[]},\"trialItems\":[],\"collectibles\":[{\"template\":\"star\",\"distribution\":\"normal\",\"chance\":{\"maxChance\":0}}]}";
		Game.Stats.SetStat("sessions", 3, true);
		Game.Stats.SetStat("sessionsSincePurchaseOffer", 1, true);
		Game.Offers.RegisterPrizeWheelPlayed();
		Game.Save.FirstTimeEvents.RegisterTutorialEvent("seenPachinko");
		foreach (string id in new[] { "alex", "sam", "dragon" })
		{
			Game.Inventory.UnlockCharacter(id);
		}
		// A guest login (no saved game loaded) brings the server's frenzy event.
		Assert.Contains("Title: RUSH", Run("wait 4", "call Dialog OnClick BUTTON_1", "wait 3", "call Title OnShowEvent", "wait 1", "screen"));
		Run("call Dialog OnClick BUTTON_0", "wait 5");
		Assert.True(Game.LiveEvents.IsFrenzyActive());

		// A run long enough for the coin special: it is chosen, but the offer slot shows the frenzy's time instead.
		Climb(45);
		string results = FallToResults() + Run("wait 6", "screen");
		Assert.Contains("score: ", results);
		Assert.NotNull(Game.Offers.GetCurrentOffer());
		Assert.DoesNotContain("PurchaseCoins", results);
		UIOffer slot = Object.FindObjectOfType<UIOffer>();
		Assert.True(((GameObject)typeof(UIOffer).GetField("m_frenzyTime", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(slot)).activeSelf);
		AssertNoExceptions();
	}
}
