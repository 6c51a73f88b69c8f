using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OffersTests : PlayerTest
{
	const string REDEEM_SERVER = "https://redeem-server.example/";

	/// <summary>
	/// Each code that reached the server, in order, so a test can tell a code refused by the game
	/// before posting from one the server answered.
	/// </summary>
	readonly List<string> m_posted = new List<string>();

	/// <summary>The redeem server: answers a code it knows with its item, signed as the game checks it; an unknown code with no item.</summary>
	void RedeemServer(Dictionary<string, string> items, int tamper = 0)
	{
		// The body is read as an application/x-www-form-urlencoded form: pairs split on '&', then
		// on '=', each side URL-decoded.
		WWW.RegisterHandler(REDEEM_SERVER, (url, body) =>
		{
			var form = new Dictionary<string, string>();
			foreach (string pair in Encoding.UTF8.GetString(body).Split('&'))
			{
				string[] kv = pair.Split('=');
				form[WebUtility.UrlDecode(kv[0])] = WebUtility.UrlDecode(kv[1]);
			}
			m_posted.Add(form["code"]);
			// An unknown code gets an answer with no item and a zero validation.
			if (!items.TryGetValue(form["code"], out string item))
			{
				return "{\"code\":\"" + form["code"] + "\",\"validation\":0}";
			}
			// The signature covers the item, the time the game posted and the code, in that order,
			// so changing any of them changes the sum.
			string signed = item + form["time"] + form["code"];
			// A nonzero tamper shifts the sum away from the game's own computation, which makes a
			// known item come back as a forged answer.
			int validation = tamper;
			for (int i = 0; i < signed.Length; i++)
			{
				validation += signed[i] - 48 - (i % 2 == 0 ? signed[i] - 65 : 0);
			}
			return "{\"code\":\"" + form["code"] + "\",\"item\":\"" + item + "\",\"validation\":" + validation + "}";
		});
	}

	/// <summary>
	/// The screen writes its verdict into the same input field, so the field's text after the wait
	/// is the result.
	/// </summary>
	string Redeem(string code, float wait = 1f)
	{
		InputField field = Game.UI.RedeemScreen.GetComponentInChildren<InputField>();
		field.text = code;
		Run("call RedeemScreen RedeemCode", "wait " + wait);
		return field.text;
	}

	void OpenRedeem()
	{
		// Three presses of the hidden button in the coin shop open the redeem screen.
		Run("wait 2", "call UI(Clone) OnClickCoinBuy", "wait 1", "call Purchases DoSecretPress", "call Purchases DoSecretPress", "call Purchases DoSecretPress", "wait 0.5");
		Assert.True(Game.UI.RedeemScreen.IsShowing());
	}

	[Fact]
	public void ARedeemCodeFromTheShopGrantsItsCharacter()
	{
		Start();
		RedeemServer(new Dictionary<string, string> { { "ALEX42", "character.alex" } });
		OpenRedeem();
		Assert.False(Game.Inventory.IsCharacterUnlocked("alex"));
		Assert.Equal("UNLOCKED", Redeem("ALEX42"));
		Assert.True(Game.Inventory.IsCharacterUnlocked("alex"));
		// A successful redeem also closes the coin shop.
		Assert.False(Game.UI.Purchases.IsShowing());
		AssertNoExceptions();
	}

	[Fact]
	public void BadUnknownOrForgedCodesAreRefusedAndRetriesWait()
	{
		Start();
		RedeemServer(new Dictionary<string, string> { { "COINS1", "com.game.coins1" }, { "FORGED", "character.dragon" } }, tamper: 1);
		OpenRedeem();
		int coins = Game.Inventory.TotalCoins;
		Assert.Equal("FAILED", Redeem("ABC"));
		// "ABC" is refused by the game without any request, so nothing is posted.
		Assert.Empty(m_posted);
		Assert.Equal("FAILED", Redeem("NOSUCH"));
		// "NOSUCH" was posted and failed, and the next attempt straight after it is held back
		// without posting, so m_posted still holds one code.
		Assert.Equal("TRY LATER", Redeem("COINS1"));
		Assert.Single(m_posted);
		// After 30 seconds a retry is allowed again.
		Run("wait 30");
		// "FORGED" is known to the server, but the tampered signature makes the game reject it: no
		// dragon and no coins.
		Assert.Equal("FAILED", Redeem("FORGED"));
		Assert.False(Game.Inventory.IsCharacterUnlocked("dragon"));
		Assert.Equal(coins, Game.Inventory.TotalCoins);
		AssertNoExceptions();
	}
}
