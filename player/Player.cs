// The player: stands in for the Unity player. Opens the start scene, runs the frames and reads typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using Facebook.Unity;
using Prime31;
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
	/// start on the same folder reads what the first saved), the servers' stores under serverDir,
	/// and the options' switches set.
	/// </summary>
	public static void Start(string dataDir, string serverDir, params string[] options)
	{
		StubEngine.Reset();
		StubEngine.DataPath = dataDir;
		StubEngine.ServerPath = serverDir;
		Directory.CreateDirectory(dataDir);
		s_pointer = Vector2.zero;
		s_ended = false;
		StartScene.Open(Options(options).ToArray());
	}

	/// <summary>
	/// Sets the stand-ins' switches the options name: the device's Google account, the Facebook
	/// user and its friends, ads filled; returns the debug flags named.
	/// </summary>
	static List<string> Options(string[] options)
	{
		var debugFlags = new List<string>();
		string[] facebookUser = null, facebookFriends = new string[0];
		for (int i = 0; i < options.Length; i++)
		{
			switch (options[i])
			{
				case "--google-account":
					PlayGameServices.StubAccountId = options[++i];
					break;
				case "--facebook-user":
					facebookUser = new[] { options[++i], options[++i] };
					break;
				case "--facebook-friends":
					facebookFriends = options[++i].Split(',');
					break;
				case "--ads-fill":
					MoPub.StubSetFill(true);
					break;
				case "--debug":
					debugFlags.Add(options[++i]);
					break;
			}
		}
		if (facebookUser != null)
		{
			FB.StubSetUser(facebookUser[0], facebookUser[1], facebookFriends);
		}
		return debugFlags;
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
	/// prefab would; the arguments are parsed to the parameter types of the first overload they convert to.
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
					try
					{
						for (int i = 0; i < ps.Length; i++)
						{
							Type t = ps[i].ParameterType;
							values[i] = t.IsEnum ? Enum.Parse(t, args[i]) : Convert.ChangeType(args[i], t, CultureInfo.InvariantCulture);
						}
					}
					catch (SystemException)
					{
						// The arguments do not convert to this overload's parameters: the next one may take them.
						continue;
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

	/// <summary>The folder the option names, else the variable's, else the named one under the temp folder.</summary>
	static string Folder(string[] args, string option, string variable, string name)
	{
		string dir = Environment.GetEnvironmentVariable(variable);
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == option)
			{
				dir = args[i + 1];
			}
		}
		return string.IsNullOrEmpty(dir) ? Path.Combine(Path.GetTempPath(), name) : dir;
	}

	static float Float(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static int Main(string[] args)
	{
		Start(Folder(args, "--data", "GAME_DATA", "game-data"), Folder(args, "--server", "GAME_SERVER", "game-server"), args);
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
