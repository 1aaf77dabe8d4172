/// <summary>
/// The map edge a transition or door sits on. The value indexes MinimapTileView.Doors.
/// </summary>
public enum EDirection
{
	Right = 0,
	Left = 1,
	Top = 2,
	Bottom = 3
}
