using System;
using System.IO;

// The start: boots the game at its first scene (MainMenu, or the scene named after --scene; --debug makes it a development build)
// and plays the commands read from standard input, or from the file named on the command line, one a line.
public static class Program
{
	public static int Main(string[] args)
	{
		int next = 0;
		string firstScene = "MainMenu";
		for (; next < args.Length && args[next].StartsWith("--"); next++)
		{
			if (args[next] == "--debug")
				UnityEngine.EnginePlayer.DevelopmentBuild = true;
			else if (args[next] == "--scene")
				firstScene = args[++next];
		}
		Session.Boot(firstScene);
		using (TextReader input = args.Length > next ? File.OpenText(args[next]) : Console.In)
			Session.Run(input);
		return 0;
	}
}
