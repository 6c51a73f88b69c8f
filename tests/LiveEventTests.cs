using System;
using System.Linq;
using System.Reflection;
using PlayFab;
using UnityEngine;
using Xunit;

public class LiveEventTests : PlayerTest
{
	internal static object Call(object target, string method, params object[] args)
	{
		return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
	}

	[Fact]
	public void Explore()
	{
		Start();
		foreach (string id in new[] { "alex", "sam", "jordan", "casey" })
		{
			Game.Inventory.UnlockCharacter((CharacterTemplate)Call(Game.Inventory, "GetCharacterTemplate", id));
		}
		Game.Stats.SetStat("sessions", 3);
		Call(Game.Save.FirstTimeEvents, "SkipInitialTutorials");
		Game.Offers.RegisterPrizeWheelPlayed();
		PlayFabStubServer.TitleData["news"] = "{\"id\":2,\"important\":true,\"sticker\":\"stickerMonkeyProud\",\"image\":\"\",\"local\":[{\"lang\":\"en\",\"txt\":\"Big news!\",\"url\":\"sling:openPurchases\",\"url2\":\"\"}]}";
		Console.WriteLine("S1\n" + Run("wait 3", "screen", "call Dialog OnClick BUTTON_1", "wait 2", "screen"));
		Console.WriteLine("live " + Game.LiveEvents.IsEventLive() + " title " + Call(Game.LiveEvents, "GetTitle") + " count " + Call(Game.LiveEvents, "GetCollectibleCounterText") + " seq " + Game.Save.GetIntValue(GameSave.KeyInt.NEWS_SEQ));
		var news = (NewsClient)typeof(Game).GetProperty("News", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game.Instance);
		Console.WriteLine("state " + Game.State.CurrentState.GetId() + " news " + news.IsImportantNewNews() + " ready " + Game.State.IsReady + " normal " + Game.State.NormalMode + " node " + Game.Player?.Node?.Template.Id + " dialog " + Game.UI.Dialog.IsShowingDialog() + " notif " + typeof(UITitle).GetField("m_newsNotification", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game.UI.Title));
		Console.WriteLine("S2\n" + Run("call Dialog OnClick BUTTON_0", "wait 2", "screen"));
		Console.WriteLine("live " + Game.LiveEvents.IsEventLive() + " title " + Call(Game.LiveEvents, "GetTitle") + " count " + Call(Game.LiveEvents, "GetCollectibleCounterText") + " seq " + Game.Save.GetIntValue(GameSave.KeyInt.NEWS_SEQ));
		Console.WriteLine("S3\n" + Run("call Dialog OnClick BUTTON_0", "wait 2", "screen"));
		Console.WriteLine("live " + Game.LiveEvents.IsEventLive() + " title " + Call(Game.LiveEvents, "GetTitle") + " count " + Call(Game.LiveEvents, "GetCollectibleCounterText") + " seq " + Game.Save.GetIntValue(GameSave.KeyInt.NEWS_SEQ));
		AssertNoExceptions();
	}
}
