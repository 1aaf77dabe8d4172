/// <summary>
/// A point on a monster's sprite bounds. Front is the side the monster faces, Back the other.
/// </summary>
public enum EOrientation
{
	Center = 0,
	Top = 1,
	Bottom = 2,
	Front = 3,
	Back = 4,
	TopFront = 5,
	TopBack = 6,
	BottomFront = 7,
	BottomBack = 8
}
