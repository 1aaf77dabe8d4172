/// <summary>
/// The options menu walks the values from 0 up, so they run without gaps. Serialized in scenes.
/// </summary>
public enum EInputType
{
	Confirm = 0,
	Cancel = 1,
	Jump = 2,
	Interact = 3,
	Menu = 4,
	Up = 5,
	Down = 6,
	Left = 7,
	Right = 8,
	RightMonster = 9,
	LeftMonster = 10,
	BuffInfo = 11,
	Map = 12,
	XBOX_A = 13
}
