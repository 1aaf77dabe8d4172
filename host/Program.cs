// The start: does the engine player's part for the game in src/.
public static class Program
{
	public static int Main(string[] args)
	{
		return 0;
	}
}
