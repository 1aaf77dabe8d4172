// Stand-in for Rewired's generated constants (RewiredConsts): the ids of the input actions the game defines.
namespace RewiredConsts
{
	public static class Action
	{
		public const int Confirm = 0;
		public const int Cancel = 1;
		public const int Jump = 2;
		public const int Interact = 3;
		public const int Menu = 4;
		public const int Horizontal = 5;
		public const int Vertical = 6;
		public const int LeftMonster = 7;
		public const int RightMonster = 8;
		public const int BuffInfo = 9;
		public const int Map = 10;
	}
}
