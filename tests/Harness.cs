using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Boots the game through the host's own start, with HOME in a fresh folder, and keeps what the screen printed.
public sealed class Harness : IDisposable
{
	readonly StringWriter screen = new StringWriter();
	readonly TextWriter console = Console.Out;
	public readonly string Home = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	public Harness(string home = null, string firstScene = "MainMenu")
	{
		if (home != null)
			Home = home;
		Directory.CreateDirectory(Home);
		Environment.SetEnvironmentVariable("HOME", Home);
		Console.SetOut(screen);
		Session.Boot(firstScene);
	}

	public void Run(string commands)
	{
		foreach (string line in commands.Split('\n'))
			if (!Session.Command(line))
				break;
	}

	// The screen's text printed since the last call.
	public string Screen()
	{
		string text = screen.ToString();
		screen.GetStringBuilder().Clear();
		return text;
	}

	// Waits for the title and presses a continue key: the menu opens (after the one-time notice).
	public void ToMainMenu()
	{
		Run("wait 2.5\npress Confirm\nwait 0.5");
	}

	public void Dispose()
	{
		Console.SetOut(console);
		EnginePlayer.Reset();
	}
}
