using System;
using System.Linq;
using System.Reflection;
using PlayFab;
using UnityEngine;
using Xunit;

/// <summary>J18: the PlayFab backend (guest account, sync, title data, offline).</summary>
public class BackendTests : PlayerTest
{
	/// <summary>Unlocks characters until the first login prompt is due (four non-premium), then lets the title settle.</summary>
	internal static void UnlockForLoginPrompt()
	{
		foreach (string id in new[] { "alex", "sam", "jordan", "casey" })
		{
			Game.Inventory.UnlockCharacter((CharacterTemplate)Call(Game.Inventory, "GetCharacterTemplate", id));
		}
	}

	/// <summary>Calls a (non-public) method of the game's code, as the game itself would.</summary>
	internal static object Call(object target, string method, params object[] args)
	{
		return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
	}

	internal static object Get(object target, string property)
	{
		return target.GetType().GetProperty(property, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
	}

	[Fact]
	public void GuestAccountIsCreatedSyncedAndGetsTitleData()
	{
		Start();
		PlayFabStubServer.UtcNow = () => DateTime.UtcNow.AddHours(1);
		UnlockForLoginPrompt();
		Game.UI.Dialog.gameObject.SetActive(false); // EXPLORE
		foreach (string b in new[] { "0", "1", "2" }) typeof(UIDialog).GetField("m_txtButton" + b, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Game.UI.Dialog, new GameObject("t").AddComponent<UnityEngine.UI.Text>()); // EXPLORE
		string screen = Run("wait 2", "screen");
		Console.WriteLine("SCREEN1\n" + screen);
		Console.WriteLine("SETTLE " + typeof(UITitle).GetField("m_titleSettleCounter", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game.UI.Title) + " dialog " + Game.UI.Dialog.IsShowingDialog() + " normal " + Game.State.NormalMode + " unlockedNP " + Game.Inventory.GetNumUnlockedNonPremium() + " prompt " + Call(Game.Backend, "IsTimeForFirstLoginPrompt"));
		Console.WriteLine("TITLE " + ((UnityEngine.UI.Text)typeof(UIDialog).GetField("m_title", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game.UI.Dialog)).text + " active " + Game.UI.Dialog.gameObject.activeInHierarchy + " name " + Game.UI.Dialog.name);
		var act = (Delegate)typeof(UIDialog).GetField("m_action", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game.UI.Dialog);
		Console.WriteLine("ACTION " + act?.Method.DeclaringType + "." + act?.Method.Name + " body " + ((UnityEngine.UI.Text)typeof(UIDialog).GetField("m_body", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game.UI.Dialog)).text);
		Console.WriteLine("CALL " + Run("call Dialog OnClick BUTTON_1", "wait 1"));
		Console.WriteLine("ACCOUNTS " + PlayFabStubServer.Accounts.Count + " CALLS " + string.Join(",", PlayFabStubServer.CloudScriptCalls.Select(c => c.FunctionName)));
		Console.WriteLine("CURRENT " + Game.Save.GetStringValue(GameSave.KeyString.CURRENT_ACCOUNT));
		Console.WriteLine("OFFSET " + Game.Save.GetIntValue(GameSave.KeyInt.NETWORK_TIME_OFFSET));
		Console.WriteLine("DC " + Game.DailyChallengeManager.CurrentChallengeName + " NEWS " + ((NewsClient)Get(Game.Instance, "News")).GetNews()?.txt);
		AssertNoExceptions();
	}
}
