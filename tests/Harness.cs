using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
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
		FreshProcess();
		// The same dice in every run, whatever ran before.
		UnityEngine.Random.InitState(1);
		Session.Boot(firstScene);
		// A few frames: the first scene boots MainScene, which comes up with its managers.
		Session.Wait(0.1f);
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

	static Dictionary<FieldInfo, object> firstValues;

	// Each test plays a new run of the game, as a new process would: the game's and the host's static fields go back to the
	// values they had before the first run (lists and dictionaries empty).
	static void FreshProcess()
	{
		List<FieldInfo> fields = new List<FieldInfo>();
		foreach (Assembly assembly in new[] { typeof(GameController).Assembly, typeof(Session).Assembly })
			foreach (Type type in assembly.GetTypes())
				if (!type.ContainsGenericParameters)
					foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!field.IsLiteral && !field.IsInitOnly)
							fields.Add(field);
		if (firstValues == null)
		{
			firstValues = new Dictionary<FieldInfo, object>();
			foreach (FieldInfo field in fields)
				firstValues[field] = field.GetValue(null);
			return;
		}
		foreach (FieldInfo field in fields)
		{
			object value = firstValues[field];
			if (value is IList && !(value is Array))
				((IList)value).Clear();
			if (value is IDictionary)
				((IDictionary)value).Clear();
			field.SetValue(null, value);
		}
	}

	public void Dispose()
	{
		Console.SetOut(console);
		EnginePlayer.Reset();
	}
}
