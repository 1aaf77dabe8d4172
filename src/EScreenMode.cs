/// <summary>
/// Stored as a number in the options and used as the index of the screen mode popup.
/// </summary>
public enum EScreenMode
{
	Windowed = 0,
	FullScreen = 1,
	FullBorderless = 2
}
