using System;
using System.Linq;
using System.Reflection;
using PlayFab;
using UnityEngine;
using Xunit;

public class DailyChallengeTests : PlayerTest
{
	internal static object Call(object target, string method, params object[] args)
	{
		return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
	}

	static string F(string cmd, float x, float y)
	{
		return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1} {2}", cmd, x, y);
	}

	[Fact]
	public void Explore()
	{
		Start();
		foreach (string id in new[] { "alex", "sam", "jordan", "casey" })
		{
			Game.Inventory.UnlockCharacter((CharacterTemplate)Call(Game.Inventory, "GetCharacterTemplate", id));
		}
		Game.Save.FirstTimeEvents.RegisterTutorialEvent(HintDefines.SEEN_DAILY_TUTORIAL);
		Console.WriteLine("S1\n" + Run("wait 3", "screen"));
		Console.WriteLine("dialog " + Game.UI.Dialog.IsShowingDialog() + " " + Game.UI.Dialog.name + " act " + Game.UI.Dialog.gameObject.activeInHierarchy + " parent " + Game.UI.Dialog.transform.parent?.name);
		var act = (Delegate)typeof(UIDialog).GetField("m_action", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game.UI.Dialog);
		Console.WriteLine("ACTION " + act?.Method.DeclaringType + "." + act?.Method.Name + " title " + ((UnityEngine.UI.Text)typeof(UIDialog).GetField("m_title", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game.UI.Dialog)).text);
		Console.WriteLine("S2\n" + Run("call Dialog OnClick BUTTON_1", "wait 2", "screen"));
		Console.WriteLine("ACCOUNTS " + PlayFabStubServer.Accounts.Count + " CALLS " + string.Join(",", PlayFabStubServer.CloudScriptCalls.Select(c => c.FunctionName)));
		Console.WriteLine("DC " + Game.DailyChallengeManager.CurrentChallengeName + " lives " + Game.DailyChallengeManager.NumberOfLives);
		Console.WriteLine("S3\n" + Run("call Title OnChallengeMode", "wait 3", "screen"));
		Console.WriteLine("state " + Game.State.CurrentState.GetId() + " player " + Game.Player?.Position + " node " + Game.Player?.Node?.Template.Id);
		for (int k = 0; k < 80 && Game.State.IsReady || Game.State.IsPlaying; k++)
		{
			Vector2 p = Game.Player.Position;
			var nodes = StubEngine.ActiveObjects().SelectMany(g => g.GetComponents<GrabNode>()).ToList();
			GrabNode next = nodes.FirstOrDefault(n => n.Template.Id == "tplFinish") ?? nodes.Where(n => n.transform.position.y > p.y + 2f).OrderBy(n => n.transform.position.y).FirstOrDefault();
			if (next == null) { Run("wait 0.5"); continue; }
			Call(Game.Player, "ForceAttach", next);
			Run("wait 0.5");
			Console.WriteLine("k " + k + " playing " + Game.State.IsPlaying + " pos " + Game.Player?.Position + " node " + Game.Player?.Node?.Template.Id + " time " + ((GameStateDailyChallenge)Game.State.CurrentState).Score.Time + " lives " + Game.DailyChallengeManager.NumberOfLives);
			if (next.Template.Id == "tplFinish") break;
		}
		Console.WriteLine("S5\n" + Run("wait 0.5", "screen"));
		Console.WriteLine("stat " + string.Join(",", PlayFabStubServer.Session.Statistics.Select(kv => kv.Key + "=" + kv.Value)) + " best " + Game.Save.GetIntValue(GameSave.KeyInt.DAILY_BEST_SCORE) + " stars " + Game.Save.GetIntValue(GameSave.KeyInt.DAILY_TOTAL_STARS));
		Run("wait 5");
		Console.WriteLine("S4\n" + Run("screen"));
		foreach (var n in StubEngine.ActiveObjects().SelectMany(g => g.GetComponents<GrabNode>())) Console.WriteLine("node " + n.Template?.Id + " " + n.transform.position);
		AssertNoExceptions();
	}
}
