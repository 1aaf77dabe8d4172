using System;
using System.IO;

// The start: boots the game at its first scene (MainMenu, or the scene named after --scene) and plays the commands read from
// standard input, or from the file named on the command line, one a line.
public static class Program
{
	public static int Main(string[] args)
	{
		int next = args.Length > 1 && args[0] == "--scene" ? 2 : 0;
		Session.Boot(next == 2 ? args[1] : "MainMenu");
		using (TextReader input = args.Length > next ? File.OpenText(args[next]) : Console.In)
			Session.Run(input);
		return 0;
	}
}
