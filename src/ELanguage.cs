/// <summary>
/// Stored as a number in the options and used as the index of the language popup, so the values
/// run from 0 without gaps. Each name is also the loca key of the language.
/// </summary>
public enum ELanguage
{
	En = 0,
	De = 1,
	Fr = 2,
	Es = 3,
	It = 4,
	Ru = 5,
	Cht = 6
}
