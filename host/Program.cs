using System;
using System.IO;

// The start: boots the game at its first scene (MainMenu) and plays the commands read from standard input, or from the file named
// on the command line, one a line.
public static class Program
{
	public static int Main(string[] args)
	{
		Session.Boot();
		using (TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In)
			Session.Run(input);
		return 0;
	}
}
