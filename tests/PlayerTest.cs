using System;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: starts the player's own start scene with a fresh data folder and server
/// folder, and the player's options, and runs typed commands, as a person at the player would.
/// </summary>
public abstract class PlayerTest : IDisposable
{
	readonly string m_dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	readonly string m_serverDir = Path.Combine(Path.GetTempPath(), "game-test-server-" + Guid.NewGuid().ToString("N"));

	protected void Start(params string[] options)
	{
		Player.Start(m_dataDir, m_serverDir, options);
	}

	/// <summary>The next start is another device of the same world: a new, empty data folder on the same server folder.</summary>
	protected void NewDevice()
	{
		Directory.Delete(m_dataDir, true);
	}

	/// <summary>Runs the commands in turn; returns all they printed.</summary>
	protected string Run(params string[] lines)
	{
		var output = new StringBuilder();
		foreach (string line in lines)
		{
			output.Append(Player.Run(line));
		}
		return output.ToString();
	}

	protected static void AssertNoExceptions()
	{
		Assert.True(StubEngine.Exceptions.Count == 0, string.Join("\n", StubEngine.Exceptions));
	}

	public void Dispose()
	{
		foreach (string dir in new[] { m_dataDir, m_serverDir })
		{
			if (Directory.Exists(dir))
			{
				Directory.Delete(dir, true);
			}
		}
	}
}
