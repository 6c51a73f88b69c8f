// The player: stands in for the Unity player. Opens the start scene, runs the frames and reads typed commands.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Player
{
	const int FRAMES_PER_SECOND = 60;
	static Vector2 s_pointer;
	static bool s_ended;

	/// <summary>True once the player has ended: `quit`, or Application.Quit.</summary>
	public static bool Ended { get { return s_ended || StubEngine.QuitRequested; } }

	/// <summary>
	/// Clears the world and opens the start scene, with the save file under dataDir (so a second
	/// start on the same folder reads what the first saved).
	/// </summary>
	public static void Start(string dataDir)
	{
		StubEngine.Reset();
		StubEngine.DataPath = dataDir;
		Directory.CreateDirectory(dataDir);
		s_pointer = Vector2.zero;
		s_ended = false;
		StartScene.Open();
	}

	/// <summary>Runs n frames, stopping early when the player ends.</summary>
	public static void Frames(int n)
	{
		for (int i = 0; i < n && !Ended; i++)
		{
			StubEngine.Step();
		}
		if (StubEngine.QuitRequested)
		{
			End();
		}
	}

	/// <summary>Runs one typed command; returns what it prints (also written to standard output).</summary>
	public static string Run(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#"))
		{
			return "";
		}
		string output = "";
		switch (words[0])
		{
			case "wait":
				Frames((int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) * FRAMES_PER_SECOND));
				break;
			case "call":
				output = Call(words[1], words[2], words[3..]);
				break;
			case "drag":
				Vector3 screen = Camera.main.WorldToScreenPoint(new Vector3(Float(words[1]), Float(words[2]), 0f));
				s_pointer = new Vector2(screen.x, screen.y);
				StubEngine.SetPointer(s_pointer, true);
				break;
			case "release":
				StubEngine.SetPointer(s_pointer, false);
				break;
			case "focus":
				StubEngine.SendApplicationFocus(words[1] == "on");
				break;
			case "key":
				StubEngine.PressKey(KeyCode.Escape);
				break;
			case "screen":
				output = ScreenTexts();
				break;
			case "quit":
				End();
				break;
			default:
				output = "unknown command: " + line + "\n";
				break;
		}
		Console.Write(output);
		return output;
	}

	/// <summary>
	/// Calls a method of a component on the active object so named, as a button wired in the
	/// prefab would; the arguments are parsed to the method's parameter types.
	/// </summary>
	static string Call(string objectName, string method, string[] args)
	{
		foreach (GameObject go in StubEngine.ActiveObjects())
		{
			if (go.name != objectName)
			{
				continue;
			}
			foreach (MonoBehaviour c in go.GetComponents<MonoBehaviour>())
			{
				foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					ParameterInfo[] ps = m.GetParameters();
					if (m.Name != method || ps.Length != args.Length)
					{
						continue;
					}
					var values = new object[ps.Length];
					for (int i = 0; i < ps.Length; i++)
					{
						Type t = ps[i].ParameterType;
						values[i] = t.IsEnum ? Enum.Parse(t, args[i]) : Convert.ChangeType(args[i], t, CultureInfo.InvariantCulture);
					}
					try
					{
						object result = m.Invoke(c, values);
						return m.ReturnType == typeof(void) ? "" : result + "\n";
					}
					catch (TargetInvocationException e)
					{
						StubEngine.Exceptions.Add(e.InnerException);
						Debug.LogException(e.InnerException);
						return "";
					}
				}
			}
		}
		return "no active " + objectName + " with " + method + "/" + args.Length + "\n";
	}

	/// <summary>The active UI texts, with their object names, and the song playing.</summary>
	public static string ScreenTexts()
	{
		var sb = new StringBuilder();
		foreach (GameObject go in StubEngine.ActiveObjects())
		{
			foreach (Text t in go.GetComponents<Text>())
			{
				if (t.enabled && t.text.Length > 0)
				{
					sb.Append(go.name).Append(": ").Append(t.text.Replace("\n", " | ")).Append('\n');
				}
			}
		}
		if (Game.Instance != null && Game.MusicManager != null && Game.MusicManager.IsPlaying)
		{
			sb.Append("music: ").Append(Game.MusicManager.SongPlayed).Append('\n');
		}
		return sb.ToString();
	}

	/// <summary>The player closes: OnApplicationQuit is sent and PlayerPrefs written, as Unity does.</summary>
	static void End()
	{
		if (s_ended)
		{
			return;
		}
		s_ended = true;
		StubEngine.SendApplicationQuit();
		PlayerPrefs.Save();
	}

	static float Float(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static int Main(string[] args)
	{
		string dir = Environment.GetEnvironmentVariable("GAME_DATA");
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--data")
			{
				dir = args[i + 1];
			}
		}
		Start(string.IsNullOrEmpty(dir) ? Path.Combine(Path.GetTempPath(), "game-data") : dir);
		string line;
		while (!Ended && (line = Console.ReadLine()) != null)
		{
			Run(line);
		}
		End();
		Console.WriteLine(StubEngine.Exceptions.Count + " exceptions");
		return 0;
	}
}
